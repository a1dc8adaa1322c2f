/*
 * Drives an in-game UI made of a first bar of buttons, a second bar that shows one panel from
 * SecondIcons at a time, three top buttons and a looping hand hint. Awake finds every piece by
 * name and hides the bars and panels, so ShowUI has to run as a coroutine before the first bar
 * appears. ShowSecondBar slides the first bar out, moves the chosen panel into the scroll content
 * and slides the second bar in. HideSecondBar reverses this and, depending on which panel was
 * shown, calls a confirm method on the level's game view controller. Each transition shows a block
 * layer and removes it when its last tween completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Level2
{
    public class GameUIController : MonoBehaviour
    {
        [HideInInspector] public RectTransform btnHome;
        [HideInInspector] public RectTransform btnStore;
        [HideInInspector] public RectTransform btnMoregame;
        [HideInInspector] public RectTransform firstBar;
        [HideInInspector] public RectTransform secondBar;
        [HideInInspector] public RectTransform handTip;
        [HideInInspector] public RectTransform handClickTip;

        private RectTransform m_SecondContent;
        private Sequence m_HandTipQue;

        public RectTransform[] SecondIcons;

        private void Awake()
        {
            // GameObject.Find searches the whole scene but sees only active objects, so these
            // buttons and bars must be active when Awake runs.
            btnHome = GameObject.Find("HomeBtn").GetComponent<RectTransform>();
            btnStore = GameObject.Find("StoreBtn").GetComponent<RectTransform>();
            btnMoregame = GameObject.Find("MoreBtnInGame").GetComponent<RectTransform>();
            firstBar = GameObject.Find("FirstBar").GetComponent<RectTransform>();
            // transform.Find looks only below this object, so these three lookups depend on this
            // object's own hierarchy.
            secondBar = transform.Find("Left_Anchor/SecondBar").GetComponent<RectTransform>();
            handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
            handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();

            // The scroll content holds at most one panel, because ClearSecondBarContent moves out
            // its first child before ShowSecondBar adds another.
            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;

            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);
            foreach (var tr in SecondIcons)
            {
                tr.gameObject.SetActive(false);
            }
        }

        public void UnlockToolsAndDecoras()
        {
            foreach (var tr in SecondIcons)
            {
                UnlockToolIcons(tr);
            }
        }

        /// <summary>
        /// The true argument also reaches inactive buttons. A destroyed or unassigned entry fails
        /// Unity's bool check and is skipped.
        /// </summary>
        void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                foreach (var tool in icons.GetComponentsInChildren<ToolIconButton>(true))
                {
                    tool.Unlock(false);
                }
            }
        }

        /// <summary>
        /// Of the BaseTool items under the first bar, including inactive ones, only those with the
        /// Full_Level shop type are unlocked.
        /// </summary>
        public void UnlockLevels()
        {
            foreach (var item in firstBar.GetComponentsInChildren<BaseTool>(true))
            {
                if (item.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    item.Unlock();
                }
            }
        }

        public void HideHandTip()
        {
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each cycle fades in for 0.2s, moves from startPos to endPos over during, fades out for
        /// 0.2s and waits 0.2s. SetLoops(-1) repeats it until HideHandTip or another ShowHandTip
        /// kills it. With during = 1, one cycle takes 1.6s.
        /// </summary>
        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
        {
            m_HandTipQue.Kill(false);

            handTip.gameObject.SetActive(true);
            handTip.GetComponentInChildren<Image>().color = Color.white;
            handTip.position = startPos;
            // Moving the hint to the last sibling draws it above the other UI under the same
            // parent.
            handTip.transform.SetAsLastSibling();

            m_HandTipQue = DOTween.Sequence();
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
            m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
            m_HandTipQue.AppendInterval(0.2f);
            m_HandTipQue.SetLoops(-1);
            m_HandTipQue.Play();
        }

        public IEnumerator ShowUI(float delay = 0)
        {
            BlockLayer.Show("BlockLayer2");

            firstBar.gameObject.SetActive(true);
            // Children 1 to 6 are pushed 200 units left so they can slide back one by one. Child 0
            // is not moved.
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                var child = firstBar.GetChild(i) as RectTransform;
                var newPos = child.anchoredPosition;
                newPos.x -= 200;
                child.anchoredPosition = newPos;
            }

            yield return new WaitForSeconds(0.4f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
            // The bar slides to x = 85, and the coroutine waits for the tween to finish before the
            // children move.
            yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                var child = firstBar.GetChild(i) as RectTransform;
                // Each child returns to its original x, started 0.1s after the previous one. With
                // six children the starts span 0.5s.
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f);
                yield return new WaitForSeconds(0.1f);
            }

            BlockLayer.Remove(0f);

            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
            // The three top buttons drop to y = -60, started 0.1s apart. This happens after the
            // block layer is removed.
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(.2f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
        }

        public void HideFirstBar()
        {
            // DOKill stops a slide-in that is still running so it cannot fight the slide-out.
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(()=> {
                firstBar.gameObject.SetActive(false);
            });
        }

        public void ShowSecondBar(int index)
        {
            ShowSecondBar(SecondIcons[index]);
        }

        /// <summary>
        /// The first bar slides out from 0.4s to 0.8s. The second bar slides in from 1s to 1.4s and
        /// then removes the block. The panel then scrolls from half its height down to y = 0
        /// between 1.4s and 2.15s. Each sound delay matches its tween.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            ClearSecondBarContent();

            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
            firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(()=> {
                firstBar.gameObject.SetActive(false);
            });

            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_SecondContent);
            // Scale is reset after reparenting so the panel keeps its intended size under the
            // content.
            bar.localScale = Vector3.one;
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            // The content takes the panel's height and scrolls back to the top.
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
            m_SecondContent.anchoredPosition = Vector2.zero;

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 1f);
            secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1).SetEase(Ease.OutBack).OnComplete(() => {
                BlockLayer.Remove(0);
            });

            bar.DOKill();
            bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
        }

        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
            // The second bar leaves from 0.4s to 0.8s, and the first bar returns from 0.9s to
            // 1.3s.
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => {
                //auto disable unnecessary toggles.
                foreach (Transform panel in m_SecondContent)
                {
                    var toggleGroup = panel.GetComponent<ToggleGroup>();
                    // Switch-off is allowed only while the toggles are cleared, since a group that
                    // forbids it keeps one toggle on.
                    toggleGroup.allowSwitchOff = true;
                    foreach (Transform toggle in panel)
                    {
                        toggle.GetComponent<Toggle>().isOn = false;
                    }
                    toggleGroup.allowSwitchOff = false;
                }

                secondBar.gameObject.SetActive(false);
                secondBar.Find("CloseBtn").gameObject.SetActive(false);
            });

            firstBar.gameObject.SetActive(true);
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
            firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(()=> {
                BlockLayer.Remove(0f);
            });
            // These checks run at once, not after the slide. The content's first child is the
            // panel that ShowSecondBar placed there.
            if (m_SecondContent.GetChild(0) == SecondIcons[0])
            {
                LevelPageManager.Instance.gameViewController.OnClapConfirm();
            }
            if (m_SecondContent.GetChild(0) == SecondIcons[1])
            {
                LevelPageManager.Instance.gameViewController.OnOintmentConfirm();
            }
        }

        /// <summary>
        /// The old panel goes back under this object, 2000 units off-screen and hidden. Only the
        /// first child is moved, which fits the one-panel rule.
        /// </summary>
        void ClearSecondBarContent()
        {
            if (m_SecondContent.childCount > 0)
            {
                var child = m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                child.anchoredPosition = new Vector2(2000, 2000);
                child.gameObject.SetActive(false);
            }
        }
    }
}
