/*
 * Serves as the level's singleton page manager, looked up through Instance by the view and story
 * code. Awake binds the particle systems, UI controller and game view by scene object name. When
 * loading finishes it derives the level number from the namespace and starts the game, directly or
 * after ShowSceneLock. StartGame waits for the view to preload, then runs the start story and
 * shows the UI. SetLevelComplete records progress, then opens the map or the present popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Level3;

namespace Level3
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        public int currentLevelIndex;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;
        public ParticleSystem toolDoneParticle;//破碎效果

        private void Awake()
        {
            // Instance is overwritten by each Awake, so the last manager to wake wins.
            Instance = this;
            levelfinishParticle = GameObject.Find("leveldone").GetComponent<ParticleSystem>();//黄金
            quanpingParticle = GameObject.Find("tooldone_fullscreen").GetComponent<ParticleSystem>();//全屏幕
            quanpingsmallParticle = GameObject.Find("tool_small").GetComponent<ParticleSystem>();//热气
            uiController = GameObject.Find("Canvas").GetComponent<GameUIController>();
            gameViewController = GameObject.Find("GameView").GetComponent<GameViewController>();
        }

        protected override void Init(){}

        protected override void OnLoadingRemoved()
        {


            ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);//显示横幅
            // The namespace of the declaring type is used, so for this class it is "Level3".
            string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;//获得命名空间
            Debug.Log("currentLevelName: "+currentLevelName);
            // Only the final character is parsed: "Level3" yields 3.
            currentLevelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));//获得关卡的索引 数组化 赋值

            if (currentLevelName == "Level1")
            {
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
            // Subscribed before StartPreLoad so the handler is already attached when preloading
            // reports completion.
            gameViewController.OnPreloaded += (() =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(()=>
                {
                    uiController.StartCoroutine(uiController.ShowUI(0.7f));
                });
            });
            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents() //解锁工具和装饰
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }

        #region LevelComplete

        public void SetLevelComplete()
        {
            StartCoroutine(ShowLevelComplete());
        }


        private IEnumerator ShowLevelComplete()
        {
            // The stored map level only grows. On level 3 the target is 4, written only if the
            // stored value is below 4.
            if (UnlockManager.instance.GetUnlockMapLevel() < currentLevelIndex + 1)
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
            // After a 2 s blocked pause, players who have all content, the full version or every
            // present go to the map page, and everyone else sees the present popup.
            if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot)
                Loading.Create("MapPage");
            else
                BasePopUp.Show<PresentPopupController>("PresentPopup");
        }
        #endregion
    }
}
