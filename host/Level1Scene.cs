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
        var (_, ui, view) = LevelPage<LevelPageManager, GameUIController, GameViewController>();
        var canvas = ui.transform;
        var firstBar = canvas.Find("Left_Anchor/FirstBar");
        // Each tool is touchable only once the one before it is done (the first from the start).
        view.useToolInOrder = true;

        view.preTip = Hide(UI("PreTip", canvas, Vector2.zero, new Vector2(1000, 1000), typeof(Image))).GetComponent<Image>();
        view.preTipText = UI("PreTipText", view.preTip.transform, Vector2.zero, new Vector2(600, 100), typeof(Text)).GetComponent<Text>();
        view.typeAudio = Hide(Node("TypeAudio", view.transform, Vector3.zero).transform).gameObject;
        var bottom = Hide(UI("BottomText", canvas, new Vector2(0, -400), new Vector2(800, 150), typeof(Image), typeof(StoryBottomText))).GetComponent<StoryBottomText>();
        bottom.text = UI("Line", bottom.transform, Vector2.zero, Vector2.zero, typeof(Text)).GetComponent<Text>();
        view.startStory = Node("StartStory", view.transform, Vector3.zero).AddComponent<LevelStartStory>();
        view.startStory.bottomText = bottom;
        view.startStory.lv1_1 = Bones("lv1_1", view.startStory.transform, Vector3.zero);
        var finish = view.finishStory = Node("FinishStory", view.transform, Vector3.zero).AddComponent<LevelFinishStory>();
        finish.enabled = false;
        finish.transform.localScale = Vector3.zero;
        finish.bottomText = bottom;
        finish.lv1_2 = Bones("lv1_2", finish.transform, Vector3.zero);
        finish.lv1_3 = Bones("lv1_3", finish.transform, Vector3.zero);
        finish.paopao = Hide(Node("Paopao", finish.transform, Vector3.up).transform).gameObject;

        var gaming = view.gaming = Hide(Node("Gaming", view.transform, Vector3.zero).transform);
        view.pourwater = Hide(Node("PourWater", gaming, Vector3.zero).transform).gameObject;
        var dirt = new Collider2D[4];
        for (int i = 0; i < dirt.Length; i++)
        {
            dirt[i] = HitBox("DirtTarget" + (i + 1), Sprite("Dirt" + (i + 1), gaming, new Vector3(-1.5f + 1.5f * i, 2.5f)).transform, Vector3.zero);
        }
        view.herbBasket = Sprite("HerbBasket", gaming, new Vector3(3.5f, -3)).transform;
        view.herbDonePos = Node("HerbDonePos", gaming, new Vector3(-1.5f, -1)).transform;
        var grind = Node("Grind", view.herbDonePos, Vector3.zero, typeof(Slot)).GetComponent<Slot>();
        grind.color = new Color(1, 1, 1, 0);
        var grindTarget = HitBox("GrindTarget", grind.transform, Vector3.zero);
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
        Node("WaterPos", potTarget.transform, new Vector3(0, 0.8f));
        view.waterSlot = Node("WaterColour", view.boil.transform, Vector3.zero, typeof(Slot)).GetComponent<Slot>();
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
        for (int i = 0; i < 4; i++)
        {
            var ghost = Sprite("Log" + (i + 1), view.fireGroup, new Vector3(0, -1));
            ghost.color = new Color(1, 1, 1, 0.5f);
            var target = HitBox("LogTarget" + (i + 1), ghost.transform, Vector3.zero);
            Node("Glow", target.transform, Vector3.zero);
            view.woodTargetPos[i] = Node("LogPos" + (i + 1), view.fireGroup, new Vector3(-0.6f + 0.4f * i, 0)).transform;
            var wood = DragTool("Wood" + (i + 1), canvas, new Vector2(-200, -150), new Vector2(100, 100), view.OnWoodHover, target);
            wood.localScale = Vector3.zero;
            view.woodTools[i] = Hide(wood);
        }

        view.bottle = Hide(Bones("Bottle", gaming, new Vector3(-7, -1.25f))).transform;
        var spoonTarget = HitBox("SpoonTarget", view.bottle, new Vector3(0.16f, 0));
        view.spoonTool = Hide(DragTool("SpoonTool", canvas, new Vector2(550, -100), new Vector2(100, 100), view.OnSpoonHover, spoonTarget));
        Bones("Spoon", view.spoonTool, Vector3.zero);
        view.soonParticle = Particles("SpoonParticle", view.bottle, Vector3.up);

        // Eric comes in from the right; the medicine goes on his leg, which is then dragged down.
        view.eric = Hide(Bones("Eric", gaming, new Vector3(7, 0))).transform;
        var legTarget = HitBox("LegTarget", view.eric, new Vector3(0.8f, 0.5f));
        Node("MedicinePos", legTarget.transform, new Vector3(0, 0.5f));
        view.medicineWater = Hide(Node("MedicineWater", view.eric, Vector3.zero).transform).gameObject;
        view.medicineParticle = Hide(Particles("MedicineParticle", view.eric, Vector3.zero)).gameObject;
        var leg = Sprite("Leg", view.eric, new Vector3(0, 0, -1)).gameObject.AddComponent<LegDrag>();
        leg.gameObject.AddComponent<BoxCollider2D>();
        Hide(Node("LegGlow", leg.transform, Vector3.zero).transform);
        leg.weiba = Node("TailMask", view.eric, Vector3.zero, typeof(SpriteMask)).GetComponent<SpriteMask>();
        leg.leg = Node("LegMask", view.eric, Vector3.zero, typeof(SpriteMask)).GetComponent<SpriteMask>();
        leg.targetPosY = -1;
        leg.onComplete = new UnityEvent();
        leg.onComplete.AddListener(view.OnEricChangeComplete);
        view.legDrag = Hide(leg.transform);

        var progress = view.progress = Hide(UI("Progress", canvas, new Vector2(0, 420), new Vector2(400, 40), typeof(ProgressIndicator))).GetComponent<ProgressIndicator>();
        progress.fill = UI("Fill", progress.transform, Vector2.zero, new Vector2(400, 40), typeof(Image));
        progress.label = UI("Label", progress.transform, Vector2.zero, new Vector2(400, 40), typeof(Text)).GetComponent<Text>();

        var stick = DragTool("StickTool", firstBar, new Vector2(0, 0), new Vector2(100, 100), view.OnStickHover, grindTarget);
        for (int i = 0; i < 3; i++)
        {
            Node("Stick" + i, stick, Vector3.zero);
        }
        var water = DragTool("WaterTool", firstBar, new Vector2(0, -300), new Vector2(100, 100), view.OnWaterHover, potTarget);
        Bones("Water", water, Vector3.zero);
        view.tools = new[]
        {
            BarTool(DragTool("SprinkTool", firstBar, new Vector2(0, 300), new Vector2(100, 100), view.OnSprinkHover, dirt), 0),
            BarTool((RectTransform)Button("HerbTool", firstBar, new Vector2(0, 150), view.OnHerbClick).transform, 1),
            BarTool(stick, 2),
            BarTool(UI("WoodTool", firstBar, new Vector2(0, -150), Vector2.zero, typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool)), 3),
            BarTool(water, 4),
        };
        view.medicineTool = Hide(DragTool("MedicineTool", firstBar, new Vector2(0, -300), new Vector2(100, 100), view.OnMedicineToolHover, legTarget));
        Bones("Medicine", view.medicineTool, Vector3.zero);

        // The colour choices: a choice shows the second bar's close button, which confirms; the
        // last two are locked behind all content.
        var close = canvas.Find("Left_Anchor/SecondBar/CloseBtn").gameObject;
        close.GetComponent<Button>().onClick.AddListener(ui.HideSecondBar);
        var colours = UI("Colours", canvas, new Vector2(2000, 2000), new Vector2(150, 700), typeof(ToggleGroup));
        for (int i = 1; i <= 5; i++)
        {
            var choice = UI("Water" + i, colours, new Vector2(0, 360 - 120 * i), new Vector2(100, 100), typeof(Image), typeof(Toggle), typeof(ToolIconButton));
            var toggle = choice.GetComponent<Toggle>();
            toggle.group = colours.GetComponent<ToggleGroup>();
            toggle.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    view.OnWaterSelect(choice.gameObject);
                    close.SetActive(true);
                }
            });
            var lockable = choice.GetComponent<ToolIconButton>();
            lockable.isLocked = i > 3;
            lockable.iapShopType = IapPopUp.IapShopType.All_Content;
            lockable.lockIcon = UI("Lock", choice, new Vector2(30, -30), new Vector2(40, 40), typeof(Image)).gameObject;
        }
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
        panel.localScale = Vector3.one * 0.01f;
        var board = HitBox("Board", root, new Vector3(0.5f, 0));
        ((BoxCollider2D)board).size = new Vector2(3, 2);
        popup.tip = UI("Tip", root, new Vector2(-1, 3), Vector2.zero).gameObject;
        popup.bowl = popup.target = Bones("Bowl", root, new Vector3(3.5f, -2)).transform;
        popup.cutArmature = Bones("Cut", panel, new Vector3(50, 0));
        popup.cutArmature.transform.localScale = Vector3.zero;
        popup.cutSlots = new Slot[3];
        popup.pos = new Transform[3];
        popup.herbStyle = new Image[3];
        popup.bowlHerbs = new Transform[3];
        RectTransform firstHerb = null;
        for (int i = 0; i < 3; i++)
        {
            popup.cutSlots[i] = Node("Slot" + i, popup.cutArmature.transform, new Vector3(-0.3f + 0.3f * i, 0), typeof(Slot)).GetComponent<Slot>();
            for (int j = 0; j < 3; j++)
            {
                Node("Piece" + j, popup.cutSlots[i].transform, Vector3.zero);
            }
            var herb = DragTool("HerbLeaf" + (i + 1), root, new Vector2(-3.5f, 1.5f - 1.5f * i), new Vector2(1, 1), popup.OnHerbHover, board);
            firstHerb = firstHerb ?? herb;
            popup.pos[i] = Node("HerbPos" + (i + 1), root, new Vector3(-0.3f + 0.8f * i, 0)).transform;
            popup.herbStyle[i] = UI("Style" + (i + 1), popup.tip.transform, new Vector2(0.8f * i, 0), new Vector2(0.6f, 0.6f), typeof(Image)).GetComponent<Image>();
            popup.bowlHerbs[i] = Hide(Sprite("BowlHerb" + (i + 1), popup.bowl, Vector3.zero).transform);
        }
        popup.knifeTool = Hide(UI("KnifeTool", panel, new Vector2(460, 100), new Vector2(100, 100), typeof(Image)));
        popup.knifeTool.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        popup.knife = Hide(Sprite("Knife", root, new Vector3(1.3f, 1)).transform);
        popup.knifeButton = Hide(Button("KnifeBtn", root, new Vector2(1.3f, -1.5f), popup.OnKnifeClick));
        popup.clickTip = Hide(Sprite("ClickTip", root, new Vector3(1.3f, -1.5f)).transform);
        popup.handTip = Hide(UI("HandTip", root, Vector2.zero, new Vector2(0.8f, 0.8f), typeof(Image)));
        popup.handTip.GetComponent<Image>().raycastTarget = false;
        popup.startTarget = firstHerb;
        popup.endTarget = board.transform;
        popup.toolParticle = Particles("ToolParticle", popup.bowl, Vector3.zero);
        return popup.gameObject;
    }

    /// <summary>Sets an object inactive and hands it back.</summary>
    static T Hide<T>(T part) where T : Component
    {
        part.gameObject.SetActive(false);
        return part;
    }

    static Armature Bones(string name, Transform parent, Vector3 position) =>
        Node(name, parent, position, typeof(Armature)).GetComponent<Armature>();

    static ParticleSystem Particles(string name, Transform parent, Vector3 position) =>
        Node(name, parent, position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    static Collider2D HitBox(string name, Transform parent, Vector3 position) =>
        Node(name, parent, position, typeof(BoxCollider2D)).GetComponent<Collider2D>();

    /// <summary>A UI tool that is dragged over its target colliders; a hover calls onHover.</summary>
    static RectTransform DragTool(string name, Transform parent, Vector2 position, Vector2 size, UnityAction<CollisionTriggerTool> onHover, params Collider2D[] targets)
    {
        var tool = UI(name, parent, position, size, typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool));
        tool.GetComponent<Image>().sprite = new Sprite(name);
        var trigger = tool.GetComponent<CollisionTriggerTool>();
        trigger.targetColliders.AddRange(targets);
        trigger.onHover.AddListener(onHover);
        return tool;
    }

    /// <summary>A first-bar tool with its done mark; in order, only the first takes touches at the start.</summary>
    static UIToolCompleteCheck BarTool(RectTransform tool, int index)
    {
        tool.sizeDelta = new Vector2(100, 100);
        var check = tool.gameObject.AddComponent<UIToolCompleteCheck>();
        var mark = Hide(UI("Done", tool, new Vector2(30, -30), new Vector2(40, 40), typeof(Image)));
        mark.GetComponent<Image>().raycastTarget = false;
        check.completeMark = mark.gameObject;
        check.SetTouchEnable(index == 0);
        return check;
    }
}
