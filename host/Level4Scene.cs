using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bone2D;
using Level4;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Level4 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    /// <summary>The paper circle's centre: the compass stands there and the pointer settles there.</summary>
    static readonly Vector3 Level4Centre = new Vector3(0.6f, 0);

    static void RegisterLevel4()
    {
        SceneManager.Register("Level4", BuildLevel4);
        Resources.Register("HammerGamePopup", BuildHammerGamePopup);
    }

    static void BuildLevel4()
    {
        var (_, ui, view) = LevelPage<LevelPageManager, GameUIController, GameViewController>();
        var canvas = ui.transform;
        var bar = canvas.Find("Left_Anchor/FirstBar");
        view.startStory = Story<LevelStartStory>("StartStory", view, canvas);
        view.startStory.lv4 = Bones("lv4", view.startStory.transform, Vector3.zero);
        view.finishStory = Story<LevelFinishStory>("FinishStory", view, canvas);
        view.finishStory.lv4_1 = Bones("lv4_1", view.finishStory.transform, Vector3.zero);
        view.progress = Progress(canvas, new Vector2(0, 420), new Vector2(300, 30));
        view.useToolInOrder = true;

        // The table, shown when the opening story ends: four paper corners around the circle.
        var centre = Level4Centre;
        view.gaming = Node("Gaming", null, Vector3.zero).transform;
        view.gaming.gameObject.SetActive(false);
        view.paper1 = Sprite("Paper1", view.gaming, centre + new Vector3(-1.5f, 1.5f));
        view.paper2 = Sprite("Paper2", view.gaming, centre + new Vector3(1.5f, 1.5f));
        view.paper3 = Sprite("Paper3", view.gaming, centre + new Vector3(-1.5f, -1.5f));
        view.paper4 = Sprite("Paper4", view.gaming, centre + new Vector3(1.5f, -1.5f));
        view.circlePaper = Sprite("CirclePaper", view.gaming, centre).transform;
        view.circlePaper.gameObject.AddComponent<DisplaySpriteFrames>().frames = Enumerable.Range(0, 4).Select(i => new Sprite("circle" + i)).ToArray();
        view.front1 = Sprite("Front1", view.circlePaper, Vector3.zero).transform;
        view.front2 = Sprite("Front2", view.circlePaper, Vector3.zero).transform;
        view.shadow = Sprite("Shadow", view.circlePaper, Vector3.zero).gameObject;
        view.degress = Sprite("Degress", view.circlePaper, Vector3.zero).gameObject;
        foreach (var hidden in new[] { view.front2.gameObject, view.shadow, view.degress })
        {
            hidden.SetActive(false);
        }

        // The circle's line in eight slots, two on each paper corner's edge: a stroke the compass
        // draws (child 0), the mark its head touches and the cut the scissors go along.
        view.line = Node("Line", view.gaming, centre).transform;
        view.paper1Collider = new List<GameObject>();
        view.paper2Collider = new List<GameObject>();
        view.paper3Collider = new List<GameObject>();
        view.paper4Collider = new List<GameObject>();
        var edges = new[] { view.paper2Collider, view.paper1Collider, view.paper3Collider, view.paper4Collider };
        var marks = new List<Collider2D>();
        var cuts = new List<Collider2D>();
        for (int i = 0; i < 8; i++)
        {
            var slot = Node("Slot" + (i + 1), view.line, Quaternion.Euler(0, 0, 22.5f + 45 * i) * new Vector3(2, 0), typeof(Slot)).transform;
            Sprite("Stroke" + (i + 1), slot, Vector3.zero).gameObject.SetActive(false);
            var mark = Node("Mark" + (i + 1), slot, Vector3.zero, typeof(CircleCollider2D)).GetComponent<Collider2D>();
            mark.enabled = false;
            marks.Add(mark);
            cuts.Add(HitBox("Cut" + (i + 1), slot, Vector3.zero));
            edges[i / 2].Add(cuts[i].gameObject);
        }

        // The compass: its handle turns the arm round the anchor, the head at the arm's end.
        var place = HitBox("CompassPlace", view.gaming, centre);
        view.pointerPos = place.transform;
        view.compasses = Node("Compass", view.gaming, centre).transform;
        var handle = Node("Handle", view.compasses, Vector3.zero, typeof(BoxCollider2D), typeof(CompassesHandle)).GetComponent<CompassesHandle>();
        handle.audioSource = Node("CompassSound", view.compasses, Vector3.zero);
        var anchor = Node("Anchor", handle.transform, Vector3.zero).transform;
        var compass = Node("Compasses", anchor, new Vector3(-2, 0), typeof(CircleCollider2D), typeof(Compasses)).GetComponent<Compasses>();
        compass.GetComponent<CircleCollider2D>().radius = 0.2f;
        compass.anchor = anchor;
        compass.colliders = marks;
        compass.activeChild = true;
        compass.progress = view.progress;
        compass.tip = Sprite("CompassTip", view.compasses, Vector3.zero).transform;
        compass.onComplete = new UnityEvent();
        compass.onComplete.AddListener(view.OnCompassesComplete);
        view.compasses.gameObject.SetActive(false);

        // The four direction places round the centre, dim until their piece lands.
        var spots = new List<Collider2D>();
        foreach (var (name, angle) in new[] { ("N", 90), ("E", 0), ("S", -90), ("W", 180) })
        {
            var spot = Sprite("Place" + name, view.gaming, centre + Quaternion.Euler(0, 0, angle) * new Vector3(1.2f, 0));
            spot.color = new Color(1, 1, 1, 0.3f);
            spots.Add(HitBox("Spot" + name, spot.transform, Vector3.zero));
        }

        // The stone from the hammer popup jumps into the pointer's parent; the magnet works there.
        var magnetTarget = HitBox("MagnetTarget", view.gaming, new Vector3(4, -3));
        view.pointerParent = Node("PointerParent", view.gaming, new Vector3(4, -3)).transform;
        var pointer = Sprite("Pointer", view.pointerParent, Vector3.zero).gameObject;
        pointer.AddComponent<BoxCollider2D>().enabled = false;
        pointer.AddComponent<SpriteDrag>();
        var onCompass = pointer.AddComponent<ObjectCollider>();
        onCompass.targetCollider = place;
        onCompass.onCollide = new UnityEvent();
        onCompass.onCollide.AddListener(view.OnPointerHover);
        pointer.SetActive(false);

        // The first bar's tools, used in order; the scissors and the further direction pieces
        // wait, hidden, where the compass and the first piece are.
        var compassTool = DragTool("CompassTool", bar, new Vector2(0, 300), new Vector2(100, 100), view.OnCompassesHover, place);
        var decoration = UI("DecorationTool", bar, new Vector2(0, 150), new Vector2(100, 100), typeof(Image), typeof(Button));
        decoration.GetComponent<Button>().onClick.AddListener(() => ui.ShowSecondBar(0));
        var directions = spots.Select((spot, i) => DragTool("Direction" + "NESW"[i], bar, Vector2.zero, new Vector2(100, 100), view.OnDiretionHover, spot)).ToList();
        var hammer = UI("HammerTool", bar, new Vector2(0, -150), new Vector2(100, 100), typeof(Image), typeof(Button));
        hammer.GetComponent<Button>().onClick.AddListener(() => view.OnHammerClick(hammer));
        var magnet = DragTool("MagnetTool", bar, new Vector2(0, -300), new Vector2(100, 100), view.OnMagnetHover, magnetTarget);
        Parts(magnet.transform, 3);
        view.tools = ToolsInOrder(compassTool, decoration, directions[0], hammer, magnet);
        view.directionTools = directions.Skip(1).Select(d => (RectTransform)d.transform).ToList();
        view.directionTools.ForEach(d => d.gameObject.SetActive(false));

        var scissors = DragTool("ScissorsTool", bar, new Vector2(0, 300), new Vector2(100, 100), view.OnScissorsHover, cuts.ToArray());
        Parts(scissors.transform, 5).AddComponent<AudioSource>();
        DragEvents(scissors, view.StartDragScissors, view.EndDragScissors);
        // A private serialized field: set as the scene file would.
        typeof(GameViewController).GetField("scissorsLookGo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, view.line);
        view.scissorsTool = scissors.transform;
        scissors.gameObject.SetActive(false);

        // The decoration panel: choosing a frame shows the second bar's close button, which confirms.
        canvas.Find("Left_Anchor/SecondBar/CloseBtn").GetComponent<Button>().onClick.AddListener(ui.HideSecondBar);
        ui.SecondIcons = new[] { Choices("Frames", canvas, "frame", 3, view.OnDecorationSelect) };
    }

    /// <summary>The hammer popup: four stones in one place, the first one the hammer's target.</summary>
    static GameObject BuildHammerGamePopup()
    {
        var popup = FullScreen<HammerGamePopup>("HammerGamePopup");
        popup.progress = Progress(popup.transform, new Vector2(0, 4.2f), new Vector2(3, 0.3f));
        popup.stones = Enumerable.Range(1, 4).Select(i => Sprite("Stone" + i, popup.transform, new Vector3(2, 0))).ToArray();
        for (int i = 1; i < popup.stones.Length; i++)
        {
            popup.stones[i].color = new Color(1, 1, 1, 0);
        }
        var hammer = DragTool("Hammer", popup.transform, new Vector2(-2, -2), new Vector2(1, 1), popup.OnHammerHover, popup.stones[0].gameObject.AddComponent<BoxCollider2D>());
        Parts(hammer.transform, 3);
        popup.hammer = hammer.transform.GetChild(0).gameObject.AddComponent<Armature>();
        return popup.gameObject;
    }
}
