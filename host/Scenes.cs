using System;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs, built in code with only the objects and wiring the scripts look up or
/// the jobs need; art is a blank placeholder. Screen and world coordinates are the same; a canvas
/// is 100 pixels to a unit.
/// </summary>
public static partial class Scenes
{
    public static readonly string[] Levels = { "Level1", "Level2", "Level3", "Level4", "Level5", "Level6" };

    public static void Register()
    {
        SceneManager.Register("MapPage", BuildMapPage);
        foreach (var level in Levels)
        {
            SceneManager.Register(level, () => { });
        }
        RegisterLevel1();
        RegisterLevel2();
        RegisterLevel3();
        RegisterLevel4();
        RegisterLevel5();
        RegisterLevel6();
        Resources.Register("StarAnimImage", () => Sprite("StarAnimImage", null, Vector3.zero).gameObject);
        Resources.Register("BlockLayer2", () => FullScreen<BlockLayer>("BlockLayer2").gameObject);
        Resources.Register("Loading", () => FullScreen<Loading>("Loading").gameObject);
        Resources.Register("RateUsPopUp", () =>
        {
            var popup = FullScreen<RateUsPopUp>("RateUsPopUp");
            Button("RateBtn", popup.transform, new Vector2(-1, -1), popup.OnRateClick);
            Button("LaterBtn", popup.transform, new Vector2(1, -1), popup.OnLaterClick);
            return popup.gameObject;
        });
        Resources.Register("IapPopUp", () =>
        {
            var popup = FullScreen<IapPopUp>("IapPopUp");
            Button("BuyBtn", popup.transform, new Vector2(-1, -1), popup.OnBuyClick);
            Button("CloseBtn", popup.transform, new Vector2(1, -1), popup.OnCloseClick);
            return popup.gameObject;
        });
        Resources.Register("PresentPopup", () =>
        {
            var popup = FullScreen<PresentPopupController>("PresentPopup");
            popup.presents = new GameObject[PresentPopupController.PresentCount];
            for (int i = 0; i < popup.presents.Length; i++)
            {
                popup.presents[i] = Sprite("Present" + (i + 1), popup.transform, Vector3.zero).gameObject;
                popup.presents[i].SetActive(false);
            }
            Button("OkBtn", popup.transform, new Vector2(0, -1.5f), popup.OnOkClick);
            return popup.gameObject;
        });
    }

