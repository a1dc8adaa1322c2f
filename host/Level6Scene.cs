using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Level6 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel6()
    {
        SceneManager.Register("Level6", BuildLevel6);
        Resources.Register("MagicParticle", () => Node("MagicParticle", null, Vector3.zero, typeof(ParticleSystem)));
    }

    /// <summary>
    /// The finish page: the page, the game view with the story's armature, and the canvas with the
    /// top buttons, the story's bottom text and SkipBtn, and the teaser panel "next" (its text,
    /// background, sliding display, the button that starts it and SkipNextBtn).
    /// </summary>
    static void BuildLevel6()
    {
        var page = Node("FinishPageManager", null, Vector3.zero).AddComponent<FinishPageManager>();
        var view = Node("GameView", null, Vector3.zero).AddComponent<FinishGameViewController>();
        var story = Node("Level6Story", view.transform, Vector3.zero).AddComponent<Level6Story>();
        story.lv6_1 = Bones("lv6_1", story.transform, Vector3.zero);
        view.story = story;
        page.gameViewController = view;

        var canvas = Canvas();
        var ui = canvas.gameObject.AddComponent<FinishUIController>();
        (ui.btnHome, ui.btnStore, ui.btnMoregame) = TopButtons(canvas);
        page.uiController = ui;

        story.bottomText = BottomText(canvas);
        Button("SkipBtn", canvas, new Vector2(400, -400), story.SkipAll);

        // The teaser: its background with the display that slides one 768-unit page a line and
        // the typed text, the button that starts the narration and the skip button.
        story.next = UI("next", canvas, Vector2.zero, Vector2.zero);
        story.nextBG = UI("NextBG", story.next, Vector2.zero, new Vector2(768, 500), typeof(Image)).GetComponent<Image>();
        story.nextDisplay = UI("NextDisplay", story.nextBG.transform, Vector2.zero, new Vector2(768 * 6, 500));
        story.nextText = UI("NextText", story.nextBG.transform, new Vector2(0, -200), new Vector2(700, 100), typeof(Text)).GetComponent<Text>();
        story.nextBG.gameObject.SetActive(false);
        Button("NextBtn", story.next, new Vector2(0, -300), story.OnNext);
        UI("SkipNextBtn", story.next, new Vector2(400, -400), new Vector2(120, 60), typeof(Image), typeof(UITouchScale));
        story.next.gameObject.SetActive(false);
    }
}
