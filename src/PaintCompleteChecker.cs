using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits the canvas of the RenderTexturePainter on this object into gridSize x gridSize cells;
/// ClickDraw marks the cell under a screen point and Progress is the share of cells marked.
/// </summary>
public class PaintCompleteChecker : MonoBehaviour
{
    public int gridSize = 10;

    private HashSet<int> m_MarkedCells = new HashSet<int>();

    public float Progress
    {
        get { return (float)m_MarkedCells.Count / (gridSize * gridSize); }
    }

    public void ClickDraw(Vector3 screenPos)
    {
        var painter = GetComponent<RenderTexturePainter>();
        // The painter's area: its canvas at 100 pixels a unit around this object.
        Vector3 local = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPos));
        int x = Mathf.FloorToInt((local.x * 100 / painter.canvasWidth + 0.5f) * gridSize);
        int y = Mathf.FloorToInt((local.y * 100 / painter.canvasHeight + 0.5f) * gridSize);
        if (x >= 0 && y >= 0 && x < gridSize && y < gridSize)
        {
            m_MarkedCells.Add(y * gridSize + x);
        }
    }

    public void Reset()
    {
        m_MarkedCells.Clear();
    }
}
