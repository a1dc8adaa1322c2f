/*
 * Drives the Level 4 play screen. After the opening story it shows the game area, then reacts to
 * the five tools kept in tools: compass and scissors (index 0), decoration (1), direction (2),
 * hammer through a popup (3), and magnet with pointer (4). Most handlers animate their step with
 * DOTween and wrap the motion in BlockLayer.Show and BlockLayer.Remove, so input stays blocked
 * while it runs. Each tool's step ends in SetToolDone, which after a delay counts completed tools.
 * It then either unlocks the next tool or plays the finish story, and the end of that story marks
 * the level complete.
 */
namespace Level4
{

    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Bone2D;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    #endregion

    public class GameViewController : BaseView
    {
        /// <summary>
        /// When set, SetToolDone enables only the tool whose index equals the number of tools done,
        /// so the tools unlock in array order.
        /// </summary>
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder;

        [Space]
        public Transform container;

        [Space]
        public LevelStartStory startStory;

        public LevelFinishStory finishStory;

        public Transform gaming;

        /// <summary>
        /// The five level tools. SetToolDone counts their Complete flags and finishes the level
        /// when five are set, and the handlers below address them by fixed index 0 to 4.
        /// </summary>
        [Space]
        public UIToolCompleteCheck[] tools;

        /// <summary>
        /// Shared progress bar. Scissors and magnet write to it under their own keys, and it is
        /// hidden while the hammer popup is open.
        /// </summary>
        public ProgressIndicator progress;

        [Header("圆规")]
        public Transform line;

        /// <summary>
        /// Shown in place of the dragged tool by OnCompassesHover and hidden again by
        /// OnCompassesComplete. Its position is also the end point of the hand tip shown after the
        /// magnet step.
        /// </summary>
        public Transform compasses;

        public Transform scissorsTool;

        /// <summary>
        /// Cut colliders for each paper piece. OnScissorsHover removes the hovered collider from
        /// each list, and a list turning empty releases that piece.
        /// </summary>
        public List<GameObject> paper1Collider;

        public List<GameObject> paper2Collider;

        public List<GameObject> paper3Collider;

        public List<GameObject> paper4Collider;

        /// <summary>
        /// Paper pieces that are faded and moved out when their collider list empties.
        /// </summary>
        public SpriteRenderer paper1;

        public SpriteRenderer paper2;

        public SpriteRenderer paper3;

        public SpriteRenderer paper4;

        /// <summary>
        /// Swapped mid-slide by the scissors finishing sequence: front1 is turned off and front2
        /// on.
        /// </summary>
        public Transform front1;
        public Transform front2;

        /// <summary>
        /// The cut circle. It slides out and back during the scissors finish and shows the chosen
        /// decoration through DisplaySpriteFrames.
        /// </summary>
        public Transform circlePaper;

        /// <summary>
        /// Shown only at the end of the scissors finishing sequence, together with degress.
        /// </summary>
        public GameObject shadow;

        public GameObject degress;

        /// <summary>
        /// Consumed front first by OnDiretionHover: each hover reveals the head entry and removes
        /// it from the list.
        /// </summary>
        [Header("方向")]
        public List<RectTransform> directionTools;

        /// <summary>
        /// Target for the hammer's last stone. Its first child is the pointer that the magnet step
        /// makes hoverable and OnPointerHover swings.
        /// </summary>
        [Header("指针")]
        public Transform pointerParent;

        /// <summary>
        /// World position the pointer moves to before it swings.
        /// </summary>
        public Transform pointerPos;

        #region 剪刀游戏

        /// <summary>
        /// Set once a paper piece has been released, so its list and tweens are not touched again.
        /// </summary>
        private bool paper1Hide;
        private bool paper2Hide;
        private bool paper3Hide;
        private bool paper4Hide;

        /// <summary>
        /// Toggled on every scissors hover, so the cutting sound starts on every other hover.
        /// </summary>
        private bool audioOnce;

        private bool _scissorsIsDraging;

        /// <summary>
        /// Unsigned angle from up to the look target, taken when a drag starts. Update rotates the
        /// scissors relative to it.
        /// </summary>
        private float angleZ;

