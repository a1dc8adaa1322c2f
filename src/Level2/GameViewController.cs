/*
 * Runs Level 2's play flow. After the intro story it reveals the scene. It then handles hover
 * callbacks from the drag tools (scissors, soap and brush, needle and ointment, clamp). Each
 * callback fades or removes targets, moves the progress indicator, and returns the tool before
 * SetToolDone marks it finished. BlockLayer.Show and Remove bracket each animation so input is
 * held while it plays. The ointment and clamp tools pause on a target, open a second bar for a
 * style choice and finish through their Confirm methods. A cookie-feeding mini-game ends after
 * eight hits by starting the finish story, which reports the level complete.
 */
using System;
using System.Collections;
using System.Linq;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Level2
{
    public class GameViewController : BaseView
    {
        /// <summary>
        /// When true, SetToolDone enables only the next tool in the tools array, chosen by how many
        /// tools are already complete.
        /// </summary>
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder;
        [Space]
        public Transform container;
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public Transform gaming;
        public Armature dolphin;

        [Space]
        public UIToolCompleteCheck[] tools;
        public ProgressIndicator progress;

        [Header("剪刀工具")]
        public SpriteRenderer[] netList;
        public SpriteRenderer[] lineList;
        public RectTransform brushTool;
        private int lineCount = 0;
        /// <summary>
        /// Grows by the part of each cleared line's parent name from index 5 on. Contains checks on
        /// it decide which net pieces fall away.
        /// </summary>
        private string lineName = string.Empty;

        /// <summary>
        /// Rises by 0.005 per scissors hover call, so 200 calls reach 1.0.
        /// </summary>
        private float scissorsProgress = 0;

        [Header("针线工具")]
        public Slot ointmentSlot;
        public RectTransform ointmentTool;
        /// <summary>
        /// Ensures dolphin animation 3 plays on the first needle hover only.
        /// </summary>
        private bool needleOnce;
        private Transform currentSuture;
        /// <summary>
        /// Guards OnOintmentStart so its return handler is subscribed once, not once per drag.
        /// </summary>
        private bool setOnce;
        public DisplaySpriteFrames ointmentFrame;
        /// <summary>
        /// Zero-based style index from the ointment selection button, reapplied to ointmentSlot at
        /// each drag start.
        /// </summary>
        private int oinmentIndex = 0;

        [Header("夹子工具")]
        public TweezerPlate plate;
        public Slot clamp1Slot;
        public Slot clamp2Slot;
        public DisplaySpriteFrames clampFrame;
        /// <summary>
        /// -1 means no clamp style has been chosen yet, and OnClapHover then opens the selection
        /// bar instead of confirming.
        /// </summary>
        private int clapIndex = -1;
        private Transform currentGerm;

        [Header("饼干游戏")]
        public Transform cookiesGame;
        public Transform cookiePanel;
        public CookieController cookiePrefab;
        public Transform handClickTip;
        public Transform mousePosition;
        private bool cooking = false;

        /// <summary>
        /// Starts the intro story, then invokes the caller's callback and reveals the play area
        /// when the story ends.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0);
            startStory.StartStory();

            startStory.OnStoryEnd += () =>
            {
                callBack.Invoke();
                ShowMainArmature();
            };
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        /// <summary>
        /// Restores the gaming root's scale and fades every line sprite to full opacity over 1.5
        /// seconds.
        /// </summary>
        void ShowMainArmature()
        {
            gaming.localScale = Vector3.one;
            gaming.gameObject.SetActive(true);
            foreach (var line in lineList)
            {
                line.DOFade(1f,1.5f);
            }
        }

        /// <summary>
        /// Each hover call lowers the hovered line's alpha by 0.02, so a line at alpha 1 clears
        /// after about 50 calls. It also advances the shared scissors progress.
        /// </summary>
        public void OnScissorsHover(CollisionTriggerTool tool)
        {
            var image = tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>();
            Color color = image.color;
            color.a -= 0.02f;
            image.color = color;
            scissorsProgress += 0.005f;
            progress.setProgress("ScissorsTool", scissorsProgress);

            // The line is fully faded: record it, let the matching net pieces fly off, and retire
            // its collider.
            if (color.a <= 0)
            {
                lineCount++;
                lineName = lineName + tool.currentCollider.transform.parent.name.Substring(5);
                if (lineName.Contains("1"))
                {
                    netList[0].transform.DOLocalMoveY(3.5f, 1f);
                    netList[0].DOFade(0, 1);
                }
                if (lineName.Contains("1") && lineName.Contains("2"))
                {
                    netList[1].transform.DOLocalMove(new Vector3(-2.36f, 2.81f, 0), 1f);
                    netList[1].DOFade(0, 1);
                }
                if (lineName.Contains("2") && lineName.Contains("3"))
                {
                    netList[2].transform.DOLocalMove(new Vector3(1f, -2f, 0), 1f);
                    netList[2].DOFade(0, 1);
                }
                if (lineName.Contains("3"))
                {
                    netList[3].transform.DOLocalMove(new Vector3(-3f, -1f, 0), 1f);
                    netList[3].DOFade(0, 1);
                }

                PlaySmallParticle(image.transform.position);
                // The callback drops child 3 of the tool and blocks input. Once the drag-back
                // tween ends, it plays dolphin animation 1, marks tools[0] done and unblocks.
                tool.RemoveCurrentCollider(() =>
                {
                    Destroy(tool.transform.GetChild(3).gameObject);
                    BlockLayer.Show("BlockLayer2");
                    tool.drager.OnTweenOverAction += obj =>
                    {
                        dolphin.PlayAnimationByIndex(1);
                        SetToolDone(tools[0].gameObject);
                        BlockLayer.Remove();

                    };
                    tool.drager.BackPosition();
                });
            }
        }

        /// <summary>
        /// Each call adds 0.1 to the hovered target's userFloat, so a target clears after 15 calls.
        /// </summary>
        public void OnSoapToolHover(CollisionTriggerTool tool)
        {
            var handleTarget = tool.currentCollider.transform.GetComponent<HandleTarget>();
            handleTarget.userFloat += 0.1f;

            if (handleTarget.userFloat >= 1.5f)
            {
                // Once the soap is back in place, the soap tool is hidden at scale zero and the
                // brush pops in to take its place.
                tool.RemoveCurrentCollider(() =>
                {
                    Destroy(tool.transform.GetChild(2).gameObject);
                    var drager = tools[1].GetComponent<UGUIDrag>();

                    drager.BackPosition();

                    drager.OnTweenOverAction += (obj) =>
                    {
                        tools[1].transform.localScale = Vector3.zero;
                        brushTool.gameObject.SetActive(true);
                        brushTool.localScale = Vector3.zero;

                        brushTool.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
                    };
                });

                // Fraction of targets handled. For example, 4 total with 3 remaining gives (4-3)/4
                // = 0.25.
                var handleTargetAlpha = (float)(tool.totalColliderCount - tool.targetColliderCount) / tool.totalColliderCount;
                progress.setProgress("SoapToolC", handleTargetAlpha);
                PlaySmallParticle(handleTarget.transform.position);

            }
        }
        /// <summary>
        /// Each call lowers the target's alpha by 0.05. At 0.1 or below it snaps to 0, so a target
        /// at alpha 1 clears after about 18 calls.
        /// </summary>
        public void OnBrushHover(CollisionTriggerTool tool)
        {
            var tr = tool.currentCollider.transform;
            var image = tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>();
            Color color = image.color;
            color.a -= 0.05f;
            if (color.a <= 0.1)
            {
                color.a = 0f;
                // The callback clears the brush's foam and returns it. After the return it
                // restores the soap tool's scale, hides the brush and marks tools[1] done.
                tool.RemoveCurrentCollider(() =>
                {
                    Destroy(tool.transform.GetChild(1).gameObject);
                    tool.GetComponent<FoamCleanTool>().RemoveAllFoam();

                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        tools[1].transform.localScale = Vector3.one;
                        tool.StopSounds();
                        tool.gameObject.SetActive(false);
                        SetToolDone(tools[1].gameObject);
                    };
                });
                PlaySmallParticle(tr.position);

            }
            // Written after the branch so the clamped zero alpha is applied as well.
            image.color = color;
        }

        /// <summary>
        /// Auto-return and dragging are switched off so the needle can be moved onto the target by
        /// tween. Both are restored only after the inject and retract animations finish.
        /// </summary>
        public void OnNeedleHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");

            tool.drager.releaseAutoBack = false;
            tool.SetDragEnable(false);

            if (!needleOnce)
            {
                dolphin.PlayAnimationByIndex(3);
                needleOnce = true;
            }

            tool.transform
                .DOMove(tool.currentCollider.transform.parent.position, 0.5f)
                .OnComplete(() =>
                {
                    var armature = tool.transform.GetChild(0).GetComponent<Armature>();
                    // Over 2 seconds the wound sprite fades out while its child 1 sprite fades in.
                    tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>().DOFade(0, 2);
                    tool.currentCollider.transform.parent.GetChild(1).GetComponent<SpriteRenderer>().DOFade(1, 2);
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV2/needle");
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV2/needle", 1, 0.5f);
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV2/needle", 1, 1f);

                    armature.PlayAnimationByIndex(0, () =>
                    {//打针

                        armature.PlayAnimationByIndex(2, () =>
                        {//收回
                            tool.drager.releaseAutoBack = true;
                            tool.SetDragEnable(true);

                            //工具返回

                            tool.drager.BackPosition();
                            PlaySmallParticle(tool.currentCollider.transform.position);

                            tool.RemoveCurrentCollider(() =>
                            {
                            });

                            // After the last target is done, the needle's return tween swaps
                            // tools[2] out for the ointment tool, which pops in.
                            if (tool.targetColliderCount == 0)
                            {
                                tool.drager.OnTweenOverAction += (obj) =>
                                {
                                    dolphin.PlayAnimationByIndex(3);

                                    tools[2].transform.localScale = Vector3.zero;
                                    ointmentTool.gameObject.SetActive(true);
                                    ointmentTool.localScale = Vector3.zero;

                                    ointmentTool.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
                                };
                            }

                            BlockLayer.Remove();
                        });
                    }, 0f);
                });
        }

        /// <summary>
        /// Reapplies the chosen style each time a drag starts. On the first call only, it
        /// subscribes a handler that shows the "style" child after every return.
        /// </summary>
        public void OnOintmentStart()
        {
            ointmentSlot.displayIndex = oinmentIndex;
            if (setOnce)
            {
                return;
            }
            setOnce = true;
            ointmentTool.GetComponent<UGUIDrag>().OnTweenOverAction += (obj) =>
            {
                ointmentTool.Find("style").gameObject.SetActive(true);
            };
        }

        /// <summary>
        /// Holds the tool at the target. It zeroes the offset's z so the relative move stays in the
        /// plane, then plays animation 1 and opens second bar 1 for the ointment choice.
        /// </summary>
        public void OnOintmentHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");

            tool.drager.releaseAutoBack = false;
            tool.SetDragEnable(false);
            // Kept so OnOintmentConfirm can fade and destroy this suture later.
            currentSuture = tool.currentCollider.transform.parent;
            var offset = tool.currentCollider.transform.parent.position - tool.drager.triggerPos.transform.position;

            offset.z = 0;

            tool.RemoveCurrentCollider(null, true);
            tool.transform.DOMove(offset, 0.3f)
                .SetRelative()
                .OnComplete(() =>
                {
                    ointmentTool.transform.GetChild(0).GetComponent<Armature>()
                        .PlayAnimationByIndex(1, () =>
                        {
                            LevelPageManager.Instance.uiController.ShowSecondBar(1);
                            BlockLayer.Remove();
                        }, 0);
                });
        }

        /// <summary>
        /// Parses the button name from index 5 and subtracts 1. For example, a suffix of "3" gives
        /// slot index 2 and frame index 3.
        /// </summary>
        public void OnOintmentSelect(GameObject go)
        {
            oinmentIndex = int.Parse(go.name.Substring(5)) - 1;
            ointmentSlot.displayIndex = oinmentIndex;
            ointmentFrame.displayIndex = oinmentIndex + 1;
        }

        /// <summary>
        /// Plays the apply animation, fades the stored suture, then plays animation 3 before
        /// releasing the tool.
        /// </summary>
        public void OnOintmentConfirm()
        {
            BlockLayer.Show("BlockLayer2");

            CollisionTriggerTool tool = ointmentTool.GetComponent<CollisionTriggerTool>();
            AudioManager.Instance.PlaySoundEffect("Sounds/LV2/cream");
            ointmentTool.transform.GetChild(0).GetComponent<Armature>()
                .PlayAnimationByIndex(2, () =>
                {//播放上药
                    currentSuture.GetComponent<SpriteRenderer>().DOFade(0, 2);
                    ointmentTool.transform.GetChild(0).GetComponent<Armature>()
                        .PlayAnimationByIndex(3, () =>
                        {
                            PlaySmallParticle(ointmentTool.transform.position);

                            BlockLayer.Remove();
                            // backDuring is set to 0 only for this BackPosition call, so the
                            // return is instant. It is then set back to 0.5 for later drags.
                            tool.drager.backDuring = 0f;

                            // Removing the handler before adding it keeps one subscription however
                            // many sutures are treated.
                            tool.drager.OnTweenOverAction -= OnOintmentTweenOverAction;
                            tool.drager.OnTweenOverAction += OnOintmentTweenOverAction;

                            tool.drager.BackPosition();
                            tool.drager.backDuring = 0.5f;
                            tool.drager.releaseAutoBack = true;
                            tool.SetDragEnable(true);

                            ointmentTool.transform.GetChild(0).GetComponent<Armature>()
                                .PlayAnimationByIndex(0);
                            Destroy(currentSuture.gameObject);
                        }, 0);
                }, 0);
        }

        /// <summary>
        /// Runs after each ointment return. Once no targets remain, it restores tools[2]'s scale,
        /// hides the ointment tool and marks tools[2] done.
        /// </summary>
        void OnOintmentTweenOverAction(UGUIDrag drager)
        {
            CollisionTriggerTool tool = drager.GetComponent<CollisionTriggerTool>();
            tool.SetDragEnable(true);

            if (tool.targetColliderCount == 0)
            {
                tools[2].transform.localScale = Vector3.one;
                tool.StopSounds();
                tool.gameObject.SetActive(false);
                SetToolDone(tools[2].gameObject);
                tool.SetDragEnable(false);
            }
        }

        public void OnClapHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");

            tool.drager.releaseAutoBack = false;
            tool.SetDragEnable(false);

            // Both slots take clamp1Slot's x and y and differ only in z (0 and -2).
            clamp1Slot.transform.localPosition = new Vector3(clamp1Slot.transform.localPosition.x, clamp1Slot.transform.localPosition.y, 0);
            clamp2Slot.transform.localPosition = new Vector3(clamp1Slot.transform.localPosition.x, clamp1Slot.transform.localPosition.y, -2);

            currentGerm = tool.currentCollider.transform.parent;
            var offset = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
            offset.z = 0;

            // The germ is detached and moved to the UI sorting layer at order 2, so it draws above
            // while the tool travels. It is then reparented under the clamp slots' parent at z -1.
            currentGerm.SetParent(null);
            currentGerm.position = new Vector3(currentGerm.position.x, currentGerm.position.y, -1);
            currentGerm.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
            currentGerm.GetComponent<SpriteRenderer>().sortingOrder = 2;


            tool.RemoveCurrentCollider(null, true);
            tool.transform.DOMove(offset, 0.3f)
                .SetRelative()
                .OnComplete(() =>
                {
                    currentGerm.SetParent(clamp1Slot.transform.parent);
                    currentGerm.localPosition = new Vector3(currentGerm.localPosition.x, currentGerm.localPosition.y, -1);

                    // With a style already chosen, the clamp confirms at once. Otherwise second
                    // bar 0 opens to pick one.
                    if (clapIndex != -1)
                    {
                        OnClapConfirm();
                        BlockLayer.Remove();
                        return;
                    }

                    LevelPageManager.Instance.uiController.ShowSecondBar(0);
                    BlockLayer.Remove();
                });
        }

        /// <summary>
        /// Parses the style index the same way as OnOintmentSelect and applies it to both slots and
        /// the frame. After each return, child 1 of the clamp tool is shown.
        /// </summary>
        public void OnClapSelect(GameObject go)
        {
            clapIndex = int.Parse(go.name.Substring(5)) - 1;
            clamp1Slot.displayIndex = clapIndex;
            clamp2Slot.displayIndex = clapIndex;
            clampFrame.displayIndex = clapIndex;

            tools[3].GetComponent<UGUIDrag>().OnTweenOverAction += (obj) =>
            {
                clampFrame.displayIndex = clapIndex;
                tools[3].transform.GetChild(1).gameObject.SetActive(true);
            };
        }

        /// <summary>
        /// Reapplies the chosen style to both slots when a drag starts. Nothing happens before a
        /// choice is made.
        /// </summary>
        public void OnClapStart()
        {
            if (clapIndex == -1)
            {
                return;
            }

            clamp1Slot.displayIndex = clapIndex;
            clamp2Slot.displayIndex = clapIndex;
        }

        /// <summary>
        /// Plays the pinch animation, then shows the plate, drops the tool's catch into it and
        /// hides it. The clamp is then released with the same instant-return pattern as the
        /// ointment.
        /// </summary>
        public void OnClapConfirm()
        {
            BlockLayer.Show("BlockLayer2");


            var tool = tools[3].GetComponent<CollisionTriggerTool>();

            AudioManager.Instance.PlaySoundEffect("Sounds/LV2/clip");
            //播放夹子/镊子一连串
            tools[3].transform.GetChild(0).GetComponent<Armature>()
                .PlayAnimationByIndex(1, () =>
                {//捏
                    LevelPageManager.Instance.PlayRandomSoundImmediately();
                    plate.Show(() =>
                    {
                        plate.AddToPlateAndHide(tools[3].GetComponent<RectTransform>(), () =>
                           {
                               BlockLayer.Remove();
                               tool.drager.backDuring = 0f;

                               tool.drager.OnTweenOverAction -= OnTweezerTweenOverAction;
                               tool.drager.OnTweenOverAction += OnTweezerTweenOverAction;

                               tool.drager.BackPosition();
                               tool.drager.backDuring = 0.5f;
                               tool.drager.releaseAutoBack = true;
                               tool.SetDragEnable(true);

                               Destroy(currentGerm.gameObject);
                           }
                        );
                    });
                }, 0);
        }

        /// <summary>
        /// Runs after each clamp return. With no targets left, it marks the clamp tool done and
        /// keeps dragging off.
        /// </summary>
        void OnTweezerTweenOverAction(UGUIDrag drager)
        {
            CollisionTriggerTool tool = drager.GetComponent<CollisionTriggerTool>();
            tool.SetDragEnable(true);

            if (tool.targetColliderCount == 0)
            {
                clapIndex = 11;
                SetToolDone(tool.gameObject);
                tool.SetDragEnable(false);
            }
        }

        public void OnCookiesClick()
        {
            StartCoroutine(StartCookiesGame());
        }

        /// <summary>
        /// Waits 0.5 seconds, then slides the cookie game in to local x 0 over 0.8 seconds. After
        /// that it shows the progress bar, panel and hand tip, and builds the first cookie.
        /// </summary>
        IEnumerator StartCookiesGame()
        {
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(0.5f);
            LevelPageManager.Instance.uiController.HideFirstBar();
            cookiesGame.gameObject.SetActive(true);

            cookiesGame.DOLocalMoveX(0, 0.8f).OnComplete(() =>
            {
                progress.showProgress("CookiesGame");
                cookiePanel.gameObject.SetActive(true);
                handClickTip.position = mousePosition.position;
                handClickTip.gameObject.SetActive(true);
                BuildCookie();
                BlockLayer.Remove();
            });

        }

        /// <summary>
        /// Plays a dolphin sound every 3 to 5 seconds. cooking is rechecked after each wait, so no
        /// sound plays once the game ends mid-wait.
        /// </summary>
        IEnumerator PlayDolphinSounds()
        {
            cooking = true;
            while (cooking)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 5f));
                if (!cooking)
                {
                    break;
                }

                AudioManager.Instance.PlaySoundEffect("Sounds/LV2/dolphin");
            }
        }

        /// <summary>
        /// Counts fed cookies. Progress is count divided by 8, for example 3 gives 0.375, and the
        /// eighth cookie ends the game.
        /// </summary>
        int cookiesCount = 0;
        public void OnCookiesTrigger(Transform cookie, Transform collider)
        {
            BlockLayer.Show("BlockLayer2");
            cookiesCount++;
            if (cookiesCount == 1)
            {
                handClickTip.gameObject.SetActive(false);
            }
            // The dolphin animation freezes while the cookie flies into the collider and shrinks
            // over 1 second, and resumes when it lands.
            dolphin.animator.speed = 0;
            progress.setProgress("CookiesGame", cookiesCount / 8f);

            cookie.DOMove(collider.transform.position, 1);
            cookie.DOScale(Vector3.zero, 1).OnComplete(() =>
            {
                LevelPageManager.Instance.PlayRandomSoundImmediately();
                BuildCookie();
                dolphin.animator.speed = 1;
                Destroy(cookie.gameObject);
                // Destroy takes effect at the end of the frame, so the cookie's position can still
                // be read here.
                PlaySmallParticle(cookie.transform.position);

                // On the first cookie, input stays blocked until swim animation 4 ends. Then loop
                // animation 5 and the periodic dolphin sounds start.
                if (cookiesCount == 1)
                {//第一次进来
                    AudioManager.Instance.PlaySoundEffect("Sounds/LV2/swim");

                    dolphin.PlayAnimationByIndex(4, () =>
                    {
                        dolphin.PlayAnimationByIndex(5);
                        StartCoroutine(PlayDolphinSounds());
                        BlockLayer.Remove();
                    }, 0);
                }
                else
                {
                    BlockLayer.Remove();
                }

                // The eighth cookie stops the sound loop, hides progress and the panel, and starts
                // the finish story.
                if (cookiesCount == 8)
                {
                    cooking = false;
                    progress.hideProgress();
                    cookiePanel.gameObject.SetActive(false);

                    StartCoroutine(StartFinishStory());

                }

            });
        }

        /// <summary>
        /// A cookie that missed is replaced with a fresh one.
        /// </summary>
        public void OnCookiesOut(Transform cookie)
        {
            BuildCookie();
            Destroy(cookie.gameObject);
        }

        /// <summary>
        /// Clones the hidden prefab under the same parent and at the same local position. It clears
        /// the launch flag so the new cookie can be thrown.
        /// </summary>
        public void BuildCookie()
        {
            cookieIsLaunching = false;
            currentCookie = Instantiate(cookiePrefab.gameObject).GetComponent<CookieController>();
            currentCookie.transform.SetParent(cookiePrefab.transform.parent);
            currentCookie.transform.localPosition = cookiePrefab.transform.localPosition;
            currentCookie.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only one launch is accepted per cookie until BuildCookie creates the next one.
        /// </summary>
        public void LaunchCookie(Vector3 touchPos)
        {
            if (cookieIsLaunching)
            {
                return;
            }
            cookieIsLaunching = true;
            currentCookie.Launch(touchPos);
        }

        CookieController currentCookie;
        bool cookieIsLaunching = false;

        /// <summary>
        /// Moves the shared small particle system to the position and replays it, with a sound.
        /// </summary>
        public void PlaySmallParticle(Vector3 position)
        {
            LevelPageManager.Instance.quanpingsmallParticle.transform.position = position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        /// <summary>
        /// Disables dragging and raycasts at once so the tool can't be used during the celebration.
        /// At 1.5 seconds a star image flies to just right of the tool and is destroyed.
        /// </summary>
        void SetToolDone(GameObject t)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            var tool = t.GetComponent<CollisionTriggerTool>();
            if (tool)
            {
                tool.SetDragEnable(false);
            }
            var img = t.GetComponent<Image>();
            if (img)
            {
                img.raycastTarget = false;
            }
            StartCoroutine(DelayCallBack(1.5f, () =>
            {
                AudioManager.Instance.PlaySoundEffect("UI/tool_done");

                var starAnimation = Resources.Load<Transform>("StarAnimImage");
                var starAnimImage = Instantiate(starAnimation);

                starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0, 0), 0.5f)
                    .SetDelay(0.5f)
                    .OnComplete(() =>
                    {
                        Destroy(starAnimImage.gameObject);
                    });
            }));
            LevelPageManager.Instance.quanpingParticle.Play();

            // At 1.8 seconds the tool is told it is complete and raycasts return. With in-order
            // use, the next tool is unlocked: for example, two of four complete enables tools[2].
            StartCoroutine(DelayCallBack(1.8f, () =>
            {
                t.SendMessage("OnComplete");
                if (img)
                {
                    img.raycastTarget = true;
                }

                var completCount = 0;
                foreach (var check in tools)
                {
                    if (check.Complete)
                    {
                        completCount++;
                    }
                }
                if (useToolInOrder && completCount < tools.Length)
                {
                    tools[completCount].SetTouchEnable(true);
                }

            }));
        }

        /// <summary>
        /// Waits one fixed update, hides the play area, shows and starts the finish story, and
        /// completes the level when it ends.
        /// </summary>
        IEnumerator StartFinishStory()
        {
            yield return new WaitForFixedUpdate();
            gaming.gameObject.SetActive(false);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();

            finishStory.OnStoryEnd += OnGameDone;
        }

        /// <summary>
        /// Reports the level as complete to the page manager.
        /// </summary>
        public void OnGameDone()
        {
            LevelPageManager.Instance.SetLevelComplete();
        }

    }
}
