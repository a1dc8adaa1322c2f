/*
 * Sets up and runs a level page. Awake publishes the static Instance and looks up scene objects by
 * name. OnLoadingRemoved works out the level number and starts the game, directly for Level1 or
 * after ShowSceneLock otherwise, and StartGame preloads the game view, then shows the story, then
 * the UI. SetLevelComplete saves progress and, two seconds later, opens the map page or a present
 * popup.
 */
using System.Collections;
using UnityEngine;

namespace Level1
{
    public class LevelPageManager : GamePageManager
    {
        /// <summary>
        /// Assigned in Awake; other scripts, such as the herb popup, reach the game view controller
        /// through it.
        /// </summary>
        public static LevelPageManager Instance;

        public int currentLevelIndex;

        [Space] public GameUIController uiController;

        public GameViewController gameViewController;

        //particle
        public ParticleSystem toolDoneParticle;

        private void Awake()
        {
            Instance = this;
            // GameObject.Find only returns active objects with these exact names.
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

            var namespaceName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + namespaceName);

            //get name
            currentLevelIndex = int.Parse(namespaceName.Substring(namespaceName.Length - 1, 1));

            if (namespaceName == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(namespaceName, () => { StartGame(); });
            }
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is attached before StartPreLoad so that a preload that completes at once
            // is not missed.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() => { uiController.StartCoroutine(uiController.ShowUI(0.7f)); });
            };
            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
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
            //save unlock
            if (UnlockManager.instance.GetUnlockMapLevel() < currentLevelIndex + 1)
            {
                // The stored map level only rises: finishing level 1 with 1 stored saves 2, while
                // a stored 3 stays 3.
                sharedData["UnlockedMap"] = currentLevelIndex + 1;
                UnlockManager.instance.SetMapLevel(currentLevelIndex + 1);
            }

            UnlockManager.instance.SaveLvCompleteCount();
            //sound
            AudioManager.Instance.PlaySoundEffect("UI/all_done");
            //particle
            levelfinishParticle.Play();
            // Input is blocked during the two-second celebration before leaving the level.
            BlockLayer.Show("BlockLayer2");

            yield return new WaitForSeconds(2);
            BlockLayer.Remove();

            // The present popup appears only when no unlock option applies and not every present
            // has been collected.
            if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion()
                                                             || PresentPopupController.AllPresentGot)
            {
                Loading.Create("MapPage", .5f);
            }
            else
            {
                BasePopUp.Show<PresentPopupController>("PresentPopup");
            }
        }
    }
}
