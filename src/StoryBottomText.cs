using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The story's line at the bottom of the screen; a tap on it raises OnNextClick.
/// </summary>
public class StoryBottomText : MonoBehaviour, IPointerClickHandler
{
    public Text text;
    public LevelStoryBase.Direction direction;

    public event Action OnNextClick;

    float tappableAt;

    public void ShowText(string line, LevelStoryBase.Direction side, float tailDelay = 0)
    {
        gameObject.SetActive(true);
        text.text = line;
        direction = side;
        tappableAt = Time.time + tailDelay;
    }

    public void HideText()
    {
        gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Time.time >= tappableAt)
        {
            OnNextClick?.Invoke();
        }
    }
}
