using UnityEngine;

/// <summary>
/// Scribble tool dragged through its UGUIDrag (on it or a child); sourceTex is the texture it
/// paints from, shared with the painter.
/// </summary>
public class ScribbleTool : MonoBehaviour
{
    public Texture2D sourceTex;

    public void SetDragEnable(bool enable)
    {
        GetComponentInChildren<UGUIDrag>(true).enabled = enable;
    }
}
