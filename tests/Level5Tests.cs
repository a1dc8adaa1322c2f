using System;
using System.Globalization;
using System.Linq;
using Bone2D;
using UnityEngine;
using Xunit;

/// <summary>Level 5, the bubble run, played through the host.</summary>
public class Level5Tests
{
    static Level5.GameViewController View => Level5.LevelPageManager.Instance.gameViewController;

    /// <summary>Runs the game a tenth of a second at a time until done holds (at most 30 s).</summary>
    static void WaitUntil(Play play, Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++) play.Run("wait 0.1");
        Assert.True(done());
    }

    static void CountsDown(Play play)
    {
        foreach (var digit in new[] { "3", "2", "1" }) WaitUntil(play, () => Play.Find(digit) != null);
        WaitUntil(play, () => Play.Find("StartPanel") == null);
        Assert.True(Play.Find("Player").GetComponent<PlayerController>().gameIsRun);
    }

    static string At(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.x, p.y);

    [Fact]
    public void TheBubbleRunIsLostContinuedRestartedAndWon()
    {
        using var play = new Play();
        UnlockManager.instance.SetMapLevel(5);
        play.Restart();
        play.Run("wait 2", "tap L5", "wait 7");
        play.Tell(5, 0.3f);
        play.Run("wait 1");
        Assert.NotNull(Play.Find("FadeMask"));
        CountsDown(play);
        play.TakeOutput();

        // The bubble follows the drag; an axis out of bounds keeps its place while the other moves.
        var bubble = Play.Find("Player").transform;
        play.Run("down Player", "move 0.2,-1");
        Assert.Equal(new Vector3(0.2f, -1), bubble.position);
        play.Run("move 3,0");
        Assert.Equal(new Vector3(0.2f, 0), bubble.position);
        play.Run("move 0.1,5", "up");
        Assert.Equal(new Vector3(0.1f, 0), bubble.position);

        // Its life drains: the warning first, then it bursts and the lose panel opens.
        var paopao = bubble.GetComponent<Armature>();
        WaitUntil(play, () => paopao.currentAnimation == "anim3");
        Assert.DoesNotContain("LV5/broken", play.Output);
        WaitUntil(play, () => Play.Find("LosePanel") != null);
        Assert.Contains("sound: Sounds/LV5/broken", play.TakeOutput());

        // Restart: the run is reset and counts down again.
        play.Run("wait 1.5", "tap RestartBtn");
        CountsDown(play);
        Assert.Equal(new Vector3(0, -2), bubble.position);

        // An enemy ends the run at once; Continue clears the enemies near the bubble.
        var enemy = View.mover.Cast<Transform>().First(t => t.tag == "Enemy" && t.position.y > -2 && t.position.y < 4);
        play.Run("down Player", "move " + At(enemy.position), "up", "wait 1.5");
        Assert.NotNull(Play.Find("LosePanel"));
        Assert.DoesNotContain("LV5/broken", play.Output);
        play.Run("wait 0.5", "tap ContinueBtn", "wait 1.3");
        Assert.DoesNotContain(View.mover.Cast<Transform>(), t => t.tag == "Enemy" && Vector2.Distance(t.position, bubble.position) < 2);

        // Up in the middle lane the lights keep it alive until it passes the distance; then it
        // floats up to the victory, untouched by an enemy on its way.
        play.Run("down Player", "move 0,3.8", "up");
        WaitUntil(play, () => bubble.position.y > 3.8f);
        var onThePath = View.BuildObj(View.enemys[0].gameObject);
        onThePath.SetParent(View.mover);
        onThePath.position = new Vector3(0, 6.5f);
        WaitUntil(play, () => Play.Find("VictoryPanel") != null);
        Assert.Null(Play.Find("LosePanel"));
        Assert.Contains("sound: Sounds/LV5/light", play.Output);
        Assert.DoesNotContain("LV5/broken", play.Output);
        Assert.Equal(8.3f, bubble.position.y, 3);
        // The enemies passed after the Continue went back to the pool as new ones came.
        Assert.DoesNotContain(View.mover.Cast<Transform>(), t => t.tag == "Enemy" && t.position.y < -20);
        Assert.Equal("anim1", Play.Find("star").GetComponent<Armature>().currentAnimation);
        play.Run("wait 1.5", "tap VictoryBtn");

        WaitUntil(play, () => Play.Find("BottomText") != null);
        Assert.Null(Play.Find("Gaming"));
        for (int i = 0; i < 6; i++) play.Run("wait 2.5", "tap BottomText");
        WaitUntil(play, () => Play.Find("PresentPopup(Clone)") != null);
        Assert.Contains("MapLevel\t6", System.IO.File.ReadAllText(play.PrefsPath));
    }

    [Fact]
    public void ThePoolHandsBackRecycledStagesAndEnemiesBeforeMakingNewOnes()
    {
        using var play = new Play();
        Loading.Create("Level5", 0);
        play.Run("wait 0.5");
        foreach (var prefab in View.stages.Concat(View.enemys))
        {
            var built = View.BuildObj(prefab.gameObject);
            View.DestroyObj(built.gameObject);
            Assert.False(built.gameObject.activeInHierarchy);
            Assert.Same(built, View.BuildObj(prefab.gameObject));
            Assert.NotSame(built, View.BuildObj(prefab.gameObject));
        }
    }
}
