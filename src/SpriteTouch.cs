using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A sprite button: a tap on its collider raises onTouch while it is enabled.
/// </summary>
public class SpriteTouch : MonoBehaviour
{
    public UnityEvent onTouch = new UnityEvent();

    void OnMouseUpAsButton()
    {
        if (enabled)
        {
            onTouch.Invoke();
        }
    }
}
