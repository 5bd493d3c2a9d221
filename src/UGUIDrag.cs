using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a UI object with the pointer, keeping the offset from where it was pressed;
/// BackPosition returns it to where the drag began. A disabled one does not drag.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    /// <summary>
    /// Raised on every drag step after the object has moved.
    /// </summary>
    public event Action<UGUIDrag> OnDragAction;

    private Vector3 m_BeginPosition;
    private Vector3 m_Offset;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_BeginPosition = transform.position;
        m_Offset = transform.position - Camera.main.ScreenToWorldPoint(eventData.pressPosition);
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Camera.main.ScreenToWorldPoint(eventData.position) + m_Offset;
        if (OnDragAction != null)
        {
            OnDragAction(this);
        }
    }

    public void BackPosition()
    {
        transform.DOMove(m_BeginPosition, 0.3f);
    }
}
