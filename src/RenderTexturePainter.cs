using UnityEngine;

/// <summary>
/// Paints on a canvas texture of canvasWidth x canvasHeight pixels, shown by the SpriteRenderer on
/// this object at 100 pixels a unit around it. The pen is penTex (a round pen when null) scaled by
/// brushScale: DrawLine paints penColor, Scribble paints sourceTexture and Erase rubs the canvas
/// out. An Erase canvas starts filled, the others start empty.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        DrawLine,
        Scribble,
        Erase,
    }

    public PaintType paintType;
    public Color penColor = Color.black;
    public Texture2D penTex;
    public float brushScale = 1f;
    /// <summary> what FillCanvas and Scribble paint; penColor when null </summary>
    public Texture2D sourceTexture;
    public int canvasWidth = 512;
    public int canvasHeight = 512;

    /// <summary> diameter in pixels of the round pen before brushScale </summary>
    private const int ROUND_PEN_SIZE = 64;
    private Texture2D m_Canvas;
    private Texture2D m_Source;
    private Color[] m_Pixels;
    private bool m_IsDrawing;
    private Vector2 m_LastPoint;

    void Update()
    {
        CheckCanvas();
    }

    /// <summary>
    /// Makes the canvas when it is missing, and again in its start state when the size or the
    /// source texture has changed.
    /// </summary>
    void CheckCanvas()
    {
        if (m_Canvas != null && m_Canvas.width == canvasWidth && m_Canvas.height == canvasHeight && m_Source == sourceTexture)
        {
            return;
        }
        m_Source = sourceTexture;
        m_Canvas = new Texture2D(canvasWidth, canvasHeight, TextureFormat.RGBA32, false);
        m_Pixels = new Color[canvasWidth * canvasHeight];
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
        spriteRenderer.sprite = Sprite.Create(m_Canvas, new Rect(0, 0, canvasWidth, canvasHeight), Vector2.one * 0.5f, 100);
        ResetCanvas();
    }

    public void Drawing(Vector3 screenPos)
    {
        CheckCanvas();
        Vector2 point = ScreenToPixel(screenPos);
        if (!m_IsDrawing)
        {
            m_IsDrawing = true;
            m_LastPoint = point;
        }
        // Stamps a quarter of the pen apart, so the line has no gaps.
        int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(m_LastPoint, point) / Mathf.Max(1f, PenWidth * 0.25f)));
        for (int i = 1; i <= steps; i++)
        {
            Stamp(Vector2.Lerp(m_LastPoint, point, (float)i / steps));
        }
        m_LastPoint = point;
        ApplyCanvas();
    }

    public void EndDraw()
    {
        m_IsDrawing = false;
    }

    public void ClickDraw(Vector3 screenPos)
    {
        CheckCanvas();
        Stamp(ScreenToPixel(screenPos));
        ApplyCanvas();
    }

    public void ClearCanvas()
    {
        CheckCanvas();
        for (int i = 0; i < m_Pixels.Length; i++)
        {
            m_Pixels[i] = Color.clear;
        }
        ApplyCanvas();
    }

    public void FillCanvas()
    {
        CheckCanvas();
        for (int y = 0; y < canvasHeight; y++)
        {
            for (int x = 0; x < canvasWidth; x++)
            {
                m_Pixels[y * canvasWidth + x] = SourceColor(x, y);
            }
        }
        ApplyCanvas();
    }

    public void ResetCanvas()
    {
        if (paintType == PaintType.Erase)
        {
            FillCanvas();
        }
        else
        {
            ClearCanvas();
        }
    }

    Vector2 ScreenToPixel(Vector3 screenPos)
    {
        Vector3 local = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPos));
        return new Vector2(local.x * 100 + canvasWidth * 0.5f, local.y * 100 + canvasHeight * 0.5f);
    }

    int PenWidth
    {
        get { return Mathf.Max(1, Mathf.RoundToInt((penTex != null ? penTex.width : ROUND_PEN_SIZE) * brushScale)); }
    }

    int PenHeight
    {
        get { return Mathf.Max(1, Mathf.RoundToInt((penTex != null ? penTex.height : ROUND_PEN_SIZE) * brushScale)); }
    }

    /// <summary>
    /// The pen once, centred on a canvas pixel; the pen's alpha weighs each pixel.
    /// </summary>
    void Stamp(Vector2 center)
    {
        int w = PenWidth;
        int h = PenHeight;
        int left = Mathf.RoundToInt(center.x - w * 0.5f);
        int bottom = Mathf.RoundToInt(center.y - h * 0.5f);
        for (int j = 0; j < h; j++)
        {
            for (int i = 0; i < w; i++)
            {
                int x = left + i;
                int y = bottom + j;
                float a = PenAlpha(i, j, w, h);
                if (x < 0 || y < 0 || x >= canvasWidth || y >= canvasHeight || a <= 0)
                {
                    continue;
                }
                int index = y * canvasWidth + x;
                Color dst = m_Pixels[index];
                if (paintType == PaintType.Erase)
                {
                    dst.a *= 1 - a;
                    m_Pixels[index] = dst;
                }
                else
                {
                    m_Pixels[index] = Blend(paintType == PaintType.DrawLine ? penColor : SourceColor(x, y), a, dst);
                }
            }
        }
    }

    float PenAlpha(int i, int j, int w, int h)
    {
        if (penTex == null)
        {
            float dx = (i + 0.5f) / w - 0.5f;
            float dy = (j + 0.5f) / h - 0.5f;
            return dx * dx + dy * dy <= 0.25f ? 1 : 0;
        }
        return penTex.GetPixel(i * penTex.width / w, j * penTex.height / h).a;
    }

    Color SourceColor(int x, int y)
    {
        if (sourceTexture == null)
        {
            return penColor;
        }
        return sourceTexture.GetPixel(x * sourceTexture.width / canvasWidth, y * sourceTexture.height / canvasHeight);
    }

    /// <summary>
    /// src over dst, src's alpha weighed by a.
    /// </summary>
    static Color Blend(Color src, float a, Color dst)
    {
        float srcA = src.a * a;
        float outA = srcA + dst.a * (1 - srcA);
        if (outA <= 0)
        {
            return Color.clear;
        }
        Color c = (src * srcA + dst * (dst.a * (1 - srcA))) / outA;
        c.a = outA;
        return c;
    }

    void ApplyCanvas()
    {
        m_Canvas.SetPixels(m_Pixels);
        m_Canvas.Apply();
    }
}
