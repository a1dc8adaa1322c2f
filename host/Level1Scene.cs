/*
 * Builds the first level's scene and its herb popup. RegisterLevel1 maps the Level1 scene name and
 * the HerbPopup resource name to their builders. BuildLevel1 takes the UI controller and game view
 * from LevelPage and fills the view's fields: the stories on the canvas, the world objects under
 * Gaming, and the canvas tools. Each drag tool gets the world colliders it works on and a hover
 * method of the view. BuildHerbPopup creates a full-screen HerbPopup whose panel is scaled to take
 * pixel positions. It fills the popup's three-element arrays in one loop, so the same index is set
 * up together in each.
 */
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Level1;

/// <summary>The Level1 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel1()
    {
        SceneManager.Register("Level1", BuildLevel1);
        Resources.Register("HerbPopup", BuildHerbPopup);
    }

    /// <summary>
    /// Level 1: the typed tip and the two stories (one bottom text), the game area (dirt, herb
    /// bowl, grinding, pot, fire and logs, bottle, Eric and his leg) and on the canvas the five
    /// tools of the first bar, the logs, the spoon, the medicine tool, the progress bar and the
    /// colour choices of the second bar.
    /// </summary>
    static void BuildLevel1()
    {
        // The page manager is not used here; ui's transform is the canvas that the bars and tips
        // are found under.
        var (_, ui, view) = LevelPage<LevelPageManager, GameUIController, GameViewController>();
        var canvas = ui.transform;
        // Transform.Find returns null if the canvas has no child at this path.
        var firstBar = canvas.Find("Left_Anchor/FirstBar");
        // Each tool is touchable only once the one before it is done (the first from the start).
        view.useToolInOrder = true;

        // A 1000 by 1000 image at the canvas centre, with its 600 by 100 text as a child.
        view.preTip = Hide(UI("PreTip", canvas, Vector2.zero, new Vector2(1000, 1000), typeof(Image))).GetComponent<Image>();
        view.preTipText = UI("PreTipText", view.preTip.transform, Vector2.zero, new Vector2(600, 100), typeof(Text)).GetComponent<Text>();
        view.typeAudio = Hide(Node("TypeAudio", view.transform, Vector3.zero).transform).gameObject;
        view.startStory = Story<LevelStartStory>("StartStory", view, canvas);
        view.startStory.lv1_1 = Bones("lv1_1", view.startStory.transform, Vector3.zero);
        var finish = view.finishStory = Story<LevelFinishStory>("FinishStory", view, canvas);
        // The finish story starts with its component disabled and scaled to zero, so it takes no
        // space on screen until something scales it up.
        finish.enabled = false;
        finish.transform.localScale = Vector3.zero;
        finish.lv1_2 = Bones("lv1_2", finish.transform, Vector3.zero);
        finish.lv1_3 = Bones("lv1_3", finish.transform, Vector3.zero);
        finish.paopao = Hide(Node("Paopao", finish.transform, Vector3.up).transform).gameObject;

        var gaming = view.gaming = Hide(Node("Gaming", view.transform, Vector3.zero).transform);
        view.pourwater = Hide(Node("PourWater", gaming, Vector3.zero).transform).gameObject;
        var dirt = new Collider2D[4];
        // Four dirt sprites at x = -1.5 + 1.5·i (-1.5, 0, 1.5 and 3), all at y 2.5. Their hit
        // boxes become the targets of the sprinkle tool.
        for (int i = 0; i < dirt.Length; i++)
        {
            dirt[i] = HitBox("DirtTarget" + (i + 1), Sprite("Dirt" + (i + 1), gaming, new Vector3(-1.5f + 1.5f * i, 2.5f)).transform, Vector3.zero);
        }
        view.herbBasket = Sprite("HerbBasket", gaming, new Vector3(3.5f, -3)).transform;
        view.herbDonePos = Node("HerbDonePos", gaming, new Vector3(-1.5f, -1)).transform;
        // The grind slot sits on HerbDonePos.
        var grind = Node("Grind", view.herbDonePos, Vector3.zero, typeof(Slot)).GetComponent<Slot>();
        // Zero alpha makes the slot invisible, while its hit box below is still the stick tool's
        // target.
        grind.color = new Color(1, 1, 1, 0);
        var grindTarget = HitBox("GrindTarget", grind.transform, Vector3.zero);
        // Both bowls sit on the same point as HerbDonePos, (-1.5, -1).
        view.bowl1 = Hide(Sprite("Bowl1", gaming, new Vector3(-1.5f, -1)).transform);
        view.bowl2 = Hide(Sprite("Bowl2", gaming, new Vector3(-1.5f, -1)).transform);
        view.bowlFall = Bones("BowlFall", view.bowl2, Vector3.zero);
        view.fallPos = Node("FallPos", gaming, new Vector3(-0.8f, 0.5f)).transform;
        view.fallParticle = Particles("FallParticle", view.fallPos, Vector3.zero);
        view.bowlButton = Hide(Button("BowlBtn", gaming, new Vector2(2, -3), view.OnBowlButtonClick).transform);
        view.clickTip = canvas.Find("HandClickTip");

        // The pot comes in from the right over the fire place; the water goes over it.
        view.boil = Hide(Bones("Pot", gaming, new Vector3(7, -0.5f)));
        var potTarget = HitBox("PotTarget", view.boil.transform, Vector3.zero);
        // WaterPos sits 0.8 above the pot's hit box and moves with the pot.
        Node("WaterPos", potTarget.transform, new Vector3(0, 0.8f));
        view.waterSlot = Node("WaterColour", view.boil.transform, Vector3.zero, typeof(Slot)).GetComponent<Slot>();
        // Colour1 to Colour5 under the water slot, one for each of the five colour choices built
        // below.
        for (int i = 1; i <= 5; i++)
        {
            Node("Colour" + i, view.waterSlot.transform, Vector3.zero);
        }
        view.waterParticle = Particles("WaterParticle", view.boil.transform, Vector3.up);
        view.mixParticle = Hide(Particles("MixParticle", view.boil.transform, Vector3.zero));

        // Four ghost logs at the fire place, each the target of one log of the canvas.
        view.fireGroup = Node("FireGroup", gaming, new Vector3(0, -2.5f)).transform;
        view.fire = Hide(Sprite("Fire", view.fireGroup, Vector3.zero).transform);
        view.woodMask = Hide(Sprite("WoodMask", gaming, new Vector3(0, -3.5f)).transform);
        view.woodTools = new Transform[4];
        view.woodTargetPos = new Transform[4];
        // Index i ties each canvas log to its own ghost target. The slots LogPos1 to LogPos4 run
        // at x -0.6, -0.2, 0.2 and 0.6.
        for (int i = 0; i < 4; i++)
        {
            var ghost = Sprite("Log" + (i + 1), view.fireGroup, new Vector3(0, -1));
            // Half alpha, so the ghost shows where the log goes.
            ghost.color = new Color(1, 1, 1, 0.5f);
            var target = HitBox("LogTarget" + (i + 1), ghost.transform, Vector3.zero);
            Node("Glow", target.transform, Vector3.zero);
            view.woodTargetPos[i] = Node("LogPos" + (i + 1), view.fireGroup, new Vector3(-0.6f + 0.4f * i, 0)).transform;
            // Each canvas log starts at (-200, -150), scaled to zero and hidden, and answers only
            // its own ghost's hit box.
            var wood = DragTool("Wood" + (i + 1), canvas, new Vector2(-200, -150), new Vector2(100, 100), view.OnWoodHover, target).transform;
            wood.localScale = Vector3.zero;
            view.woodTools[i] = Hide(wood);
        }

        view.bottle = Hide(Bones("Bottle", gaming, new Vector3(-7, -1.25f))).transform;
        // The spoon target is offset 0.16 to the right of the bottle's origin.
        var spoonTarget = HitBox("SpoonTarget", view.bottle, new Vector3(0.16f, 0));
        view.spoonTool = Hide((RectTransform)DragTool("SpoonTool", canvas, new Vector2(550, -100), new Vector2(100, 100), view.OnSpoonHover, spoonTarget).transform);
        Bones("Spoon", view.spoonTool, Vector3.zero);
        view.soonParticle = Particles("SpoonParticle", view.bottle, Vector3.up);

        // Eric comes in from the right; the medicine goes on his leg, which is then dragged down.
        view.eric = Hide(Bones("Eric", gaming, new Vector3(7, 0))).transform;
        var legTarget = HitBox("LegTarget", view.eric, new Vector3(0.8f, 0.5f));
        Node("MedicinePos", legTarget.transform, new Vector3(0, 0.5f));
        view.medicineWater = Hide(Node("MedicineWater", view.eric, Vector3.zero).transform).gameObject;
        view.medicineParticle = Hide(Particles("MedicineParticle", view.eric, Vector3.zero)).gameObject;
        // The leg gets a LegDrag and its own box collider, so it is dragged directly rather than
        // through a canvas tool.
        var leg = Sprite("Leg", view.eric, new Vector3(0, 0, -1)).gameObject.AddComponent<LegDrag>();
        leg.gameObject.AddComponent<BoxCollider2D>();
        Hide(Node("LegGlow", leg.transform, Vector3.zero).transform);
        // Two sprite masks under Eric are handed to the leg as weiba and leg.
        leg.weiba = Node("TailMask", view.eric, Vector3.zero, typeof(SpriteMask)).GetComponent<SpriteMask>();
        leg.leg = Node("LegMask", view.eric, Vector3.zero, typeof(SpriteMask)).GetComponent<SpriteMask>();
        leg.targetPosY = -1;
        // The event is created here before a listener is added; finishing the drag calls the
        // view's OnEricChangeComplete.
        leg.onComplete = new UnityEvent();
        leg.onComplete.AddListener(view.OnEricChangeComplete);
        view.legDrag = Hide(leg.transform);

        view.progress = Progress(canvas, new Vector2(0, 420), new Vector2(400, 40));

        // The stick gets three parts and the grind target; the water tool below targets the pot's
        // hit box.
        var stick = DragTool("StickTool", firstBar, new Vector2(0, 0), new Vector2(100, 100), view.OnStickHover, grindTarget);
        Parts(stick.transform, 3);
        var water = DragTool("WaterTool", firstBar, new Vector2(0, -300), new Vector2(100, 100), view.OnWaterHover, potTarget);
        Bones("Water", water.transform, Vector3.zero);
        var herb = Button("HerbTool", firstBar, new Vector2(0, 150), view.OnHerbClick);
        ((RectTransform)herb.transform).sizeDelta = new Vector2(100, 100);
        // Listed top to bottom of the bar: sprinkle at y 300, herb 150, stick 0, wood -150, water
        // -300. This list sets the order in which the tools open.
        view.tools = ToolsInOrder(
            DragTool("SprinkTool", firstBar, new Vector2(0, 300), new Vector2(100, 100), view.OnSprinkHover, dirt), herb, stick,
            UI("WoodTool", firstBar, new Vector2(0, -150), new Vector2(100, 100), typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool)), water);
        // The medicine tool shares the water tool's place at (0, -300) and starts hidden; its
        // target is Eric's leg.
        view.medicineTool = Hide(DragTool("MedicineTool", firstBar, new Vector2(0, -300), new Vector2(100, 100), view.OnMedicineToolHover, legTarget).transform);
        Bones("Medicine", view.medicineTool, Vector3.zero);

        // The colour choices: a choice shows the second bar's close button, which confirms; the
        // last two are locked behind all content.
        canvas.Find("Left_Anchor/SecondBar/CloseBtn").GetComponent<Button>().onClick.AddListener(ui.HideSecondBar);
        var colours = Choices("Colours", canvas, "Water", 5, view.OnWaterSelect);
        for (int i = 1; i <= 5; i++)
        {
            var choice = colours.GetChild(i - 1);
            var lockable = choice.gameObject.AddComponent<ToolIconButton>();
            // i > 3 locks choices 4 and 5; choices 1 to 3 are open.
            lockable.isLocked = i > 3;
            lockable.iapShopType = IapPopUp.IapShopType.All_Content;
            // A 40 by 40 lock icon at (30, -30) inside each choice.
            lockable.lockIcon = UI("Lock", choice, new Vector2(30, -30), new Vector2(40, 40), typeof(Image)).gameObject;
        }
        // The colour choices are the second bar's one icon group.
        ui.SecondIcons = new[] { colours };
    }

    /// <summary>
    /// The herb popup: three herbs to drag onto the board, the knife (sliding in on a pixel panel)
    /// and its button, the cut armature with three slots of three pieces, and the bowl that the
    /// pieces jump into and that leaves the popup as its target.
    /// </summary>
    static GameObject BuildHerbPopup()
    {
        var popup = FullScreen<HerbPopup>("HerbPopup");
        var root = popup.transform;
        var panel = UI("Panel", root, Vector2.zero, Vector2.zero);
        // At 0.01 scale, the panel's children are placed in pixels: the cut armature at (50, 0)
        // sits 0.5 units right of the root, while the root's own children take units directly.
        panel.localScale = Vector3.one * 0.01f;
        var board = HitBox("Board", root, new Vector3(0.5f, 0));
        ((BoxCollider2D)board).size = new Vector2(3, 2);
        popup.tip = UI("Tip", root, new Vector2(-1, 3), Vector2.zero).gameObject;
        // The same bowl is both the popup's bowl and its target.
        popup.bowl = popup.target = Bones("Bowl", root, new Vector3(3.5f, -2)).transform;
        popup.cutArmature = Bones("Cut", panel, new Vector3(50, 0));
        // The cut armature starts scaled to zero.
        popup.cutArmature.transform.localScale = Vector3.zero;
        popup.cutSlots = new Slot[3];
        popup.pos = new Transform[3];
        popup.herbStyle = new Image[3];
        popup.bowlHerbs = new Transform[3];
        RectTransform firstHerb = null;
        for (int i = 0; i < 3; i++)
        {
            // Slots at x -0.3, 0 and 0.3, each holding three pieces.
            popup.cutSlots[i] = Node("Slot" + i, popup.cutArmature.transform, new Vector3(-0.3f + 0.3f * i, 0), typeof(Slot)).GetComponent<Slot>();
            for (int j = 0; j < 3; j++)
            {
                Node("Piece" + j, popup.cutSlots[i].transform, Vector3.zero);
            }
            // Herb leaves at x -3.5 and y 1.5, 0 and -1.5, in root units, each dragged onto the
            // board.
            var herb = (RectTransform)DragTool("HerbLeaf" + (i + 1), root, new Vector2(-3.5f, 1.5f - 1.5f * i), new Vector2(1, 1), popup.OnHerbHover, board).transform;
            // Keeps only the first leaf, for startTarget.
            firstHerb = firstHerb ?? herb;
            // HerbPos1 to HerbPos3 at x -0.3, 0.5 and 1.3.
            popup.pos[i] = Node("HerbPos" + (i + 1), root, new Vector3(-0.3f + 0.8f * i, 0)).transform;
            popup.herbStyle[i] = UI("Style" + (i + 1), popup.tip.transform, new Vector2(0.8f * i, 0), new Vector2(0.6f, 0.6f), typeof(Image)).GetComponent<Image>();
            popup.bowlHerbs[i] = Hide(Sprite("BowlHerb" + (i + 1), popup.bowl, Vector3.zero).transform);
        }
        // At pixel (460, 100) on the panel, that is (4.6, 1) in root units.
        popup.knifeTool = Hide(UI("KnifeTool", panel, new Vector2(460, 100), new Vector2(100, 100), typeof(Image)));
        // Its image is fully transparent.
        popup.knifeTool.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        popup.knife = Hide(Sprite("Knife", root, new Vector3(1.3f, 1)).transform);
        popup.knifeButton = Hide(Button("KnifeBtn", root, new Vector2(1.3f, -1.5f), popup.OnKnifeClick));
        popup.clickTip = Hide(Sprite("ClickTip", root, new Vector3(1.3f, -1.5f)).transform);
        popup.handTip = Hide(UI("HandTip", root, Vector2.zero, new Vector2(0.8f, 0.8f), typeof(Image)));
        // The hand tip takes no raycasts, so it does not block touches to what lies under it.
        popup.handTip.GetComponent<Image>().raycastTarget = false;
        popup.startTarget = firstHerb;
        // startTarget is the first leaf and endTarget is the board.
        popup.endTarget = board.transform;
        popup.toolParticle = Particles("ToolParticle", popup.bowl, Vector3.zero);
        return popup.gameObject;
    }
}