        /// <summary>
        /// Point the scissors face toward while being dragged.
        /// </summary>
        [SerializeField]
        private Transform scissorsLookGo;

        /// <summary>
        /// Starts the opening story and, when it ends, runs the caller's callback and then reveals
        /// the game area. The handler is attached right after StartStory, so it only catches an end
        /// event raised after this call.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack();
                ShowMainArmature();
            };
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        /// <summary>
        /// Sets scale to one before activating, so the game area appears at full size whatever
        /// scale it was left at.
        /// </summary>
        private void ShowMainArmature()
        {
            gaming.localScale = Vector3.one;
            gaming.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called when the dragged compass tool touches its target. Auto-return and dragging are
        /// turned off first so the tool stays put. A relative move by collider position minus
        /// trigger point then lands the trigger point on the collider: a collider at (3,1) and a
        /// trigger at (2.5,1.2) move the tool by (0.5,-0.2). Afterwards the tool is hidden and the
        /// compass object takes its place.
        /// </summary>
        public void OnCompassesHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.drager.releaseAutoBack = false;
            tool.SetDragEnable(false);
            tool.transform.DOMove(tool.currentCollider.transform
                                      .position - tool.drager.triggerPos.position, 0.3f)
                .SetRelative()
                .OnComplete(() =>
                            {
                                PlaySmallParticle(tool.currentCollider
                                                      .transform.position);
                                tool.gameObject.SetActive(false);
                                compasses.gameObject.SetActive(true);
                                BlockLayer.Remove();
                            });
        }

        /// <summary>
        /// Finishes the drawing part of tool 0. After a one-second pause the tool reappears and
        /// returns home. Only when that return tween ends is it shrunk away and the scissors grown
        /// in from zero scale, and input is unblocked once the scissors reach full size. Tool 0 is
        /// scaled back up later, in the scissors finishing callback.
        /// </summary>
        public void OnCompassesComplete()
        {
            BlockLayer.Show("BlockLayer2");
            PlaySmallParticle(Vector3.zero);
            StartCoroutine(DelayCallBack(1f,
                                         () =>
                                         {
                                             tools[0].gameObject.SetActive(true);
                                             compasses.gameObject.SetActive(false);
                                             tools[0].GetComponent<UGUIDrag>()
                                                     .BackPosition();
                                             tools[0].GetComponent<UGUIDrag>()
                                                     .OnTweenOverAction += obj =>
                                                                           {
                                                                               tools[0]
                                                                                   .transform
                                                                                   .DOScale(Vector3.zero, 0.5f);
                                                                               scissorsTool
                                                                                   .gameObject
                                                                                   .SetActive(true);
                                                                               scissorsTool
                                                                                       .transform
                                                                                       .localScale =
                                                                                   Vector3.zero;
                                                                               scissorsTool
                                                                                   .transform
                                                                                   .DOScale(Vector3.one,
                                                                                            0.5f)
                                                                                   .OnComplete(() =>
                                                                                               {
                                                                                                   BlockLayer
                                                                                                       .Remove();
                                                                                               });
                                                                           };
                                         }));
        }

