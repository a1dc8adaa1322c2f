/*
 * Plays level 3 through the Play host, starting from a fresh prefs file that already opens level
 * 3. The main test works through salad, pasta, soup, matches and juice, checking each tool's
 * Complete flag by index and the look it leaves on its place, then confirms map level 4 is saved
 * and L4 is open. The tool index does not follow play order: matches are 4 and juice is 3. A
 * second test checks the soup rules: a vegetable counts once, the heat stops at zero, and only a
 * fresh dip from the pan pours onto the plate.
 */
using System;
using System.IO;
using System.Linq;
using Level3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 3 played through the host: salad, pasta, soup, juice and the match.</summary>
public class Level3Tests
{
    /// <summary>A game that taps level 3 on the map and reads its opening story through.</summary>
    static Play OnLevel3()
    {
        // A unique temp file per game, holding tab-separated key/value lines, so games do not
        // share saved progress.
        var prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        File.WriteAllText(prefs, "MapLevel\t3\nCurrentLv\t3\n");
        var play = new Play(prefs);
        play.Run("wait 2", "tap L3", "wait 3");
        play.Tell(6, 0.5f);
        play.Run("wait 4");
        return play;
    }

    static bool Done(int tool) => LevelPageManager.Instance.gameViewController.tools[tool].Complete;

    static Transform Child(string parent, string name) => Play.Find(parent).transform.Find(name);

    [Fact]
    public void Level3PlaysThroughItsFiveToolsAndUnlocksLevel4()
    {
        using var play = OnLevel3();
        Assert.Equal(-7.6f, Play.Find("Gaming").transform.position.x, 2);

        play.Run("tap Salad", "wait 3", "down Knife", "move cuke_cut", "up", "wait 2.5", "down Cuke", "move Bowl", "up", "wait 2.5",
            "down Knife", "move tomato_cut", "up", "wait 2.5", "down Tomato", "move Bowl", "up", "wait 2.5",
            "down Dressing", "move Bowl", "up", "wait 3", "down Spoon", "move Bowl", "up", "wait 7");
        Assert.Equal("bowl_tomato", Child("SaladPlace", "Bowl").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(Done(0));

        // Closed before it is finished, the pasta popup reports nothing back.
        play.Run("tap Pasta", "wait 3", "tap CloseBtn", "wait 1");
        Assert.Null(Play.Find("MakePastaPopup(Clone)"));
        Assert.Equal(0, Play.Find("PastaPlace").transform.childCount);
        play.Run("tap Pasta", "wait 3", "down OilBottle", "move Pot", "up", "wait 5", "down SauceBottle", "move Pot", "up", "wait 5",
            "tap SwitchBtn", "wait 8", "tap Decoration_2", "wait 1", "tap CloseBtn", "wait 4");
        Assert.Equal("decoration2", Child("PastaPlace", "Pasta/Decoration").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(Done(1));

        play.Run("tap Soup", "wait 3", "tap Veg1", "tap Veg2", "tap Veg3", "wait 1.5", "tap AddBtn", "tap AddBtn", "tap AddBtn",
            "tap SwitchBtn", "wait 6", "down Ladle", "move pan", "move plate", "move pan", "move plate", "move pan", "move plate",
            "move pan", "move plate", "up", "wait 3");
        // Four pan-to-plate trips at 22.5 each (see the second test) give a scale of 90.
        Assert.Equal(90, Child("SoupPlace", "plate/PlateSoup").localScale.x, 2);
        Assert.True(Done(2));

        // Once the candles are lit, the match tool takes no more taps.
        play.Run("tap Matches", "wait 2", "down Match", "move Matchbox", "wait 1", "up", "wait 4",
            "down LitMatch", "move CandleTip1", "move CandleTip2", "move CandleTip3", "up", "wait 2");
        Assert.All(new[] { "Flame1", "Flame2", "Flame3" }, flame => Assert.NotNull(Play.Find(flame)));
        play.Run("wait 4");
        Assert.True(Done(4));
        // With the candles lit and the tool complete, a further tap opens no match popup.
        play.Run("tap Matches", "wait 1");
        Assert.Null(Play.Find("MatchPopup(Clone)"));

        // Juice2 gives display index 1, and the bottle ends at local (0,-125).
        play.Run("down Bottle", "move Cup", "up", "wait 3", "tap Juice2", "wait 0.5", "tap CloseBtn", "wait 8");
        Assert.Equal(1, LevelPageManager.Instance.gameViewController.bottleSlot.displayIndex);
        Assert.Equal(new Vector3(0, -125), Play.Find("Bottle").transform.localPosition);
        Assert.True(Done(3));

        play.Run("wait 6");
        play.Tell(7, 0.5f);
        play.Run("wait 3", "tap OkBtn", "wait 3");
        Assert.Contains("scene: MapPage", play.Output);
        // The saved map level is 4 and the L4 collider is enabled.
        Assert.Equal(4, PlayerPrefs.GetInt("MapLevel"));
        Assert.True(Play.Find("L4").GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void SoupCountsAVegetableOnceStopsTheHeatAtZeroAndPoursOnlyAFreshDip()
    {
        using var play = OnLevel3();
        play.Run("tap Soup", "wait 3", "tap Veg1", "tap Veg1", "tap Veg2", "wait 1.5");
        var pan = Play.Find("pan").transform;
        // Veg1 tapped twice and Veg2 once make two StyleRef copies, and the bar stays up while
        // Veg3 is missing.
        Assert.Equal(2, pan.Cast<Transform>().Count(t => t.name == "StyleRef(Clone)"));
        Assert.NotNull(Play.Find("VegBar"));

        // The two reduces at zero keep the heat at zero, so the two adds light only two of the
        // three marks, and the switch stays disabled until the third add.
        play.Run("tap Veg3", "wait 1.5", "tap ReduceBtn", "tap ReduceBtn", "tap AddBtn", "tap AddBtn");
        var heat = Enumerable.Range(1, 3).Select(i => Play.Find("Heat" + i).GetComponent<Image>());
        Assert.Equal(new[] { "heat_on", "heat_on", "heat_off" }, heat.Select(h => h.sprite.name));
        Assert.False(Play.Find("SwitchBtn").GetComponent<SpriteTouch>().enabled);

        play.Run("tap AddBtn", "tap SwitchBtn", "wait 6", "down Ladle", "move plate", "wait 0.5");
        var plateSoup = Play.Find("PlateSoup").transform;
        // Moving the ladle to the plate before any dip pours nothing.
        Assert.Equal(0, plateSoup.localScale.x);
        // Going to the plate, away and back without a new dip adds only the one 22.5; another
        // pan-then-plate trip makes 45.
        play.Run("move pan", "move plate", "move 2,0", "move plate", "wait 0.5");
        Assert.Equal(22.5f, plateSoup.localScale.x, 2);
        play.Run("move pan", "move plate", "wait 0.5");
        Assert.Equal(45, plateSoup.localScale.x, 2);
    }
}
