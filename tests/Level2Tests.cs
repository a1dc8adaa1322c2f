using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 2, played through the host (issue: the dolphin's tools and the cookie feeding).</summary>
public class Level2Tests
{
    static float Alpha(string name) => Play.Find(name).GetComponent<SpriteRenderer>().color.a;
    static bool Done(string tool) => Play.Find(tool).GetComponent<UIToolCompleteCheck>().Complete;
    static float Fed => Play.Find("Progress").GetComponent<ProgressIndicator>().value;

    /// <summary>Level 2 opened from the map: its opening story shows its first line.</summary>
    static Play OpenLevel2()
    {
        var play = new Play();
        UnlockManager.instance.SetMapLevel(2);
        play.Restart();
        play.Run("wait 2", "tap L2", "wait 7");
        return play;
    }

    static void Tell(Play play, int lines)
    {
        for (int i = 0; i < lines; i++)
        {
            play.Run("tap BottomText", "wait 0.3");
        }
    }

    /// <summary>Drags the tool over each target in turn, holding it there, then lets go.</summary>
    static void Drag(Play play, string tool, float hold, float after, params string[] targets)
    {
        play.Run("down " + tool);
        foreach (var target in targets)
        {
            play.Run("move " + target, "wait " + hold.ToString(CultureInfo.InvariantCulture));
        }
        play.Run("up", "wait " + after.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Picks a choice in the second bar once it is in and confirms it.</summary>
    static void Choose(Play play, string choice)
    {
        Assert.NotNull(Play.Find(choice));
        play.Run("tap " + choice, "wait 0.3", "tap CloseBtn");
    }

    [Fact]
    public void TheDolphinIsFreedTreatedAndFedThenTheLevelIsComplete()
    {
        using var play = OpenLevel2();
        Assert.Equal("Level 2 opening story, line 1.", Play.Find("Line").GetComponent<Text>().text);
        Tell(play, 3);
        play.Run("wait 4");

        // Net pieces drop by the lines cut: piece 1 on line 1, piece 4 on line 3, 2 and 3 on two.
        Drag(play, "Scissors", 2, 1, "Line_1");
        Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(1, 4).Select(i => Alpha("Net" + i) < 1));
        Drag(play, "Scissors", 2, 1, "Line_3");
        Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(1, 4).Select(i => Alpha("Net" + i) < 1));
        Drag(play, "Scissors", 2, 3, "Line_2");
        Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(0, Alpha("Net" + i)));
        Assert.True(Done("Scissors"));

        Drag(play, "Soap", 1, 1.5f, "Dirt1", "Dirt2");
        Drag(play, "Brush", 1, 3, "Dirt1", "Dirt2");
        Assert.Equal(0, Alpha("Dirt1") + Alpha("Dirt2"));
        Assert.Equal(0, Play.Find("Foams").transform.childCount);
        Assert.True(Done("Soap"));

        Drag(play, "Needle", 0.2f, 3, "Wound1");
        Drag(play, "Needle", 0.2f, 3.5f, "Wound2");
        Assert.Equal(1, Play.Find("Wound2").transform.Find("Suture").GetComponent<SpriteRenderer>().color.a);
        foreach (var wound in new[] { "Wound1", "Wound2" })
        {
            Drag(play, "Ointment", 0.2f, 3.5f, wound);
            Choose(play, "Style2");
            play.Run("wait 4");
            Assert.Null(Play.Find(wound));
        }
        Assert.Equal(2, Level2.LevelPageManager.Instance.gameViewController.ointmentFrame.displayIndex);
        Assert.True(Done("Needle"));

        Drag(play, "Tweezers", 0.2f, 3, "Germ1");
        Choose(play, "Clamp3");
        play.Run("wait 4");
        Assert.Null(Play.Find("Germ1"));
        Drag(play, "Tweezers", 0.2f, 0.5f, "Germ2");
        Assert.Null(Play.Find("ClampBar"));
        play.Run("wait 5");
        Assert.Null(Play.Find("Germ2"));
        Assert.Null(Play.Find("Plate"));
        Assert.True(Done("Tweezers"));

        play.Run("tap Cookies", "wait 2");
        Assert.Equal(0, Fed);
        for (int hit = 1; hit < 8; hit++)
        {
            play.Run("tap MouseCollider", "wait 2.5");
            Assert.Equal(hit, Fed * 8, 3);
        }
        play.Run("tap MouseCollider", "wait 2");
        Assert.Null(Play.Find("CookiePanel"));
        play.Run("wait 6");
        Assert.Equal("Level 2 finish story, line 1.", Play.Find("Line").GetComponent<Text>().text);
        Tell(play, 21);
        play.Run("wait 3");
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        play.TakeOutput();
        play.Run("tap OkBtn", "wait 4");
        Assert.Contains("scene: MapPage", play.Output);
    }

    [Fact]
    public void ACookieTapIsIgnoredInFlightAndAMissDoesNotCount()
    {
        using var play = OpenLevel2();
        Tell(play, 3);
        play.Run("wait 4");
        Play.Find("Cookies").GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
        play.Run("tap Cookies", "wait 2");
        var first = Play.Find("Cookie(Clone)");
        // Thrown away from the mouth; a tap toward the mouth while it flies changes nothing.
        play.Run("tap -4,4", "wait 0.1", "tap MouseCollider", "wait 1.5");
        Assert.False(first);
        var next = Play.Find("Cookie(Clone)");
        Assert.Equal(-3.5f, next.transform.position.y, 3);
        Assert.Equal(0, Fed);
        play.Run("tap MouseCollider", "wait 2");
        Assert.Equal(1 / 8f, Fed);
    }
}
