/*
 * Ties the Level2 scene to its shared page flow: Awake caches the scene's particle systems and the
 * UI and game-view controllers, and the base class's loading hooks then start play. Once loading
 * is removed, the level number is taken from the namespace, the scene lock runs, and StartGame
 * preloads the game view, plays its story and then slides in the UI. SetLevelComplete raises the
 * saved map progress and ends in either the map page or a present popup.
 */
using System.Collections;
using UnityEngine;

namespace Level2
{
    public class LevelPageManager : GamePageManager
    {
        /// <summary>
        /// Set in Awake, so other scripts can reach the last-awoken manager through it.
        /// </summary>
        public static LevelPageManager Instance;

        public int currentLevelIndex;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        public ParticleSystem toolDoneParticle;

        private void Awake()
        {
            Instance = this;

            // The first three fields are declared on the base class; these scene objects must
            // exist by name, or Awake throws.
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

            // The namespace of this class is "Level2", so the last character gives
            // currentLevelIndex 2; only a single trailing digit is read.
            string levelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + levelName);
            currentLevelIndex = int.Parse(levelName.Substring(levelName.Length - 1, 1));

            // Only "Level1" skips the lock; here the name is "Level2", so play starts through
            // ShowSceneLock.
            if (levelName == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(levelName, () =>
                {
                    StartGame();
                });
            }
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is attached before StartPreLoad, so a preload that completes during that
            // call still runs it.
            gameViewController.OnPreloaded += delegate
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(0.7f));
                });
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

        private IEnumerator ShowLevelComplete()
        {
            // Progress only moves forward: with currentLevelIndex 2, a saved level of 1 becomes 3,
            // while a saved 5 is left alone.
            if (UnlockManager.instance.GetUnlockMapLevel() < currentLevelIndex + 1)
            {
                sharedData["UnlockedMap"] = currentLevelIndex + 1;
                UnlockManager.instance.SetMapLevel(currentLevelIndex + 1);
            }
			UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("UI/all_done", 1f);
            levelfinishParticle.Play();
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(2f);
            BlockLayer.Remove();
            // With every unlock flag false and presents still left, a present popup is shown
            // instead of going back to the map.
            if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot)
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
