/*
 * Plays a click sound and a grow-then-shrink scale pulse when a single-pointer press hits this
 * object's 2D collider and is not over UI; the first click records the resting scale that each
 * pulse returns to.
 */
using UnityEngine;
using DG.Tweening;

public class MoreGameAnim : MonoBehaviour {
	private float _baseScale; //btn初始大小
	public float changeScale = 0.07f;
	public float during = 0.4f;

	void Update () {
		if (Input.touchCount < 2 && Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI() && IsInputHitMoregame())
		{
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			if (_baseScale == 0)
				this._baseScale = this.transform.localScale.x;
			
			this.transform.DOKill(); //先杀死，防止连点时大小改变异常
			Sequence btnTweenSequence = DOTween.Sequence();
			// With the default values and a base scale of 1, it grows to 1.07 over 0.2s, then
			// returns to 1 over 0.2s.
			btnTweenSequence.Append(this.transform.DOScale (_baseScale * (1 + changeScale), during / 2));
			btnTweenSequence.Append(this.transform.DOScale (new Vector3(_baseScale, _baseScale, 1), during / 2));
			btnTweenSequence.Play ();
		}
	}
	bool IsInputHitMoregame()
	{
		// A zero direction and zero distance make this a point test at the pointer's world
		// position.
		RaycastHit2D[] hits2D = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition),
			Vector2.zero, 0f,
			LayerMask.NameToLayer("Everything"));
		foreach (RaycastHit2D hit2D in hits2D) {
			if (hit2D && hit2D.collider.gameObject == this.gameObject) {
				return true;
			}
		}
		return false;
	}
}
