/*
 * Runs the level's side-bar UI with DOTween. Awake looks up the bars, buttons and hand hints by
 * scene name, then hides both bars and every SecondIcons panel. ShowUI slides the first bar and
 * its items in. ShowSecondBar swaps the first bar for the second bar holding one panel, and
 * HideSecondBar reverses that and resets the panel's toggles. Transitions cover input with
 * BlockLayer and lift it in a tween callback or a coroutine step, while the hand hint is one
 * looping sequence kept in a field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Level4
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
        /// Scroll content holding the single panel currently shown in the second bar;
        /// ClearSecondBarContent parks the previous one before a new one is added.
        /// </summary>
        RectTransform m_SecondContent;
        /// <summary>
        /// The current looping hand-hint sequence, killed before any new one starts or when the
        /// hint is hidden.
        /// </summary>
        Sequence m_HandTipQue;

        public RectTransform[] SecondIcons;

        void Awake()
        {
            btnHome = GameObject.Find("HomeBtn").GetComponent<RectTransform>();
            btnStore = GameObject.Find("StoreBtn").GetComponent<RectTransform>();
            btnMoregame = GameObject.Find("MoreBtnInGame").GetComponent<RectTransform>();
            firstBar = GameObject.Find("FirstBar").GetComponent<RectTransform>();
            secondBar = transform.Find("Left_Anchor/SecondBar").GetComponent<RectTransform>();
            handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
            handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();
            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
           
            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);

            // Panels start hidden; ShowSecondBar activates whichever one it moves into the second
            // bar.
            foreach(var panel in SecondIcons) {
                panel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 解锁全部道具，（道具，装饰物）
        /// </summary>
        public void UnlockToolsAndDecoras() {
            foreach(var panel in SecondIcons) {
                UnlockToolIcons(panel);
            }
        }

        /// <summary>
        /// 解锁道具icons中的全部道具
        /// </summary>
        void UnlockToolIcons(Transform icons) {
            // A null or destroyed panel is skipped.
            if(!icons) return;
            // Passing true includes inactive children, which matters because every panel is
            // deactivated in Awake.
            foreach(var icon in icons.GetComponentsInChildren<ToolIconButton>(true)) {
                icon.Unlock(false);
            }
        }

        /// <summary>
        /// 解锁全部关卡
        /// </summary>
        public void UnlockLevels() {
            // Only tools tagged as Full_Level purchases are unlocked; other tools under the first
            // bar keep their state.
            foreach(var tool in firstBar.GetComponentsInChildren<BaseTool>(true)) {
                if(tool.iapShopType == IapPopUp.IapShopType.Full_Level) {
                    tool.Unlock();
                }
            }
        }

        public void HideHandTip()
        {
            m_HandTipQue.Kill();
            handTip.gameObject.SetActive(false);
        }

        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 1f)
        {
            // Killing first keeps only one loop running when the hint is shown again.
            m_HandTipQue.Kill();
            handTip.gameObject.SetActive(true);
            handTip.GetComponentInChildren<Image>().color = Color.white;
            handTip.position = startPos;
            // Moved to last sibling so the hand draws over the other UI under the same parent.
            handTip.transform.SetAsLastSibling();
            // One cycle fades in over 0.2 s, moves for during seconds, fades out over 0.2 s and
            // pauses 0.2 s, so the default cycle lasts 1.6 s; -1 loops repeat it until it is
            // killed.
            m_HandTipQue = DOTween.Sequence();
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
            m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
            m_HandTipQue.AppendInterval(0.2f);
            m_HandTipQue.SetLoops(-1, LoopType.Restart);
            m_HandTipQue.Play();
        }

        public IEnumerator ShowUI(float delay = 0)
        {
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            // Only children 1 to 6 move: child 0 and anything past index 6 stay put. Each is
            // pushed 200 left so it can slide back after the bar arrives.
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                Vector2 anchor = child.anchoredPosition;
                anchor.x -= 200;
                child.anchoredPosition = anchor;
            }
            yield return new WaitForSeconds(0.4f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            // Waits for the bar tween itself before the items pop back in.
            yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                // Each target is the shifted x plus 200, restoring the original position, and the
                // items start 0.1 s apart.
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect("UI/button_common");
                yield return new WaitForSeconds(0.1f);
            }
            // Input is freed before the top buttons drop, so they animate while the player can
            // already act.
            BlockLayer.Remove();
            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            // The store, home and more-games buttons drop to y -60 in turn, 0.1 s apart.
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        }

        public void HideFirstBar()
        {
            // Killing pending tweens stops an earlier slide-in from fighting this slide-out.
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(()=> { firstBar.gameObject.SetActive(false); });
        }

        public void ShowSecondBar(int index)
        {
			// Panel 0 gets an extra voice clip before the shared routine.
			if(index == 0)
			{
				AudioManager.Instance.PlaySoundEffect ("Vo/101");
			}
            ShowSecondBar(SecondIcons[index]);
        }

        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            // Only one panel lives in the content at a time, so the previous one is parked first.
            ClearSecondBarContent();
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
            // Timeline: the first bar leaves at 0.4 s, the second bar enters at 1 s and frees
            // input when done, and the panel starts easing down at 1.4 s.
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).
                OnComplete(()=> { firstBar.gameObject.SetActive(false); });
            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_SecondContent);
            bar.localScale = Vector3.one;
            // The panel starts half its height above its rest spot and later eases to y 0; content
            // height is matched to the panel so the scroll view fits it exactly.
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
            m_SecondContent.anchoredPosition = Vector2.zero;
            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
            secondBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(1).
                OnComplete(()=> { BlockLayer.Remove(); });
            bar.DOKill();
            bar.DOAnchorPosY(0, 0.75f).SetEase(Ease.InOutSine).SetDelay(1.4f);
        }

        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");
            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
            secondBar.DOAnchorPosX(-120, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).
                OnComplete(()=> { 
                    // Every child of the content needs a ToggleGroup, and each of its children a
                    // Toggle. allowSwitchOff is raised only while clearing so the group lets every
                    // toggle go off, then it is restored.
                    foreach(Transform group in m_SecondContent)
                    {
                        var ts = group.GetComponent<ToggleGroup>();
                        ts.allowSwitchOff = true;
                        foreach(Transform t in group)
                        {
                            t.GetComponent<Toggle>().isOn = false;
                        }
                        ts.allowSwitchOff = false;
                    }

                    secondBar.gameObject.SetActive(false);
                    secondBar.Find("CloseBtn").gameObject.SetActive(false);
                });

            // The first bar returns at 0.9 s, after the second bar has left, and its completion
            // frees input.
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
            firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(0.9f).OnComplete(()=> { BlockLayer.Remove(); });
            // Content must hold a panel here. The decoration confirm runs at once, not after the
            // tweens, and only when the closing panel is the first SecondIcons entry.
            if(m_SecondContent.GetChild (0) == SecondIcons[0])
            {
                LevelPageManager.Instance.gameViewController.OnDecorationConfirm ();
            }
        }

        void ClearSecondBarContent()
        {
            if(m_SecondContent.childCount > 0)
            {
                var lastNode = m_SecondContent.GetChild(0) as RectTransform;
                // The panel is reparented under this controller, moved far off to 2000, 2000 and
                // hidden until shown again. Only child 0 is handled, matching the one-panel rule.
                lastNode.SetParent(transform);
                lastNode.anchoredPosition = new Vector2(2000, 2000);
                lastNode.gameObject.SetActive(false);
            }
        }

        public void ShowHammerGamePopup(Transform startPos)
        {
            BasePopUp.Show<HammerGamePopup>("HammerGamePopup", startPos);
        }
    }
}
