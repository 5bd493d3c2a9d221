using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tap on this object's 2D collider, tested on the layers in layerMask: onDown on press, onClick
/// when released over it again. A disabled one does nothing.
/// </summary>
public class SpriteTouch : MonoBehaviour
{
    public UnityEvent onDown = new UnityEvent();
    public UnityEvent onClick = new UnityEvent();
    public int layerMask = -1;

    private bool m_IsDown;

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && IsTouched())
        {
            m_IsDown = true;
            onDown.Invoke();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (m_IsDown && IsTouched())
            {
                onClick.Invoke();
            }
            m_IsDown = false;
        }
    }

    bool IsTouched()
    {
        var cols = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
        return Array.IndexOf(cols, GetComponent<Collider2D>()) >= 0;
    }
}
