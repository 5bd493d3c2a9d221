/*
 * While pressed, the object grows to baseScale times (1 + scale), and on release it returns to
 * baseScale. With the defaults it goes 1 to 1.1 over 0.15 s. Input is ignored while the component
 * is disabled.
 */
using UnityEngine;
using DG.Tweening;

public class SpriteTouchScale : MonoBehaviour {

    public float scale = 0.1f;
    public float during = 0.15f;
    public Vector3 baseScale = Vector3.one;
    

	void Start () {
		
	}
	
	public void OnMouseDown ()
    {
        if (!enabled) return;
        transform.DOScale(baseScale * (1 + scale), during);
    }

    public void OnMouseUp()
    {
        if (!enabled) return;
        transform.DOScale(baseScale, during);
    }
}
