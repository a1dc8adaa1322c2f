/*
 * Checks the game's shared framework rules through the Play host: nested input-blocking layers,
 * progress saved to and read back from player prefs, story lines stepped by taps, a dragged tool
 * hovering over its target colliders, and a purchase popup opened from the map. Each test owns a
 * Play in a using block, so it is disposed when the test ends. Hand-built scenes go through Build,
 * and the tests then drive the host with scripted steps such as "tap", "move" and "wait". Results
 * are read from the host's text output ("scene:", "purchase:") and from objects found by name.
 */
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game's own framework rules that the jobs rest on.</summary>
public class FrameworkTests
{
    /// <summary>
    /// Runs the builder inside Engine.Build and hands back what it produced; go is only assigned
    /// inside the lambda, so the result is whatever build returned during that call.
    /// </summary>
    static GameObject Build(System.Func<GameObject> build)
    {
        GameObject go = null;
        Engine.Build(() => go = build());
        return go;
    }

    [Fact]
    public void NestedBlockLayersKeepInputBlockedUntilTheLastRemove()
    {
        using var play = new Play();
        play.Run("wait 2");
        BlockLayer.Show("BlockLayer2");
        BlockLayer.Show("BlockLayer2");
        // Two Show calls and one Remove leave one layer up, so the tap on L1 below must not load a
        // scene.
        BlockLayer.Remove();
        play.TakeOutput();
        play.Run("tap L1", "wait 2");
        Assert.DoesNotContain("scene:", play.TakeOutput());
        // The delayed Remove takes the last layer away, but the tap comes straight after it,
        // before the 0.5 s pass, so it is still blocked; only the tap after the next 2 s wait
        // loads Level1.
        BlockLayer.Remove(0.5f);
        play.Run("tap L1", "wait 2");
        Assert.DoesNotContain("scene:", play.TakeOutput());
        play.Run("tap L1", "wait 2");
        Assert.Contains("scene: Level1", play.TakeOutput());
    }

    [Fact]
    public void ProgressIsReadBackFromPlayerPrefsAndTheMapLevelOnlyRises()
    {
        using var play = new Play();
        UnlockManager.instance.SetMapLevel(4);
        // The lower value comes second, and 4 is expected after the restart, so SetMapLevel never
        // lowers the stored level.
        UnlockManager.instance.SetMapLevel(2);
        UnlockManager.currentLv = 3;
        UnlockManager.instance.SaveCurrentlv();
        // The static is reset to 1 after saving 3, so the expected 3 after Restart proves the
        // value is read back from prefs.
        UnlockManager.currentLv = 1;
        play.Restart();
        Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(3, UnlockManager.currentLv);
        Assert.False(UnlockManager.instance.GetUnlockFullVersion());
    }

    /// <summary>Level 1's opening story (four lines) on a bottom text, started; ended counts OnStoryEnd.</summary>
    static Level1.LevelStartStory StartStory(Play play, System.Action ended)
    {
        // Builds a canvas with a bottom text whose Text child is named "Line", plus a story node
        // holding an Armature child. The short wait lets the built objects start before
        // StartStory, and the 0.5 s wait lets the first line show. OnStoryEnd is subscribed after
        // StartStory, which works because the story only ends on later taps or SkipAll.
        var story = Build(() =>
        {
            var canvas = Scenes.Canvas("StoryCanvas");
            var bottom = Scenes.UI("BottomText", canvas, new Vector2(0, -400), new Vector2(800, 150), typeof(Image), typeof(StoryBottomText));
            bottom.GetComponent<StoryBottomText>().text = Scenes.UI("Line", bottom, Vector2.zero, Vector2.zero, typeof(Text)).GetComponent<Text>();
            var s = Scenes.Node("Story", null, Vector3.zero).AddComponent<Level1.LevelStartStory>();
            s.lv1_1 = Scenes.Node("lv1_1", s.transform, Vector3.zero).AddComponent<Armature>();
            s.bottomText = bottom.GetComponent<StoryBottomText>();
            return s.gameObject;
        }).GetComponent<Level1.LevelStartStory>();
        play.Run("wait 0.1");
        story.StartStory();
        story.OnStoryEnd += ended;
        play.Run("wait 0.5");
        return story;
    }

