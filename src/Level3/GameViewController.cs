/*
 * Drives the third level's playing field, where five tools, held in order in `tools`, are each
 * finished once to complete the level. For the salad, pasta, soup and match tools, a popup
 * produces an object that is reparented and tweened onto its display spot. The juice tool is
 * dragged onto a target and confirmed, then runs a timed pour sequence. Every finished tool goes
 * through SetToolDone, which plays effects, sends "OnComplete" to the tool and recounts finished
 * tools. In ordered mode it then enables the next tool, and it starts the finish story once all
 * five are done.
 */
using System;
using System.Collections;
using UnityEngine;
using Bone2D;
using DG.Tweening;
using UnityEngine.UI;
using MyTools;

namespace Level3
{
    public class GameViewController : BaseView
    {
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder = false; //是否按顺序使用工具
        [Space]
        public Transform container;
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public Transform gaming;
        [Space]
        public UIToolCompleteCheck[] tools = null;
        [Header("沙拉")]
        public Transform saladParent;
        [Header("意面")]
        public Transform pastaParent;
        [Header("汤")]
        public Transform soupParent;
        [Header("果汁")]
        public Slot bottleAfterSlot = null;
        public Slot juiceSlot = null;
        public Slot corkSlot = null;
        public Slot bottleSlot = null;
        public ParticleSystem juiceParticle = null;
        public Armature cupArmature = null;
        [Header("火柴")]
        public Transform matchParent;
        public RectTransform matchTool = null;
        public GameObject matchTip1 = null;
        public GameObject matchTip2 = null;
        public GameObject matchTip3 = null;
       
        [Space] //倒水声
        public GameObject pourwater;

        /// <summary>
        /// Offset captured in OnBottleHover and consumed as a relative move in OnBottleConfirm, so
        /// the hover must come first.
        /// </summary>
        private Vector3 targetPos = new Vector3();
        #region ShowStory

