/*
 * Drops the map's three top buttons into view from above. Init must run first to park each one at
 * anchored y 100. The ShowUI coroutine then waits 0.25 s, plays a sound and tweens each button
 * down to y -60.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map's top buttons: hidden above the screen by Init, dropped in by ShowUI.
/// </summary>
public class MapUIController : MonoBehaviour
{
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;

    public void Init()
    {
        foreach (var btn in new[] { btnHome, btnStore, btnMoregame })
        {
            btn.anchoredPosition = new Vector2(btn.anchoredPosition.x, 100);
        }
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The buttons land in turn: btnStore first, btnHome 0.1 s later and btnMoregame 0.2 s
        // later, each over 0.2 s, so the last settles 0.4 s after the sound. OutBack briefly
        // overshoots past -60 before settling.
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
    }
}
