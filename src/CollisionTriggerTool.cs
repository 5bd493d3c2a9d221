using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A tool dragged through its UGUIDrag (on it or a child). Each drag step with the dragged object
/// over one of targetColliders sets currentCollider and invokes onHoverCollisionsEvt.
/// </summary>
public class CollisionTriggerTool : BaseTool
{
    public List<Collider2D> targetColliders = new List<Collider2D>();
    public UnityEvent onHoverCollisionsEvt = new UnityEvent();

    [HideInInspector]
    public UGUIDrag drager;
    [HideInInspector]
    public Collider2D currentCollider;

    void Awake()
    {
        drager = GetComponentInChildren<UGUIDrag>(true);
        drager.OnDragAction += OnDragging;
    }

    void OnDragging(UGUIDrag drag)
    {
        foreach (var col in Physics2D.OverlapPointAll(drag.transform.position))
        {
            if (targetColliders.Contains(col))
            {
                currentCollider = col;
                onHoverCollisionsEvt.Invoke();
                return;
            }
        }
    }

    public void AddCollider(Collider2D target)
    {
        targetColliders.Add(target);
    }

    public void SetDragEnable(bool enable)
    {
        drager.enabled = enable;
    }

    /// <summary>
    /// Drops the hovered collider from the targets (disabling it when disableCollider is set);
    /// onAllRemoved runs once no target is left.
    /// </summary>
    public void RemoveCurrentCollider(Action onAllRemoved, bool disableCollider)
    {
        targetColliders.Remove(currentCollider);
        if (disableCollider)
        {
            currentCollider.enabled = false;
        }
        currentCollider = null;
        if (targetColliders.Count == 0 && onAllRemoved != null)
        {
            onAllRemoved();
        }
    }
}
