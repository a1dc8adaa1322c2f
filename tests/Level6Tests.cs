/*
 * Plays level 6's finish page and the presents that follow a level, driving the game only through
 * `Play` commands and checking the printed log, object texts and saved counts. Each test owns one
 * `Play`, and `TakeOutput` empties the log, so each check sees only what was printed since the
 * last take.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The finish page and the presents after a level, played through the host.</summary>
public class Level6Tests
{
    static string TextOf(string name) => Play.Find(name).GetComponent<Text>().text;

    /// <summary>A fresh start of the host on the map with level 6 reached and current.</summary>
    static Play OnLevel6Map()
    {
        var play = new Play();
        UnlockManager.instance.SetMapLevel(6);
        UnlockManager.currentLv = 6;
        UnlockManager.instance.SaveCurrentlv();
        // Restart comes after the saves so the new host starts from the same prefs file with level
        // 6 already reached and current.
        play.Restart();
        return play;
    }

    [Fact]
    public void TheFinishPageTellsItsStoryAndTeaserThenGoesBackToTheMap()
    {
        using var play = OnLevel6Map();
        play.Run("wait 2", "tap L6", "wait 3");
        Assert.Contains("scene: Level6", play.TakeOutput());
        Assert.Equal("Level 6 ending story, line 1.", TextOf("Line"));
        play.Run("tap BottomText", "wait 1");
        Assert.Equal("Level 6 ending story, line 2.", TextOf("Line"));
        play.Run("tap SkipBtn", "wait 0.5");
        Assert.Null(Play.Find("BottomText"));
        Assert.Null(Play.Find("SkipBtn"));

        play.Run("tap NextBtn", "wait 16.6");
        Assert.Equal("More Mermaid Secrets will be revealed. stay tuned for our next app！", TextOf("NextText"));
        // Five steps of 768 give -3840: after 16.6 seconds the teaser display is expected to sit
        // that far left, compared to one decimal place.
        Assert.Equal(-768f * 5, ((RectTransform)Play.Find("NextDisplay").transform).anchoredPosition.x, 1);
        play.Run("wait 3");
        var output = play.TakeOutput().Replace("\r", "");
        var sounds = output.Split('\n').Where(l => l.StartsWith("sound: Sounds/LV6/next"));
        // Exactly six teaser sounds, next0 to next5, in that order.
        Assert.Equal(Enumerable.Range(0, 6).Select(i => "sound: Sounds/LV6/next" + i), sounds);
        Assert.Contains("ad: Interstitial\nscene: MapPage", output);
        // The first full play-through counts one completed level; the skipped run below raises it
        // to 2, so skipping still counts.
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());

        // The teaser's skip button ends it at once: no further line, no ad, the sounds stop, the map loads.
        play.Run("wait 2", "tap L6", "wait 3", "tap SkipBtn", "wait 0.5", "tap NextBtn", "wait 2.5");
        // Drops the replay's log so the checks below cover only what follows the skip tap.
        play.TakeOutput();
        play.Run("tap SkipNextBtn", "wait 1.2");
        Assert.DoesNotContain("LV6/next", play.Output);
        Assert.DoesNotContain("ad: Interstitial", play.Output);
        Assert.Contains("scene: MapPage", play.TakeOutput());
        Assert.DoesNotContain(Play.Find("Managers").GetComponents<AudioSource>(), s => s.isPlaying);
        Assert.Equal(2, UnlockManager.instance.GetLvCompleteCount());
    }

    /// <summary>Level 1's page at its end; returns the present shown, if any.</summary>
    static string CompleteALevel(Play play)
    {
        Loading.Create("Level1", 0);
        play.Run("wait 1");
        // Completes the level directly instead of playing it.
        Level1.LevelPageManager.Instance.SetLevelComplete();
        play.Run("wait 3");
        var popup = Play.Find("PresentPopup(Clone)");
        // `Single` throws unless exactly one present is active.
        return popup == null ? null : popup.GetComponent<PresentPopupController>().presents.Single(p => p.activeSelf).name;
    }

    [Fact]
    public void APresentFollowsEachLevelUntilAllFiveAreGivenOrSomethingIsBought()
    {
        using var play = new Play();
        for (int i = 1; i <= 5; i++)
        {
            Assert.Equal("Present" + i, CompleteALevel(play));
            play.TakeOutput();
            play.Run("tap OkBtn", "wait 2");
            Assert.Contains("scene: MapPage", play.TakeOutput());
        }
        // A sixth completion, after all five presents are given, shows no popup.
        Assert.Null(CompleteALevel(play));
        Assert.Contains("scene: MapPage", play.TakeOutput());

        // With the given-presents count reset to 0, only the purchase can explain why no present
        // appears.
        PlayerPrefs.SetInt("PresentGot", 0);
        PluginManager.Instance.iapPlugin.SetPurchased(UnlockManager.AllContentProduct);
        Assert.Null(CompleteALevel(play));
        Assert.Contains("scene: MapPage", play.TakeOutput());
    }
}
