/*
 * Runs the Level3 in-game UI: a first bar of level items, a second bar that holds one icon group
 * at a time, the top buttons and a looping hand hint. Awake looks up every part by name and hides
 * both bars and all icon groups. ShowUI slides the first bar in, and ShowSecondBar swaps it for a
 * chosen icon group placed in the second bar's scroll content. HideSecondBar reverses that swap.
 * Each swap raises the block layer and removes it when the last timed tween completes. Unlock
 * calls reach inactive children as well.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level3
{
    public class GameUIController : MonoBehaviour
    {
        [HideInInspector]
        public RectTransform btnHome;
        [HideInInspector]
        public RectTransform btnStore;
        [HideInInspector]
        public RectTransform btnMoregame;

        [HideInInspector]
        public RectTransform firstBar;
        [HideInInspector]
        public RectTransform secondBar;

        [HideInInspector]
        public RectTransform handTip;
        [HideInInspector]
        public RectTransform handClickTip;

        /// <summary>
        /// The scroll content that holds the one icon group currently shown in the second bar.
        /// </summary>
        private RectTransform m_SecondContent;
        /// <summary>
        /// The looping hand-hint sequence; it is killed before any new one starts, so only one
        /// runs.
        /// </summary>
        private Sequence m_HandTipQue;

        /// <summary>
        /// Icon groups for the second bar. Index 0 gets a voice line on show and triggers the
        /// bottle confirm on hide.
        /// </summary>
        public RectTransform[] SecondIcons;

        private void Awake()
        {
            btnHome = GameObject.Find("HomeBtn").GetComponent<RectTransform>();
            btnStore = GameObject.Find("StoreBtn").GetComponent<RectTransform>();
            btnMoregame = GameObject.Find("MoreBtnInGame").GetComponent<RectTransform>();
            firstBar = GameObject.Find("FirstBar").GetComponent<RectTransform>();
            // The second bar and the hand tips are found under this object, while the other
            // objects are found anywhere in the scene.
            secondBar = transform.Find("Left_Anchor/SecondBar").GetComponent<RectTransform>();
            handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
            handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();

            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;

            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);

            foreach (var second in SecondIcons)
            {
                second.gameObject.SetActive(false);
            }
        }

        public void UnlockToolsAndDecoras()
        {
            foreach (var second in SecondIcons)
            {
                UnlockToolIcons(second);
            }
        }

        private void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                // Passing true includes inactive children, so hidden groups are unlocked too.
                foreach (var item in icons.GetComponentsInChildren<ToolIconButton>(true))
                {
                    item.Unlock(false);
                }
            }
        }

        public void UnlockLevels()
        {
            foreach (var item in firstBar.GetComponentsInChildren<BaseTool>(true))
            {
                // Only tools of the Full_Level shop type are unlocked; other tools keep their
                // state.
                if (item.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    item.Unlock();
                }
            }
        }

        public void HideHandTip()
        {
            m_HandTipQue.Kill();
            handTip.gameObject.SetActive(false);
        }

        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
        {
            m_HandTipQue.Kill();
            handTip.gameObject.SetActive(true);
            handTip.GetComponentInChildren<Image>().color = Color.white;
            handTip.position = startPos;
            // Moves the hint to the top of its sibling order, so it draws above sibling UI.
            handTip.transform.SetAsLastSibling();

            // A single loop lasts during plus 0.6 seconds: a 0.2 fade-in, the move, a 0.2 fade-out
            // and a 0.2 pause. For example, during 1 gives a 1.6 second loop. SetLoops(-1) repeats
            // it until it is killed.
            m_HandTipQue = DOTween.Sequence();
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
            m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
            m_HandTipQue.AppendInterval(0.2f);
            m_HandTipQue.SetLoops(-1);
            m_HandTipQue.Play();
        }

        public IEnumerator ShowUI(float delay = 0)
        {
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            // Child 0 is skipped and at most children 1 to 6 are moved. They are pushed 200 left
            // first, so they can spring back after the bar arrives.
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                Vector2 anchoredPos = child.anchoredPosition;
                anchoredPos.x -= 200;
                child.anchoredPosition = anchoredPos;
            }
            yield return new WaitForSeconds(0.4f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            // The bar's own slide to x 85 is awaited before the children are released one by one,
            // 0.1 seconds apart.
            yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect("UI/button_common");
                yield return new WaitForSeconds(0.1f);
            }
            // The block layer comes off before the top buttons drop to y -60. Those drops are
            // staggered 0, 0.1 and 0.2 seconds.
            BlockLayer.Remove();
            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
        }

        public void HideFirstBar()
        {
            // Stops any running tween on the bar so it doesn't fight the exit slide. The bar is
            // only deactivated once it is off-screen at x -90.
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack)
               .OnComplete(() =>
               {
                   firstBar.gameObject.SetActive(false);
               });
        }

        public void ShowSecondBar(int index)
        {
            if (index == 0)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/68");
            }
            ShowSecondBar(SecondIcons[index]);
        }

        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            // The icon group shown before is moved out of the content first, so the content holds
            // only the new group.
            ClearSecondBarContent();

            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
            // Timeline: the first bar leaves from 0.4 to 0.8 seconds, the second bar arrives from
            // 1.0 to 1.4 and then removes the block layer, and the group drops into place from 1.4
            // to 2.15.
            firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack)
               .OnComplete(() =>
               {
                   firstBar.gameObject.SetActive(false);
               });

            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_SecondContent);
            bar.localScale = Vector3.one;
            // The group starts half its height up (200 high gives y 100) and tweens to 0. The
            // content height is set to match, so the scroll view fits one group.
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
            m_SecondContent.anchoredPosition = Vector2.zero;

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 1f);
            secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack)
               .OnComplete(() =>
               {
                   BlockLayer.Remove();
               });

            bar.DOKill();
            bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
        }

        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
            // The exit slide to x -120 starts after 0.4 seconds. Its toggle reset and deactivation
            // wait until the bar is off-screen.
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    foreach (Transform item in m_SecondContent)
                    {
                        ToggleGroup group = item.GetComponent<ToggleGroup>();
                        // allowSwitchOff is enabled only while clearing, because a group that
                        // forbids switching off keeps one toggle on. It is then restored.
                        group.allowSwitchOff = true;
                        foreach (Transform toggles in item)
                        {
                            toggles.GetComponent<Toggle>().isOn = false;
                        }
                        group.allowSwitchOff = false;
                    }
                    secondBar.gameObject.SetActive(false);
                    secondBar.Find("CloseBtn").gameObject.SetActive(false);
                });

            firstBar.gameObject.SetActive(true);
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
            // The first bar comes back after 0.9 seconds, about when the second bar has left, and
            // the block layer comes off once it lands.
            firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack)
               .OnComplete(() =>
               {
                   BlockLayer.Remove();
               });

            // This check runs at once, and the group is still in the content then, because it is
            // only moved out by the next ShowSecondBar. GetChild(0) throws if the content is
            // empty.
            if (m_SecondContent.GetChild(0) == SecondIcons[0])
            {
                LevelPageManager.Instance.gameViewController.OnBottleConfirm();
            }
        }

        private void ClearSecondBarContent()
        {
            if (m_SecondContent.childCount > 0)
            {
                // Only the first child is handled; it is parked at 2000,2000 under this object and
                // deactivated until it is shown again.
                RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000, 2000);
                child.gameObject.SetActive(false);
            }
        }

        public void ShowSaladPopup(Transform startPos)
        {
            // Each of these four methods opens its named popup and passes startPos along with it.
            BasePopUp.Show<MakeSaladPopupController>("MakeSaladPopup", startPos);
        }

        public void ShowPastaPopup(Transform startPos)
        {
            BasePopUp.Show<MakePastaPopup>("MakePastaPopup", startPos);
        }

        public void ShowSoupPopup(Transform startPos)
        {
            BasePopUp.Show<MakeSoupPopup>("MakeSoupPopup", startPos);
        }

        public void ShowMatchPopup(Transform startPos)
        {
            BasePopUp.Show<MatchPopup>("MatchPopup", startPos);
        }
    }
}
