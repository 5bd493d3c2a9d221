/*
 * Gates a child UITouchScale. It starts disabled and not raycastable, SetTouchEnable switches both
 * together, and OnTouchDown fires only while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 可以响应鼠标按下的工具
/// </summary>
public class TouchTool : MonoBehaviour {
    private UITouchScale _touchScale;

    public UnityEvent OnTouchDown;

    void Start() {
        _touchScale = GetComponentInChildren<UITouchScale>();
        _touchScale.onTouchDown.AddListener(TouchDown);
        _touchScale.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        _touchScale.enabled = false;
    }

    void TouchDown() {
        // Touch-downs arriving while disabled are dropped here as well.
        if(!_touchScale.enabled) {
            return;
        }
        OnTouchDown.Invoke();
    }

    public void SetTouchEnable(bool enable) {
        _touchScale.enabled = enable;
        _touchScale.GetComponent<UnityEngine.UI.Image>().raycastTarget = enable;
    }
}
