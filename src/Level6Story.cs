/*
 * Plays the last level's story on one armature, then replaces the normal finish with a teaser. Six
 * voice clips play in turn, and from the second onward a line of text types out while the display
 * slides left. The base finish runs only when the teaser ends or its skip button is pressed.
 */
using System.Collections;
using Bone2D;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;

public class Level6Story : LevelStoryBase
{
    public Bone2D.Armature lv6_1;

    int index = 0;

	public Transform next;
	public Text nextText;
	public Image nextBG;
	public RectTransform nextDisplay;

	string[] nextStrings = new string[] {
		"Eric and Mia find an isolate island and plan to build a warm house to live.",
		"Wow! What a bumper harvest! These apple trees fruit well.",
		"The little parrot, Freya, has got injured. Who can help her?",
		"King Paul discovers Mia's whereabouts. What will he do to take Mia home?",
		"More Mermaid Secrets will be revealed. stay tuned for our next app！",
	};

	protected override void Start()
    {
        base.Start();
    }

    public override void StartStory()
    {
        base.StartStory();

        StartAnimation();
    }

    protected override void ReadData()
    {
        base.ReadData();

        // Assigned after the base read, so this five-entry list replaces whatever the base set.
        _direction = new Direction[] { Direction.LEFT, Direction.LEFT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT }.ToList();
    }

    private void StartAnimation() {
        ShowArmature();
    }

    private void ShowArmature() {
        StartCoroutine(StartDialogue());
    }

    protected override IEnumerator StartDialogue()
    {
        yield return new WaitForFixedUpdate();

        index ++;

        // Steps 1 and 5 pass 0.5 and step 4 passes 2.5 as PlayStory's second argument; step 1 also
        // restores the armature's scale.
        switch (index)
        {
            case 1:
                lv6_1.transform.localScale = Vector3.one;
                PlayStory(this.lv6_1, 0.5f);
                break;
            case 2:
            case 3:
                PlayStory(lv6_1);
                break;
            case 4:
                AudioManager.Instance.PlaySoundEffect("Sounds/LV6/magic", 1f, 2f);
				PlayStory(lv6_1, 2.5f);
                break;
            case 5:
                PlayStory(this.lv6_1, 0.5f);
                break;
        }
    }

    public override void Skip()
    {
        // Stopping coroutines first keeps a pending dialogue step from running after the skip.
        StopAllCoroutines();
        base.Skip();
    }

    public override void SkipAll()
    {
        StopAllCoroutines();

        bottomText.HideText();
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");

        OnStoryFinish();
    }

    protected override void OnStoryFinish()
    {
        // Does not call base.OnStoryFinish. It unhooks Skip, hides the skip button and shows the
        // next panel, leaving the base finish to StartText or the skip-next button.
        bottomText.OnNextClick -= Skip;

        GameObject go = GameObject.Find("SkipBtn");
        if(go != null)
        {
            go.SetActive(false);
        }

		next.gameObject.SetActive(true);
    }

	GameObject btnNextSkip;
	Coroutine textRoutine;
	public void OnNext()
	{
		// The button is looked up when OnNext runs, and its listener is wired one DelayCall later.
		// The coroutine handle is kept so skipping can stop the teaser.
		btnNextSkip = GameObject.Find("SkipNextBtn");

		textRoutine = StartCoroutine(StartText());

		StartCoroutine(DelayCall(0, () => 
		{
			if(btnNextSkip != null)
			{
				btnNextSkip.SetActive(true);

				var touch = btnNextSkip.GetComponent<UITouchScale>();
				touch.onTouchClick.RemoveAllListeners();

				touch.onTouchClick.AddListener(() => 
				{
					btnNextSkip.SetActive(false);

					// Skipping the teaser stops its lines and calls the base finish directly;
					// sounds stop a second later.
					StopCoroutine(textRoutine);
					base.OnStoryFinish();

					StartCoroutine(DelayCall(1f, delegate {
						AudioManager.Instance.StopAll(false);
					}));

					touch.onTouchClick.RemoveAllListeners();
				});
			}
		}));
	}

	int soundIndex = 0;
	IEnumerator StartText()
	{
		// Runs once per clip for soundIndex 0 through 5, one more clip than there are strings.
		// Clip 0 has no text; after the increment, soundIndex 2 shows string 0, up to 6 showing
		// string 4.
		while(soundIndex < nextStrings.Length + 1)
		{
			var soundName = "Sounds/LV6/next" + soundIndex;

			var clip = Resources.Load<AudioClip>(soundName);
			var dt = clip.length;
			AudioManager.Instance.PlaySoundEffect(clip);

			soundIndex++;

			// The background and the looping typing sound start together with the first text line.
			if(soundIndex == 2)
			{
				nextBG.gameObject.SetActive(true);
				AudioManager.Instance.PlayMusic("Sounds/LV6/type", 1, true);
			}

			if(soundIndex >= 2)
			{
				nextText.text = string.Empty;
				// Typing ends 0.2s before the clip does, and the wait below adds 0.8s after the
				// clip before the next line. Each line shifts the display 768 units left, relative
				// to where it is.
				nextText.DOText(nextStrings[soundIndex - 2], dt - 0.2f, true);

				nextDisplay.DOAnchorPosX(-768f, 0.7f).SetRelative();
			}

			yield return new WaitForSeconds(dt + 0.8f);
		}

		AudioManager.Instance.StopMusicByPath("Sounds/LV6/type");

		// Once the last line has played, the typing loop stops, and the interstitial is skipped
		// when ads were removed by purchase.
		if (!PluginManager.Instance.IsAdRemovedByIAP)
		{
			AdsManager.Instance.ShowAds(AdType.Interstitial);
		}

		yield return new WaitForSeconds(1f);

		base.OnStoryFinish();
	}
}
