using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a sprite by its 2D collider. While dragged it sends "OnHover" with the colliders under
/// it (or "OnHoverOut" when there are none) and on release "OnDrop" with them, to its own
/// GameObject, where a SpriteDragHoverListener hears them.
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    public event Action<SpriteDrag> OnBeginDragAction;
    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnEndDragAction;

    /// <summary> true: no drag starts over UI </summary>
    public bool dragCheckUGUI = true;
    /// <summary> added to z while dragged </summary>
    public float dragOffsetZ;
    /// <summary> true: the object's origin goes to the pointer plus dragOffset; false: it keeps
    /// its offset from where it was pressed </summary>
    public bool isDragOriginPoint;
    public Vector2 dragOffset;
    public bool touchEnable = true;

    [HideInInspector]
    public SpriteRenderer spriteRender;

    /// <summary>
    /// One drag at a time, so a press over overlapping sprites picks only one.
    /// </summary>
    private static SpriteDrag s_Dragging;
    private bool m_IsDragging;
    private Vector3 m_Offset;
    private float m_StartZ;

    void Awake()
    {
        spriteRender = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (!m_IsDragging)
        {
            if (touchEnable && s_Dragging == null && Input.GetMouseButtonDown(0)
                && !(dragCheckUGUI && EventSystem.current.IsPointerOverGameObject())
                && Array.IndexOf(Physics2D.OverlapPointAll(pointer), GetComponent<Collider2D>()) >= 0)
            {
                BeginDrag(pointer);
            }
            return;
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 pos = pointer + m_Offset;
            transform.position = new Vector3(pos.x, pos.y, m_StartZ + dragOffsetZ);
            if (OnDragAction != null)
            {
                OnDragAction(this);
            }
            var cols = CollidersUnder();
            if (cols.Length > 0)
            {
                SendMessage("OnHover", cols, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessage("OnHoverOut", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            PauseDragState();
            transform.position = new Vector3(transform.position.x, transform.position.y, m_StartZ);
            SendMessage("OnDrop", CollidersUnder(), SendMessageOptions.DontRequireReceiver);
            if (OnEndDragAction != null)
            {
                OnEndDragAction(this);
            }
        }
    }

    void BeginDrag(Vector3 pointer)
    {
        m_IsDragging = true;
        s_Dragging = this;
        m_StartZ = transform.position.z;
        m_Offset = isDragOriginPoint ? (Vector3)dragOffset : transform.position - pointer;
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this);
        }
    }

    /// <summary>
    /// The colliders at the sprite's position, other than its own.
    /// </summary>
    Collider2D[] CollidersUnder()
    {
        var own = GetComponent<Collider2D>();
        return Array.FindAll(Physics2D.OverlapPointAll(transform.position), col => col != own);
    }

    /// <summary>
    /// Stops the drag where it is, without a drop.
    /// </summary>
    public void PauseDragState()
    {
        m_IsDragging = false;
        s_Dragging = null;
    }
}
