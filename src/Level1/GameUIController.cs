/*
 * Drives the level's tool bars and tutorial hand with DOTween animations. Awake looks up every
 * element by name and hides the bars and icon groups, so it must run before any other method here.
 * ShowUI slides the first bar in, pops its children and drops the top buttons. ShowSecondBar moves
 * one icon group into the second bar's scroll content and swaps the bars; HideSecondBar reverses
 * this and resets that group's toggles. Each bar transition shows BlockLayer at its start and
 * removes it from a tween's completion callback.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

namespace Level1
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
        /// <summary>
        /// ShowSecondBar clears this before parenting a group, so it holds one icon group at a
        /// time.
        /// </summary>
        RectTransform m_SecondContent;
        /// <summary>
        /// Rebuilt by ShowHandTip after killing the previous one, so only one looping hint runs.
        /// </summary>
        Sequence m_HandTipQue;

        /// <summary>
        /// Assigned in the Inspector and indexed by ShowSecondBar(int), where index 0 also plays a
        /// voice line and triggers OnWaterConfirm when hidden.
        /// </summary>
        public RectTransform[] SecondIcons;

        void Awake()
        {
            btnHome = GameObject.Find("HomeBtn").GetComponent<RectTransform>();
            btnStore = GameObject.Find("StoreBtn").GetComponent<RectTransform>();
            btnMoregame = GameObject.Find("MoreBtnInGame").GetComponent<RectTransform>();
            firstBar = GameObject.Find("FirstBar").GetComponent<RectTransform>();
            // These are searched under this object, while the three buttons and first bar are
            // found scene-wide; a missing name throws at GetComponent.
            secondBar = transform.Find("Left_Anchor/SecondBar").GetComponent<RectTransform>();
            handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
            handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();
            m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
            firstBar.gameObject.SetActive(false);
            secondBar.gameObject.SetActive(false);

            // Groups stay hidden until ShowSecondBar activates one.
            foreach (var icons in SecondIcons)
            {
                icons.gameObject.SetActive(false);
            }
        }

        public void UnlockToolsAndDecoras()
        {
            foreach (var item in SecondIcons)
            {
                UnlockToolIcons(item);
            }
        }

        //解锁道具
        void UnlockToolIcons(Transform icons)
        {
            if (icons)
            {
                // Passing true includes inactive children, which matters because Awake deactivates
                // every group.
                foreach (var tool in icons.GetComponentsInChildren<ToolIconButton>(true))
                {
                    tool.Unlock(false);
                }
            }
        }


        public void UnlockLevels()
        {
            foreach (var t in firstBar.GetComponentsInChildren<BaseTool>(true))
            {
                if (t.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    t.Unlock();
                }
            }
        }

        public void HideHandTip()
        {
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(false);
        }

        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 1f)
        {
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(true);
            // Restores full opacity, because a killed loop can leave the image part-way through a
            // fade.
            handTip.GetComponentInChildren<Image>().color = Color.white;
            handTip.position = startPos;
            handTip.transform.SetAsLastSibling();

            m_HandTipQue = DOTween.Sequence();
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
            m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
            m_HandTipQue.AppendInterval(0.2f);
            // A loop of -1 repeats until HideHandTip or the next ShowHandTip kills it; with the
            // default duration one cycle lasts 0.2 + 1 + 0.2 + 0.2 = 1.6 seconds.
            m_HandTipQue.SetLoops(-1, LoopType.Restart);
            m_HandTipQue.Play();
        }

        public IEnumerator ShowUI(float delay = 0f)
        {
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            // Child 0 is skipped and at most six children (indices 1 to 6) move; each is shifted
            // 200 left here and tweened back later, e.g. x 50 goes to -150 and returns to 50.
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                var child = firstBar.GetChild(i) as RectTransform;
                var pos = child.anchoredPosition;
                pos.x -= 200;
                child.anchoredPosition = pos;
            }
            yield return new WaitForSeconds(0.4f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            // Waiting for completion makes the icon stagger start only after the bar lands at x
            // 85.
            yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return new WaitForSeconds(0.05f);
            for (int i = 1; i < firstBar.childCount && i < 7; i++)
            {
                var child = firstBar.GetChild(i) as RectTransform;
                // Targets the current position plus 200, so it relies on the earlier shift still
                // being in place; icons start 0.1 seconds apart.
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect("UI/button_common");
                yield return new WaitForSeconds(0.1f);
            }
            // Input is unblocked before the top buttons drop, so they animate while the player can
            // already interact.
            BlockLayer.Remove();

            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        }

        public void HideFirstBar()
        {
            // Kills any running slide so the two tweens do not fight over the position.
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                firstBar.gameObject.SetActive(false);
            });
        }

        public void ShowSecondBar(int index)
        {
            if (index == 0)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/14");
            }
            // The index must be within SecondIcons.
            ShowSecondBar(SecondIcons[index]);
        }

        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            // Parks the previously shown group so the content holds only this bar.
            ClearSecondBarContent();

            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
            // Timeline: first bar leaves at 0.4 to 0.8 s, second bar enters at 1.0 to 1.4 s (then
            // input unblocks), and the group drops at 1.4 to 2.15 s; sound delays match the tween
            // delays.
            firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                firstBar.gameObject.SetActive(false);
            });

            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_SecondContent);
            bar.localScale = Vector3.one;
            // Starts the group raised by half its height, e.g. height 600 starts at y 300, and the
            // tween at the end brings it to 0.
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
            // Content height matches the group so the scroll range fits it.
            m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
            m_SecondContent.anchoredPosition = Vector2.zero;

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
            secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    BlockLayer.Remove();
                });

            bar.DOKill();
            bar.DOAnchorPosY(0f, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
        }


        public void HideSecondBar()
        {
            BlockLayer.Show("BlockLayer2");

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    foreach (Transform item in m_SecondContent)
                    {
                        ToggleGroup tg = item.GetComponent<ToggleGroup>();
                        // Switch-off is allowed briefly so every toggle can be turned off, then
                        // disabled again so the player cannot deselect all of them.
                        tg.allowSwitchOff = true;
                        foreach (Transform toggle in item)
                        {
                            toggle.GetComponent<Toggle>().isOn = false;
                        }
                        tg.allowSwitchOff = false;
                    }
                    secondBar.gameObject.SetActive(false);
                    secondBar.Find("CloseBtn").gameObject.SetActive(false);
                });

            firstBar.gameObject.SetActive(true);
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
            firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                BlockLayer.Remove();
            });


            // This check runs immediately, not after the slide-out, and needs the content to have
            // a child, so ShowSecondBar must have run first.
            if (m_SecondContent.GetChild(0) == SecondIcons[0])
            {
                //水龙头弹出，需要开始清屎
                LevelPageManager.Instance.gameViewController.OnWaterConfirm();
            }
        }

        void ClearSecondBarContent()
        {
            if (m_SecondContent.childCount > 0)
            {
                var child = m_SecondContent.GetChild(0) as RectTransform;
                child.SetParent(transform);
                // The group goes back under this object, off-screen and inactive, so a later
                // ShowSecondBar can reuse it.
                child.anchoredPosition = new Vector2(2000, 2000);
                child.gameObject.SetActive(false);
            }
        }


        public void ShowHerbPopup(Transform startPos)
        {
            BasePopUp.Show<HerbPopup>("HerbPopup", startPos);
        }
    }
}
