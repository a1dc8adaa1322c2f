using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The progress bar of the tool in use (by name): its fill's width follows the value, 0 to 1.
/// </summary>
public class ProgressIndicator : MonoBehaviour
{
    public RectTransform fill;
    public Text label;

    public string current;
    public float value;

    public void showProgress(string name)
    {
        if (current != name)
        {
            // Another tool's bar: it starts empty, not at the last tool's value.
            value = 0;
            fill.localScale = new Vector3(0, 1, 1);
        }
        current = name;
        label.text = name;
        gameObject.SetActive(true);
    }

    public void setProgress(string name, float progress)
    {
        if (current != name || !gameObject.activeSelf)
        {
            showProgress(name);
        }
        value = Mathf.Clamp01(progress);
        fill.localScale = new Vector3(value, 1, 1);
    }

    public void resetProgress(string name)
    {
        setProgress(name, 0);
    }

    public void hideProgress()
    {
        gameObject.SetActive(false);
    }
}
