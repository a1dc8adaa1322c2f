/*
 * Plays level 1 from the map through the Play host. OpenLevel1 taps L1, checks the typed tip, and
 * taps through the four opening story lines. The main test then works through five tools in order
 * with drags and taps, checking View.tools[i].Complete after each, then reads the eleven-line
 * finish story and checks the unlocked map level. A second test checks that a locked water colour
 * opens the purchase popup until the all-content product is marked purchased. The "wait" steps
 * give animations time to finish before each assert.
 */
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 1, with its herb popup, played through the host from the map.</summary>
public class Level1Tests
{
    /// <summary>
    /// Looked up on every use, so it is only valid once Level1 has loaded.
    /// </summary>
    static Level1.GameViewController View => Level1.LevelPageManager.Instance.gameViewController;
    static string Line => Play.Find("Line").GetComponent<Text>().text;

    /// <summary>Level 1 opened from the map: the typed tip, then the opening story tapped through.</summary>
    static Play OpenLevel1()
    {
        var play = new Play();
        // The tip is checked 3.5 s after the tap; the extra 2.5 s let the opening story show its
        // first line.
        play.Run("wait 2", "tap L1", "wait 3.5");
        Assert.Equal("3 Hours Ago", Play.Find("PreTipText").GetComponent<Text>().text);
        play.Run("wait 2.5");
        for (int i = 1; i <= 4; i++)
        {
            Assert.Equal($"Level 1 opening story, line {i}.", Line);
            play.Run("tap BottomText", "wait 0.5");
        }
        play.Run("wait 2");
        return play;
    }

    [Fact]
    public void Level1PlaysThroughFromTheMapAndUnlocksTheNextMapLevel()
    {
        using var play = OpenLevel1();
        var home = Play.Find("SprinkTool").transform.position;
        // A drag to the empty point 0,0 hits no dirt target, so the tool returns home, Dirt1 stays
        // fully opaque and no progress indicator appears.
        play.Drag("SprinkTool", 0, "0,0");
        play.Run("wait 1");
        Assert.Equal(home, Play.Find("SprinkTool").transform.position);
        Assert.Equal(1, Play.Alpha("Dirt1"));
        Assert.Null(Play.Find("Progress"));
        // Passing over all four dirt targets fades every dirt to zero and fills the progress to 1.
        play.Drag("SprinkTool", 2, "DirtTarget1", "DirtTarget2", "DirtTarget3", "DirtTarget4");
        Assert.All(new[] { 1, 2, 3, 4 }, i => Assert.True(Play.Alpha("Dirt" + i) <= 0));
        Assert.Equal(1, Play.Find("Progress").GetComponent<ProgressIndicator>().value);
        play.Run("wait 2.5");
        Assert.Equal(home, Play.Find("SprinkTool").transform.position);
        Assert.True(View.tools[0].Complete);

        play.Run("tap HerbTool", "wait 1.5");
        // Each of the three leaves is laid on the board and cut with the knife, which leaves a
        // matching herb in the bowl.
        for (int i = 1; i <= 3; i++)
        {
            play.Drag("HerbLeaf" + i, 0, "Board");
            play.Run("wait 1.5", "tap KnifeBtn", "wait 2.5");
            Assert.NotNull(Play.Find("BowlHerb" + i));
        }
        // After the long wait the herb popup is gone and the bowl sits at HerbDonePos.
        play.Run("wait 7.5");
        Assert.Null(Play.Find("HerbPopup(Clone)"));
        Assert.Equal(Play.Find("HerbDonePos").transform.position, Play.Find("Bowl").transform.position);
        Assert.True(View.tools[1].Complete);

        play.Drag("StickTool", 7, "GrindTarget");
        Assert.True(Play.Find("Grind").GetComponent<Slot>().color.a >= 1);
        play.Run("wait 4", "tap BowlBtn", "wait 7.5");
        Assert.True(View.tools[2].Complete);

        for (int i = 1; i <= 4; i++)
        {
            play.Drag("Wood" + i, 0, "LogTarget" + i);
            play.Run("wait 3.5");
        }
        play.Run("wait 2.5");
        Assert.NotNull(Play.Find("Fire"));
        Assert.True(View.tools[3].Complete);

        play.Drag("WaterTool", 0, "PotTarget");
        // Choosing Water2 gives displayIndex 1. In the second test Water4 gives 3, so the display
        // index is one below the toggle's number.
        play.Run("wait 3", "tap Water2", "wait 0.5", "tap CloseBtn", "wait 6");
        Assert.Equal(1, View.waterSlot.displayIndex);
        play.Drag("SpoonTool", 0, "SpoonTarget");
        play.Run("wait 10");
        play.Drag("MedicineTool", 0, "LegTarget");
        // The leg is pressed, dragged 2 units down and released; it is then removed and Eric
        // switches to anim2.
        play.Run("wait 6", "down Leg", "wait 0.2", "move 0,-2", "wait 1", "up");
        Assert.Null(Play.Find("Leg"));
        Assert.Equal("anim2", Play.Find("Eric").GetComponent<Armature>().currentAnimation);
        play.Run("wait 5");
        Assert.True(View.tools[4].Complete);

        for (int i = 1; i <= 11; i++)
        {
            Assert.Equal($"Level 1 finish story, line {i}.", Line);
            play.Run("tap BottomText", "wait " + (i == 4 ? 2.5 : i == 6 ? 1.5 : 0.5));
        }
        play.Run("wait 4");
        // Finishing raises the map level to 2 and the completed-level count to 1; after OkBtn the
        // L2 collider on the map is enabled.
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        play.Run("tap OkBtn", "wait 3");
        Assert.True(Play.Find("L2").GetComponent<Collider2D>().enabled);
        Assert.DoesNotContain("no active object", play.Output);
    }

    [Fact]
    public void LockedColoursOpenThePurchasePopupUntilAllContentIsBought()
    {
        using var play = OpenLevel1();
        // Opens the colour bar directly instead of going through the water tool.
        Level1.LevelPageManager.Instance.uiController.ShowSecondBar(0);
        play.Run("wait 2.5", "tap Water4", "wait 1");
        // Water4 is locked, so the tap leaves it off and opens the purchase popup instead.
        Assert.False(Play.Find("Water4").GetComponent<Toggle>().isOn);
        play.TakeOutput();
        play.Run("tap BuyBtn", "wait 0.5", "tap CloseBtn", "wait 1");
        Assert.Contains("purchase: all_content (unpaid)", play.TakeOutput());
        Assert.Null(Play.Find("IapPopUp(Clone)"));

        // With the product marked purchased, the same tap turns Water4 on and shows display index
        // 3 without a popup.
        PluginManager.Instance.iapPlugin.SetPurchased(UnlockManager.AllContentProduct);
        play.Run("tap Water4", "wait 0.5");
        Assert.True(Play.Find("Water4").GetComponent<Toggle>().isOn);
        Assert.Equal(3, View.waterSlot.displayIndex);
        Assert.Null(Play.Find("IapPopUp(Clone)"));
    }
}
