using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dragged tool with target colliders: each frame its working point is over one of them, that
/// one becomes currentCollider and onHover is raised with the tool. Targets are removed one by
/// one; removing the last runs the caller's onAllDone.
/// </summary>
[RequireComponent(typeof(UGUIDrag))]
public class CollisionTriggerTool : BaseTool
{
    [Serializable]
    public class HoverEvent : UnityEvent<CollisionTriggerTool>
    {
    }

    public List<Collider2D> targetColliders = new List<Collider2D>();
    public HoverEvent onHover = new HoverEvent();

    [HideInInspector] public UGUIDrag drager;
    [HideInInspector] public Collider2D currentCollider;

    public int totalColliderCount { get; private set; }

    public int targetColliderCount
    {
        get { return targetColliders.Count; }
    }

    protected override void Awake()
    {
        drager = GetComponent<UGUIDrag>();
        totalColliderCount = targetColliders.Count;
        base.Awake();
    }

    void Update()
    {
        if (!drager.isDragging)
        {
            return;
        }
        var point = drager.triggerPos.position;
        foreach (var target in targetColliders)
        {
            if (target && target.enabled && target.gameObject.activeInHierarchy && target.OverlapPoint(point))
            {
                currentCollider = target;
                onHover.Invoke(this);
                return;
            }
        }
    }

    /// <summary>A locked tool cannot be dragged and unlocking frees it; an unlocked one keeps the drag its scene gave it.</summary>
    protected override void SetLocked(bool locked)
    {
        if (locked || isLocked)
        {
            GetComponent<UGUIDrag>().enabled = !locked;
        }
        base.SetLocked(locked);
    }

    public void SetDragEnable(bool enable)
    {
        drager.enabled = enable;
    }

    /// <summary>
    /// Drops the current target; after the last one, autoRemoveDrag ends dragging and onAllDone runs.
    /// </summary>
    public void RemoveCurrentCollider(Action onAllDone, bool autoRemoveDrag = false)
    {
        targetColliders.Remove(currentCollider);
        currentCollider = null;
        if (targetColliders.Count == 0)
        {
            if (autoRemoveDrag)
            {
                SetDragEnable(false);
            }
            onAllDone?.Invoke();
        }
    }

    public void StopSounds()
    {
        foreach (var source in GetComponentsInChildren<AudioSource>(true))
        {
            source.Stop();
        }
    }
}
