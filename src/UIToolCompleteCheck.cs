using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tool's done mark: OnComplete (sent by the game view) marks it Complete and shows the mark;
/// SetTouchEnable turns the tool's touch on or off; a button's stays so until it is set again.
/// </summary>
public class UIToolCompleteCheck : MonoBehaviour
{
    public GameObject completeMark;

    public bool Complete { get; private set; }

    void OnComplete()
    {
        Complete = true;
        if (completeMark)
        {
            completeMark.SetActive(true);
        }
    }

    public void SetTouchEnable(bool enable)
    {
        GetComponent<Image>().raycastTarget = enable;
        Button button = GetComponent<Button>();
        if (button)
        {
            button.interactable = enable;
        }
    }
}
