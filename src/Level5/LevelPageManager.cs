/*
 * Drives a level page. It finds its particles and controllers by scene object name, derives the
 * level number from its namespace, and starts the game, behind a scene lock unless the namespace
 * is Level1. On completion it unlocks the next map level, then goes to the map or a present popup.
 */
using UnityEngine;
using System.Collections;

namespace Level5
{
public class LevelPageManager : GamePageManager
{
    public static LevelPageManager Instance;

    public int currentLevelIndex;

    [Space]
    public GameUIController uiController;
    public GameViewController gameViewController;
    public ParticleSystem toolDoneParticle;

    private void Awake()
    {
        Instance = this;

        // These lookups depend on scene objects with exactly these names existing when Awake runs.
        levelfinishParticle = GameObject.Find("leveldone").GetComponent<ParticleSystem>();
        quanpingParticle = GameObject.Find("tooldone_fullscreen").GetComponent<ParticleSystem>();
        quanpingsmallParticle = GameObject.Find("tool_small").GetComponent<ParticleSystem>();

        uiController = GameObject.Find("Canvas").GetComponent<GameUIController>();
        gameViewController = GameObject.Find("GameView").GetComponent<GameViewController>();
    }

    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);

        string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
        Debug.Log("currentLevelName: " + currentLevelName);

        // Reads only the final character of the namespace, so "Level5" yields 5.
        currentLevelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length-1, 1));

        if (currentLevelName == "Level1") {
            StartGame();
        }
        else
        {
            ShowSceneLock(currentLevelName, () =>
            {
                StartGame();
            });
        }
    }

    public void StartGame()
    {
        BlockLayer.Show("BlockLayer2");

        gameViewController.gameObject.SetActive(true);

        // The handler is attached before StartPreLoad so it is in place when preloading completes;
        // it also removes the input block.
        gameViewController.OnPreloaded += () =>
        {
            BlockLayer.Remove();

            gameViewController.ShowStory(delegate
            {
                uiController.StartCoroutine(uiController.ShowUI(0.7f));
            });

        };

        gameViewController.StartPreLoad();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    public void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        // This only ever raises the unlocked map level: finishing level 5 with 3 unlocked stores 6
        // in UnlockManager and in sharedData, where the map page reads it to play its unlock
        // animation.
        if (UnlockManager.instance.GetUnlockMapLevel() < currentLevelIndex + 1)
        {
            BasePageManager.sharedData["UnlockedMap"] = currentLevelIndex + 1;
            UnlockManager.instance.SetMapLevel(currentLevelIndex + 1);
        }

        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/all_done");

        levelfinishParticle.Play();

        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(2f);

        BlockLayer.Remove();

        // The present popup appears only when neither full unlock applies and not every present
        // has been collected.
        if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() ||
            PresentPopupController.AllPresentGot)
        {
            Loading.Create("MapPage", 0.5f);
        }
        else
        {
            BasePopUp.Show<PresentPopupController>("PresentPopup");
        }
    }
}
}
