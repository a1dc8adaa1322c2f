/*
 * Runs a five-tool potion-making level: an intro caption and story play first, and then the play
 * area opens, where the player completes each entry of `tools` in turn. Hover and click handlers
 * animate each step with DOTween tweens, Armature animations and coroutines. Each step shows
 * BlockLayer "BlockLayer2" while it animates and removes it when the step settles, so the player
 * can't interrupt a sequence. Every step ends in SetToolDone, which after 1.8 s counts the
 * completed tools to start the wood step, unlock the next tool or play the finish story. The steps
 * share `sprinkProgress`, `herbTarget` and `woodCount`, so their order matters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using DG.Tweening;
using System;
using Bone2D;
using UnityEngine.Events;

namespace Level1
{
    public class GameViewController : BaseView
    {
        /// <summary>
        /// When true, SetToolDone turns on touch for `tools[doneCount]` after each completion; the
        /// 3rd and 5th completions take other branches whatever this is set to.
        /// </summary>
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder;
        
        #region 关卡初始剧情

        [Space]public Transform container;
        [Space]public Image preTip;
        public Text preTipText;
        public GameObject typeAudio;
        public LevelStartStory startStory;

        /// <summary>
        /// Each stage waits for the one before it: a sound, then "3 Hours Ago" typed over 1.5 s
        /// with the typing audio on, then a 1 s pause, then a 1 s fade of the tip image and text,
        /// and then the start story. When the story ends, `callBack` runs before the play area is
        /// shown.
        /// </summary>
        public void ShowStory(System.Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            preTip.gameObject.SetActive(true);
            typeAudio.SetActive(true);
            preTipText.DOText("3 Hours Ago", 1.5f).SetEase(Ease.Linear).OnComplete(() =>
            {
                typeAudio.SetActive(false);
                StartCoroutine(DelayCallBack(1, () =>
                {
                    preTip.DOFade(0, 1).SetEase(Ease.Linear);
                    preTipText.DOFade(0, 1).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        preTip.gameObject.SetActive(false);
                        startStory.StartStory();
                        startStory.OnStoryEnd += () =>
                        {
                            callBack();
                            ShowMainArmature();
                        };
                    });
                }));
            });
        }

        

        #endregion

        #region Main Game

        public LevelFinishStory finishStory;
        public Transform gaming;
        
        [Space]public UIToolCompleteCheck[] tools;
        public ProgressIndicator progress;

        [Header("草药")]
        public Transform herbBasket;
        public Transform herbDonePos;

        [Header("捣锤")]
        public Transform bowl1;
        public Transform bowl2;
        public Armature bowlFall;
        public Transform fallPos;
        public Armature boil;
        public Transform bowlButton;
        public Transform clickTip;
        public ParticleSystem fallParticle;

        [Header("柴火")]
        public Transform[] woodTools;
        public Transform woodMask;
        public Transform[] woodTargetPos;
        public Transform fire;
        public ParticleSystem mixParticle;

        public Slot waterSlot;
        public ParticleSystem waterParticle;

        public Transform bottle;
        
        public RectTransform spoonTool;
        public ParticleSystem soonParticle;

        [Header("魔法药水")]
        public Transform fireGroup;
        public Transform eric;
        public Transform legDrag;
        public Transform medicineTool;
        public GameObject medicineWater;
        public GameObject medicineParticle;


        [Space]
        public GameObject pourwater;
        
        /// <summary>
        /// Runs once per hover call on a sprinkle target. Each call takes 0.02 off the target
        /// sprite's alpha and adds 0.005 to the shared progress, so an opaque sprite fades out in
        /// about 50 calls and adds about 0.25 to "SprinkTool".
        /// </summary>
        public void OnSprinkHover(CollisionTriggerTool tool)
        {
            SpriteRenderer sr = tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>();
            Color color = sr.color;
            color.a -= 0.02f;
            sr.color = color;
            sprinkProgress += 0.005f;
            progress.setProgress("SprinkTool", sprinkProgress);

            // Once the sprite is transparent, its collider is removed. The tool is marked done
            // only after the drag tween has returned it to its start, with input blocked until
            // then.
            if (color.a <= 0)
            {
                PlaySmallParticle(sr.transform.position);
                tool.RemoveCurrentCollider(() =>
                {
                    BlockLayer.Show("BlockLayer2");
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        SetToolDone(tools[0].gameObject);
                        BlockLayer.Remove();
                    };
                    tool.drager.BackPosition();
                }, true);
            }
        }
        /// <summary>
        /// Builds up across every sprinkle target and is never reset in this class.
        /// </summary>
        private float sprinkProgress;
        /// <summary>
        /// Set in OnHerbDone and hidden in OnStickHover, so the herb step must finish before the
        /// stick step can succeed.
        /// </summary>
        private Transform herbTarget;

        /// <summary>
        /// Opens the herb popup anchored on the second tool; OnHerbDone takes the popup's chosen
        /// target.
        /// </summary>
        public void OnHerbClick()
        {
            LevelPageManager.Instance.uiController.ShowHerbPopup(tools[1].transform);
        }

        /// <summary>
        /// The herb is reparented under `herbDonePos`, and then a one-hop jump of height 2 lands it
        /// on local zero in 1 s. After that it moves to the "Default" sorting layer at order 0 so
        /// it draws among the scene sprites, and a sparkle and sound play at its position.
        /// </summary>
        public void OnHerbDone(HerbPopup herbPopup)
        {
            BlockLayer.Show("BlockLayer2");
            herbBasket.gameObject.SetActive(false);
            herbTarget = herbPopup.target;
            herbTarget.parent = herbDonePos;
            herbTarget.DOLocalJump(Vector3.zero, 2, 1, 1f).OnComplete(() =>
            {
                herbTarget.GetComponent<Armature>().sortingLayerName = "Default";
                herbTarget.GetComponent<Armature>().sortingOrder = 0;
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = herbTarget.transform.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                SetToolDone(tools[1].gameObject);
                BlockLayer.Remove();
            });
        }

        /// <summary>
        /// Works the opposite way from sprinkling: each call adds 0.005 alpha to the target Slot,
        /// and that alpha is itself the "StickTool" progress. A Slot that starts transparent fills
        /// after about 200 calls.
        /// </summary>
        public void OnStickHover(CollisionTriggerTool tool)
        {
            Slot sr = tool.currentCollider.transform.parent.GetComponent<Slot>();
            Color color = sr.color;
            color.a += 0.005f;
            sr.color = color;
            progress.setProgress("StickTool", color.a);

            if (color.a >= 1)
            {
                PlaySmallParticle(tool.currentCollider.transform.position);
                // The ground herb is swapped for the two bowl objects when the stick finishes.
                herbTarget.gameObject.SetActive(false);
                bowl1.gameObject.SetActive(true);
                bowl2.gameObject.SetActive(true);
                tool.RemoveCurrentCollider(() =>
                {
                    BlockLayer.Show("BlockLayer2");
                    // The tool's third child is destroyed before the return, so the returned stick
                    // no longer shows it.
                    Destroy(tool.transform.GetChild(2).gameObject);
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        // After the stick is back, the falling bowl moves to `fallPos` in 1 s and
                        // the boil pot slides to x = 0 in 1.5 s. Only then do the bowl button and
                        // its click tip appear, so they can't be pressed while things are still
                        // moving.
                        boil.gameObject.SetActive(true);
                        bowlFall.transform.DOMove(fallPos.position, 1).OnComplete(() =>
                        {
                            boil.transform.DOMoveX(0, 1.5f).OnComplete(() =>
                            {
                                bowlButton.gameObject.SetActive(true);
                                clickTip.transform.position = bowlButton.transform.position;
                                clickTip.gameObject.SetActive(true);
                                BlockLayer.Remove();
                            });
                        });
                    };
                    tool.drager.BackPosition();
                    // Touch on the stick tool is turned off so it can't start the step again while
                    // the bowl sequence runs.
                    tools[2].SetTouchEnable(false);
                }, true);
            }
        }

        /// <summary>
        /// The button and tip are hidden first so a second click can't start the pour twice.
        /// </summary>
        public void OnBowlButtonClick()
        {
            clickTip.gameObject.SetActive(false);
            bowlButton.gameObject.SetActive(false);
            StartCoroutine(FallBowlAnimate());
        }
        /// <summary>
        /// Fixed timeline: the armatures start, the pour visuals run from 0.5 s to 1.7 s, and there
        /// is a 0.3 s pause. At 2.0 s the bowl slides out to x = 6 over 1 s, and the step is marked
        /// done when it arrives.
        /// </summary>
        IEnumerator FallBowlAnimate()
        {
            BlockLayer.Show("BlockLayer2");
            bowlFall.PlayAnimationByIndex(0);
            boil.PlayAnimationByIndex(0);
            yield return new WaitForSeconds(0.5f);
            pourwater.gameObject.SetActive(true);
            fallParticle.Play();
            yield return new WaitForSeconds(1.2f);
            pourwater.gameObject.SetActive(false);
            fallParticle.Stop();
            yield return new WaitForSeconds(0.3f);
            bowlFall.transform.DOMoveX(6, 1).OnComplete(() =>
            {
                bowlFall.gameObject.SetActive(false);
                SetToolDone(tools[2].gameObject);
                BlockLayer.Remove();
            });
        }

        /// <summary>
        /// Index of the log in play, shared by `woodTools` and `woodTargetPos`. It runs 0 to 3
        /// while logs are placed and reaches 4 when the fire is lit, so both arrays need at least
        /// four entries.
        /// </summary>
        int woodCount;
        /// <summary>
        /// The wood tool icon shrinks away and log `woodCount` grows to 0.45 scale. When it
        /// finishes, a hand tip is drawn from the log to the wood mask.
        /// </summary>
        public void ShowWoodTool()
        {
            BlockLayer.Show("BlockLayer2");
            woodMask.gameObject.SetActive(true);
            tools[3].transform.DOScale(Vector3.zero, 0.5f);
            woodTools[woodCount].gameObject.SetActive(true);
            woodTools[woodCount].DOScale(Vector3.one * 0.45f, 0.5f).OnComplete(() => 
            {
                LevelPageManager.Instance.uiController.ShowHandTip(woodTools[woodCount].position, woodMask.position);
                BlockLayer.Remove();
            });
        }

        /// <summary>
        /// Drag and auto-return are turned off so the log stays where it is dropped, and the
        /// collider's first child is hidden. The tool then moves onto the collider's parent, which
        /// takes over as the visible log.
        /// </summary>
        public void OnWoodHover(CollisionTriggerTool tool)
        {
                BlockLayer.Show("BlockLayer2");
            tool.SetDragEnable(false);
            tool.drager.releaseAutoBack = false;
            tool.currentCollider.transform.GetChild(0).gameObject.SetActive(false);
            tool.transform.DOMove(tool.currentCollider.transform.parent.position, 1).OnComplete(() =>
            {
                tool.transform.localScale = Vector3.zero;
                // The target keeps the parent's own z, so only x and y come from `woodTargetPos`,
                // and the log's draw depth stays the same.
                Vector3 targetPos = new Vector3(woodTargetPos[woodCount].position.x, woodTargetPos[woodCount].position.y, tool.currentCollider.transform.parent.position.z);
                tool.currentCollider.transform.parent.GetComponent<SpriteRenderer>().color = Color.white;
                LevelPageManager.Instance.PlayRandomSoundImmediately();
                tool.currentCollider.transform.parent.DOMove(targetPos, 1.5f).OnComplete(() =>
                {
                    PlaySmallParticle(tool.currentCollider.transform.parent.position);
                    // Example: when the third log lands, woodCount goes from 2 to 3 and
                    // `woodTools[3]` is revealed. When the fourth lands, it becomes 4, the fire is
                    // lit and the tool is marked done.
                    woodCount++;
                    if (woodCount == 4)
                    {
                        fire.gameObject.SetActive(true);
                        tools[3].transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                        {
                            woodMask.gameObject.SetActive(false);
                            SetToolDone(tools[3].gameObject);
                            BlockLayer.Remove();
                        });
                    }
                    else
                    {
                        woodTools[woodCount].gameObject.SetActive(true);
                        woodTools[woodCount].DOScale(Vector3.one * 0.45f, 0.5f).OnComplete(() =>
                        {
                            LevelPageManager.Instance.uiController.ShowHandTip(woodTools[woodCount].position, woodMask.position);
                            BlockLayer.Remove();
                        });
                    }
                });
            });
        }

        /// <summary>
        /// The water tool snaps onto the collider's first child in 0.5 s, and then the second bar
        /// opens at index 0 to pick a water.
        /// </summary>
        public void OnWaterHover(CollisionTriggerTool tool)
        {
                BlockLayer.Show("BlockLayer2");
            tool.drager.releaseAutoBack = false;
            tool.SetDragEnable(false);
            tool.transform.DOMove(tool.currentCollider.transform.GetChild(0).position, 0.5f).OnComplete(() => 
            {
                LevelPageManager.Instance.uiController.ShowSecondBar(0);
                BlockLayer.Remove();
            });
        }

        /// <summary>
        /// The display index comes from the clicked object's name: the characters after the first
        /// five are parsed as an int, minus one. A "3" there gives index 2. A name with five or
        /// fewer characters, or a non-numeric suffix, makes Substring or Parse throw.
        /// </summary>
        public void OnWaterSelect(GameObject go)
        {
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            waterSlot.displayIndex = int.Parse(go.name.Substring(5))-1;
            waterSlot.UpdateCurrentDisplay();
        }

        /// <summary>
        /// After armature animation 1, the pour coroutine and animation 2 start together. One
        /// second after animation 2 ends, the tool returns. Once it is back, the bottle and spoon
        /// slide in, and a hand tip points from the spoon to a fixed world point. The water, spoon
        /// and medicine steps all run before the fifth tool is marked done.
        /// </summary>
        public void OnWaterConfirm()
        {
                BlockLayer.Show("BlockLayer2");
            Armature water = tools[4].transform.GetChild(0).GetComponent<Armature>();
            water.PlayAnimationByIndex(1, () => {
                StartCoroutine(WaterAnimate());
                water.PlayAnimationByIndex(2, () =>
                {
                    StartCoroutine(DelayCallBack(1f, () =>
                    {
                        tools[4].GetComponent<UGUIDrag>().BackPosition();
                        tools[4].GetComponent<UGUIDrag>().OnTweenOverAction += (obj) =>
                        {
                            bottle.gameObject.SetActive(true);
                            spoonTool.gameObject.SetActive(true);
                            bottle.DOLocalMoveX(0, 1).OnComplete(() =>
                            {
                                bottle.GetComponent<Armature>().PlayAnimationByIndex(1);
                            });
                            spoonTool.DOAnchorPosX(250, 1).OnComplete(() =>
                            {
                                LevelPageManager.Instance.uiController.ShowHandTip(spoonTool.transform.position, new Vector3(0.16f, -1.25f));
                                BlockLayer.Remove();
                            });
                        };
                    }));
                });
            });
        }

        /// <summary>
        /// Pour visuals run from 0.5 s to 2.2 s; after that, the mix particle is left on.
        /// </summary>
        IEnumerator WaterAnimate()
        {
            yield return new WaitForSeconds(0.5f);
            pourwater.gameObject.SetActive(true);
            waterParticle.Play();
            yield return new WaitForSeconds(1.7f);
            pourwater.gameObject.SetActive(false);
            mixParticle.gameObject.SetActive(true);
            waterParticle.Stop();
        }


        /// <summary>
        /// The relative move shifts the spoon by the gap between the collider and the drager's
        /// `triggerPos`, so the trigger point, not the pivot, ends up on the target. The spoon then
        /// rises 1 unit and drops 2, ending 1 unit below where it started.
        /// </summary>
        public void OnSpoonHover(CollisionTriggerTool tool)
        {
                BlockLayer.Show("BlockLayer2");
            tool.drager.releaseAutoBack = false;
            tool.SetDragEnable(false);
            tool.transform.DOMove(tool.currentCollider.transform.position - tool.drager.triggerPos.position, 1).SetRelative().OnComplete(() => 
            {
                tool.RemoveCurrentCollider(null,true);
                tool.transform.GetChild(0).GetComponent<Armature>().PlayAnimationByIndex(0, () =>
                {
                    tool.transform.DOMoveY(tool.transform.position.y + 1, 0.5f).OnComplete(() =>
                    {
                        tool.transform.DOMoveY(tool.transform.position.y - 2, 1).OnComplete(() =>
                        {
                            // StartCoroutine runs SpoonAnimate up to its first yield, so its
                            // BlockLayer.Show happens before the Remove below.
                            StartCoroutine(SpoonAnimate());
                            BlockLayer.Remove();
                        });
                    });
                });
            });
        }

        /// <summary>
        /// The pour visuals run for 1.8 s (0.3 + 1.5) at the same time as bottle animations 2 and
        /// 3, which go on through their callbacks whatever the coroutine is doing.
        /// </summary>
        IEnumerator SpoonAnimate()
        {
                BlockLayer.Show("BlockLayer2");
            pourwater.gameObject.SetActive(true);
            soonParticle.Play();
            yield return new WaitForSeconds(0.3f);
            var bottleArmature = bottle.GetComponent<Armature>();
            bottleArmature.PlayAnimationByIndex(2, () => 
            {
                bottleArmature.PlayAnimationByIndex(3, () =>
                {
                    spoonTool.DOAnchorPosX(550, 1);
                    // The bottle moves to the "UI" layer at order 1 so it draws over the UI while
                    // it shrinks to half size and flies into the water tool's icon.
                    bottle.transform.GetComponent<Armature>().sortingLayerName = "UI";
                    bottle.transform.GetComponent<Armature>().sortingOrder = 1;
                    bottle.DOScale(Vector3.one * 0.5f, 0.7f);
                    bottle.DOMove(tools[4].transform.position, 1).OnComplete(() =>
                    {
                        bottle.gameObject.SetActive(false);
                        tools[4].gameObject.SetActive(false);
                        medicineTool.gameObject.SetActive(true);
                        // The pot and fire slide off to x = 7 and are turned off, while the
                        // character slides in to x = 0. The hand tip comes up once the character
                        // has arrived.
                        boil.transform.DOMoveX(7, 1).OnComplete(() => 
                        {
                            boil.gameObject.SetActive(false);
                        });
                        fireGroup.transform.DOMoveX(7, 1).OnComplete(() => 
                        {
                            fireGroup.gameObject.SetActive(false);
                        });
                        eric.gameObject.SetActive(true);
                        eric.transform.DOMoveX(0, 1).OnComplete(() => 
                        {
                            LevelPageManager.Instance.uiController.ShowHandTip(medicineTool.transform.position, legDrag.transform.position);
                            BlockLayer.Remove();
                        });
                    });
                });
            });
            yield return new WaitForSeconds(1.5f);
            pourwater.gameObject.SetActive(false);
            soonParticle.Stop();
        }

        /// <summary>
        /// The medicine tool snaps onto the collider's first child, and its collider is removed so
        /// the step can't trigger again. The coroutine shows its block before the Remove below.
        /// </summary>
        public void OnMedicineToolHover(CollisionTriggerTool tool)
        {
                BlockLayer.Show("BlockLayer2");
            tool.SetDragEnable(false);
            tool.drager.releaseAutoBack = false;
            tool.transform.DOMove(tool.currentCollider.transform.GetChild(0).position, 0.5f).OnComplete(() =>
            {
                tool.RemoveCurrentCollider(null,true);
                StartCoroutine(medicineAnimate());
                    BlockLayer.Remove();
            });
        }
        /// <summary>
        /// Animation 3 plays and then chains into 6. The medicine water is visible from 2.2 s to
        /// 4.7 s, and after that the leg drag target is turned on and the tool returns. When the
        /// return finishes, the tool is hidden, the water tool icon comes back, and a hand tip runs
        /// from the origin to (0, -1).
        /// </summary>
        IEnumerator medicineAnimate()
        {
            BlockLayer.Show("BlockLayer2");
            var armature = medicineTool.transform.GetChild(0).GetComponent<Armature>();
            armature.PlayAnimationByIndex(3, () =>
            {
                armature.PlayAnimationByIndex(6);
            });
            yield return new WaitForSeconds(2.2f);
            medicineWater.gameObject.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            medicineWater.gameObject.SetActive(false);
            legDrag.gameObject.SetActive(true);
            legDrag.GetChild(0).gameObject.SetActive(true);
            medicineTool.GetComponent<UGUIDrag>().BackPosition();
            medicineTool.GetComponent<UGUIDrag>().OnTweenOverAction += (obj) =>
            {
                medicineTool.gameObject.SetActive(false);
                tools[4].gameObject.SetActive(true);
                LevelPageManager.Instance.uiController.ShowHandTip(Vector3.zero, new Vector3(0,-1,0));
                BlockLayer.Remove();
            };
        }

        /// <summary>
        /// Finishes the fifth tool: the hand tip is hidden, and `tools[4]` is marked done after the
        /// character's animation 2 ends.
        /// </summary>
        public void OnEricChangeComplete()
        {
            BlockLayer.Show("BlockLayer2");
            LevelPageManager.Instance.uiController.HideHandTip();
            medicineParticle.gameObject.SetActive(true);
            eric.GetComponent<Armature>().PlayAnimationByIndex(2, () =>
            {
                SetToolDone(tools[4].gameObject);
                BlockLayer.Remove();
            });
        }

        /// <summary>
        /// One shared particle system is moved and replayed, so a second call before it finishes
        /// moves the running effect.
        /// </summary>
        public void PlaySmallParticle(Vector3 position)
        {
            LevelPageManager.Instance.quanpingsmallParticle.transform.position = position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        /// <summary>
        /// Only passes through to the base class.
        /// </summary>
        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        /// <summary>
        /// Scale is reset to one before activation so the play area shows at full size.
        /// </summary>
        void ShowMainArmature()
        {
            gaming.localScale = Vector3.one;
            gaming.gameObject.SetActive(true);
        }

        /// <summary>
        /// Effects are staged over time. Right away, the tool's drag and raycast are turned off. At
        /// 1.5 s a star image from Resources waits 0.5 s and then flies to 0.2 right of the tool
        /// before being destroyed. At 1.8 s, raycasts come back and progress is counted.
        /// </summary>
        private void SetToolDone(GameObject t)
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
                Transform prefab = Resources.Load<Transform>("StarAnimImage");
                Transform starAnimImage = Object.Instantiate(prefab);
                starAnimImage.DOMove(t.transform.position+new Vector3(0.2f,0,0), 0.5f).SetDelay(0.5f).OnComplete(() =>
                {
                    Destroy(starAnimImage.gameObject);
                });
            }));
            LevelPageManager.Instance.quanpingParticle.Play();
            StartCoroutine(DelayCallBack(1.8f, () =>
            {
                // SendMessage is synchronous, so the count below already sees anything its
                // receivers changed.
                t.SendMessage("OnComplete");
                if (img)
                {
                    img.raycastTarget = true;
                }
                // `doneCount` is also used as the index of the next tool, which matches only if
                // the tools are completed in array order.
                var doneCount = 0;
                foreach(var check in tools)
                {
                    if (check.Complete) doneCount++;
                }        

                // Five completions start the finish story. Three means the first three tools are
                // done, so the wood step begins, and input is blocked for its 1.5 s lead-in.
                if (doneCount == 5)
                {
                    StartCoroutine(StartFinishStory());
                }
                else if(doneCount == 3)
                {
                    BlockLayer.Show("BlockLayer2");
                    StartCoroutine(DelayCallBack(1.5f, () =>
                    {
                        var drag = tools[doneCount].GetComponent<CollisionTriggerTool>();
                        // If the wood tool's drager is still turned off, ShowWoodTool waits for
                        // that tool's unlock event; otherwise it runs now.
                        if(!drag.drager.enabled)
                        {
                            drag.onUnlock.AddListener(ShowWoodTool);
                        }
                        else
                        {
                            ShowWoodTool();
                        }
                        BlockLayer.Remove();
                    }));
                }
                else if(useToolInOrder)
                {
                    tools[doneCount].SetTouchEnable(true);
                }
            }));
        }

        /// <summary>
        /// The first bar is hidden after 0.5 s, and 0.8 s later the play area is turned off and the
        /// finish story is enabled, scaled to one and started. Its end completes the level through
        /// OnGameDone.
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
