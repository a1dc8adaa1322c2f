/*
 * Plays level 4 from a saved map level and current level of 4: compass, decoration, directions,
 * hammer, then magnet and pointer, checking each tool's Complete flag in turn. After the closing
 * story a restart confirms map level 5 was saved. A second test builds a bare compass by hand and
 * checks that a mark touched twice counts once and that onComplete fires only when the mark list
 * is empty.
 */
using System.Linq;
using Level4;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Level 4, played through the host, and the compass rule.</summary>
public class Level4Tests
{
    /// <summary>Presses on a tool, moves it over each place in turn, and lets go.</summary>
    static string[] Drag(string tool, params string[] places) =>
        places.Select(p => "move " + p).Prepend("down " + tool).Append("wait 0.2").Append("up").ToArray();

    [Fact]
    public void Level4PlaysThroughFromTheMapAndUnlocksLevel5()
    {
        using var play = new Play();
        UnlockManager.instance.SetMapLevel(4);
        UnlockManager.currentLv = 4;
        // Both the map level and the current level are saved before the restart, so level 4 is the
        // one played.
        UnlockManager.instance.SaveCurrentlv();
        play.Restart();
        play.Run("wait 2", "tap L4", "wait 7");
        play.Tell(19, 0.3f);
        play.Run("wait 3");
        var view = LevelPageManager.Instance.gameViewController;

        // 1. The compass onto its place; the handle round the marks, one step of progress each.
        play.Run(Drag("CompassTool", "CompassPlace"));
        // Three of the eight marks give 3/8 progress; the other five complete every stroke.
        play.Run("wait 1", "down Handle", "move Mark5", "move Mark6", "move Mark7", "wait 0.1");
        Assert.Equal(3 / 8f, view.progress.value, 3);
        play.Run("move Mark8", "move Mark1", "move Mark2", "move Mark3", "move Mark4", "wait 0.2", "up");
        Assert.All(Enumerable.Range(1, 8), i => Assert.NotNull(Play.Find("Stroke" + i)));
        play.Run("wait 3", "down ScissorsTool", "move Cut1", "move Cut2");
        // The scissors turn while moving between cut points, so their z angle is no longer 0.
        Assert.NotEqual(0, Play.Find("ScissorsTool").transform.rotation.eulerAngles.z, 1);
        play.Run("move Cut3", "move Cut4", "move Cut5", "move Cut6", "move Cut7", "move Cut8", "wait 0.2", "up", "wait 6");
        // All four paper pieces fade out and the degree marking appears.
        Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(0, Play.Alpha("Paper" + i)));
        Assert.NotNull(Play.Find("Degress"));
        Assert.True(view.tools[0].Complete);

        // 2. Decoration: a frame chosen and confirmed.
        play.Run("tap DecorationTool", "wait 3", "tap frame2", "wait 0.5", "tap CloseBtn", "wait 4");
        Assert.Equal("circle2", Play.Find("CirclePaper").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(view.tools[1].Complete);

        // 3. Directions: each piece lights its place and shows the next.
        play.Run(Drag("DirectionN", "SpotN"));
        play.Run("wait 1");
        Assert.Equal(1, Play.Alpha("PlaceN"));
        Assert.NotNull(Play.Find("DirectionE"));
        // Each direction gets an extra second after release, so its place lights and the next
        // piece appears.
        foreach (var d in new[] { "E", "S", "W" }) play.Run(Drag("Direction" + d, "Spot" + d).Append("wait 1").ToArray());
        play.Run("wait 3");
        Assert.True(view.tools[2].Complete);

        // 4. Hammer: the popup; hovering fades the stones one after another; the last is the pointer.
        play.Run("tap HammerTool", "wait 1", "down Hammer", "move Stone1", "wait 4");
        var popupProgress = Play.Find("HammerGamePopup(Clone)").GetComponentInChildren<ProgressIndicator>();
        // Four seconds over Stone1 put the popup's progress between 0.3 and 0.5, fade Stone1 out
        // and start fading Stone2.
        Assert.True(popupProgress.value > 0.3f && popupProgress.value < 0.5f, "hammer progress " + popupProgress.value);
        Assert.True(Play.Alpha("Stone1") <= 0);
        Assert.True(Play.Alpha("Stone2") < 1);
        play.Run("wait 7", "up", "wait 4");
        Assert.Null(Play.Find("HammerGamePopup(Clone)"));
        Assert.NotNull(Play.Find("Pointer"));
        Assert.True(view.tools[3].Complete);

        // 5. The magnet over the pointer until full; the pointer to the compass swings and settles.
        play.Run("down MagnetTool", "move MagnetTarget", "wait 7", "up", "wait 1");
        Assert.Equal(1, view.progress.value, 3);
        var pointer = Play.Find("Pointer").transform;
        play.Run(Drag("Pointer", "CompassPlace"));
        play.Run("wait 12");
        // The pointer settles at 270 degrees and the last tool is complete.
        Assert.Equal(270, pointer.rotation.eulerAngles.z, 1);
        Assert.True(view.tools[4].Complete);

        // The closing story, the level complete, the present, the map.
        play.TakeOutput();
        play.Run("tap BottomText", "wait 3", "tap OkBtn", "wait 3");
        Assert.Contains("scene: MapPage", play.Output);
        // Restarting reads prefs back, so level 5 must have been saved, not just held in memory.
        play.Restart();
        Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
    }

    [Fact]
    public void AMarkTouchedTwiceCountsOnceAndTheCircleCompletesOnlyWhenEveryMarkIsTouched()
    {
        using var play = new Play();
        Compasses compass = null;
        int completed = 0;
        Engine.Build(() =>
        {
            // The handle carries an anchor child, and under it the head at (-2,0) with a 0.2
            // radius collider; marks sit at (0,2), (2,0) and (0,-2), each under a Slot node.
            var handle = Scenes.Node("Handle", null, Vector3.zero, typeof(BoxCollider2D), typeof(CompassesHandle)).GetComponent<CompassesHandle>();
            handle.audioSource = Scenes.Node("Sound", null, Vector3.zero);
            var anchor = Scenes.Node("Anchor", handle.transform, Vector3.zero).transform;
            compass = Scenes.Node("Head", anchor, new Vector3(-2, 0), typeof(CircleCollider2D), typeof(Compasses)).GetComponent<Compasses>();
            compass.GetComponent<CircleCollider2D>().radius = 0.2f;
            compass.anchor = anchor;
            compass.tip = Scenes.Node("Tip", null, Vector3.zero).transform;
            compass.onComplete = new UnityEvent();
            compass.onComplete.AddListener(() => completed++);
            compass.colliders = new[] { new Vector3(0, 2), new Vector3(2, 0), new Vector3(0, -2) }
                .Select(p => Scenes.Node("Mark", Scenes.Node("Slot", null, p).transform, Vector3.zero, typeof(CircleCollider2D)).GetComponent<Collider2D>())
                .ToList();
        });
        // After moving to 0,2 twice, and to -2,0 and 2,0, one collider is left in the list and
        // onComplete has not fired.
        play.Run("wait 0.1", "down Handle", "move 0,2", "move -2,0", "move 0,2", "move 2,0", "wait 0.1");
        Assert.Single(compass.colliders);
        Assert.Equal(0, completed);
        // Reaching the last mark at 0,-2 empties the list and fires onComplete exactly once.
        play.Run("move 0,-2", "wait 0.1", "up");
        Assert.Empty(compass.colliders);
        Assert.Equal(1, completed);
    }
}
