using System.Linq;
using Bone2D;
using Level2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Level2 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel2()
    {
        SceneManager.Register("Level2", BuildLevel2);
    }

    /// <summary>
    /// The dolphin in its net: three net lines over four net pieces, dirt patches, wounds and germs
    /// on it, the plate for the germs, the cookie game beside the screen, the five tools in the first
    /// bar (brush and ointment wait in place of soap and needle) and the clamp and style bars.
    /// </summary>
    static void BuildLevel2()
    {
        var (_, ui, view) = LevelPage<LevelPageManager, GameUIController, GameViewController>();
        var canvas = ui.transform;
        var gaming = view.gaming = Node("Gaming", view.transform, Vector3.zero).transform;
        gaming.gameObject.SetActive(false);
        view.dolphin = Bones("Dolphin", gaming, Vector3.zero);
        view.netList = Enumerable.Range(1, 4).Select(i => Sprite("Net" + i, gaming, new Vector3(i - 2.5f, 2))).ToArray();
        // The view reads the digit after the fifth character of a line's name.
        var lines = Targets("Line_", gaming, new Vector3(-1.5f, 2.5f), new Vector3(0, 3), new Vector3(1.5f, 2.5f));
        var dirt = Targets("Dirt", gaming, new Vector3(-1, 0), new Vector3(1, 0));
        var wounds = Targets("Wound", gaming, new Vector3(-1, -1.5f), new Vector3(1, -1.5f));
        var germs = Targets("Germ", gaming, new Vector3(-2, 1), new Vector3(2, 1));
        view.lineList = lines.Select(c => c.transform.parent.GetComponent<SpriteRenderer>()).ToArray();
        foreach (var spot in dirt)
        {
            spot.gameObject.AddComponent<HandleTarget>();
        }
        foreach (var spot in wounds)
        {
            Sprite("Suture", spot.transform.parent, Vector3.zero).color = new Color(1, 1, 1, 0);
        }
        var plate = Sprite("Plate", gaming, new Vector3(10, -3));
        view.plate = plate.gameObject.AddComponent<TweezerPlate>();
        view.plate.dropPoint = Node("DropPoint", plate.transform, new Vector3(0, 0.3f)).transform;
        plate.gameObject.SetActive(false);

        var bar = canvas.Find("Left_Anchor/FirstBar");
        var scissors = Tool("Scissors", bar, 300, view.OnScissorsHover, lines, 4);
        var soap = Tool("Soap", bar, 150, view.OnSoapToolHover, dirt, 3);
        var needle = Tool("Needle", bar, 0, view.OnNeedleHover, wounds, 1);
        var tweezers = Tool("Tweezers", bar, -150, view.OnClapHover, germs, 2);
        var cookies = Button("Cookies", bar, new Vector2(0, -300), view.OnCookiesClick);
        ((RectTransform)cookies.transform).sizeDelta = new Vector2(100, 100);
        var brush = Tool("Brush", bar, 150, view.OnBrushHover, dirt, 2);
        var ointment = Tool("Ointment", bar, 0, view.OnOintmentHover, wounds, 2);
        view.tools = ToolsInOrder(scissors, soap, needle, tweezers, cookies);
        view.useToolInOrder = true;
        var foam = brush.gameObject.AddComponent<FoamCleanTool>();
        foam.foamPrefab = Sprite("Foam", gaming, Vector3.zero);
        foam.foamPrefab.gameObject.SetActive(false);
        foam.foamParent = Node("Foams", gaming, Vector3.zero).transform;
        view.brushTool = (RectTransform)brush.transform;
        view.ointmentTool = (RectTransform)ointment.transform;
        brush.gameObject.SetActive(false);
        ointment.gameObject.SetActive(false);
        needle.transform.GetChild(0).gameObject.AddComponent<Armature>();
        view.ointmentSlot = ToolSlot("OintmentSlot", ointment.transform);
        view.ointmentFrame = Frames("style", ointment.transform, "ointment", 4);
        view.clamp1Slot = ToolSlot("Clamp1Slot", tweezers.transform);
        view.clamp2Slot = ToolSlot("Clamp2Slot", tweezers.transform);
        view.clampFrame = Frames("style", tweezers.transform, "clamp", 3);
        DragEvents(ointment, view.OnOintmentStart);
        DragEvents(tweezers, view.OnClapStart);

        // The choices: a toggle picks (its name ends in its number) and shows the close button,
        // which confirms.
        canvas.Find("Left_Anchor/SecondBar/CloseBtn").GetComponent<Button>().onClick.AddListener(ui.HideSecondBar);
        ui.SecondIcons = new[] { Choices("ClampBar", canvas, "Clamp", 3, view.OnClapSelect), Choices("StyleBar", canvas, "Style", 3, view.OnOintmentSelect) };

        view.progress = Progress(canvas, new Vector2(0, 420), new Vector2(400, 40));

        // The cookie game slides in from the right; a cookie that enters an OutArea strip has left it.
        view.cookiesGame = Node("CookiesGame", gaming, new Vector3(20, 0)).transform;
        view.cookiePrefab = Sprite("Cookie", view.cookiesGame, new Vector3(0, -3.5f)).gameObject.AddComponent<CookieController>();
        view.cookiePrefab.gameObject.AddComponent<CircleCollider2D>();
        view.cookiePrefab.moveSpeed = 10;
        view.cookiePrefab.gameObject.SetActive(false);
        view.mousePosition = Node("MouseCollider", view.cookiesGame, new Vector3(2.5f, 1), typeof(BoxCollider2D)).transform;
        foreach (var (position, size) in new[] { (new Vector3(0, 6), new Vector2(20, 1)), (new Vector3(0, -6), new Vector2(20, 1)), (new Vector3(-9, 0), new Vector2(1, 14)), (new Vector3(9, 0), new Vector2(1, 14)) })
        {
            Node("OutArea", view.cookiesGame, position, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = size;
        }
        view.cookiesGame.gameObject.SetActive(false);
        view.cookiePanel = UI("CookiePanel", canvas, Vector2.zero, new Vector2(1600, 1000), typeof(Image), typeof(CookiePanel));
        view.cookiePanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        view.cookiePanel.gameObject.SetActive(false);
        view.handClickTip = canvas.Find("HandClickTip");

        view.startStory = Story<LevelStartStory>("StartStory", view, canvas);
        view.startStory.lv2_1 = Bones("lv2_1", view.startStory.transform, Vector3.zero);
        view.finishStory = Story<LevelFinishStory>("FinishStory", view, canvas);
        view.finishStory.lv2_2 = Bones("lv2_2", view.finishStory.transform, Vector3.zero);
    }

    /// <summary>Sprites named prefix1, prefix2, … each with a child collider that a tool works on.</summary>
    static Collider2D[] Targets(string prefix, Transform parent, params Vector3[] positions)
    {
        return positions.Select((p, i) => HitBox("Spot", Sprite(prefix + (i + 1), parent, p).transform, Vector3.zero)).ToArray();
    }

    /// <summary>
    /// A tool in the first bar dragged over its targets; the view reaches its parts by index (part 0
    /// holds the armature where there is one).
    /// </summary>
    static CollisionTriggerTool Tool(string name, Transform bar, float y, UnityAction<CollisionTriggerTool> onHover, Collider2D[] targets, int parts)
    {
        var tool = DragTool(name, bar, new Vector2(0, y), new Vector2(100, 100), onHover, targets);
        Parts(tool.transform, parts);
        return tool;
    }

    /// <summary>A slot of the armature in the tool's part 0.</summary>
    static Slot ToolSlot(string name, Transform tool)
    {
        var armature = tool.GetChild(0).GetComponent<Armature>() ?? tool.GetChild(0).gameObject.AddComponent<Armature>();
        return Node(name, armature.transform, Vector3.zero).AddComponent<Slot>();
    }

    /// <summary>The tool's part 1, renamed: an image showing one of count frames, hidden.</summary>
    static DisplaySpriteFrames Frames(string name, Transform tool, string frame, int count)
    {
        var part = tool.GetChild(1).gameObject;
        part.name = name;
        part.AddComponent<Image>();
        part.SetActive(false);
        var frames = part.AddComponent<DisplaySpriteFrames>();
        frames.frames = Enumerable.Range(0, count).Select(i => new Sprite(frame + i)).ToArray();
        return frames;
    }
}
