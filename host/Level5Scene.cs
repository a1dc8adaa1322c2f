/*
 * Registers the Level5 scene builder and the prefab factories it needs: five stage sprites and two
 * enemy fish. Building the scene then loads those prefabs through Resources, so the registration
 * has to run first. The builder sets up a level page without tool bars and two stories whose
 * speaker starts at scale zero. It also adds a hidden, zero-scaled run root, which holds a mover
 * with lights tagged HP, a hidden keeper and the player, plus a fade mask and three hidden panels
 * for the countdown, losing and victory.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Level5 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel5()
    {
        SceneManager.Register("Level5", BuildLevel5);
        for (int i = 1; i <= 5; i++)
        {
            // Declared inside the loop so each factory captures its own name (Stage1 to Stage5);
            // capturing the shared loop counter i would give every factory its final value.
            string name = "Stage" + i;
            Resources.Register("Level5/" + name, () => Sprite(name, null, Vector3.zero).gameObject);
        }
        // Enemy1 swims in the left lane, Enemy2 in the right; each turns at the edge on its outer side.
        Resources.Register("Level5/Enemy1", () => Enemy("Enemy1", -1));
        Resources.Register("Level5/Enemy2", () => Enemy("Enemy2", 1));
    }

    /// <summary>A fish tagged Enemy; its edge's ObjectCollider flips it when the fish touches the edge.</summary>
    static GameObject Enemy(string name, int side)
    {
        var fish = Sprite(name, null, Vector3.zero).gameObject;
        fish.tag = "Enemy";
        fish.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.5f);
        var move = fish.AddComponent<FishMove>();
        move.armature = fish.AddComponent<Armature>();
        // Enemy1 (side -1) gets its edge at x = -0.8 and Enemy2 at +0.8. That is beyond the fish
        // box's half-width of 0.4, so the 0.2-wide edge spans 0.7 to 0.9 from the centre.
        var edge = Node("Edge", fish.transform, new Vector3(side * 0.8f, 0), typeof(BoxCollider2D)).AddComponent<ObjectCollider>();
        edge.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.5f);
        edge.targetCollider = fish.GetComponent<Collider2D>();
        edge.onCollide = new UnityEvent();
        edge.onCollide.AddListener(move.Flip);
        return fish;
    }

    /// <summary>A panel (hidden) with its full-screen Mask and its Content, in world units.</summary>
    static Transform Panel(string name)
    {
        // The panel has no parent, so its children are laid out in world units rather than in
        // canvas pixels.
        var panel = UI(name, null, Vector2.zero, Vector2.zero);
        // The 1000-unit, half-transparent black mask covers the whole view behind the content.
        UI("Mask", panel, Vector2.zero, new Vector2(1000, 1000), typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        UI("Content", panel, Vector2.zero, new Vector2(6, 4));
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>A story's speaker lv5, at scale zero until its first line.</summary>
    static Armature Speaker(LevelStoryBase story)
    {
        var lv5 = Bones("lv5", story.transform, Vector3.zero);
        lv5.transform.localScale = Vector3.zero;
        return lv5;
    }

    static void BuildLevel5()
    {
        // Passing false leaves out Left_Anchor and both bars, so this level has no tool bar.
        var (page, ui, view) = LevelPage<Level5.LevelPageManager, Level5.GameUIController, Level5.GameViewController>(false);
        var canvas = ui.transform;

        view.startStory = Story<Level5.LevelStartStory>("StartStory", view, canvas);
        view.startStory.lv5 = Speaker(view.startStory);
        view.finishStory = Story<Level5.LevelFinishStory>("FinishStory", view, canvas);
        view.finishStory.lv5 = Speaker(view.finishStory);
        view.finishStory.paopao = Sprite("Paopao", view.finishStory.transform, new Vector3(0, -1)).gameObject;
        view.finishStory.paopao.SetActive(false);
        // The finish story stays disabled and at scale zero until the game turns it on.
        view.finishStory.enabled = false;
        view.finishStory.transform.localScale = Vector3.zero;

        // The run: the mover scrolls the stages, enemies and lights down past the bubble; the
        // keeper holds the recycled ones out of play.
        view.gaming = Node("Gaming", view.transform, Vector3.zero).transform;
        view.mover = Node("Mover", view.gaming, Vector3.zero).transform;
        view.keeper = Node("Keeper", view.gaming, Vector3.zero).transform;
        view.keeper.gameObject.SetActive(false);
        // These loads return the objects made by the factories registered in RegisterLevel5.
        view.stages = Enumerable.Range(1, 5).Select(i => Resources.Load<Transform>("Level5/Stage" + i)).ToArray();
        view.enemys = new[] { Resources.Load<Transform>("Level5/Enemy1"), Resources.Load<Transform>("Level5/Enemy2") };
        (view.minX, view.maxX, view.moveSpeed, view.stageDurationY, view.enemyDurationY, view.passDistance) = (-2.2f, 2.2f, 2, 10, 4, 40);
        // Three lights at heights 14, 22 and 30 sit on the mover, so they scroll with the stages;
        // the HP tag marks them apart from the Enemy-tagged fish.
        foreach (var y in new[] { 14, 22, 30 })
        {
            var light = Particles("Light", view.mover, new Vector3(0, y));
            light.gameObject.tag = "HP";
            light.Play();
        }
        // The player starts two units below the centre with a 0.35-radius hit circle.
        var player = Node("Player", view.gaming, new Vector3(0, -2), typeof(CircleCollider2D), typeof(Armature)).AddComponent<PlayerController>();
        player.GetComponent<CircleCollider2D>().radius = 0.35f;
        (player.playerLife, player.lifeReduceSpped, player.paopao) = (5, 1, player.GetComponent<Armature>());
        view.player = player.transform;
        (view.onGameStart, view.onGameContinue) = (new UnityEvent(), new UnityEvent());
        // Starting and continuing both call PlayerStart.
        view.onGameStart.AddListener(player.PlayerStart);
        view.onGameContinue.AddListener(player.PlayerStart);
        // The run stays hidden and at scale zero until the start story ends.
        view.gaming.localScale = Vector3.zero;
        view.gaming.gameObject.SetActive(false);

        // -470 canvas pixels is 4.7 units below the centre.
        view.progress = Progress(canvas, new Vector2(0, -470), new Vector2(300, 30));
        view.mask = UI("FadeMask", canvas, Vector2.zero, new Vector2(1000, 1000), typeof(Image)).GetComponent<Image>();
        view.mask.color = new Color(0, 0, 0, 0);
        view.mask.gameObject.SetActive(false);

        ui.startPanel = Panel("StartPanel");
        // The countdown digits all sit hidden at the content's centre.
        foreach (var digit in new[] { "3", "2", "1" })
        {
            UI(digit, ui.startPanel.Find("Content"), Vector2.zero, new Vector2(1, 1), typeof(Image)).gameObject.SetActive(false);
        }
        view.startPanel = ui.startPanel.gameObject;
        ui.losePanel = Panel("LosePanel");
        Button("ContinueBtn", ui.losePanel.Find("Content"), new Vector2(-1, -1), ui.OnContinueButtonClick);
        Button("RestartBtn", ui.losePanel.Find("Content"), new Vector2(1, -1), ui.OnRestartButtonClick);
        ui.victoryPanel = Panel("VictoryPanel");
        Bones("star", ui.victoryPanel.Find("Content"), Vector3.zero);
        Button("VictoryBtn", ui.victoryPanel.Find("Content"), new Vector2(0, -1.5f), ui.OnVictoryButtonClick);
    }
}
