/*
 * Runs the final page. After the loading screen goes, a scene lock for Level6 must be passed; then
 * the finish view preloads, plays its story and the UI slides in. Completing the level saves
 * progress and loads the map.
 */
using UnityEngine;
using System.Collections;

public class FinishPageManager : GamePageManager
{
    public static FinishPageManager Instance;

    [Space]
    public FinishUIController uiController;
    public FinishGameViewController gameViewController;
    public ParticleSystem toolDoneParticle;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);

        ShowSceneLock("Level6", () =>
        {
            StartFinish();
        });
    }

    public void StartFinish()
    {
        BlockLayer.Show("BlockLayer2");

        gameViewController.gameObject.SetActive(true);
        // Subscribed before StartPreLoad so the handler exists when preloading finishes; input
        // stays blocked until then.
        gameViewController.OnPreloaded += () =>
        {
            BlockLayer.Remove();

            gameViewController.ShowStory(delegate
            {
                uiController.StartCoroutine(uiController.ShowUI(2f));
            });
        };

        gameViewController.StartPreLoad();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override void OnUnlockLevels()
    {
    }

    public void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        BlockLayer.Show("BlockLayer2");
        UnlockManager.instance.SaveLvCompleteCount();

        // Input is blocked for this second so nothing interrupts the switch to the map page.
        yield return new WaitForSeconds(1f);

        BlockLayer.Remove();

        Loading.Create("MapPage", 0f);
    }


}
