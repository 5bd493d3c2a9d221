/*
 * Animates SpriteTextureRectMask.maskSize toward targetRect with a DOTween getter/setter tween and
 * raises OnComplete when the tween finishes. When mask is left unset, Start takes the component on
 * the same GameObject.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Tweens the SpriteTextureRectMask's maskSize from its current value to targetRect.
/// </summary>
public class SpriteMaskTweener : MonoBehaviour {

    public SpriteTextureRectMask mask;
    public Rect targetRect;
    public UnityEvent OnComplete = new UnityEvent();

    public float tweenTime = 1f;
    public float tweenDelay = 0f;
    
	void Start ()
    {
        if (mask == null)
        {
            mask = GetComponent<SpriteTextureRectMask>();
        }
    }

    public void play() {
        // The start value comes from getMaskRect, so the tween begins from whatever maskSize
        // holds; each call starts a new tween without stopping earlier ones.
        DOTween.To(getMaskRect, setMaskRect, targetRect, tweenTime).SetDelay(tweenDelay).SetEase(Ease.Linear).OnComplete(() => {
            OnComplete.Invoke();
        });
    }
    /// <summary>
    /// Same as play() but with a given duration and ease; tweenDelay still applies.
    /// </summary>
    public void play(float time, Ease e = Ease.Linear) {
        DOTween.To(getMaskRect, setMaskRect, targetRect, time).SetDelay(tweenDelay).SetEase(e).OnComplete(() => {
            OnComplete.Invoke();
        });
    }
    private Rect getMaskRect() { 
        return mask.maskSize;
    }

    private void setMaskRect(Rect rect) {
        mask.maskSize = rect;
    }

}
