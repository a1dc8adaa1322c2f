/*
 * Plays the closing story after a 0.1s delay and, once it ends, runs the caller's callback and
 * then asks the finish page to record completion. The end handler is attached after StartStory, so
 * the story's end event must fire later.
 */
using System;
using UnityEngine;

public class FinishGameViewController : BaseView {

	[Space]
	public Level6Story story;

	void Start () {
	}

	public void ShowStory(Action callBack)
	{
		StartCoroutine(DelayCallBack(0.1f, () =>
		{
			AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

			story.StartStory();
			story.OnStoryEnd += () =>
			{
				callBack();

				OnGameDone();
			};
		}));
	}

	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();
	}

	void ShowMagicParticle()
	{
		var part = Resources.Load<Transform>("MagicParticle");
		var instance = Instantiate(part);
		instance.gameObject.SetActive(true);
	}

	public void OnGameDone()
	{
		FinishPageManager.Instance.SetLevelComplete();
	}
}
