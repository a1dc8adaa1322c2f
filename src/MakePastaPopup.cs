/*
 * Runs a step-by-step pasta-making popup whose stages each start from the end of the one before.
 * Showing it slides in the oil tool, and dropping that tool on its target pours oil and swaps in
 * the sauce tool. The sauce does the same, then brings in the noodles and a switch. Pressing the
 * switch runs a four-second heat bar, after which a decoration bar appears. Picking a decoration
 * sets the finish flag, so closing then plays a plate animation before the base close. Each
 * BlockLayer.Show is matched by a Remove at the end of its animation chain.
 */
using System;
using System.Collections;
using Bone2D;
using Level3;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MakePastaPopup : BasePopUp {
    public SpriteRenderer oilSpriteRenderer;
    public SpriteRenderer sauceSpritreRenderer;
    public Transform noodles;
    public DisplaySpriteFrames decorationFrames;

    [Space] public RectTransform oilTool;
    public RectTransform sauceTool;

    [Space] public RectTransform switchImg;
    public RectTransform switchBtn;
    public ParticleSystem steamPtc;
    public ProgressIndicator progress;
    public GameObject handClickTip;

    [Space] public RectTransform bottomUI;
    public RectTransform decarationGroup;

    public RectTransform closeBtn;
    public RectTransform secondContent;

    [Space] public Transform pasta;
    public RectTransform cook;
    public Transform plate;

    private bool isFinish;

    static TweenCallback ok;

    /// <summary>
    /// Slides the oil tool to anchored x 188 over one second, with the block layer held until the
    /// slide ends.
    /// </summary>
    protected override void OnShow() {
        base.OnShow();
        oilTool.gameObject.SetActive(true);
        BlockLayer.Show("BlockLayer2");
        oilTool.DOAnchorPosX(188, 1f).OnComplete(() => { BlockLayer.Remove(); });
        AudioManager.Instance.PlaySoundEffect("Vo/64");
    }

    /// <summary>
    /// Moves the dragged tool onto the first child of the collider it is over, then plays armature
    /// animation 1 and, from its callback, animation 2. The oil sprite starts fading in when
    /// animation 1 ends. After animation 2 the collider is removed and the oil tool slides out to x
    /// 600 and is hidden. Only then is the sauce tool shown and slid in, so the sauce stage cannot
    /// start early.
    /// </summary>
    public void OnOilHover(CollisionTriggerTool tool) {
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        tool.drager.releaseAutoBack = false;
        tool.transform.DOMove(tool.currentCollider.transform.GetChild(0).position, 0.5f).OnComplete(() => {
            var oilTop = tool.transform.GetChild(0).GetComponent<Armature>();

            AudioManager.Instance.PlaySoundEffect("Sounds/LV3/pourwater");
            oilTop.PlayAnimationByIndex(1, () => {
                oilSpriteRenderer.DOFade(1, 1f).SetEase(Ease.Linear);
                oilTop.PlayAnimationByIndex(2, () => {
                    LevelPageManager.Instance.gameViewController.PlaySmallParticle(tool.currentCollider.transform.position);
                    tool.RemoveCurrentCollider(null, true);
                    oilTool.DOAnchorPosX(600, 1f).OnComplete(() => {
                        oilTool.gameObject.SetActive(false);
                        sauceTool.gameObject.SetActive(true);
                        sauceTool.DOAnchorPosX(188, 1f).OnComplete(() => { BlockLayer.Remove(); });
                    });
                }, 0);
            }, 0);
        });
    }

    /// <summary>
    /// Unlike the oil step, the sauce fade starts with the sound rather than after an animation,
    /// and only animation 1 plays. The chain ends by sliding the noodles to local x 0 and showing
    /// the switch button with its hand tip.
    /// </summary>
    public void OnSauceHover(CollisionTriggerTool tool) {
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        tool.drager.releaseAutoBack = false;
        tool.transform.DOMove(tool.currentCollider.transform.GetChild(0).position, 0.5f).OnComplete(() => {
            var sauceTop = tool.transform.GetChild(0).GetComponent<Armature>();
            AudioManager.Instance.PlaySoundEffect("Sounds/LV3/pourwater");
            sauceSpritreRenderer.DOFade(1, 1f).SetEase(Ease.Linear);
            sauceTop.PlayAnimationByIndex(1, () => {
                LevelPageManager.Instance.gameViewController.PlaySmallParticle(tool.currentCollider.transform.position);
                tool.RemoveCurrentCollider(null, true);
                sauceTool.DOAnchorPosX(600, 1f).OnComplete(() => {
                    sauceTool.gameObject.SetActive(false);
                    noodles.gameObject.SetActive(true);
                    noodles.DOLocalMoveX(0, 1f).OnComplete(() => {
                        switchBtn.gameObject.SetActive(true);
                        handClickTip.gameObject.SetActive(true);
                        BlockLayer.Remove();
                    });
                });
            }, 0);
        });
    }

    /// <summary>
    /// Hides the button and tip before the rotation so the switch cannot be pressed again during
    /// heating.
    /// </summary>
    public void OnSwitchButtonClick() {
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/button");

        BlockLayer.Show("BlockLayer2");
        handClickTip.gameObject.SetActive(false);
        switchBtn.gameObject.SetActive(false);
       
        // LocalAxisAdd turns the switch a further -90 degrees from its current angle rather than
        // to a fixed angle.
        switchImg.DOLocalRotate(new Vector3(0, 0, -90), 1, RotateMode.LocalAxisAdd).OnComplete(() => { StartCoroutine(HeatProgress()); });
    }

    /// <summary>
    /// Percent counts elapsed seconds, and the bar shows percent / 4, so after 2 seconds the bar
    /// reads 0.5. The loop exits on the first frame where the total reaches 4.
    /// </summary>
    private IEnumerator HeatProgress() {
        progress.showProgress("Heat");
        steamPtc.gameObject.SetActive(true);
        var percent = 0f;
        while (percent < 4) {
            percent += Time.deltaTime;
            progress.setProgress("Heat", percent * (1f / 4));
            yield return null;
        }

        progress.hideProgress();

        steamPtc.gameObject.SetActive(false);
        LevelPageManager.Instance.gameViewController.PlaySmallParticle(steamPtc.transform.position);

        // Waits one second after the burst particle before bringing in the bottom bar.
        yield return new WaitForSeconds(1f);

        bottomUI.gameObject.SetActive(true);
        bottomUI.DOAnchorPosX(0, 0.7f).SetEase(Ease.OutBack).OnComplete(() => {
            ShowSecondBar(decarationGroup);
            BlockLayer.Remove();
        });

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
    }

    /// <summary>
    /// Reparents the bar under the second content and sets that container's width to the bar's
    /// width. The bar starts 30% of its width to the right, so a 400-wide bar starts at x 120.
    /// DOKill stops any earlier tween on the bar before it slides to 0 after a 0.1-second delay.
    /// </summary>
    public void ShowSecondBar(RectTransform bar) {
        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        bar.DOKill();
        bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Characters from index 11 of the object's name are parsed as a number and reduced by one, so
    /// a suffix of 3 selects frame 2. A shorter name or a non-numeric suffix throws.
    /// </summary>
    public void DecarationSelect(GameObject go) {
        isFinish = true;
        CloseBtnAnimate();
        int number = Int32.Parse(go.name.Substring(11))-1;
        decorationFrames.displayIndex = number;
    }

    /// <summary>
    /// Switches the close button to frame 1, scales it up to 1.2 and back down to 1, taking 0.4
    /// seconds in all.
    /// </summary>
    public void CloseBtnAnimate() {
        closeBtn.GetComponent<DisplaySpriteFrames>().displayIndex = 1;
        closeBtn.DOScale(1.2f, 0.2f).SetEase(Ease.InOutSine).OnComplete(() => {
            closeBtn.DOScale(1f, 0.2f);
        });
    }


    /// <summary>
    /// Without a chosen decoration the popup closes at once. Otherwise the cook slides 800 to the
    /// left while the plate slides in, both linear over one second.
    /// </summary>
    public override void Close() {

        scaleCenter = null;
        if (isFinish) {
            BlockLayer.Show("BlockLayer2");
            cook.DOAnchorPosX(-800, 1f).SetEase(Ease.Linear).OnComplete(() => {
                cook.gameObject.SetActive(false);
            });
            plate.gameObject.SetActive(true);
            plate.DOLocalMoveX(0, 1).SetEase(Ease.Linear).OnComplete(() => {
               
                LevelPageManager.Instance.gameViewController.PlaySmallParticle(plate.transform.position);
                LevelPageManager.Instance.gameViewController.RefreshPastaDisplay(this);
                BlockLayer.Remove();
                // base.Close is called through BaseClose, which runs only after the plate tween and
                // the display refresh are done.
                BaseClose();
            });
            
        }
        else {
           base.Close();
        }
    }

    void BaseClose() {
        base.Close();
    }
}
