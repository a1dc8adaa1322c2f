using System;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;

/// <summary>
/// A story told one line per entry of _direction: each line shows in the bottom text, a tap on it
/// moves to the next line, and after the last line (or SkipAll) the story finishes and OnStoryEnd
/// fires. The lines' text comes from the story's data file, Resources/Stories/{class name}.txt.
/// </summary>
public class LevelStoryBase : MonoBehaviour
{
    /// <summary>The side the speaker of a line stands on.</summary>
    public enum Direction
    {
        LEFT,
        RIGHT,
    }

    public StoryBottomText bottomText;

    public event Action OnStoryEnd;

    protected List<Direction> _direction = new List<Direction>();

    string[] lines = new string[0];
    int lineIndex = -1;

    protected virtual void Start()
    {
    }

    public virtual void StartStory()
    {
        ReadData();
        lineIndex = -1;
        bottomText.OnNextClick += Skip;
    }

    protected virtual void ReadData()
    {
        var data = Resources.Load<TextAsset>("Stories/" + GetType().FullName);
        lines = data != null ? data.text.Replace("\r", "").Split('\n') : new string[0];
    }

    protected virtual IEnumerator StartDialogue()
    {
        yield break;
    }

    /// <summary>Shows the next line after delay; talk plays the speaker's talk animation.</summary>
    protected void PlayStory(Armature armature, float delay = 0, bool talk = false, Action onShown = null)
    {
        PlayStoryWithTailDelay(armature, delay, 0, talk, onShown);
    }

    /// <summary>Like PlayStory, but the line can be tapped on only tailDelay seconds after it shows.</summary>
    protected void PlayStoryWithTailDelay(Armature armature, float delay, float tailDelay, bool talk = false, Action onShown = null)
    {
        lineIndex++;
        StartCoroutine(ShowLine(lineIndex, armature, delay, tailDelay, talk, onShown));
    }

    IEnumerator ShowLine(int index, Armature armature, float delay, float tailDelay, bool talk, Action onShown)
    {
        yield return new WaitForSeconds(delay);
        var direction = index < _direction.Count ? _direction[index] : Direction.LEFT;
        if (talk)
        {
            armature.PlayAnimationByIndex(0);
        }
        string text = index < lines.Length ? lines[index] : "…";
        bottomText.ShowText(text, direction, tailDelay);
        onShown?.Invoke();
    }

    /// <summary>The bottom text was tapped: the next line, or the end after the last one.</summary>
    public virtual void Skip()
    {
        bottomText.HideText();
        if (lineIndex + 1 < _direction.Count)
        {
            StartCoroutine(StartDialogue());
        }
        else
        {
            OnStoryFinish();
        }
    }

    public virtual void SkipAll()
    {
        StopAllCoroutines();
        bottomText.HideText();
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        OnStoryFinish();
    }

    protected virtual void OnStoryFinish()
    {
        bottomText.OnNextClick -= Skip;
        bottomText.HideText();
        OnStoryEnd?.Invoke();
    }

    protected IEnumerator DelayCall(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