        /// <summary>
        /// Called for each cut collider the scissors touch. The hovered collider is removed from
        /// whichever paper lists still hold it; List.Remove leaves a list without it unchanged, so
        /// one collider can count toward several pieces.
        /// </summary>
        public void OnScissorsHover(CollisionTriggerTool tool)
        {
            if (!audioOnce)
            {
                tool.transform.GetChild(4).GetComponent<AudioSource>().Play();
                audioOnce = true;
            }
            else
            {
                audioOnce = false;
            }

            if (!paper1Hide)
            {
                paper1Collider.Remove(tool.currentCollider.gameObject);
                if (paper1Collider.Count == 0)
                {
                    // Each piece fades over 1.5 seconds while drifting two units outward on both
                    // axes: paper1 up-left, paper2 up-right, paper3 down-left and paper4
                    // down-right.
                    paper1Hide = true;
                    PlaySmallParticle(paper1.transform.position);
                    paper1.DOFade(0, 1.5f);
                    paper1.transform.DOMove(paper1.transform.position +
                                                new Vector3(-2, 2, 0), 1.5f);
                }
            }

            if (!paper2Hide)
            {
                paper2Collider.Remove(tool.currentCollider.gameObject);
                if (paper2Collider.Count == 0)
                {
                    paper2Hide = true;
                    PlaySmallParticle(paper2.transform.position);
                    paper2.DOFade(0, 1.5f);
                    paper2.transform.DOMove(paper2.transform.position +
                                                new Vector3(2, 2, 0), 1.5f);
                }
            }

            if (!paper3Hide)
            {
                paper3Collider.Remove(tool.currentCollider.gameObject);
                if (paper3Collider.Count == 0)
                {
                    paper3Hide = true;
                    PlaySmallParticle(paper3.transform.position);
                    paper3.DOFade(0, 1.5f);
                    paper3.transform.DOMove(paper3.transform.position +
                                                new Vector3(-2, -2, 0), 1.5f);
                }
            }

            if (!paper4Hide)
            {
                paper4Collider.Remove(tool.currentCollider.gameObject);
                if (paper4Collider.Count == 0)
                {
                    paper4Hide = true;
                    PlaySmallParticle(paper4.transform.position);
                    paper4.DOFade(0, 1.5f);
                    paper4.transform.DOMove(paper4.transform.position +
                                                new Vector3(2, -2, 0), 1.5f);
                }
            }

            // Dims the hovered slot to white at quarter alpha to mark it as cut.
            tool.currentCollider.transform.parent.GetComponent<Slot>().color = new Color(1, 1, 1, 0.25f);

            // The callback given to RemoveCurrentCollider runs the closing sequence. It removes
            // two of the scissors' children and the guide line, then returns the scissors. Once
            // that return tween ends, it swaps the scissors for tool 0 and sends the circle out
            // and back.
            tool.RemoveCurrentCollider(() =>
                                       {
                                           Destroy(tool.transform.GetChild(1).gameObject);
                                           Destroy(tool.transform.GetChild(4).gameObject);
                                           line.gameObject.SetActive(false);
                                           BlockLayer.Show("BlockLayer2");

                                           tool.drager.BackPosition();
                                           tool.drager.OnTweenOverAction += (obj) =>
                                                                            {
                                                                                scissorsTool.transform
                                                                                            .DOScale(
                                                                                                     Vector3
                                                                                                         .zero,
                                                                                                     0.5f)
                                                                                            .OnComplete(() =>
                                                                                                        {
                                                                                                            scissorsTool
                                                                                                                .gameObject
                                                                                                                .SetActive(false);
                                                                                                        });
                                                                                tools[0].transform
                                                                                        .DOScale(Vector3.one,
                                                                                                 0.5f)
                                                                                        .OnComplete(() =>
                                                                                                    {
                                                                                                    });

                                                                                // The circle slides to local x 4.5, swaps front1 for
                                                                                // front2, steps by (0, -0.07, -3) and slides back to
                                                                                // 0.6. Only then are shadow and degress shown and
                                                                                // tool 0 marked done.
                                                                                circlePaper.DOLocalMoveX(4.5f, 1.5f).OnComplete(
                                                                                                                                () =>
                                                                                                                                {
                                                                                                                                    front1
                                                                                                                                        .gameObject
                                                                                                                                        .SetActive(false);
                                                                                                                                    front2
                                                                                                                                        .gameObject
                                                                                                                                        .SetActive(true);
                                                                                                                                    circlePaper
                                                                                                                                            .transform
                                                                                                                                            .position +=
                                                                                                                                        new Vector3(0, -0.07f, -3);
                                                                                                                                    circlePaper.DOLocalMoveX(
                                                                                                                                                            0.6f,
                                                                                                                                                            1.3f)
                                                                                                                                               .OnComplete(() =>
                                                                                                                                                           {
                                                                                                                                                               shadow.gameObject
                                                                                                                                                                     .SetActive(true);
                                                                                                                                                               degress
                                                                                                                                                                   .gameObject
                                                                                                                                                                   .SetActive(true);
                                                                                                                                                               PlaySmallParticle(circlePaper.position);

                                                                                                                                                               SetToolDone(tools[0].gameObject);
                                                                                                                                                               BlockLayer.Remove();
                                                                                                                                                           });
                                                                                                                                }
                                                                                                                               );
                                                                            };
                                       }, true);
            // Computed after the removal call, as the share of colliders counted off: 20 total
            // with a target of 5 gives (20 - 5) / 20 = 0.75. The float cast keeps the division
            // from truncating to 0.
            progress.setProgress("ScissorsTool", ((float)tool.totalColliderCount - tool.targetColliderCount) /
                                                 tool.totalColliderCount);
        }

