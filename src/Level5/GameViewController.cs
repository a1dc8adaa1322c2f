/*
 * Runs the level 5 minigame, an endless vertical run. ShowStory plays the opening cutscene, fades
 * into the gaming view and asks the UI for the start panel, whose countdown calls GameFirstStart.
 * While gameIsRun is set, Update scrolls the mover down, fills the progress bar from the distance
 * covered and spawns stages and enemies at fixed spacings; near the end it stops spawning, and
 * past passDistance it flies the player off and shows the victory panel. Stages and enemies are
 * recycled through a name-keyed pool in objDic. GamePass plays the finish story, whose end marks
 * the level complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Level5
{
    public class GameViewController : BaseView
    {
        [Space]
        public Transform container;
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public Transform gaming;
        public Image mask;
        public GameObject startPanel;
        [Header("泡泡游戏")]
        [Header("配置信息")]
        public float minX;
        public float maxX;
        public float moveSpeed;
        public float stageDurationY;
        public float enemyDurationY;
        public float passDistance;
        [Header("预制物体")]
        public Transform keeper;
        public Transform mover;
        public Transform[] stages;
        public Transform startStage;
        public Transform endStage;
        public Transform[] enemys;
        public Transform player;
        [Header("进度条")]
        public ProgressIndicator progress;
        [Header("事件")]
        public UnityEngine.Events.UnityEvent onGameStart;
        public UnityEngine.Events.UnityEvent onGameContinue;

        bool gameIsRun;
        Vector3 playerInitPosition;

        /// <summary>
        /// Distance scrolled since the last enemy or stage was spawned; each resets to 0 when its
        /// spacing is reached.
        /// </summary>
        float currentEnemyDurationY;
        float currentStageDurationY;

        [SerializeField]
        float currentDistance;

        /// <summary>
        /// Next slot numbers; each new stage or enemy is placed one spacing above the previous one
        /// in mover space.
        /// </summary>
        int stageNum;
        int enemyNum;

        List<Transform> stageList = new List<Transform>();
        List<Transform> enemyList = new List<Transform>();

        /// <summary>
        /// Pool of parked objects keyed by prefab name; BuildObj takes from it and DestroyObj
        /// returns to it.
        /// </summary>
        Dictionary<string, List<Transform>> objDic = new Dictionary<string, List<Transform>>();
        /// <summary>
        /// Lets the first start keep the progress bar as it is; every later start resets it.
        /// </summary>
        bool isFirstStart = true;
        public void ShowStory(System.Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

            startStory.StartStory();
            // When the story ends, the mask fades in over 1 second to hide the swap, the story
            // object is destroyed and the gaming view shown, then the mask fades out over 1 second
            // before the callback and the start panel.
            startStory.OnStoryEnd += () =>
            {
                mask.gameObject.SetActive(true);
                mask.DOFade(1, 1f).OnComplete(() =>
                {
                    Destroy(startStory.gameObject);
                    gaming.localScale = Vector3.one;
                    gaming.gameObject.SetActive(true);
                    startPanel.SetActive(true);
                    mask.DOFade(0, 1).OnComplete(() =>
                    {
                        mask.gameObject.SetActive(false);
                        callBack();
                        ShowMainArmature();
                    });
                });
            };
        }
        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        void ShowMainArmature()
        {
            LevelPageManager.Instance.uiController.ShowStartPanel();
            // The player's scene position is recorded before GameInit, which moves the player back
            // to it.
            playerInitPosition = player.position;
            GameInit();
        }

        void Start()
        {

        }

        //游戏初始化，不开始游戏
        public void GameInit()
        {
            player.position = playerInitPosition;
            mover.position = Vector3.zero;
            // Every live stage and enemy goes back to the pool, then three of each are built:
            // stages at 0, 1 and 2 spacings, enemies starting one spacing up from -3.74.
            foreach (var item in stageList)
            {
                DestroyObj(item.gameObject);
            }
            stageList.Clear();
            foreach (var item in enemyList)
            {
                DestroyObj(item.gameObject);
            }
            enemyList.Clear();
            stageNum = 0;
            enemyNum = 1;
            for (int i = 0; i < 3; i++)
            {
                CreateStage();
                CreateEnemy();
            }
            currentEnemyDurationY = 0;
            currentStageDurationY = 0;
            currentDistance = 0;
        }

        public void GameFirstStart()
        {
            // Later starts go through GameStart, which resets the progress bar first.
            if (!isFirstStart)
            {
                GameStart();
                return;
            }
            isFirstStart = false;
            progress.showProgress("Life");
            gameIsRun = true;
            onGameStart.Invoke();
        }

        public void GameStart()
        {
            progress.resetProgress("Life");
            progress.showProgress("Life");
            gameIsRun = true;
            onGameStart.Invoke();
        }

        public void GameOver(float delay = 0f)
        {
            // Update stops at once; the lose panel only follows after delay seconds.
            gameIsRun = false;
            StartCoroutine(DelayCallBack(delay, () =>
            {
                LevelPageManager.Instance.uiController.ShowLosePanel();
            }));
        }

        public void GameContinue()
        {
            // Enemies within 2 units of the player are recycled and each replaced by a new one
            // higher up; i is stepped back so the element that slides into the removed slot is
            // checked too.
            for (int i = 0; i < enemyList.Count; i++)
            {
                if (Vector2.Distance(enemyList[i].position, player.transform.position) < 2)
                {
                    DestroyObj(enemyList[i].gameObject);
                    enemyList.RemoveAt(i--);
                    CreateEnemy();
                }
            }
            onGameContinue.Invoke();
            gameIsRun = true;
        }

        public void GamePass()
        {
            StartCoroutine(StartFinishStory());
        }

        void Update()
        {
            if (!gameIsRun) return;

            // Fraction of the run done, for example 30 of passDistance 100 gives 0.3.
            progress.setProgress("Life", currentDistance / passDistance);
            if (currentDistance > passDistance)
            {
                // Both this view and the player controller stop; the player then flies to (0, 8.3)
                // over 2 seconds before the victory panel opens.
                gameIsRun = false;
                player.GetComponent<PlayerController>().gameIsRun = false;
                player.DOMove(new Vector3(0, 8.3f), 2).OnComplete(() =>
                {
                    LevelPageManager.Instance.uiController.ShowVictoryPanel();
                });
                return;
            }
            // deltaMove.y is negative, so subtracting it grows the counters: moveSpeed 5 at 0.02
            // seconds per frame moves the mover 0.1 down and adds 0.1 to each.
            var deltaMove = Vector3.down * Time.deltaTime * moveSpeed;
            mover.Translate(deltaMove);
            currentEnemyDurationY -= deltaMove.y;
            currentStageDurationY -= deltaMove.y;
            currentDistance -= deltaMove.y;

            // A new stage is added each time stageDurationY of scrolling has passed.
            if (currentStageDurationY >= stageDurationY)
            {
                currentStageDurationY = 0;
                CreateStage();
            }
            // In the last 10 units no enemies spawn, and WillPass is called on every such frame.
            if (currentDistance > passDistance - 10)
            {
                player.GetComponent<PlayerController>().WillPass();
            }
            else
            {
                if (currentEnemyDurationY >= enemyDurationY)
                {
                    currentEnemyDurationY = 0;
                    CreateEnemy();
                }
            }
        }

        public void CreateStage()
        {
            // Random.Range with ints excludes 5, so one of the first five entries of stages is
            // chosen.
            var index = Random.Range(0, 5);
            Transform t = BuildObj(stages[index].gameObject);
            t.SetParent(mover);
            var y = stageNum * stageDurationY;
            stageNum += 1;
            t.localPosition = new Vector3(0, y, 5);
            stageList.Add(t);
            // Only the oldest stage is checked, and at most one is recycled per call, once it has
            // scrolled below y -6 in world space.
            if (stageList[0].position.y < -6.0f)
            {
                DestroyObj(stageList[0].gameObject);
                stageList.RemoveAt(0);
            }
        }

        public void CreateEnemy()
        {
            // Enemy 0 goes on the left between minX and -1, enemy 1 on the right between 1 and
            // maxX, leaving the middle strip clear.
            var index = UnityEngine.Random.Range(0, 2);
            Transform t = BuildObj(enemys[index].gameObject);
            t.SetParent(mover);
            float x;
            if (index == 0)
            {
                x = Random.Range(minX, -1f);
            }
            else
            {
                x = Random.Range(1, maxX);
            }
            // With enemyDurationY 4, the enemies built by GameInit sit at y 0.26, 4.26 and 8.26 in
            // mover space.
            float y = -3.74f + enemyDurationY * enemyNum;
            enemyNum += 1;
            t.localPosition = new Vector3(x, y, 5);

            enemyList.Add(t);
            if (enemyList[0].position.y < -6.0f)
            {
                DestroyObj(enemyList[0].gameObject);
                enemyList.RemoveAt(0);
            }
        }

        public Transform BuildObj(GameObject go)
        {
            Transform t;
            if (objDic.ContainsKey(go.name))
            {
                // Reuses the first pooled object and drops the key once its list is empty, so
                // ContainsKey means at least one is available.
                t = objDic[go.name][0];
                objDic[go.name].RemoveAt(0);
                if (objDic[go.name].Count == 0)
                {
                    objDic.Remove(go.name);
                }
            }
            else
            {
                t = Instantiate(go).transform;
                // Instantiate would name the copy after the prefab with a clone suffix; resetting
                // the name makes DestroyObj file it under the prefab's key.
                t.gameObject.name = go.name;
            }
            return t;
        }

        public void DestroyObj(GameObject go)
        {
            // Returned objects are parented under keeper and stay active; BuildObj's callers
            // reparent them.
            go.transform.SetParent(keeper);
            if (objDic.ContainsKey(go.name))
            {
                objDic[go.name].Add(go.transform);
            }
            else
            {
                List<Transform> pool = new List<Transform>();
                pool.Add(go.transform);
                objDic.Add(go.name, pool);
            }
        }

        IEnumerator StartFinishStory()
        {
            // After a 0.5 second pause the gaming view is hidden and the finish story shown; its
            // end marks the level complete through OnGameDone.
            yield return new WaitForSeconds(0.5f);
            gaming.gameObject.SetActive(false);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }

        public void OnGameDone()
        {
            LevelPageManager.Instance.SetLevelComplete();
        }
    }
}
