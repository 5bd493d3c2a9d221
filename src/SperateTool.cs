/*
 * Animates a two-part tool with DOTween. OnPick and OnPut rotate the parts open or closed.
 * OnMoveToTarget and OnUse slide them apart and call the callback when the right part finishes.
 * OnReset undoes both slides and restores the put rotation.
 */
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// 拆分工具
/// </summary>
public class SperateTool : MonoBehaviour {
    public RectTransform left;
    public RectTransform right;

	// Use this for initialization
	void Start () {
	    
	}

    public void OnPick() {
        left.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        right.DOLocalRotate(new Vector3(0, 0, 180), 0.5f);
    }

    public void OnPut() {
        left.DOLocalRotate(new Vector3(0, 0, 123.5f), 0.5f);
        right.DOLocalRotate(new Vector3(0, 0, 55.7f), 0.5f);
    }

    public void OnMoveToTarget(Action callBack) {
        //正负工具的动画
        left.DOAnchorPosX(-38, 0.5f).SetRelative();
        right.DOAnchorPosX(38, 0.5f).SetRelative().OnComplete(() => {
            callBack();
        });
    }

    public void OnUse(Action callBack) {
        left.DOAnchorPosX(-80, 2.5f).SetRelative();
        right.DOAnchorPosX(80, 2.5f).SetRelative().OnComplete(() => {
            callBack();
        });
    }

    public void OnReset() {
        // Undoes both slides: left moved -38 and then -80, so +118 returns it to where it started;
        // right mirrors this.
        left.DOAnchorPosX(118, 0.5f).SetRelative();
        right.DOAnchorPosX(-118, 0.5f).SetRelative();
        left.DOLocalRotate(new Vector3(0, 0, 123.5f), 0.5f);
        right.DOLocalRotate(new Vector3(0, 0, 55.7f), 0.5f);
    }
}
