/*
 * Runs a herb-cutting popup. A looping hand hint shows first. Each herb passed to OnHerbHover
 * glides to its cutting spot, a knife slides in, and a knife click plays the cut animation and
 * throws the pieces into the bowl. State flows through currentHerb and herbCount, so the calls go
 * OnShow, then OnHerbHover, ShowKnife and OnKnifeClick once per herb. After the third herb,
 * OnFinished marks the popup finished and closes it, and Close then reports to the Level1 game
 * view controller.
 */
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HerbPopup : BasePopUp
{
    //cut
    public Armature cutArmature;
    public Slot[] cutSlots;
    public Transform[] pos;

    [Space] public RectTransform knifeTool;
    public Button knifeButton;

    //pour
    [Space] public Transform bowl;
    public Transform[] bowlHerbs;
    public Transform knife;

    public Image[] herbStyle;

    [Space] public Transform handTip;
    public Transform clickTip;
    public Transform startTarget;
    public Transform endTarget;

    //other
    public ParticleSystem toolParticle;
    public GameObject tip;

    [Space] public Transform target;

    private Sequence m_HandTipQue;

    #region voids

    /// <summary>
    /// The herb being cut, and while it is set OnHerbHover ignores other herbs. It is not cleared,
    /// but once its GameObject is destroyed, Unity's overloaded null check treats it as null again.
    /// </summary>
    private Transform currentHerb;

    //0,1,2
    private int herbCount;
    /// <summary>
    /// Makes the knife voice clip play only the first time the knife appears.
    /// </summary>
    private bool knifeAudio;
    private bool finished;

    public void OnHerbHover(CollisionTriggerTool tool)
    {
        if (currentHerb != null) return;
        BlockLayer.Show("BlockLayer2");
        // herbStyle is indexed before the increment, so the first herb fills slot 0.
        herbStyle[herbCount].sprite = tool.GetComponent<Image>().sprite;
        herbStyle[herbCount].SetNativeSize();
        herbCount++;
        if (herbCount == 1)
        {
            HideHandTip();
        }

        currentHerb = tool.transform;
        tool.SetDragEnable(false);
        tool.drager.releaseAutoBack = false;
        // The herb number is read from the object name from the ninth character on, minus one. If
        // that text is "3", herbIndex is 2, which picks pos[2], slot display 2 and later
        // bowlHerbs[2].
        var herbIndex = int.Parse(currentHerb.gameObject.name.Substring(8)) - 1;
        tool.transform.DOMove(pos[herbIndex].position, 0.3f).OnComplete(() =>
        {
            BlockLayer.Remove();
            cutSlots[0].displayIndex = herbIndex;
            cutSlots[1].displayIndex = herbIndex;
            cutSlots[2].displayIndex = herbIndex;

            ShowKnife();
        });
    }

    public void OnKnifeClick()
    {
        // Input stays blocked from the click until the pieces land in the bowl.
        BlockLayer.Show("BlockLayer2");
        clickTip.gameObject.SetActive(false);
        knifeButton.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV1/cut");
        AudioManager.Instance.PlaySoundEffect("Sounds/LV1/cut", 1, 0.5f);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV1/cut", 1, 1);
        cutArmature.PlayAnimationByIndex(1, () =>
        {
            knife.gameObject.SetActive(false);
            // The index is read again before the herb is destroyed, since its name is gone
            // afterward.
            var herbIndex = int.Parse(currentHerb.gameObject.name.Substring(8)) - 1;
            Destroy(currentHerb.gameObject);
            knifeTool.gameObject.SetActive(true);
            knifeTool.GetComponent<Image>().DOFade(0, 1);
            knifeTool.DOAnchorPosX(460, 1).OnComplete(() => { knifeTool.gameObject.SetActive(false); });

            // Each slot's child for this herb shrinks while jumping into the bowl over one second.
            // Only the third jump's completion swaps them for the bowl's own herb.
            cutSlots[0].transform.GetChild(herbIndex).DOScale(Vector3.one * 0.001f, 1);
            cutSlots[1].transform.GetChild(herbIndex).DOScale(Vector3.one * 0.001f, 1);
            cutSlots[2].transform.GetChild(herbIndex).DOScale(Vector3.one * 0.001f, 1);

            cutSlots[0].transform.GetChild(herbIndex).DOJump(bowl.position, 1, 1, 1);
            cutSlots[1].transform.GetChild(herbIndex).DOJump(bowl.position, 1, 1, 1);
            cutSlots[2].transform.GetChild(herbIndex).DOJump(bowl.position, 1, 1, 1).OnComplete(() =>
            {
                bowlHerbs[herbIndex].gameObject.SetActive(true);
                cutSlots[0].transform.GetChild(herbIndex).gameObject.SetActive(false);
                cutSlots[1].transform.GetChild(herbIndex).gameObject.SetActive(false);
                cutSlots[2].transform.GetChild(herbIndex).gameObject.SetActive(false);
                toolParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                BlockLayer.Remove();

                // The armature returns to animation 0 and is then hidden by zero scale until
                // ShowKnife scales it to 100 again.
                cutArmature.PlayAnimationByIndex(0, () => { cutArmature.transform.localScale = Vector3.zero; }, 0);

                // Checked only after the pieces land, so the last herb finishes its animation
                // before the popup closes.
                if (herbCount == 3)
                {
                    tip.gameObject.SetActive(false);


                    StartCoroutine(OnFinished());
                }
            });
        }, 0);
    }

    private void ShowKnife()
    {
        BlockLayer.Show("BlockLayer2");

        knifeTool.gameObject.SetActive(true);
        knifeTool.GetComponent<Image>().DOFade(1, 1);
        knifeTool.DOAnchorPosX(129, 1).OnComplete(() =>
        {
            if (!knifeAudio)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/9");
            }

            knifeAudio = true;

            cutArmature.transform.localScale = Vector3.one * 100;
            knife.gameObject.SetActive(true);
            knifeTool.gameObject.SetActive(false);
            // The whole herb is hidden so only the armature's cut view shows; it is destroyed
            // after the cut.
            currentHerb.gameObject.SetActive(false);
            knifeButton.gameObject.SetActive(true);
            clickTip.gameObject.SetActive(true);

            BlockLayer.Remove();
        });
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each loop fades the hand in for 0.2 s, moves it over during seconds, fades it out for 0.2 s
    /// and waits 0.2 s. With during 2 that makes a 2.6 s loop, which lasts until it is killed.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }

    #endregion

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowHandTip(startTarget.position, endTarget.position, 2);
        AudioManager.Instance.PlaySoundEffect("Vo/8");
    }

    IEnumerator OnFinished()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1.5f);
        // finished is set before Close so that Close reports the herb step done; closing any other
        // way skips the report.
        finished = true;
        Close();
        BlockLayer.Remove();
    }


    public override void Close()
    {
        scaleCenter = null;
        base.Close();
        if (finished)
        {
            Level1.LevelPageManager.Instance.gameViewController.OnHerbDone(this);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
}
