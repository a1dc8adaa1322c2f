/*
 * Runs the level 5 overlay UI: the top buttons, an animated hand hint, and the start, lose and
 * victory panels. Only one panel can be open at a time, tracked in currentPanel; ShowPanel and
 * CloseCurrentPanel animate its Content child while a block layer stops input, and run a callback
 * once the animation ends. Button handlers close the open panel first and only then tell the game
 * view to start, continue, restart or pass. The start panel runs a 3-2-1 countdown and closes
 * itself before starting the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Level5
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
        public RectTransform handTip;
        [HideInInspector]
        public RectTransform handClickTip;
        /// <summary>
        /// The looping hint tween, kept so the next show or hide can kill it.
        /// </summary>
        Sequence m_HandTipQue;

        public Transform startPanel;
        public Transform losePanel;
        public Transform victoryPanel;

        Transform currentPanel;

        void Awake()
        {
            // The buttons are looked up anywhere in the scene, the two hand tips only among this
            // object's children.
            btnHome = GameObject.Find("HomeBtn").GetComponent<RectTransform>();
            btnStore = GameObject.Find("StoreBtn").GetComponent<RectTransform>();
            btnMoregame = GameObject.Find("MoreBtnInGame").GetComponent<RectTransform>();
            handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
            handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();
        }

        public void UnlockLevels()
        {
        }

        public void HideHandTip()
        {
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(false);
        }

        public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
        {
            // Kills any running hint before building a new one, so two loops never drive the same
            // hand.
            m_HandTipQue.Kill(false);
            handTip.gameObject.SetActive(true);
            handTip.GetComponentInChildren<Image>().color = Color.white;
            handTip.position = startPos;
            handTip.transform.SetAsLastSibling();
            m_HandTipQue = DOTween.Sequence();
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
            m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
            m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
            m_HandTipQue.AppendInterval(0.2f);
            // -1 repeats the sequence forever; one cycle lasts 0.2 + during + 0.2 + 0.2 seconds,
            // so during 1 gives 1.6 seconds. It runs until HideHandTip or the next ShowHandTip.
            m_HandTipQue.SetLoops(-1);
            m_HandTipQue.Play();
        }


        public IEnumerator ShowUI(float delay = 0f)
        {
            yield return new WaitForSeconds(0.25f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

            // The three buttons slide to anchored Y -60 with an overshoot, starting 0, 0.1 and 0.2
            // seconds apart; the second sound is delayed 0.2 seconds to match the last.
            btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
            btnMoregame.DOAnchorPosY(-60,0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);

            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing",sfxDelay:0.2f);
        }

        public void OnStartButtonClick()
        {
            CloseCurrentPanel(() =>
            {
                LevelPageManager.Instance.gameViewController.GameFirstStart();
            });
        }
        public void OnContinueButtonClick()
        {
            CloseCurrentPanel(() =>
            {
                LevelPageManager.Instance.gameViewController.GameContinue();
            });
        }
        public void OnRestartButtonClick()
        {
            // The panel slot is cleared before this callback runs, so ShowStartPanel can open a
            // new panel right away.
            CloseCurrentPanel(() =>
            {
                LevelPageManager.Instance.gameViewController.GameInit();
                ShowStartPanel();
            });
        }
        public void OnVictoryButtonClick()
        {
            CloseCurrentPanel(() =>
            {
                LevelPageManager.Instance.gameViewController.GamePass();
            });
        }

        public void ShowStartPanel()
        {
            ShowPanel(startPanel, () =>
            {
                StartCoroutine(CountDown());
            });
        }

        /// <summary>
        /// Shows 3, 2 and 1 in turn for 0.8 seconds each, 2.4 seconds in all, then hides the start
        /// panel at once without the closing tween and starts the game.
        /// </summary>
        IEnumerator CountDown()
        {
            AudioManager.Instance.PlaySoundEffect("Sounds/LV5/countdown");
            startPanel.Find("Content").Find("3").gameObject.SetActive(true);
            yield return new WaitForSeconds(0.8f);
            startPanel.Find("Content").Find("3").gameObject.SetActive(false);
            startPanel.Find("Content").Find("2").gameObject.SetActive(true);
            yield return new WaitForSeconds(0.8f);
            startPanel.Find("Content").Find("2").gameObject.SetActive(false);
            startPanel.Find("Content").Find("1").gameObject.SetActive(true);
            yield return new WaitForSeconds(0.8f);
            startPanel.Find("Content").Find("1").gameObject.SetActive(false);

            currentPanel.gameObject.SetActive(false);
            // Clearing the slot here lets the next ShowPanel open; while it is set, the lose and
            // victory panels are refused.
            currentPanel = null;
            LevelPageManager.Instance.gameViewController.GameFirstStart();
        }

        public void ShowLosePanel()
        {
            ShowPanel(losePanel);
        }

        public void ShowVictoryPanel()
        {
            ShowPanel(victoryPanel);
        }

        void ShowPanel(Transform panel, UnityEngine.Events.UnityAction callBack = null)
        {
            // A second panel is refused while one is open; the call is dropped, not queued, and
            // its callback never runs.
            if (currentPanel != null)
            {
                return;
            }
            BlockLayer.Show("BlockLayer2");
            currentPanel = panel;
            panel.gameObject.SetActive(true);
            var content = currentPanel.Find("Content");
            content.localScale = Vector3.zero;
            // Victory panels skip the scale-in and play star animation 1 instead; when it ends,
            // the callback runs, input is released and animation 2 is started.
            if (panel.name.Contains("Victory"))
            {
                content.localScale = Vector3.one;
                var star = content.Find("star").GetComponent<Bone2D.Armature>();
                star.PlayAnimationByIndex(1, () =>
                {
                    callBack?.Invoke();
                    BlockLayer.Remove();

                    star.PlayAnimationByIndex(2, () =>
                    {
                    }, 0f);
                }, 0);
            }
            else
            {
                // Other panels grow from zero to full size over 0.7 seconds after a 0.5 second
                // wait, so input stays blocked for about 1.2 seconds.
                content.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f).OnComplete(() =>
                {
                    callBack?.Invoke();
                    BlockLayer.Remove();
                });
            }
        }

        void CloseCurrentPanel(UnityEngine.Events.UnityAction callBack = null)
        {
            // Does nothing, and never runs the callback, when no panel is open.
            if (currentPanel == null)
            {
                return;
            }
            BlockLayer.Show("BlockLayer2");
            var content = currentPanel.Find("Content");
            content.localScale = Vector3.one;
            // The close sound is delayed 0.5 seconds to line up with the delayed shrink below.
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, sfxDelay: 0.5f);
            content.DOScale(Vector3.zero, 0.7f).SetDelay(0.5f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                currentPanel.gameObject.SetActive(false);
                currentPanel = null;
                callBack?.Invoke();
                BlockLayer.Remove();
            });
        }
    }
}
