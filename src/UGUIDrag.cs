/*
 * Lets a UI element be dragged by the pointer and sent back home. OnBeginDrag records home and the
 * grab offset, and OnDrag moves the element while keeping its z. OnEndDrag, or a caller's
 * BackPosition, tweens it back to home. The away flag stays true from the first drag until a
 * return tween completes, so home is recorded only once per trip.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI tool that follows the pointer while dragged and, on release (releaseAutoBack) or
/// BackPosition, goes back home over backDuring, then raises OnTweenOverAction.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool releaseAutoBack = true;
    public float backDuring = 0.5f;
    /// <summary>The tool's working point; the tool's own position when none.</summary>
    public Transform triggerPos;

    public event Action<UGUIDrag> OnTweenOverAction;

    public bool isDragging { get; private set; }

    Vector3 homePosition;
    Vector3 offset;
    bool away;

    void Awake()
    {
        homePosition = transform.localPosition;
        if (triggerPos == null)
        {
            triggerPos = transform;
        }
    }

    void OnDisable()
    {
        isDragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // If a drag interrupts a return, home stays at the first position, not the half-way point.
        if (!away)
        {
            homePosition = transform.localPosition;
        }
        away = true;
        isDragging = true;
        // Stops any running return so it neither fights the drag nor later raises the event.
        transform.DOKill();
        offset = transform.position - (Vector3)eventData.pressPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDragging)
        {
            var p = (Vector3)eventData.position + offset;
            transform.position = new Vector3(p.x, p.y, transform.position.z);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }
        isDragging = false;
        if (releaseAutoBack)
        {
            BackPosition();
        }
    }

    public void BackPosition()
    {
        isDragging = false;
        transform.DOKill();
        transform.DOLocalMove(homePosition, backDuring).OnComplete(() =>
        {
            away = false;
            OnTweenOverAction?.Invoke(this);
        });
    }
}
