using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A UI button that shrinks while pressed and raises onTouchClick when tapped.
/// </summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public float pressedScale = 0.9f;
    public UnityEvent onTouchClick = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * pressedScale;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onTouchClick.Invoke();
    }
}
