/*
 * Drives one level page from loading to completion. Awake caches the scene's particles and the UI
 * and game-view controllers by object name and publishes the single Instance. After loading is
 * removed, the level number is taken from this class's namespace and the game starts, behind a
 * scene lock for any level but Level1. StartGame preloads the game view, then plays its story and
 * slides in the UI. SetLevelComplete records progress, plays the finish effect and leads either to
 * the map or to a present popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Level4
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
            // Static handle that other controllers use to reach this page; the last Awake to run
            // sets it.
            Instance = this;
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
            // The namespace here is Level4, so levelName is "Level4" and its last character gives
            // currentLevelIndex 4; only that one character is parsed, so the name must end in a
            // single digit.
            string levelName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + levelName);
            currentLevelIndex = int.Parse(levelName.Substring(levelName.Length - 1, 1));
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
            // The handler is attached before StartPreLoad so it is in place when preloading
            // finishes; the block layer keeps input off until then.
            gameViewController.OnPreloaded += () =>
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
        IEnumerator ShowLevelComplete()
        {
            // Only raises the unlocked map level: with currentLevelIndex 4 and 3 levels unlocked
            // it becomes 5, while a value already at 5 or above is left alone.
            if (UnlockManager.instance.GetUnlockMapLevel() < currentLevelIndex +1)
            {
                sharedData["UnlockedMap"] = currentLevelIndex + 1;
                UnlockManager.instance.SetMapLevel(currentLevelIndex + 1);
            }

            UnlockManager.instance.SaveLvCompleteCount();
            AudioManager.Instance.PlaySoundEffect("UI/all_done");
            
            levelfinishParticle.Play();
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(2f);
            BlockLayer.Remove();
            // After the 2 second blocked pause for the particle, the player goes straight to the
            // map if content or the full version is unlocked or every present is collected;
            // otherwise the present popup is shown.
            if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot)
            {
                Loading.Create("MapPage");
            }
            else
            {
                BasePopUp.Show<PresentPopupController>("PresentPopup");
            }
        }
    }
}
