/*
 * Turns a drag of one sprite onto a target collider into a one-shot gesture. When the dragged
 * sprite first hovers the target, dragging pauses and the sprite glides onto the target over 0.2
 * s. Both sprites then fade over 0.2 s, after which OnFinished is raised with this component.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SlideTriggerGesture : MonoBehaviour {

    public SpriteDragHoverListener dragFrom;
    public Collider2D dragTo;

    public event Action<SlideTriggerGesture> OnFinished;

	private void Awake () {
		
	}

    private void Start()
    {
        // Registers dragTo as a hover target so that the hover-enter callback can fire for it.
        dragFrom.AddSpecifiedTarget(dragTo, null);
        dragFrom.callBack.OnHoverEnterEvent.AddListener(OnHoverEnter);
    }

    public void SetDragEnable(bool enable)
    {
        dragFrom.dragger.touchEnable = enable;
    }

    private void OnHoverEnter(GameObject tool, GameObject target)
    {
        dragFrom.dragger.PauseDragState();         
        dragFrom.transform.DOMove(dragTo.transform.position, 0.2f).OnComplete(() =>
        { 
            dragFrom.GetComponent<SpriteRenderer>().DOFade(0, 0.2f);
            // OnFinished is raised only after the target's fade completes; the null check covers
            // the case with no subscribers.
            dragTo.GetComponent<SpriteRenderer>().DOFade(0, 0.2f).OnComplete(()=> { if (OnFinished != null) OnFinished(this); });
        } );
    }
}
