/*
 * Checks the map page's level markers, the sign, the unlock reveal and the rate popup. Each test
 * starts a fresh `Play` with its own prefs file and sets progress through `UnlockManager`, shared
 * data or the purchase plugin. It then reads marker scale, collider state and sprite names, and
 * looks for scene and ad lines in the printed log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start and the map page, played through the host.</summary>
public class MapPageTests
{
    /// <summary>
    /// A marker counts as tappable when its 2D collider is enabled.
    /// </summary>
    static bool Tappable(string marker) => Play.Find(marker).GetComponent<Collider2D>().enabled;
    static string SpriteOf(string marker) => Play.Find(marker).GetComponent<SpriteRenderer>().sprite.name;

    [Fact]
    public void MarkersPopInAndOnlyReachedLevelsAreTappable()
    {
        using var play = new Play();
        // Before any time passes the markers have zero scale; two seconds later all six reach 0.8,
        // checked to three decimals.
        Assert.Equal(Vector3.zero, Play.Find("L1").transform.localScale);
        play.Run("wait 2");
        Assert.All(Enumerable.Range(1, 6), i => Assert.Equal(0.8f, Play.Find("L" + i).transform.localScale.x, 3));
        Assert.True(Tappable("L1"));
        Assert.Equal("map_current", SpriteOf("L1"));
        // `Range(2, 5)` covers L2 to L6.
        Assert.All(Enumerable.Range(2, 5), i => Assert.False(Tappable("L" + i)));
        play.TakeOutput();
        play.Run("tap L2", "wait 3");
        // Tapping an unreached level loads no scene.
        Assert.DoesNotContain("scene:", play.TakeOutput());
    }

    [Fact]
    public void TappingAnotherLevelWalksTheSignAndLoadsItWithAnAd()
    {
        using var play = new Play();
        UnlockManager.instance.SetMapLevel(3);
        // Restart so the map is built with level 3 reached.
        play.Restart();
        play.Run("wait 2", "tap L3", "wait 1");
        var sign = Play.Find("Sign").transform.position;
        // One second in, the sign is between L1 and L3 and nothing has loaded yet; the load waits
        // for the walk.
        Assert.True(sign.x > -3 && sign.x < 1.5f, "the sign is on its way: " + sign);
        Assert.DoesNotContain("scene: Level3", play.Output);
        play.Run("wait 6");
        var output = play.TakeOutput();
        Assert.Contains("ad: Scene", output);
        Assert.Contains("scene: Level3", output);
        Assert.Equal(3, UnlockManager.currentLv);
        // The chosen level is set in memory and saved under "CurrentLv".
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentLv"));

        // Back on the map the sign stands on level 3; tapping it loads it at once.
        SceneLoad(play, "MapPage");
        Assert.Equal("map_current", SpriteOf("L3"));
        // 1.5 seconds is enough here because the sign has no walk to make.
        play.Run("wait 2", "tap L3", "wait 1.5");
        Assert.Contains("scene: Level3", play.TakeOutput());
    }

    static void SceneLoad(Play play, string scene)
    {
        // A delay of 0 and half a second of play give the page time to set itself up.
        Loading.Create(scene, 0);
        play.Run("wait 0.5");
    }

    [Fact]
    public void ProgressSurvivesARestartAndANewLevelIsRevealed()
    {
        using var play = new Play();
        play.Run("wait 1");
        // What a level page does on completion: the next map level and the unlock effect.
        BasePageManager.sharedData["UnlockedMap"] = 2;
        UnlockManager.instance.SetMapLevel(2);
        SceneLoad(play, "MapPage");
        Assert.False(Tappable("L2"));
        Assert.Equal("map_gray", SpriteOf("L2"));
        play.Run("wait 2");
        Assert.True(Tappable("L2"));
        Assert.Equal("map_unlocked", SpriteOf("L2"));
        Assert.True(Play.Find("TogetherParticle").GetComponent<ParticleSystem>().isPlaying);

        // After a restart L2 stays reached, but L3 does not.
        play.Restart();
        play.Run("wait 2");
        Assert.True(Tappable("L2"));
        Assert.False(Tappable("L3"));
    }

    [Fact]
    public void RatePopupOpensAfterEveryThirdCompletedLevelUntilRated()
    {
        using var play = new Play();
        for (int completed = 1; completed <= 3; completed++)
        {
            UnlockManager.instance.SaveLvCompleteCount();
            SceneLoad(play, "MapPage");
            // The popup appears at three completions but not at one or two.
            Assert.Equal(completed == 3, Play.Find("RateUsPopUp(Clone)") != null);
        }
        play.Run("wait 1", "tap LaterBtn", "wait 1");
        Assert.Null(Play.Find("RateUsPopUp(Clone)"));

        // Three more completions bring the count to six and the popup returns, which lets the Rate
        // button be tapped.
        for (int i = 0; i < 3; i++) UnlockManager.instance.SaveLvCompleteCount();
        SceneLoad(play, "MapPage");
        play.Run("wait 1", "tap RateBtn", "wait 1");
        Assert.Null(Play.Find("RateUsPopUp(Clone)"));
        Assert.True(UnlockManager.instance.GetRateused());

        for (int i = 0; i < 3; i++) UnlockManager.instance.SaveLvCompleteCount();
        SceneLoad(play, "MapPage");
        // After rating, a ninth completion shows no popup.
        Assert.Null(Play.Find("RateUsPopUp(Clone)"));
    }

    [Fact]
    public void OnlyAPurchaseUnlocksEveryLevel()
    {
        using var play = new Play();
        play.Run("wait 2");
        PluginManager.Instance.iapPlugin.Purchase(UnlockManager.FullVersionProduct);
        // Calling `Purchase` alone leaves L6 locked; only `SetPurchased` opens all six.
        Assert.False(Tappable("L6"));

        PluginManager.Instance.iapPlugin.SetPurchased(UnlockManager.FullVersionProduct);
        Assert.All(Enumerable.Range(1, 6), i => Assert.True(Tappable("L" + i)));
        // Twelve seconds lets the sign walk from L1 to L6 before the level loads.
        play.Run("tap L6", "wait 12");
        Assert.Contains("scene: Level6", play.Output);
    }
}
