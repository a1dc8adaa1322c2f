/*
 * Runs a salad-making popup as a chain of tweened steps: the knife cuts a cucumber, the piece is
 * dragged into a bowl, then the same for a tomato, then dressing is poured and stirred with a
 * spoon before the popup closes. Each public handler receives the CollisionTriggerTool that
 * reached its target, turns that tool off, and shows a block layer so input waits while its
 * animations run. Each handler's final callbacks bring in the next draggable item, and a looping
 * hand hint points from it to the bowl. The handTip, the bowl's position and scale, and the alpha
 * of the two salad sprites are shared across all steps, so the handlers rely on being called in
 * this order.
 */
using Bone2D;
using Level3;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UGUI.Common;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MakeSaladPopupController : BasePopUp
{
    /// <summary>
    /// Hint hand: it is placed on the next item, moves to just above the bowl four times at one
    /// second per loop, then hides.
    /// </summary>
    public RectTransform handTip;
    public Transform cuke;

    public Transform tomato;

    public Transform toolKnife;
    public Transform toolSalad;
    public Transform toolSpoon;
    public Transform bowl;
    public Transform cutBoard;

    public SpriteRenderer salad1;
    public SpriteRenderer salad2;
    public DOTweenPath saladPath;

    private void Awake()
    {
    }

    protected override IEnumerator Start()
    {
        // Assigned before base.Start() runs so the base coroutine sees the game view controller.
        checkViewLoaded = LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    /// <summary>
    /// Waits the given seconds, then invokes the callback, which must not be null.
    /// </summary>
    private IEnumerator delayCallFunc(float delay, System.Action callBack)
    {
        yield return new UnityEngine.WaitForSeconds(delay);
        callBack();
    }


    protected override void OnShow()
    {
        base.OnShow();
        toolKnife.gameObject.SetActive(true);
        cuke.gameObject.SetActive(true);
        // SetRelative makes -768 an offset from the current local x, so items slide in from the
        // right; the knife starts only after the cucumber settles, and the voice line plays after
        // both.
        cuke.DOLocalMoveX(-768, 0.5f).
            SetRelative().SetEase(Ease.OutBack).OnComplete(() =>
            {
                toolKnife.DOLocalMoveX(-768, 0.5f).SetRelative().SetEase(Ease.OutBack).OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("Vo/62");
                });
            });
    }

    public void OnToolHover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.enabled = false;
        tool.SetDragEnable(false);
        // The knife is hidden while the cutting armature plays; OnCukeHoverBowl shows and
        // re-enables it for the tomato.
        tool.gameObject.SetActive(false);

        // The branch is picked by the armature name on whatever the knife touched; with any other
        // name neither branch runs, so the block layer stays shown and the knife stays hidden.
        var armature = tool.currentCollider.GetComponent<Bone2D.Armature>();
        if (armature.name == "cuke_cut")
        {
            // The cucumber uses animation index 0 with 11 cut sounds, and the tomato uses index 1
            // with 6.
            StartCoroutine(PlayCutSound(11));
            armature.PlayAnimationByIndex(0, () =>
            {
                BlockLayer.Remove();
                ShowBowl(() =>
                {
                    // Only after the bowl has slid in is the cut piece's parent made draggable,
                    // and the hint runs from the piece to the bowl.
                    armature.transform.parent.GetComponent<UGUIDrag>().enabled = true;
                    handTip.transform.position = cuke.transform.position;
                    handTip.gameObject.SetActive(true);
                    handTip.transform.DOMove(bowl.transform.position + new Vector3(0, 0.1f, 0), 1).SetLoops(4).OnComplete(() =>
                    {
                        handTip.gameObject.SetActive(false);
                    });
                });
            });
        }
        else if (armature.name == "tomato_cut")
        {
            StartCoroutine(PlayCutSound(6));
            armature.PlayAnimationByIndex(1, () =>
            {
                BlockLayer.Remove();
                ShowBowl(() =>
                {
                    armature.transform.parent.GetComponent<UGUIDrag>().enabled = true;
                    handTip.transform.position = tomato.transform.position;
                    handTip.gameObject.SetActive(true);
                    handTip.transform.DOMove(bowl.transform.position + new Vector3(0, 0.1f, 0), 1).SetLoops(4).OnComplete(() =>
                    {
                        handTip.gameObject.SetActive(false);
                    });
                });
            });
        }
    }

    /// <summary>
    /// Waits 0.5s, then plays one cut sound every 0.5s; count 11 gives sounds from 0.5s to 5.5s,
    /// and a count of zero or less plays nothing.
    /// </summary>
    private IEnumerator PlayCutSound(int count)
    {
        yield return new WaitForSeconds(0.5f);
        while (count > 0)
        {
            count--;
            AudioManager.Instance.PlaySoundEffect("Sounds/LV3/cut");
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
    }


    public void OnCukeHoverBowl(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.enabled = false;
        tool.SetDragEnable(false);

        handTip.gameObject.SetActive(false);
        var currentTarget = tool.currentCollider.transform;
        // The piece shrinks to half size while making one 1.5-high jump into the bowl over 0.5s.
        tool.transform.DOScale(Vector3.one * 0.5f, 0.5f);
        tool.transform.DOJump(currentTarget.position, 1.5f, 1, 0.5f).OnComplete(() =>
        {
            GameObject.Destroy(tool.gameObject);
            // Advancing the bowl's frame index shows the added ingredient; each dropped piece adds
            // one.
            currentTarget.GetComponent<DisplaySpriteFrames>().displayIndex++;
            // The scale is captured before the 1.1x pulse, so the bowl returns to exactly its
            // prior size after 0.2s up and 0.2s down.
            var baseScale = bowl.transform.localScale;
            bowl.transform.DOScale(baseScale * 1.1f, 0.2f).OnComplete(() =>
            {
                bowl.transform.DOScale(baseScale, 0.2f);
            });
            // HideBowl waits 0.5s, so the 0.4s pulse ends before the bowl slides out; then the
            // tomato enters and the knife is made draggable again, with BackPosition returning it
            // to its drag start.
            HideBowl(() =>
            {
                tomato.gameObject.SetActive(true);
                tomato.DOLocalMoveX(-768, 0.5f).
                    SetRelative().SetEase(Ease.OutBack);
                var knife = toolKnife.GetComponent<CollisionTriggerTool>();
                knife.gameObject.SetActive(true);
                knife.enabled = true;
                knife.SetDragEnable(true);
                knife.drager.BackPosition();
            });
            // Input is unblocked as soon as the bowl hide is scheduled, not when it finishes.
            BlockLayer.Remove();
        });
    }

    public void OnTomatoHoverBowl(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.enabled = false;
        tool.SetDragEnable(false);
        handTip.gameObject.SetActive(false);
        var currentTarget = tool.currentCollider.transform;
        tool.transform.DOScale(Vector3.one * 0.5f, 0.5f);
        tool.transform.DOJump(currentTarget.position, 1.5f, 1, 0.5f).OnComplete(() =>
        {
            GameObject.Destroy(tool.gameObject);
            currentTarget.GetComponent<DisplaySpriteFrames>().displayIndex++;
            var baseScale = bowl.transform.localScale;
            bowl.transform.DOScale(baseScale * 1.1f, 0.2f).OnComplete(() =>
            {
                bowl.transform.DOScale(baseScale, 0.2f).OnComplete(() =>
                {
                    // The bowl moves to a fixed local spot for the dressing step; the hint below
                    // points at that spot, since this move is still running when it starts.
                    bowl.transform.DOLocalMove(new Vector3(-74, 202), 0.5f);
                });
            });

            // The tomato step never calls HideBowl; the bowl stays visible while the dressing tool
            // slides in.
            toolSalad.gameObject.SetActive(true);
            toolSalad.DOLocalMoveX(-768, 0.5f).
                    SetRelative().SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        handTip.transform.DOKill();
                        handTip.transform.position = toolSalad.transform.position;
                        handTip.gameObject.SetActive(true);
                        // The target is a local position, so it is converted to world space
                        // through the bowl's parent, the space in which localPosition is measured.
                        handTip.transform.DOMove(bowl.transform.parent.TransformPoint(new Vector3(-74, 202)) + new Vector3(0, 0.1f, 0), 1).SetLoops(4).OnComplete(() =>
                        {
                            handTip.gameObject.SetActive(false);
                        });
                    });
            BlockLayer.Remove();
        });
    }

    public void OnSaladHoverBowl(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.enabled = false;
        tool.SetDragEnable(false);
        // The drag component is turned off as well, so the tool cannot be picked up again while
        // pouring.
        tool.drager.enabled = false;
        handTip.transform.DOKill();
        handTip.gameObject.SetActive(false);
        var currentTarget = tool.currentCollider.transform;
        // The 1.6s fade starts with the 0.5s approach and ends before the 1.6s pour sequence
        // finishes at 2.1s.
        salad1.DOFade(1, 1.6f);
        tool.transform.DOMove(currentTarget.position + new Vector3(0.5f, 1.9f, 0), 0.5f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("Sounds/LV3/sauce");
            var sequence = DOTween.Sequence();
            // The four relative moves total +1.76 in x and -1.7 in y, so the tool ends below and
            // to the right of where the pour started.
            sequence.Append(tool.transform.DOMove(
                new Vector3(-0.24f, -0.9f, 0), 0.4f).SetRelative().SetEase(Ease.InOutSine));
            sequence.Append(tool.transform.DOMove(
                new Vector3(1.5f, 0.5f, 0), 0.4f).SetRelative().SetEase(Ease.InOutSine));
            sequence.Append(tool.transform.DOMove(
                new Vector3(-0.9f, -1f, 0), 0.4f).SetRelative().SetEase(Ease.InOutSine));
            sequence.Append(tool.transform.DOMove(
                new Vector3(1.4f, -0.3f, 0), 0.4f).SetRelative().SetEase(Ease.InOutSine));
            sequence.OnComplete(() =>
            {
                tool.gameObject.SetActive(false);
                toolSpoon.gameObject.SetActive(true);
                BlockLayer.Remove();
                // Input is unblocked before the spoon arrives; its slide starts after a 0.2s
                // delay.
                toolSpoon.transform.DOLocalMoveX(-768, 0.5f).SetEase(Ease.OutBack).SetRelative().SetDelay(0.2f).OnComplete(() =>
                {
                    handTip.transform.position = toolSpoon.transform.position;
                    handTip.gameObject.SetActive(true);
                    handTip.transform.DOMove(bowl.transform.position + new Vector3(0, 0.1f, 0), 1).SetLoops(4).OnComplete(() =>
                    {
                        handTip.gameObject.SetActive(false);
                    });
                });
            });
        });
    }

    public void OnSpoonHoverBowl(CollisionTriggerTool tool)
    {

        BlockLayer.Show("BlockLayer2");
        tool.enabled = false;
        tool.SetDragEnable(false);
        tool.drager.enabled = false;
        handTip.gameObject.SetActive(false);
        var currentTarget = tool.currentCollider.transform;
        // Both fades run for 3.2s, crossfading the dressed salad into the stirred one.
        salad1.DOFade(0, 3.2f);
        salad2.DOFade(1, 3.2f);
        tool.transform.DOMove(currentTarget.position + new Vector3(0, 1.9f, 0), 0.5f).OnComplete(() =>
        {
            AudioManager.Instance.PlayMusic("Sounds/LV3/stir_sauce");
            // The X wobble loops forever, and the Y tween (down 1 and back, 4s in all) sets how
            // long stirring lasts; DOKill in its callback is what stops the X loop.
            tool.transform.DOMoveX(1, 0.4f).SetRelative().SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            tool.transform.DOMoveY(-1, 2f).SetRelative().SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByPath("Sounds/LV3/stir_sauce");
                tool.transform.DOKill();
                // After the stir, the spoon slides 7.68 world units to the right before hiding.
                tool.transform.DOMoveX(7.68f, 0.5f).SetEase(Ease.InBack).SetRelative()
                .OnComplete(() =>
                {
                    tool.gameObject.SetActive(false);
                    // The popup passes itself to the game view refresh and clears scaleCenter
                    // before closing.
                    LevelPageManager.Instance.quanpingsmallParticle.transform.position = bowl.position;
                    LevelPageManager.Instance.quanpingsmallParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
                    LevelPageManager.Instance.gameViewController.RefreshSaladDisplay(this);
                    scaleCenter = null;
                    this.Close();
                });
                // Called when stirring ends, while the spoon's exit slide is still running.
                BlockLayer.Remove(0.5f);
            });
        });
    }

    /// <summary>
    /// The bowl enters by +768 local x from the left; HideBowl's -768 returns it to where it
    /// started.
    /// </summary>
    private void ShowBowl(System.Action callBack)
    {
        bowl.gameObject.SetActive(true);
        bowl.DOLocalMoveX(768, 0.5f).
            SetRelative().SetEase(Ease.OutBack).OnComplete(() =>
            {
                if (callBack != null) callBack();
            });
    }

    /// <summary>
    /// SetDelay is chained after OnComplete but still delays the same tween by 0.5s.
    /// </summary>
    private void HideBowl(System.Action callBack)
    {
        bowl.DOLocalMoveX(-768, 0.5f).
            SetRelative().SetEase(Ease.InBack).
            OnComplete(() =>
            {
                if (callBack != null) callBack();
            }).SetDelay(0.5f);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
}
