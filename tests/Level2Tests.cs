/*
 * Plays level 2 from the map through the Play host. OpenLevel2 raises the saved map level to 2 and
 * restarts, so that L2 can be tapped. The main test works through the tools in order: scissors cut
 * the net lines, soap and brush clean the dirt, needle and ointment treat the wounds, tweezers
 * take out the germs. The cookie feeding then counts one eighth per hit, and the finish story
 * unlocks map level 3. A second test checks that cookie taps are ignored while a cookie is in
 * flight and that a miss does not count.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 2, played through the host: the dolphin's tools and the cookie feeding.</summary>
public class Level2Tests
{
    static bool Done(string tool) => Play.Find(tool).GetComponent<UIToolCompleteCheck>().Complete;
    /// <summary>
    /// The progress value; eight hits fill it, so each hit adds 1/8.
    /// </summary>
    static float Fed => Play.Find("Progress").GetComponent<ProgressIndicator>().value;

    /// <summary>Level 2 opened from the map: its opening story shows its first line.</summary>
    static Play OpenLevel2()
    {
        var play = new Play();
        UnlockManager.instance.SetMapLevel(2);
        // Restart makes the game read back the level just saved, so the L2 button is open after
        // the reload.
        play.Restart();
        play.Run("wait 2", "tap L2", "wait 7");
        return play;
    }

    /// <summary>Picks a choice in the second bar once it is in and confirms it.</summary>
    static void Choose(Play play, string choice)
    {
        Assert.NotNull(Play.Find(choice));
        // Taps the choice, waits for it to register, and confirms with CloseBtn.
        play.Run("tap " + choice, "wait 0.3", "tap CloseBtn");
    }

    [Fact]
    public void TheDolphinIsFreedTreatedAndFedThenTheLevelIsComplete()
    {
        using var play = OpenLevel2();
        Assert.Equal("Level 2 opening story, line 1.", Play.Find("Line").GetComponent<Text>().text);
        play.Tell(3, 0.3f);
        play.Run("wait 4");

        // Net pieces drop by the lines cut: piece 1 on line 1, piece 4 on line 3, 2 and 3 on two.
        play.Drag("Scissors", 2, "Line_1");
        play.Run("wait 1");
        // A net piece counts as dropping once its alpha is below 1.
        Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(1, 4).Select(i => Play.Alpha("Net" + i) < 1));
        play.Drag("Scissors", 2, "Line_3");
        play.Run("wait 1");
        Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(1, 4).Select(i => Play.Alpha("Net" + i) < 1));
        play.Drag("Scissors", 2, "Line_2");
        play.Run("wait 3");
        // After the third line every piece is fully faded and the scissors tool is complete.
        Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(0, Play.Alpha("Net" + i)));
        Assert.True(Done("Scissors"));

        play.Drag("Soap", 1, "Dirt1", "Dirt2");
        play.Run("wait 1.5");
        play.Drag("Brush", 1, "Dirt1", "Dirt2");
        play.Run("wait 3");
        Assert.Equal(0, Play.Alpha("Dirt1") + Play.Alpha("Dirt2"));
        // Brushing removes every foam child as well as fading both dirts to zero.
        Assert.Equal(0, Play.Find("Foams").transform.childCount);
        Assert.True(Done("Soap"));

        play.Drag("Needle", 0.2f, "Wound1");
        play.Run("wait 3");
        play.Drag("Needle", 0.2f, "Wound2");
        play.Run("wait 3.5");
        // The suture on the second wound is fully visible once stitching ends.
        Assert.Equal(1, Play.Find("Wound2").transform.Find("Suture").GetComponent<SpriteRenderer>().color.a);
        foreach (var wound in new[] { "Wound1", "Wound2" })
        {
            play.Drag("Ointment", 0.2f, wound);
            play.Run("wait 3.5");
            Choose(play, "Style2");
            play.Run("wait 4");
            Assert.Null(Play.Find(wound));
        }
        // Style2 was chosen for both wounds, and the ointment frame shows index 2.
        Assert.Equal(2, Level2.LevelPageManager.Instance.gameViewController.ointmentFrame.displayIndex);
        Assert.True(Done("Needle"));

        play.Drag("Tweezers", 0.2f, "Germ1");
        play.Run("wait 3");
        Choose(play, "Clamp3");
        play.Run("wait 4");
        Assert.Null(Play.Find("Germ1"));
        play.Drag("Tweezers", 0.2f, "Germ2");
        play.Run("wait 0.5");
        // Half a second into the drag to Germ2 the clamp bar is absent, and within 5 s both the
        // germ and the plate are gone.
        Assert.Null(Play.Find("ClampBar"));
        play.Run("wait 5");
        Assert.Null(Play.Find("Germ2"));
        Assert.Null(Play.Find("Plate"));
        Assert.True(Done("Tweezers"));

        play.Run("tap Cookies", "wait 2");
        Assert.Equal(0, Fed);
        // Hits 1 to 7 each raise Fed by 1/8 (checked as Fed*8 to three places); the eighth closes
        // the cookie panel.
        for (int hit = 1; hit < 8; hit++)
        {
            play.Run("tap MouseCollider", "wait 2.5");
            Assert.Equal(hit, Fed * 8, 3);
        }
        play.Run("tap MouseCollider", "wait 2");
        Assert.Null(Play.Find("CookiePanel"));
        play.Run("wait 6");
        Assert.Equal("Level 2 finish story, line 1.", Play.Find("Line").GetComponent<Text>().text);
        Assert.Null(Play.Find("CookiesGame"));
        play.Tell(21, 0.3f);
        play.Run("wait 3");
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        play.TakeOutput();
        play.Run("tap OkBtn", "wait 4");
        // Output is cleared before OkBtn, so the map-scene line must come from that tap.
        Assert.Contains("scene: MapPage", play.Output);
    }

    [Fact]
    public void ACookieTapIsIgnoredInFlightAndAMissDoesNotCount()
    {
        using var play = OpenLevel2();
        play.Tell(3, 0.3f);
        play.Run("wait 4");
        // Enables the cookie tool directly, skipping the earlier tools.
        Play.Find("Cookies").GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
        play.Run("tap Cookies", "wait 2");
        var first = Play.Find("Cookie(Clone)");
        // Thrown away from the mouth; a tap toward the mouth while it flies changes nothing.
        play.Run("tap -4,4", "wait 0.1", "tap MouseCollider", "wait 1.5");
        // Uses the object's truthiness, so a destroyed first cookie makes this pass.
        Assert.False(first);
        var next = Play.Find("Cookie(Clone)");
        // A new cookie waits at y -3.5 and the miss left Fed at 0; the next hit counts 1/8.
        Assert.Equal(-3.5f, next.transform.position.y, 3);
        Assert.Equal(0, Fed);
        play.Run("tap MouseCollider", "wait 2");
        Assert.Equal(1 / 8f, Fed);
    }
}
