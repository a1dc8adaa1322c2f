/*
 * Animates the finish page's buttons into view and can loop a hand-tip gesture between two points,
 * using a DOTween sequence kept in a field.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class FinishUIController : MonoBehaviour
{
	public RectTransform btnHome;
	public RectTransform btnStore;
	public RectTransform btnMoregame;

	public RectTransform handTip;

	Sequence m_HandTipQue;

	void Awake()
	{
	}

	public void HideHandTip()
	{
		m_HandTipQue.Kill();

		handTip.gameObject.SetActive(false);
	}

	public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
	{
		// Killing the previous sequence first keeps only one looping gesture alive. Each cycle
		// fades in for 0.2s, moves for during, fades out for 0.2s and pauses 0.2s, so during 1
		// gives a 1.6s loop.
		m_HandTipQue.Kill();

		handTip.gameObject.SetActive(true);
		handTip.GetComponentInChildren<Image>().color = Color.white;
		handTip.position = startPos;

		handTip.transform.SetAsLastSibling();

		m_HandTipQue = DOTween.Sequence();
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
		m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
		m_HandTipQue.AppendInterval(0.2f);
		m_HandTipQue.SetLoops(-1, LoopType.Restart);
		m_HandTipQue.Play();
	}

	public IEnumerator ShowUI(float delay = 0)
	{
		// The total wait is delay plus 0.25s, for example 2.25s when the finish page passes 2.
		yield return new WaitForSeconds(delay);

		yield return new WaitForSeconds(0.25f);

		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

		// The three buttons drop to y -60 with 0, 0.1 and 0.2s delays, so they land one after
		// another.
		btnStore.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
		btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		btnMoregame.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);

		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);

	}
}