        /// <summary>
        /// Stores the starting angle, so the rotation in Update is measured from where the drag
        /// began.
        /// </summary>
        public void StartDragScissors()
        {
            _scissorsIsDraging = true;
            angleZ = Vector2.Angle(Vector2.up, scissorsLookGo.position - scissorsTool.transform.position);
        }

        public void EndDragScissors()
        {
            _scissorsIsDraging = false;
        }

        /// <summary>
        /// Vector2.Angle is unsigned (0 to 180), so the side of the look target picks the sign.
        /// With angleZ at 0 and the target straight left, the scissors turn to +90 degrees;
        /// straight right gives -90. Vector3 positions convert to Vector2 by dropping z.
        /// </summary>
        private void Update()
        {
            if (_scissorsIsDraging)
            {
                float angle = Vector2.Angle(Vector2.up, scissorsLookGo.position - scissorsTool.transform.position);
                if (scissorsLookGo.transform.position.x < scissorsTool.transform.position.x)
                {
                    scissorsTool.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleZ + angle));
                }
                else
                {
                    scissorsTool.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleZ - angle));
                }
            }
        }

        #endregion

        /// <summary>
        /// 选择花色
        /// </summary>
        public void OnDecorationSelect(GameObject go)
        {
            // Takes the number after the "frame" prefix of the selected object's name: "frame3"
            // gives display index 3. A name shorter than the prefix, or one with a non-numeric
            // remainder, throws.
            int id = int.Parse(go.name.Substring("frame".Length));
            circlePaper.GetComponent<DisplaySpriteFrames>().displayIndex = id;
        }

        /// <summary>
        /// Confirms the chosen decoration. Tool 1 is marked done after a one-second delay, so the
        /// particle plays first.
        /// </summary>
        public void OnDecorationConfirm()
        {
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            PlaySmallParticle(circlePaper.transform.position);
            StartCoroutine(DelayCallBack(1f,
                                         () =>
                                         {
                                             SetToolDone(tools[1].gameObject);
                                         }));
        }

        /// <summary>
        /// Called when a direction tool reaches a slot. The tool snaps to the slot's parent in 0.3
        /// seconds, the parent sprite is tinted white, and the tool is hidden and sent home. While
        /// directionTools still has entries, the head entry is grown in and dropped from the list.
        /// With N entries queued, hover N+1 reveals tool 2 and marks it done instead.
        /// </summary>
        public void OnDiretionHover(CollisionTriggerTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.SetDragEnable(false);

            tool.transform.DOMove(
                                  tool.currentCollider.transform
                                      .parent.position, 0.3f)
                .OnComplete(() =>
                            {
                                tool.currentCollider.transform
                                    .parent.GetComponent<SpriteRenderer>()
                                    .color = Color.white;
                                PlaySmallParticle(
                                                  tool.currentCollider.transform
                                                      .parent.position);
                                tool.gameObject.SetActive(false);
                                // BackPosition is called after the tool is hidden, so it returns
                                // home out of sight.
                                tool.drager.BackPosition();

                                if (directionTools.Count != 0)
                                {
                                    directionTools[0].gameObject.SetActive(true);
                                    directionTools[0].transform.localScale = Vector3.zero;
                                    directionTools[0].transform.DOScale(Vector3.one, 0.5f)
                                                     .OnComplete(() =>
                                                                 {
                                                                     BlockLayer.Remove();
                                                                 });

                                    directionTools.RemoveAt(0);
                                }
                                else
                                {
                                    tools[2].gameObject.SetActive(true);
                                    tools[2].transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                                                                                             {
                                                                                                 SetToolDone(tools[2].gameObject);
                                                                                                 BlockLayer.Remove();
                                                                                             });
                                }
                            });
        }

        #region 锤子游戏

        /// <summary>
        /// Hides the shared bar and opens the hammer popup. RefreshHammerDisplay turns the bar back
        /// on when the popup closes.
        /// </summary>
        public void OnHammerClick(Transform tool)
        {
            progress.gameObject.SetActive(false);
            LevelPageManager.Instance.uiController.ShowHammerGamePopup(tool);
        }

        /// <summary>
        /// Called from the popup's finishing Close. The popup's last stone is reparented under
        /// pointerParent, keeping its world position. After 0.2 seconds it scales to one and makes
        /// a single 2.5-unit jump to the parent's origin over 0.7 seconds. At the end,
        /// pointerParent's first child is shown at the origin and the stone is hidden. SetToolDone
        /// for tool 3 and the bar's return run at once, not after the jump.
        /// </summary>
        public void RefreshHammerDisplay(HammerGamePopup controller)
        {
            var pointer = controller.stones[3].transform;
            pointer.transform.parent = pointerParent;
            pointer.DOScale(Vector3.one, 0.7f).SetDelay(0.2f);
            pointer
                .DOLocalJump(Vector3.zero, 2.5f, 1, 0.7f).SetDelay(0.2f)
                .OnComplete(() =>
                            {
                                PlaySmallParticle(pointerParent.position);
                                pointerParent.GetChild(0).gameObject.SetActive(true);
                                pointerParent.GetChild(0).transform.localPosition = Vector3.zero;
                                pointer.gameObject.SetActive(false);
                            });

            SetToolDone(tools[3].gameObject);
            progress.gameObject.SetActive(true);
        }

        #endregion

        #region 磁铁游戏

        /// <summary>
        /// Magnet fill from 0 to 1. At 0.005 per hover it takes roughly 200 hovers to fill.
        /// </summary>
        private float magnetProgress;

        public void OnMagnetHover(CollisionTriggerTool tool)
        {
            // A full bar has already run the block below, so later hovers do nothing.
            if (magnetProgress >= 1) return;
            magnetProgress += 0.005f;
            progress.setProgress("MagnetTool", magnetProgress);

            // Runs once, on the hover that fills the bar: the tool gives up its collider and
            // returns home. After the return, the pointer becomes hoverable and a hand tip runs
            // from it to the compass. Tool 4 stops taking touch until OnPointerHover marks it
            // done.
            if (magnetProgress >= 1)
            {
                BlockLayer.Show("BlockLayer2");
                Destroy(tool.transform.GetChild(2).gameObject);
                tool.RemoveCurrentCollider(null);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (obj) =>
                                                 {
                                                     pointerParent.GetChild(0).GetComponent<BoxCollider2D>().enabled = true;
                                                     LevelPageManager.Instance.uiController.ShowHandTip(pointerParent.position,
                                                                                                        compasses.position);
                                                     tools[4].SetTouchEnable(false);
                                                     BlockLayer.Remove();
                                                 };
            }
        }

        /// <summary>
        /// Hides the hint and turns off the pointer's collider and drag so it cannot fire again. It
        /// then moves the pointer to pointerPos and swings it through seven chained rotations of
        /// shrinking amplitude that settle at -90 degrees.
        /// </summary>
        public void OnPointerHover()
        {
            LevelPageManager.Instance.uiController.HideHandTip();
            var pointer = pointerParent.GetChild(0);
            pointer.GetComponent<BoxCollider2D>().enabled = false;
            pointer.GetComponent<SpriteDrag>().enabled = false;
            BlockLayer.Show("BlockLayer2");
            pointer.transform.DOMove(pointerPos.transform.position, 0.3f).OnComplete(() =>
                                                                                     {
                                                                                         // Segments run back to back, ending at 2, 3.8, 5.2,
                                                                                         // 6.1, 6.7, 7.0 and 7.1 seconds. Each eases InQuad,
                                                                                         // so every swing speeds up toward its end.
                                                                                         var sequence = DOTween.Sequence();
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -160), 2)
                                                                                                                .SetEase(Ease.InQuad));
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -30),
                                                                                                                               1.8f)
                                                                                                                .SetEase(Ease.InQuad));
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -140),
                                                                                                                               1.4f)
                                                                                                                .SetEase(Ease.InQuad));
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -60),
                                                                                                                               0.9f)
                                                                                                                .SetEase(Ease.InQuad));
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -100),
                                                                                                                               0.6f)
                                                                                                                .SetEase(Ease.InQuad));
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -95),
                                                                                                                               0.3f)
                                                                                                                .SetEase(Ease.InQuad));
                                                                                         sequence.Append(pointer.transform
                                                                                                                .DOLocalRotate(new Vector3(0,
                                                                                                                                           0,
                                                                                                                                           -90),
                                                                                                                               0.1f)
                                                                                                                .SetEase(Ease.InQuad));

                                                                                         // Seven swing sounds are requested at once, one per
                                                                                         // rotation segment, with rising third arguments.
                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 1);

                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 2.8f);

                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 4.2f);

                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 5.1f);

                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 6);

                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 6.2f);

                                                                                         AudioManager.Instance.PlaySoundEffect("Sounds/LV4/swing", 1, 6.5f);

                                                                                         // Marking tool 4 done waits for the whole sequence,
                                                                                         // about 7.1 seconds after the move.
                                                                                         sequence.Play().OnComplete(() =>
                                                                                                                    {
                                                                                                                        PlaySmallParticle(pointer.position);
                                                                                                                        SetToolDone(tools[4].gameObject);
                                                                                                                        BlockLayer.Remove();
                                                                                                                    });
                                                                                     });
        }

        #endregion

        /// <summary>
        /// Moves the level's shared small particle system to the given point, replays it and plays
        /// the shine sound.
        /// </summary>
        public void PlaySmallParticle(Vector3 position)
        {
            LevelPageManager.Instance.quanpingsmallParticle.transform.position = position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        /// <summary>
        /// Marks a tool done in three timed stages. Input on it is cut at once and quanpingParticle
        /// plays. At 1.5 seconds a star image is created, flies to 0.2 units right of the tool
        /// after a further 0.5-second delay, and is destroyed. At 1.8 seconds the tool gets its
        /// OnComplete message and completion is counted.
        /// </summary>
        private void SetToolDone(GameObject t)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            CollisionTriggerTool tool = t.GetComponent<CollisionTriggerTool>();
            if (tool)
            {
                tool.SetDragEnable(false); //禁用
                
            }
            Image img = t.GetComponent<Image>();
            if (img)
            {
                img.raycastTarget = false; //禁用Image组件的射线相交功能
                
            }
            StartCoroutine(DelayCallBack(1.5f, () =>
            {
                    AudioManager.Instance.PlaySoundEffect("UI/tool_done");
                    Transform prefab = Resources.Load<Transform>("StarAnimImage");
                    Transform starAnimImage = Instantiate(prefab);

                    starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0, 0), 0.5f).SetDelay(0.5f).OnComplete(() =>
                    {
                        Destroy(starAnimImage.gameObject);
                    });
            }));
            LevelPageManager.Instance.quanpingParticle.Play();
            StartCoroutine(DelayCallBack(1.8f, () =>
            {
                // SendMessage calls its receivers synchronously, so anything they change is
                // visible to the count below.
                t.SendMessage("OnComplete");
                if (img)
                {
                    // Image raycasts come back on once the celebration is over.
                    img.raycastTarget = true;
                }

                // Counts Complete flags across all tools. With five done, the finish story starts.
                // Otherwise, in ordered mode, the count is the index of the next tool: two done
                // unlocks tools[2].
                int doneCount = 0;
                foreach (var check in tools)
                {
                    if (check.Complete) doneCount++;
                }

                if (doneCount == 5)
                {
                    //所有工具已经完成
                    StartCoroutine(StartFinishStory());
                }
                else
                {
                    if (useToolInOrder)
                    {
                        tools[doneCount].SetTouchEnable(true);
                    }
                }
            }));
        }


        /// <summary>
        /// Waits half a second, hides the first bar and waits 0.8 seconds more. It then swaps the
        /// game area for the finish story at full scale and, once that story ends, marks the level
        /// complete through OnGameDone.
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

        /// <summary>
        /// Called by the finish story's end event to report the level complete.
        /// </summary>
        public void OnGameDone()
        {
            LevelPageManager.Instance.SetLevelComplete();
        }
    }
}