    public static GameObject Node(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static SpriteRenderer Sprite(string name, Transform parent, Vector3 position)
    {
        var sprite = Node(name, parent, position, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sprite.sprite = new Sprite(name);
        return sprite;
    }

    public static RectTransform UI(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
    {
        var rect = (RectTransform)Node(name, parent, position, typeof(RectTransform)).transform;
        rect.sizeDelta = size;
        foreach (var type in components)
        {
            rect.gameObject.AddComponent(type);
        }
        return rect;
    }

    public static Button Button(string name, Transform parent, Vector2 position, UnityAction onClick)
    {
        var button = UI(name, parent, position, new Vector2(1.2f, 0.6f), typeof(Image), typeof(Button)).GetComponent<Button>();
        button.GetComponent<Image>().sprite = new Sprite(name);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A root object with a full-screen image that takes every touch, holding T.</summary>
    public static T FullScreen<T>(string name) where T : Component
    {
        var rect = UI(name, null, Vector2.zero, new Vector2(1000, 1000), typeof(Image), typeof(T));
        rect.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        return rect.GetComponent<T>();
    }

    /// <summary>A canvas: UI under it is laid out in pixels, 100 to a unit.</summary>
    public static Transform Canvas(string name = "Canvas")
    {
        var canvas = Node(name, null, Vector3.zero, typeof(RectTransform)).transform;
        canvas.localScale = Vector3.one * 0.01f;
        return canvas;
    }

    static readonly Vector3[] MarkerPositions =
    {
        new Vector3(-3, -3.5f), new Vector3(-1, -2.5f), new Vector3(1.5f, -2), new Vector3(2.5f, 0), new Vector3(0.5f, 1.5f), new Vector3(-2, 3),
    };

    static void BuildMapPage()
    {
        var manager = Node("MapPageManager", null, Vector3.zero).AddComponent<MapPageManager>();
        manager.togetherParticle = Node("TogetherParticle", manager.transform, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        var view = Node("MapView", null, Vector3.zero).AddComponent<MapPageViewController>();
        view.bg = Sprite("MapBg", view.transform, Vector3.zero);
        view.container = Node("Container", view.transform, Vector3.zero).transform;
        view.animsContainer = Node("Anims", view.container, Vector3.zero).transform;
        view.roadLvs = Node("RoadLvs", view.container, Vector3.zero).transform;
        view.mapStatusGray = new Sprite("map_gray");
        view.mapStatusUnlocked = new Sprite("map_unlocked");
        view.mapStatusCurrent = new Sprite("map_current");
        view.mapStatusClick = new Sprite("map_click");
        for (int i = 0; i < MarkerPositions.Length; i++)
        {
            // "L3" is level 3; child 0 is where the effect plays, child 1 the sign's path node.
            var marker = Node("L" + (i + 1), view.roadLvs, MarkerPositions[i], typeof(SpriteRenderer), typeof(BoxCollider2D));
            marker.transform.localScale = Vector3.one * 0.8f;
            marker.GetComponent<SpriteRenderer>().sprite = view.mapStatusGray;
            marker.GetComponent<Collider2D>().enabled = false;
            Node("Effect", marker.transform, new Vector3(0, 0.3f));
            Node("Node", marker.transform, new Vector3(0, -0.6f));
        }
        view.sign = Sprite("Sign", view.container, Vector3.zero).transform;
        manager.viewController = view;

        var canvas = Canvas();
        var ui = canvas.gameObject.AddComponent<MapUIController>();
        var top = UI("Top_Anchor", canvas, new Vector2(0, 500), Vector2.zero);
        ui.btnHome = UI("HomeBtn", top, new Vector2(-250, -60), new Vector2(100, 100), typeof(Image));
        ui.btnStore = UI("StoreBtn", top, new Vector2(0, -60), new Vector2(100, 100), typeof(Image));
        ui.btnMoregame = UI("MoreBtn", top, new Vector2(250, -60), new Vector2(100, 100), typeof(Image));
        manager.uiController = ui;
    }

    /// <summary>
    /// What every play level's page looks up: the three particles, the page manager, the game view
    /// and the canvas holding the UI controller with its top buttons, the stories' bottom text, hand
    /// hints and (withBars) the first bar and the second bar's scroll content and close button.
    /// </summary>
    public static (TPage page, TUI ui, TView view) LevelPage<TPage, TUI, TView>(bool withBars = true)
        where TPage : Component where TUI : Component where TView : Component
    {
        foreach (var particle in new[] { "leveldone", "tooldone_fullscreen", "tool_small" })
        {
            Node(particle, null, Vector3.zero, typeof(ParticleSystem));
        }
        var page = Node("LevelPageManager", null, Vector3.zero).AddComponent<TPage>();
        var view = Node("GameView", null, Vector3.zero).AddComponent<TView>();
        var canvas = Canvas();
        var ui = canvas.gameObject.AddComponent<TUI>();
        TopButtons(canvas);
        if (withBars)
        {
            var left = UI("Left_Anchor", canvas, new Vector2(-450, 0), Vector2.zero);
            UI("FirstBar", left, new Vector2(-90, 0), new Vector2(150, 800));
            var second = UI("SecondBar", left, new Vector2(-120, 0), new Vector2(150, 800));
            var viewport = UI("Viewport", UI("ScrollBar", second, Vector2.zero, new Vector2(150, 700)), Vector2.zero, new Vector2(150, 700));
            UI("Content", viewport, Vector2.zero, new Vector2(150, 700));
            UI("CloseBtn", second, new Vector2(0, -380), new Vector2(120, 60), typeof(Image), typeof(Button)).gameObject.SetActive(false);
        }
        BottomText(canvas);
        foreach (var hint in new[] { "HandUITip", "HandClickTip" })
        {
            var hand = Hide(UI(hint, canvas, Vector2.zero, Vector2.zero));
            UI("Hand", hand, Vector2.zero, new Vector2(80, 80), typeof(Image)).GetComponent<Image>().raycastTarget = false;
        }
        return (page, ui, view);
    }

    /// <summary>A game page's top buttons, hidden above the screen until its UI drops them in.</summary>
    public static (RectTransform home, RectTransform store, RectTransform more) TopButtons(Transform canvas)
    {
        var top = UI("Top_Anchor", canvas, new Vector2(0, 500), Vector2.zero);
        return (UI("HomeBtn", top, new Vector2(-250, 60), new Vector2(100, 100), typeof(Image)),
            UI("StoreBtn", top, new Vector2(0, 60), new Vector2(100, 100), typeof(Image)),
            UI("MoreBtnInGame", top, new Vector2(250, 60), new Vector2(100, 100), typeof(Image)));
    }

    /// <summary>The stories' bottom text with its line, hidden until a story shows it.</summary>
    public static StoryBottomText BottomText(Transform canvas)
    {
        var bottom = Hide(UI("BottomText", canvas, new Vector2(0, -400), new Vector2(800, 150), typeof(Image), typeof(StoryBottomText))).GetComponent<StoryBottomText>();
        bottom.text = UI("Line", bottom.transform, Vector2.zero, new Vector2(760, 120), typeof(Text)).GetComponent<Text>();
        return bottom;
    }

    /// <summary>A story under the game view that tells its lines on the canvas's bottom text.</summary>
    public static T Story<T>(string name, Component view, Transform canvas) where T : LevelStoryBase
    {
        var story = Node(name, view.transform, Vector3.zero).AddComponent<T>();
        story.bottomText = canvas.Find("BottomText").GetComponent<StoryBottomText>();
        return story;
    }

    /// <summary>Sets an object inactive and hands it back.</summary>
    public static T Hide<T>(T part) where T : Component
    {
        part.gameObject.SetActive(false);
        return part;
    }

    public static Armature Bones(string name, Transform parent, Vector3 position) =>
        Node(name, parent, position, typeof(Armature)).GetComponent<Armature>();

    public static ParticleSystem Particles(string name, Transform parent, Vector3 position) =>
        Node(name, parent, position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    public static Collider2D HitBox(string name, Transform parent, Vector3 position) =>
        Node(name, parent, position, typeof(BoxCollider2D)).GetComponent<Collider2D>();

    /// <summary>A UI tool dragged onto its target colliders; hovering one calls onHover.</summary>
    public static CollisionTriggerTool DragTool(string name, Transform parent, Vector2 position, Vector2 size, UnityAction<CollisionTriggerTool> onHover, params Collider2D[] targets)
    {
        var tool = UI(name, parent, position, size, typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool)).GetComponent<CollisionTriggerTool>();
        tool.GetComponent<Image>().sprite = new Sprite(name);
        tool.targetColliders.AddRange(targets);
        tool.onHover.AddListener(onHover);
        return tool;
    }

    /// <summary>Placeholder children that scripts reach by index; returns the last.</summary>
    public static GameObject Parts(Transform parent, int count)
    {
        GameObject last = null;
        for (int i = 0; i < count; i++)
        {
            last = Node(parent.name + "Part" + i, parent, Vector3.zero);
        }
        return last;
    }

    /// <summary>The first bar's tools with their done checks; used in order, only the first takes touches at the start.</summary>
    public static UIToolCompleteCheck[] ToolsInOrder(params Component[] tools)
    {
        var checks = tools.Select(t => t.gameObject.AddComponent<UIToolCompleteCheck>()).ToArray();
        foreach (var later in checks.Skip(1))
        {
            later.SetTouchEnable(false);
        }
        return checks;
    }

    /// <summary>A progress bar with its fill and label, hidden until a tool shows it.</summary>
    public static ProgressIndicator Progress(Transform parent, Vector2 position, Vector2 size)
    {
        var progress = Hide(UI("Progress", parent, position, size, typeof(ProgressIndicator))).GetComponent<ProgressIndicator>();
        progress.fill = UI("Fill", progress.transform, Vector2.zero, size, typeof(Image));
        progress.label = UI("Label", progress.transform, Vector2.zero, size, typeof(Text)).GetComponent<Text>();
        return progress;
    }

    /// <summary>
    /// A second-bar group of toggles prefix1, prefix2, …: choosing one calls onSelect with it and
    /// shows the second bar's close button, which confirms.
    /// </summary>
    public static RectTransform Choices(string name, Transform canvas, string prefix, int count, UnityAction<GameObject> onSelect)
    {
        var close = canvas.Find("Left_Anchor/SecondBar/CloseBtn").gameObject;
        var bar = UI(name, canvas, Vector2.zero, new Vector2(150, 150 * count), typeof(ToggleGroup));
        for (int i = 1; i <= count; i++)
        {
            var toggle = UI(prefix + i, bar, new Vector2(0, 75 * (count + 1) - 150 * i), new Vector2(100, 100), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            toggle.group = bar.GetComponent<ToggleGroup>();
            toggle.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    onSelect(toggle.gameObject);
                    close.SetActive(true);
                }
            });
        }
        return bar;
    }

    /// <summary>Calls onBegin (and onEnd) when a drag of the tool begins (ends), as a scene's event trigger does.</summary>
    public static void DragEvents(Component tool, UnityAction onBegin, UnityAction onEnd = null)
    {
        var trigger = tool.gameObject.AddComponent<EventTrigger>();
        foreach (var (id, call) in new[] { (EventTriggerType.BeginDrag, onBegin), (EventTriggerType.EndDrag, onEnd) })
        {
            if (call != null)
            {
                var entry = new EventTrigger.Entry { eventID = id };
                entry.callback.AddListener(_ => call());
                trigger.triggers.Add(entry);
            }
        }
    }
}