        /// <summary>
        /// The callback runs when the start story ends, and the playing field is shown after it.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack.Invoke();
                ShowMainArmature();
            };
        }

        #endregion

        #region GameView初始化
        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        /// <summary>
        /// Resets the field's scale, activates it and slides it to local x -7.6 over 2 seconds,
        /// with a block layer shown during the slide.
        /// </summary>
        private void ShowMainArmature()
        {
            gaming.localScale = Vector3.one;
            gaming.gameObject.SetActive(true);
            BlockLayer.Show("BlockLayer2");

            gaming.DOLocalMoveX(-7.6f, 2).OnComplete(() =>
            {
                BlockLayer.Remove();
            });
        }
        #endregion

        #region 做沙拉

        public void OnSaladClick(Transform tool)
        {
            LevelPageManager.Instance.uiController.ShowSaladPopup(tool);
        }

        /// <summary>
        /// Reparenting keeps the bowl's world position, so the jump to local zero carries it from
        /// where the popup left it onto saladParent's origin. It shrinks there in the same 0.7 s
        /// after a 0.2 s delay. Tool 0 is marked done at once, not after the tween.
        /// </summary>
        public void RefreshSaladDisplay(MakeSaladPopupController controller)
        {
            Transform saladbowl = controller.bowl;
            saladbowl.transform.parent = saladParent;

            saladbowl.DOScale(Vector3.one * 0.3f, 0.7f).SetDelay(0.2f);
            saladbowl.DOLocalJump(Vector3.zero, 2.5f, 1, 0.7f).SetDelay(0.2f).OnComplete(()=>
            {
                PlaySmallParticle(saladParent.position);
                ResetSortLayerToDefault(saladbowl);
            });
            SetToolDone(tools[0].gameObject);
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips inactive children, so only active
        /// sprites and the root Armature move back to "Default".
        /// </summary>
        private void ResetSortLayerToDefault(Transform parent)
        {
            SpriteRenderer[] arr = parent.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sp in arr)
            {
                sp.sortingLayerName = "Default";
            }
            Armature arm = parent.GetComponent<Armature>();
            if (arm != null)
            {
                arm.sortingLayerName = "Default";
            }
        }

        #endregion

        #region 做意面
        public void OnPastaClick(Transform tool)
        {
            LevelPageManager.Instance.uiController.ShowPastaPopup(tool);
        }

        public void RefreshPastaDisplay(MakePastaPopup controller)
        {
            Transform pasta = controller.pasta;
            pasta.transform.parent = pastaParent;

            // Same flow as the salad, but with a 0.003 target scale.
            pasta.DOScale(Vector3.one * 0.003f, 0.7f).SetDelay(0.2f);
            pasta.DOLocalJump(Vector3.zero, 2.5f, 1, 0.7f).SetDelay(0.2f).OnComplete(() =>
            {
                PlaySmallParticle(pastaParent.position);
                ResetSortLayerToDefault(pasta);
            });
            SetToolDone(tools[1].gameObject);
        }
        #endregion

        #region make soup
        public void OnSoupClick(Transform tool)
        {
            LevelPageManager.Instance.uiController.ShowSoupPopup(tool);
        }

        /// <summary>
        /// Mirrors RefreshPastaDisplay, using the popup's plate, soupParent and tool 2.
        /// </summary>
        public void RefreshSoupDisplay(MakeSoupPopup controller)
        {
            Transform soup = controller.plate;
            soup.transform.parent = soupParent;

            soup.DOScale(Vector3.one * 0.003f, 0.7f).SetDelay(0.2f);
            soup.DOLocalJump(Vector3.zero, 2.5f, 1, 0.7f).SetDelay(0.2f).OnComplete(() =>
            {
                PlaySmallParticle(soupParent.position);
                ResetSortLayerToDefault(soup);
            });
            SetToolDone(tools[2].gameObject);
        }

        #endregion

        #region juice

        /// <summary>
        /// Locks the bottle in place by disabling dragging and auto-return, so it stays on the
        /// target until OnBottleConfirm. Example: collider at (3,1,0) and trigger point at (1,0,0)
        /// give targetPos (2,1,0).
        /// </summary>
        public void OnBottleHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.SetDragEnable(false);
            tool.drager.releaseAutoBack = false;
            targetPos = tool.currentCollider.transform.position - tool.drager.triggerPos.position;
            LevelPageManager.Instance.uiController.ShowSecondBar(0);
            BlockLayer.Remove();
        }

        /// <summary>
        /// Parses the object name from its sixth character on as a 1-based number. A suffix of 7
        /// gives index 6, so the cork and bottle slots show frame 6 and the juice and after-bottle
        /// slots show frame 2 (6/3), one juice frame per three bottles.
        /// </summary>
        public void OnBottleSelect(GameObject go)
        {
            int index = int.Parse(go.name.Substring(5)) - 1;
            bottleAfterSlot.displayIndex = index / 3;
            juiceSlot.displayIndex = index / 3;
            corkSlot.displayIndex = index;
            bottleSlot.displayIndex = index;
        }

        public void OnBottleConfirm()
        {
            BlockLayer.Show("BlockLayer2");
            Armature arm = tools[3].transform.GetChild(0).GetComponent<Armature>();
            // SetRelative moves the bottle by targetPos, putting its trigger point on the
            // collider. Animations 1 and 2 then chain before the pour starts.
            tools[3].transform.DOMove(targetPos, 0.5f).SetRelative().OnComplete(() =>
            {
                arm.PlayAnimationByIndex(1, () =>
                {
                    arm.PlayAnimationByIndex(2, () =>
                    {
                        StartCoroutine(JuiceAnimate());
                        BlockLayer.Remove();
                    });
                });
            });
        }

        /// <summary>
        /// The timeline runs 0.3 s into animation 3 before the pour begins, 1 s of pouring, then
        /// 1.3 s before the sparkle. After that the bottle is returned with auto-back re-enabled,
        /// and the tool is marked done only when that return tween reports it is over.
        /// </summary>
        private IEnumerator JuiceAnimate()
        {
            BlockLayer.Show("BlockLayer2");
            tools[3].transform.GetChild(0).GetComponent<Armature>().PlayAnimationByIndex(3);
            yield return new WaitForSeconds(0.3f);
            pourwater.SetActive(true);
            juiceParticle.Play();
            cupArmature.PlayAnimationByIndex(1);

            yield return new WaitForSeconds(1f);//果汁倒完 流出来
            pourwater.SetActive(false);
            juiceParticle.Stop();

            yield return new WaitForSeconds(1.3f);//木塞抖动时间
            PlaySmallParticle(juiceParticle.transform.position);
            tools[3].transform.GetComponent<UGUIDrag>().releaseAutoBack = true;
            tools[3].transform.GetComponent<UGUIDrag>().BackPosition();
            tools[3].transform.GetComponent<UGUIDrag>().OnTweenOverAction += (obj) =>
            {
                SetToolDone(tools[3].gameObject);
                BlockLayer.Remove();
            };
        }


        #endregion

        #region 火柴
        public void OnMatchClick(Transform tool)
        {
            LevelPageManager.Instance.uiController.ShowMatchPopup(tool);
        }

        /// <summary>
        /// Touch on the match tool is disabled first, so the popup cannot be reopened. After the
        /// jump the popup's match is hidden and matchTool takes its place at the same world
        /// position, with all three tips shown as targets.
        /// </summary>
        public void RefreshMatchDisplay(MatchPopup controller)
        {
            tools[4].SetTouchEnable(false);
            Transform match = controller.match;
            match.transform.parent = matchParent;

            match.DOLocalJump(Vector3.zero, 2.5f, 1, 0.7f).SetDelay(0.2f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Vo/73");

                match.gameObject.SetActive(false);
                matchTool.gameObject.SetActive(true);
                matchTool.position = match.position;

                matchTip1.gameObject.SetActive(true);
                matchTip2.gameObject.SetActive(true);
                matchTip3.gameObject.SetActive(true);
             });
        }

        public void OnMatchHover(CollisionTriggerTool tool)
        {
            // The collider's name from its tenth character on is read as a 1-based target number.
            // A suffix of 2 gives index 1, which hides matchTip2 and activates child 1 of the
            // collider's parent.
            int index = int.Parse(tool.currentCollider.gameObject.name.Substring(9)) - 1;

            if(index == 0)
            {
                matchTip1.gameObject.SetActive(false);
            }
            if (index == 1)
            {
                matchTip2.gameObject.SetActive(false);
            }
            if (index == 2)
            {
                matchTip3.gameObject.SetActive(false);
            }

            tool.currentCollider.transform.parent.GetChild(index).gameObject.SetActive(true);
            PlaySmallParticle(tool.currentCollider.transform.parent.GetChild(index).position);
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            // Once RemoveCurrentCollider invokes this callback, the tool is locked, slid to
            // anchored x 550 and marked done.
            tool.RemoveCurrentCollider(() => 
            {
                BlockLayer.Show("BlockLayer2");
                tool.SetDragEnable(false);
                tool.drager.releaseAutoBack = false;

                tool.GetComponent<RectTransform>().DOAnchorPosX(550, 1f).OnComplete(()=>
                {

                    SetToolDone(tools[4].gameObject);
                    BlockLayer.Remove();
                });

            }, autoRemoveDrag: true);
            
        }
        #endregion

        #region PlaySmallParticle
        /// <summary>
        /// Moves the shared small particle system to the given position before playing it, so only
        /// one burst can be visible at a time.
        /// </summary>
        public void PlaySmallParticle(Vector3 position)
        {
            LevelPageManager.Instance.quanpingsmallParticle.transform.position = position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        #endregion

        #region 工具做好之后的判断

        /// <summary>
        /// Drag and raycasts stay off until the 1.8 s step. At 1.5 s a star image is spawned from
        /// Resources and flown to just right of the tool, then destroyed.
        /// </summary>
        private void SetToolDone(GameObject t)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            CollisionTriggerTool tool = t.GetComponent<CollisionTriggerTool>();
            if (tool)
            {
                tool.SetDragEnable(false);
            }
            Image img = t.GetComponent<Image>();
            if (img)
            {
                img.raycastTarget = false;
            }
            StartCoroutine(DelayCallBack(1.5f, ()=>
            {
                AudioManager.Instance.PlaySoundEffect("UI/tool_done");
                Transform prefab = Resources.Load<Transform>("StarAnimImage");
                Transform starAnimImage = Instantiate(prefab);
                starAnimImage.DOMove(t.transform.position+ new Vector3(0.2f, 0, 0),0.5f).SetDelay(0.5f).OnComplete(()=> 
                {
                    Destroy(starAnimImage.gameObject);
                });
            }));
            LevelPageManager.Instance.quanpingParticle.Play();
            StartCoroutine(DelayCallBack(1.8f, () =>
            {
                // The tool receives "OnComplete" before the count is taken, and its raycast target
                // is restored.
                t.SendMessage("OnComplete");
                if (img)
                {
                    img.raycastTarget = true;
                }
                int doneCount = 0;
                foreach (UIToolCompleteCheck check in tools)
                {
                    if (check.Complete)
                    {
                        doneCount++;
                    }
                }
                // Five equals the number of tool slots handled above. Below that, ordered mode
                // uses doneCount as the index of the next tool. For example, a count of 2 pans the
                // field to x -2.5 and then enables tools[2].
                if (doneCount == 5)
                {
                    StartCoroutine(StartFinishStory());
                }
                else
                {
                    if (useToolInOrder)
                    {
                        if (doneCount == 2)
                        {
                            gaming.transform.DOLocalMoveX(-2.5f, 1.5f).OnComplete(() =>
                             {
                                 tools[doneCount].SetTouchEnable(true);
                             });
                        }
                        else if (doneCount == 4)
                        {
                            gaming.transform.DOLocalMoveX(-7.6f, 1.5f).OnComplete(() =>
                             {
                                 tools[doneCount].SetTouchEnable(true);
                             });
                        }
                        else
                        {
                            tools[doneCount].SetTouchEnable(true);
                        }
                    }
                }
            }));
        }       
        #endregion

        #region FinishStory

        /// <summary>
        /// After 0.5 s the first bar is hidden, and after 0.8 s more the field is hidden and the
        /// finish story is started. OnGameDone is subscribed to its end, which completes the level.
        /// </summary>
        private IEnumerator StartFinishStory()
        {
            yield return new WaitForSeconds(0.5f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            yield return new WaitForSeconds(0.8f);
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
        #endregion

    }

}
