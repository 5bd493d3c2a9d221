/*
 * Tracks where a dragged sprite hovers and lands relative to a list of allowed 2D colliders, and
 * reports pick, hover and drop through the UnityEvents in callBack. Awake pairs each target with
 * an indicator transform. Start hooks OnPick to the SpriteDrag's begin-drag action. The protected
 * hover and drop handlers take the colliders under the sprite and compare them against
 * specifiedTargets. _hoveringCollider is the only state carried between hover calls, and
 * OnHoverOut and OnDrop clear it. Indicators are shown when a drag begins and hidden again on
 * drop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpriteDragHoverListener : MonoBehaviour {
    /// <summary>
    /// Filled in Awake from the same GameObject; Start subscribes to it, so a SpriteDrag component
    /// has to be present for Start to succeed.
    /// </summary>
    [HideInInspector]public SpriteDrag dragger;
    [System.Serializable]
    public class HoveCallBack {
        [Header("在col区域内移动")]
        public UnityEventExt2 OnHoverInEvent = new UnityEventExt2();
        [Header("在col区域外移动")]
        public UnityEventExt1 OnHoverOutEvent = new UnityEventExt1();
        [Header("拿起")]
        public UnityEventExt1 OnPickEvent = new UnityEventExt1();
        [Header("放下")]
        public UnityEventExt1 OnDropEvent = new UnityEventExt1();
        [Header("进入col")]
        public UnityEventExt2 OnHoverEnterEvent = new UnityEventExt2();
        [Header("退出col")]
        public UnityEventExt2 OnHoverExitEvent = new UnityEventExt2();
        [Header("放下在col内")]
        public UnityEventExt2 OnDropInEvent = new UnityEventExt2();
        [Header("放下在col外")]
        public UnityEventExt1 OnDropOutEvent = new UnityEventExt1();
    }
    public HoveCallBack callBack = new HoveCallBack();
    
    public List<Collider2D> specifiedTargets = new List<Collider2D>();
    public List<Transform> specifiedTargetIndicators=new List<Transform>();
    /// <summary>
    /// Maps each target collider to its indicator; built in Awake from the two parallel lists by
    /// index and extended by AddSpecifiedTarget.
    /// </summary>
    public Dictionary<Collider2D, Transform> _specifiedTargetsIndicator = new Dictionary<Collider2D, Transform>();
    
    protected bool _isInTargetArea;
    protected Collider2D _hoveringCollider;
    protected int removedSpecifiedTargetCount;
    public int RemovedSpecifiedTargetCount {
        get { return removedSpecifiedTargetCount; }
    }
    void Awake() {
        dragger = GetComponent<SpriteDrag>();
        // Pairing happens only when the lengths match; 3 targets with 2 indicators leave the
        // dictionary empty, so no indicator is ever shown or hidden.
        if (specifiedTargets.Count == specifiedTargetIndicators.Count) {
            for (int i = 0; i < specifiedTargets.Count; i++) {
                _specifiedTargetsIndicator.Add(specifiedTargets[i], specifiedTargetIndicators[i]);
            }
        }
    }

    void Start()
   {
		dragger.OnBeginDragAction += OnPick;
    }
    #region AddRemove
    /// <summary>
    /// Nothing checks for duplicates, so the same collider can appear in specifiedTargets more than
    /// once.
    /// </summary>
    public void AddSpecifiedTarget(Collider2D target,Transform indicator=null) {
        if (target != null)
        {
            specifiedTargets.Add(target);
        }
        if (indicator!=null) {
            _specifiedTargetsIndicator.Add(target,indicator);
        }
    }
    public void RemoveSpecifiedTarget(GameObject obj, bool destory = true) {
        // If the object has no Collider2D, col is null and the overload below returns without
        // changing anything.
        var col = obj.GetComponent<Collider2D>();
        RemoveSpecifiedTarget(col,destory);
    }
    public void RemoveSpecifiedTarget(Collider2D target,bool destory=true) {
        if (target == null) {
            return;
        }
        specifiedTargets.Remove(target);
        // Counts every call with a non-null collider, even one that was not in specifiedTargets.
        removedSpecifiedTargetCount++;
        if (_specifiedTargetsIndicator.ContainsKey(target)) {
            _specifiedTargetsIndicator.Remove(target);
        }
        if (destory) {
            // Destroys the collider's whole GameObject, not just the component; pass false to keep
            // it.
            Destroy(target.gameObject);
        }
    }
    public int targetCount() {
        return specifiedTargets.Count;
    }

    protected void SetIndicatorVisiable(bool visible) {
		// Walks only the current targets, so indicators of removed targets keep whatever state
		// they had.
		foreach (var col in specifiedTargets) {
			if (_specifiedTargetsIndicator.ContainsKey(col)) {
				_specifiedTargetsIndicator[col].gameObject.SetActive(visible);
			}
        }
    }

    public void HideTargetIndicator(GameObject targetGameObject) {
        var col = targetGameObject.GetComponent<Collider2D>();
        HideTargetIndicator(col);
    }

    public void HideTargetIndicator(Collider2D target) {
        if (_specifiedTargetsIndicator.ContainsKey(target)) {
            _specifiedTargetsIndicator[target].gameObject.SetActive(false);
        }
    }

    #endregion
    #region eventt
    /// <summary>
    /// Runs on begin drag: reports the picked object, then shows every registered indicator.
    /// </summary>
    protected void OnPick(SpriteDrag drag) {
        callBack.OnPickEvent.Invoke(drag.gameObject);
		SetIndicatorVisiable(true);
    }

    protected void OnHover(Collider2D[] cols) {
        OnTouchMove(cols);
    }

    protected void OnHover(GameObject go) {
    }

    protected void OnDrop(GameObject go) {
    }

    /// <summary>
    /// Only the first collider in cols that is a specified target counts; if none is, nothing fires
    /// and _hoveringCollider keeps its previous value.
    /// </summary>
    void OnTouchMove(Collider2D[] cols) {
        Collider2D targetCol=null;
        for (int i = 0; i < cols.Length; i++) {
            if (IsSpecifiedTarget(cols[i])) {
                targetCol = cols[i];
                break;
            }
        }
        if (targetCol) {
            // Coming from no target: record it and fire Enter.
            if (_hoveringCollider == null) {
                _hoveringCollider = targetCol;
                callBack.OnHoverEnterEvent.Invoke(dragger.gameObject, targetCol.gameObject);
                 Debug.Log("OnHoverEnterEvent");

            }
            else {
                // Same target as the last call fires In on every move; a different target replaces
                // the recorded one and fires Enter only, with no Exit for the old one.
                if (_hoveringCollider == targetCol) {
                    callBack.OnHoverInEvent.Invoke(dragger.gameObject, targetCol.gameObject);
                }
                else {
                    _hoveringCollider = targetCol;
                    callBack.OnHoverEnterEvent.Invoke(dragger.gameObject, targetCol.gameObject);
                    Debug.Log("OnHoverEnterEvent");
                }
            }               
        }
	}

    protected void OnHoverOut() {
        // With a target recorded, Exit fires once and the record is cleared; later calls with
        // nothing recorded fire HoverOut instead.
        if (_hoveringCollider != null) {
            callBack.OnHoverExitEvent.Invoke(dragger.gameObject, _hoveringCollider.gameObject);
            _hoveringCollider = null;
            Debug.Log("OnHoverExitEvent");
        }
        else {
            callBack.OnHoverOutEvent.Invoke(dragger.gameObject);
        }
    }

    protected void OnDrop(Collider2D[] cols) {
        // Hover state is reset before any callback, so the next drag starts with no recorded
        // target.
        _isInTargetArea = false;
        _hoveringCollider = null;
        callBack.OnDropEvent.Invoke(dragger.gameObject);
		SetIndicatorVisiable(false);
        // DropIn goes only to the first specified target found in cols.
        for (int i = 0; i < cols.Length; i++) {
            if (IsSpecifiedTarget(cols[i])) {
                callBack.OnDropInEvent.Invoke(dragger.gameObject, cols[i].gameObject);
                Debug.Log("OnDropInEvent");
                break;
            }
        }
        // DropOut fires only for an empty array; a drop on colliders none of which are targets
        // fires neither DropIn nor DropOut.
        if (cols.Length == 0) {
            callBack.OnDropOutEvent.Invoke(dragger.gameObject);
            Debug.Log("OnDropOutEvent");
        }
    }
    
    public void StopDragState() {
    }
    public void BackPosition() {

    }
    #endregion

    protected bool IsSpecifiedTarget(Collider2D col) {
	  	var result=false;
		// Linear scan over specifiedTargets, comparing with UnityEngine.Object equality.
		foreach (var c in specifiedTargets)
		{
			if(col==c){
				result=true;
				break;
			}
		}
		return result;
    }
}
