/*
 * Builds the third level's scene and four popup prefabs. BuildLevel3 fills the game view: stories
 * on the canvas; a hidden play area with the dish places, the cup with its slot and effects, the
 * match place and three candles; and, on the canvas, the lit match and five first-bar tools. Of
 * those tools, index 3 is a bottle dragged onto the cup and the others are buttons calling the
 * view's click methods. Each popup builder starts from PopupPanel, which gives a full-screen root
 * with a close button and a panel scaled by 0.01, so popup contents are laid out in pixels.
 * HitArea, ToggleBar and ClearSprite make the collider sprites, toggle rows and transparent
 * sprites these builders share.
 */
using System;
using Bone2D;
using Level3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Level3 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel3()
    {
        // The scene name and the four popup resource names are each mapped to their builder.
        SceneManager.Register("Level3", BuildLevel3);
        Resources.Register("MakeSaladPopup", BuildSaladPopup);
        Resources.Register("MakePastaPopup", BuildPastaPopup);
        Resources.Register("MakeSoupPopup", BuildSoupPopup);
        Resources.Register("MatchPopup", BuildMatchPopup);
    }

    /// <summary>
    /// The five tools in the first bar (salad, pasta and soup popups, the juice bottle, the match
    /// popup), the stories and the play area that slides in: the dishes' places, the cup, the
    /// candles and the lit match that lights them.
    /// </summary>
    static void BuildLevel3()
    {
        var (_, ui, view) = LevelPage<LevelPageManager, GameUIController, GameViewController>();
        var canvas = ui.transform;
        view.startStory = Story<LevelStartStory>("StartStory", view, canvas);
        view.startStory.lv3_1 = Bones("lv3_1", view.startStory.transform, Vector3.zero);
        view.finishStory = Story<LevelFinishStory>("FinishStory", view, canvas);
        view.finishStory.lv3_2 = Bones("lv3_2", view.finishStory.transform, Vector3.zero);

        // The play area slides 7.6 to the left when the story ends.
        view.gaming = Node("Gaming", view.transform, Vector3.zero).transform;
        view.gaming.gameObject.SetActive(false);
        // Dish places at x 6.1, 8.1 and 10.1; after the 7.6 slide they come to -1.5, 0.5 and 2.5.
        view.saladParent = Node("SaladPlace", view.gaming, new Vector3(6.1f, -2)).transform;
        view.pastaParent = Node("PastaPlace", view.gaming, new Vector3(8.1f, -2)).transform;
        view.soupParent = Node("SoupPlace", view.gaming, new Vector3(10.1f, -2)).transform;
        // The cup at x 7.6 comes to 0 after the slide. Its 1 by 1 box is the bottle's target, and
        // it carries an Armature for cupArmature.
        var cup = HitArea("Cup", view.gaming, new Vector3(7.6f, 1), new Vector2(1, 1), typeof(Armature));
        view.cupArmature = cup.GetComponent<Armature>();
        // The BottleAfter slot hangs under the cup.
        view.bottleAfterSlot = Node("BottleAfter", cup.transform, Vector3.zero).AddComponent<Slot>();
        view.juiceParticle = Particles("JuiceParticle", cup.transform, new Vector3(0, 0.5f));
        // Half a unit above the cup, hidden.
        view.pourwater = Node("PourWater", view.gaming, new Vector3(7.6f, 1.5f));
        view.pourwater.SetActive(false);
        // The match place at x 6.1 comes to -1.5 after the slide; the candles at 10.1 come to 2.5.
        view.matchParent = Node("MatchPlace", view.gaming, new Vector3(6.1f, 1.5f)).transform;
        // Children 0 to 2 are the flames; "CandleTip2" lights child 1.
        var candles = Node("Candles", view.gaming, new Vector3(10.1f, 1.5f)).transform;
        var tips = new Collider2D[3];
        var hints = new GameObject[3];
        // The flames are added first, so they are the candles' children 0 to 2. x = 0.8·(i - 1)
        // gives -0.8, 0 and 0.8.
        for (int i = 0; i < 3; i++)
        {
            Sprite("Flame" + (i + 1), candles, new Vector3(0.8f * (i - 1), 0.5f)).gameObject.SetActive(false);
        }
        for (int i = 0; i < 3; i++)
        {
            // Tips share the flames' x but sit at y 0, as children 3 to 5, each with a 0.5 by 0.5
            // box.
            tips[i] = HitArea("CandleTip" + (i + 1), candles, new Vector3(0.8f * (i - 1), 0), new Vector2(0.5f, 0.5f));
            // Each tip carries a hidden hint 0.3 above it.
            hints[i] = Sprite("MatchTip" + (i + 1), tips[i].transform, new Vector3(0, 0.3f)).gameObject;
            hints[i].SetActive(false);
        }
        view.matchTip1 = hints[0];
        view.matchTip2 = hints[1];
        view.matchTip3 = hints[2];
        // The lit match sits on the canvas, 40 by 160, and answers all three candle tips.
        view.matchTool = (RectTransform)DragTool("LitMatch", canvas, Vector2.zero, new Vector2(40, 160), view.OnMatchHover, tips).transform;
        view.matchTool.gameObject.SetActive(false);

        // The first bar: three popup buttons, the bottle dragged onto the cup, the match popup.
        var bar = canvas.Find("Left_Anchor/FirstBar");
        view.tools = new UIToolCompleteCheck[5];
        var clicks = new Action<Transform>[] { view.OnSaladClick, view.OnPastaClick, view.OnSoupClick, null, view.OnMatchClick };
        var names = new[] { "Salad", "Pasta", "Soup", "Bottle", "Matches" };
        for (int i = 0; i < 5; i++)
        {
            // y = 250 - 125·i gives 250, 125, 0, -125 and -250, top to bottom.
            var position = new Vector2(0, 250 - 125 * i);
            // click and tool are declared inside the loop body, so each listener captures its own
            // pair; a listener reading clicks[i] would see i as 5 after the loop.
            var click = clicks[i];
            // A null click marks the bottle, index 3, which is dragged onto the cup instead of
            // tapped.
            var tool = click == null
                ? DragTool(names[i], bar, position, new Vector2(100, 100), view.OnBottleHover, cup).transform
                : UI(names[i], bar, position, new Vector2(100, 100), typeof(Image), typeof(Button));
            if (click != null)
            {
                // Each button icon takes a sprite named after its tool.
                tool.GetComponent<Image>().sprite = new Sprite(names[i]);
                tool.GetComponent<Button>().onClick.AddListener(() => click(tool));
            }
            // Every tool, button or drag, gets a UIToolCompleteCheck, stored in bar order.
            view.tools[i] = tool.gameObject.AddComponent<UIToolCompleteCheck>();
        }
        // The bottle's armature goes on tools[3] and holds the bottle, cork and juice slots.
        var bottle = Bones("BottleArm", view.tools[3].transform, Vector3.zero).transform;
        view.bottleSlot = Node("BottleSlot", bottle, Vector3.zero).AddComponent<Slot>();
        view.corkSlot = Node("CorkSlot", bottle, Vector3.zero).AddComponent<Slot>();
        view.juiceSlot = Node("JuiceSlot", bottle, Vector3.zero).AddComponent<Slot>();

        // The bottle bar: choosing a bottle shows the second bar's close button, which confirms.
        canvas.Find("Left_Anchor/SecondBar/CloseBtn").GetComponent<Button>().onClick.AddListener(ui.HideSecondBar);
        // Three juice choices form the second bar's one icon group.
        ui.SecondIcons = new[] { Choices("BottleBar", canvas, "Juice", 3, view.OnBottleSelect) };
    }

    /// <summary>Knife onto the cucumber and the tomato, the pieces into the bowl, dressing, spoon.</summary>
    static GameObject BuildSaladPopup()
    {
        var (popup, panel) = PopupPanel<MakeSaladPopupController>("MakeSaladPopup");
        // The tools and vegetables start 768 to the right of their places and slide in; the bowl
        // starts 768 to the left.
        var bowl = HitArea("Bowl", panel, new Vector3(-868, -250), new Vector2(250, 150), typeof(DisplaySpriteFrames));
        // Three frames, for empty, cucumber and tomato.
        bowl.GetComponent<DisplaySpriteFrames>().frames = new[] { new Sprite("bowl_empty"), new Sprite("bowl_cuke"), new Sprite("bowl_tomato") };
        // The bowl starts hidden.
        bowl.gameObject.SetActive(false);
        popup.bowl = bowl.transform;
        // Two transparent salad layers inside the bowl.
        popup.salad1 = ClearSprite("Salad1", bowl.transform);
        popup.salad2 = ClearSprite("Salad2", bowl.transform);
        // Both vegetables start at (668, 0), 768 right of (-100, 0), and both target the bowl.
        var cuke = DragTool("Cuke", panel, new Vector2(668, 0), new Vector2(200, 80), popup.OnCukeHoverBowl, bowl);
        var tomato = DragTool("Tomato", panel, new Vector2(668, 0), new Vector2(120, 120), popup.OnTomatoHoverBowl, bowl);
        // The tomato starts hidden.
        tomato.gameObject.SetActive(false);
        popup.cuke = cuke.transform;
        popup.tomato = tomato.transform;
        // The pieces are dragged to the bowl only once they are cut.
        cuke.GetComponent<UGUIDrag>().enabled = false;
        tomato.GetComponent<UGUIDrag>().enabled = false;
        // Each cut area matches its vegetable's size and carries an Armature; the knife answers
        // both.
        var cukeCut = HitArea("cuke_cut", cuke.transform, Vector3.zero, new Vector2(200, 80), typeof(Armature));
        var tomatoCut = HitArea("tomato_cut", tomato.transform, Vector3.zero, new Vector2(120, 120), typeof(Armature));
        // By the same 768 offset, the knife comes to (200, 150), the dressing to (300, 0) and the
        // spoon to (300, -150).
        popup.toolKnife = DragTool("Knife", panel, new Vector2(968, 150), new Vector2(80, 200), popup.OnToolHover, cukeCut, tomatoCut).transform;
        popup.toolSalad = DragTool("Dressing", panel, new Vector2(1068, 0), new Vector2(80, 160), popup.OnSaladHoverBowl, bowl).transform;
        popup.toolSpoon = DragTool("Spoon", panel, new Vector2(1068, -150), new Vector2(60, 200), popup.OnSpoonHoverBowl, bowl).transform;
        // All three tools start hidden.
        foreach (var tool in new[] { popup.toolKnife, popup.toolSalad, popup.toolSpoon })
        {
            tool.gameObject.SetActive(false);
        }
        popup.handTip = UI("HandTip", panel, Vector2.zero, new Vector2(80, 80));
        popup.handTip.gameObject.SetActive(false);
        return popup.gameObject;
    }

    /// <summary>Oil, then sauce into the pot, the stove switch and its heat, a decoration, the plate.</summary>
    static GameObject BuildPastaPopup()
    {
        var (popup, panel) = PopupPanel<MakePastaPopup>("MakePastaPopup");
        // Cook is an 800 by 600 holder for the pot, the switch and the steam.
        popup.cook = UI("Cook", panel, Vector2.zero, new Vector2(800, 600));
        // The pot's child 0 is where the bottles pour.
        var pot = HitArea("Pot", popup.cook, new Vector3(-100, 0), new Vector2(300, 200));
        // Added before anything else on the pot, so it stays child 0.
        Node("PourPoint", pot.transform, new Vector3(50, 150));
        // Oil and sauce layers start transparent.
        popup.oilSpriteRenderer = ClearSprite("Oil", pot.transform);
        popup.sauceSpritreRenderer = ClearSprite("Sauce", pot.transform);
        // The noodles wait 800 to the right of the pot, hidden.
        popup.noodles = Sprite("Noodles", pot.transform, new Vector3(800, 0)).transform;
        popup.noodles.gameObject.SetActive(false);
        // Both bottles share (600, 150) and start hidden.
        popup.oilTool = PourBottle("OilBottle", panel, popup.OnOilHover, pot);
        popup.sauceTool = PourBottle("SauceBottle", panel, popup.OnSauceHover, pot);
        // The switch image, button and click tip all share (-100, -200).
        popup.switchImg = UI("SwitchImg", popup.cook, new Vector2(-100, -200), new Vector2(80, 80), typeof(Image));
        popup.switchBtn = (RectTransform)Button("SwitchBtn", popup.cook, new Vector2(-100, -200), popup.OnSwitchButtonClick).transform;
        popup.switchBtn.sizeDelta = new Vector2(100, 100);
        // The switch button starts hidden.
        popup.switchBtn.gameObject.SetActive(false);
        popup.handClickTip = UI("ClickTip", popup.cook, new Vector2(-100, -200), new Vector2(80, 80)).gameObject;
        popup.handClickTip.SetActive(false);
        // Steam rises 150 above the pot and starts hidden.
        popup.steamPtc = Particles("Steam", pot.transform, new Vector3(0, 150));
        popup.steamPtc.gameObject.SetActive(false);
        popup.progress = Progress(panel, new Vector2(0, 300), new Vector2(400, 40));

        // The bottom bar sits 800 to the right at y -380, hidden.
        popup.bottomUI = UI("BottomUI", panel, new Vector2(800, -380), new Vector2(900, 150));
        popup.bottomUI.gameObject.SetActive(false);
        popup.secondContent = UI("SecondContent", popup.bottomUI, Vector2.zero, new Vector2(900, 150));
        // Decoration_1 to Decoration_3 sit at x -150, 0 and 150. Each toggle calls
        // DecarationSelect on every change, on or off, since the new value is ignored.
        popup.decarationGroup = ToggleBar("DecorationBar", panel, "Decoration_", 3, new Vector2(150, 0), toggle =>
        {
            toggle.onValueChanged.AddListener(on => popup.DecarationSelect(toggle.gameObject));
        });
        popup.decarationGroup.gameObject.SetActive(false);
        // CloseBtn was added by PopupPanel; its two frames are close and done.
        popup.closeBtn = (RectTransform)popup.transform.Find("CloseBtn");
        popup.closeBtn.gameObject.AddComponent<DisplaySpriteFrames>().frames = new[] { new Sprite("close"), new Sprite("done") };

        // The plate waits 800 to the right, hidden.
        popup.plate = Sprite("Plate", panel, new Vector3(800, 0)).transform;
        popup.plate.gameObject.SetActive(false);
        popup.pasta = Sprite("Pasta", popup.plate, Vector3.zero).transform;
        // The decoration under the pasta has three frames.
        popup.decorationFrames = Sprite("Decoration", popup.pasta, Vector3.zero).gameObject.AddComponent<DisplaySpriteFrames>();
        popup.decorationFrames.frames = new[] { new Sprite("decoration1"), new Sprite("decoration2"), new Sprite("decoration3") };
        return popup.gameObject;
    }

    /// <summary>An oil or sauce bottle that slides in from the right; child 0 is its pouring top.</summary>
    static RectTransform PourBottle(string name, Transform panel, UnityAction<CollisionTriggerTool> onHover, Collider2D pot)
    {
        // Every bottle is built at (600, 150), 80 by 200, with the pot as its only target.
        var bottle = (RectTransform)DragTool(name, panel, new Vector2(600, 150), new Vector2(80, 200), onHover, pot).transform;
        // The top sits 100 above the bottle's origin.
        Bones(name + "Top", bottle, new Vector3(0, 100));
        bottle.gameObject.SetActive(false);
        return bottle;
    }

    /// <summary>Three vegetables, three heat steps, the switch and its heat, four spoonfuls.</summary>
    static GameObject BuildSoupPopup()
    {
        var (popup, panel) = PopupPanel<MakeSoupPopup>("MakeSoupPopup");
        // The heat buttons are sprites that take taps through their colliders, so the popup's
        // full-screen image lets touches through.
        popup.GetComponent<Image>().raycastTarget = false;
        // The pan sits at (0, 100), 300 by 200.
        var pan = HitArea("pan", panel, new Vector3(0, 100), new Vector2(300, 200));
        // Soup and StyleRef start transparent, while SoupHalf is visible.
        popup.soup = ClearSprite("Soup", pan.transform);
        popup.souphalf = Sprite("SoupHalf", pan.transform, Vector3.zero);
        popup.styleRef = ClearSprite("StyleRef", pan.transform);

        popup.bottomUI = UI("BottomUI", panel, new Vector2(0, -380), new Vector2(900, 150));
        popup.content = UI("VegContent", popup.bottomUI, Vector2.zero, new Vector2(900, 150));
        // Veg1 to Veg3; each toggle passes its own transform to OnVegSelect on every change, on or
        // off.
        popup.vegIcon = ToggleBar("VegBar", popup.content, "Veg", 3, new Vector2(150, 0), toggle =>
        {
            toggle.onValueChanged.AddListener(on => popup.OnVegSelect(toggle.transform));
        });

        // The three arrays are aligned by index: AddBtn calls OnAddButtonClick, ReduceBtn calls
        // OnReduceButtonClick and SwitchBtn calls OnSwitchButtonClick. They sit at x 400 and y 50,
        // -50 and -150.
        var touches = new SpriteTouch[3];
        var calls = new UnityAction[] { popup.OnAddButtonClick, popup.OnReduceButtonClick, popup.OnSwitchButtonClick };
        var names = new[] { "AddBtn", "ReduceBtn", "SwitchBtn" };
        for (int i = 0; i < 3; i++)
        {
            touches[i] = HitArea(names[i], panel, new Vector3(400, 50 - 100 * i), new Vector2(80, 80), typeof(SpriteTouch)).GetComponent<SpriteTouch>();
            touches[i].onTouch.AddListener(calls[i]);
            // Each touch starts disabled.
            touches[i].enabled = false;
        }
        popup.addBtn = touches[0];
        popup.reduceBtn = touches[1];
        popup.switchBtn = touches[2];
        popup.offSprite = new Sprite("heat_off");
        popup.onSprite = new Sprite("heat_on");
        popup.states = new Image[3];
        // Heat1 to Heat3 sit at x 300, 350 and 400, y 250. All start on the off sprite and take no
        // raycasts.
        for (int i = 0; i < 3; i++)
        {
            popup.states[i] = UI("Heat" + (i + 1), panel, new Vector2(300 + 50 * i, 250), new Vector2(40, 40), typeof(Image)).GetComponent<Image>();
            popup.states[i].sprite = popup.offSprite;
            popup.states[i].raycastTarget = false;
        }
        popup.clickTip = UI("ClickTip", panel, Vector2.zero, new Vector2(80, 80));
        popup.clickTip.gameObject.SetActive(false);
        // Steam here is a bare ParticleSystem node, kept as a GameObject, 150 above the pan and
        // hidden.
        popup.steamPtc = Node("Steam", pan.transform, new Vector3(0, 150), typeof(ParticleSystem));
        popup.steamPtc.SetActive(false);
        popup.progress = Progress(panel, new Vector2(0, 300), new Vector2(400, 40));

        // The plate starts 800 to the left at y -250, hidden.
        popup.plate = HitArea("plate", panel, new Vector3(-800, -250), new Vector2(300, 150)).transform;
        popup.plate.gameObject.SetActive(false);
        popup.plateSoup = Sprite("PlateSoup", popup.plate, Vector3.zero);
        // The plate's soup starts scaled to zero.
        popup.plateSoup.transform.localScale = Vector3.zero;
        // The ladle has two targets, the pan and the plate, so one hover method receives both.
        popup.sponTool = (RectTransform)DragTool("Ladle", panel, new Vector2(600, 0), new Vector2(60, 200), popup.OnSponHover, pan, popup.plate.GetComponent<Collider2D>()).transform;
        popup.sponTool.gameObject.SetActive(false);
        // Fill sits 80 below the ladle's origin and starts hidden.
        popup.fill = Sprite("Fill", popup.sponTool, new Vector3(0, -80)).gameObject;
        popup.fill.SetActive(false);
        return popup.gameObject;
    }

    /// <summary>The match rubbed on its box until it lights; child 0 is its flame, child 2 its hint.</summary>
    static GameObject BuildMatchPopup()
    {
        var (popup, panel) = PopupPanel<MatchPopup>("MatchPopup");
        // The matchbox at (200, 0), 200 by 100, is the match's only target.
        var box = HitArea("Matchbox", panel, new Vector3(200, 0), new Vector2(200, 100));
        var match = DragTool("Match", panel, new Vector2(-250, -100), new Vector2(40, 160), popup.OnMatchHover, box).transform;
        // Fire, Head and Hint are added in this order; Fire starts hidden.
        Sprite("Fire", match, new Vector3(0, 90)).gameObject.SetActive(false);
        Sprite("Head", match, new Vector3(0, 70));
        Sprite("Hint", match, new Vector3(50, 0));
        popup.match = match;
        return popup.gameObject;
    }

    /// <summary>A popup prefab: a full-screen root holding T with its close button, and a panel laid out in pixels.</summary>
    static (T popup, Transform panel) PopupPanel<T>(string name) where T : BasePopUp
    {
        var popup = FullScreen<T>(name);
        // Placed in root units at (4.2, 4.2), outside the scaled panel; a tap calls the popup's
        // Close.
        Button("CloseBtn", popup.transform, new Vector2(4.2f, 4.2f), popup.Close);
        var panel = Node("Panel", popup.transform, Vector3.zero).transform;
        // 0.01 turns pixel values into world units, so (-100, 0) on the panel lies 1 unit left.
        panel.localScale = Vector3.one * 0.01f;
        return (popup, panel);
    }

    /// <summary>A placeholder sprite with a box collider of the given size, in its parent's units.</summary>
    static BoxCollider2D HitArea(string name, Transform parent, Vector3 position, Vector2 size, params Type[] components)
    {
        // The box size is in the sprite's local units, which are pixels under a 0.01 panel.
        var box = Sprite(name, parent, position).gameObject.AddComponent<BoxCollider2D>();
        box.size = size;
        foreach (var type in components)
        {
            // Extra components are added after the collider, in the order given.
            box.gameObject.AddComponent(type);
        }
        return box;
    }

    /// <summary>A bar of toggles prefix1, prefix2, … (each with an icon as child 0), step apart.</summary>
    static RectTransform ToggleBar(string name, Transform parent, string prefix, int count, Vector2 step, Action<Toggle> wire)
    {
        // For step (150, 0) and count 3, the bar is 600 by 150.
        var bar = UI(name, parent, Vector2.zero, new Vector2(150 + Math.Abs(step.x) * count, 150 + Math.Abs(step.y) * count));
        for (int i = 0; i < count; i++)
        {
            // step·(i - (count - 1)/2) centres the row: count 3 gives -150, 0 and 150, and count 2
            // gives -75 and 75.
            var toggle = UI(prefix + (i + 1), bar, step * (i - (count - 1) / 2f), new Vector2(100, 100), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            // The icon's sprite takes the toggle's own name.
            UI("Icon", toggle.transform, Vector2.zero, new Vector2(80, 80), typeof(Image)).GetComponent<Image>().sprite = new Sprite(toggle.name);
            // The caller hooks each toggle after its icon exists.
            wire(toggle);
        }
        return bar;
    }

    /// <summary>A transparent placeholder sprite (it fades in, or is copied and shown, later).</summary>
    static SpriteRenderer ClearSprite(string name, Transform parent)
    {
        var sprite = Sprite(name, parent, Vector3.zero);
        // Zero alpha keeps the sprite invisible while it stays active.
        sprite.color = new Color(1, 1, 1, 0);
        return sprite;
    }
}