    [Fact]
    public void AStoryMovesOneLinePerTapAndFinishesAfterItsLastLineOrOnSkipAll()
    {
        using var play = new Play();
        int ended = 0;
        StartStory(play, () => ended++);
        var line = Play.Find("Line").GetComponent<Text>();
        for (int i = 1; i <= 4; i++)
        {
            Assert.Equal($"Level 1 opening story, line {i}.", line.text);
            Assert.Equal(0, ended);
            play.Run("tap BottomText", "wait 0.2");
        }
        Assert.Equal(1, ended);
        Assert.Null(Play.Find("BottomText"));
        Assert.Null(Play.Find("Story"));

        // The second story shares the counter, so SkipAll after one tap must take it from 1 to 2
        // at once and remove the bottom text.
        var story = StartStory(play, () => ended++);
        play.Run("tap BottomText", "wait 0.2");
        story.SkipAll();
        Assert.Equal(2, ended);
        Assert.Null(Play.Find("BottomText"));
    }

    [Fact]
    public void ADraggedToolHoversOnlyOverItsTargetsAndReportsTheLastRemoved()
    {
        using var play = new Play();
        var tool = Build(() =>
        {
            var canvas = Scenes.Canvas("ToolCanvas");
            // The tool sits on the canvas at (-300,300), 80 by 80. TargetA at x 0 and TargetB at x
            // 2 are added as targets; Other at x -2 is not.
            var t = Scenes.UI("Tool", canvas, new Vector2(-300, 300), new Vector2(80, 80), typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool)).GetComponent<CollisionTriggerTool>();
            foreach (var (name, x) in new[] { ("TargetA", 0f), ("TargetB", 2f), ("Other", -2f) })
            {
                var c = Scenes.Node(name, null, new Vector3(x, 0), typeof(BoxCollider2D)).GetComponent<Collider2D>();
                if (name != "Other") t.targetColliders.Add(c);
            }
            return t.gameObject;
        }).GetComponent<CollisionTriggerTool>();
        var hovered = new List<string>();
        bool allDone = false, back = false;
        // Each hover logs the collider's name and removes it; the callback passed to
        // RemoveCurrentCollider is expected to run only once the last target is gone.
        tool.onHover.AddListener(t =>
        {
            hovered.Add(t.currentCollider.name);
            t.RemoveCurrentCollider(() => allDone = true);
        });
        tool.drager.OnTweenOverAction += d => back = true;
        // Passing over Other and an empty point hovers nothing, since only registered targets
        // count.
        play.Run("wait 0.1", "down Tool", "move -1,1", "move Other", "wait 0.2");
        Assert.Empty(hovered);
        play.Run("move TargetA", "wait 0.2");
        Assert.Equal(new[] { "TargetA" }, hovered);
        Assert.False(allDone);
        // After TargetA is removed, the total stays 2 while the remaining count drops to 1.
        Assert.Equal(2, tool.totalColliderCount);
        Assert.Equal(1, tool.targetColliderCount);
        play.Run("move TargetB", "wait 0.2");
        Assert.Equal(new[] { "TargetA", "TargetB" }, hovered);
        Assert.True(allDone);
        // Releasing tweens the tool home. The asserted (-3,3) is the canvas position (-300,300)
        // scaled by 1/100.
        play.Run("up", "wait 1");
        Assert.True(back);
        Assert.Equal(new Vector3(-3, 3), tool.transform.position);
    }

    [Fact]
    public void APopupOpensFromItsPrefabAndCloseRemovesIt()
    {
        using var play = new Play();
        play.Run("wait 0.1");
        var opened = false;
        // Level1 is open, so its callback runs at once; Level6 is locked, so its callback never
        // runs (opened stays true) and the purchase popup opens instead.
        MapPageManager.Instance.ShowSceneLock("Level1", () => opened = true);
        Assert.True(opened);
        MapPageManager.Instance.ShowSceneLock("Level6", () => opened = false);
        Assert.True(opened);
        play.Run("wait 1");
        var popup = Play.Find("IapPopUp(Clone)");
        Assert.NotNull(popup);
        Assert.Equal(Vector3.one, popup.transform.localScale);
        play.TakeOutput();
        play.Run("tap BuyBtn", "wait 1");
        // The purchase is only logged as unpaid, so the popup stays open and the full version
        // stays locked; CloseBtn then removes the popup.
        Assert.Contains("purchase: full_version (unpaid)", play.TakeOutput());
        Assert.NotNull(Play.Find("IapPopUp(Clone)"));
        Assert.False(UnlockManager.instance.GetUnlockFullVersion());
        play.Run("tap CloseBtn", "wait 1");
        Assert.Null(Play.Find("IapPopUp(Clone)"));
    }
}
