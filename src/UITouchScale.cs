using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// UI press on this object's Image: onTouchDown on press, onTouchClick on a click, and the object
/// grows a little while pressed unless animable is off. A disabled one gets no events.
/// </summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public UnityEvent onTouchDown = new UnityEvent();
    public UnityEvent onTouchClick = new UnityEvent();
    public bool animable = true;

    private const float PRESS_SCALE = 1.1f;
    private const float PRESS_TIME = 0.15f;
    private Vector3 m_BaseScale;
    private Tween m_ScaleTween;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (animable)
        {
            // A release tween still running is finished first, so quick presses scale from the
            // same base.
            m_ScaleTween.Kill(true);
            m_BaseScale = transform.localScale;
            m_ScaleTween = transform.DOScale(m_BaseScale * PRESS_SCALE, PRESS_TIME);
        }
        onTouchDown.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (animable)
        {
            m_ScaleTween.Kill();
            m_ScaleTween = transform.DOScale(m_BaseScale, PRESS_TIME);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The release tween ends at once, so a listener that sets the scale keeps its value.
        m_ScaleTween.Kill(true);
        onTouchClick.Invoke();
    }
}
