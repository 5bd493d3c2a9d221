/*
 * Renders chosen targets into a screen rectangle and hands the picture to sprite and painter
 * outputs. Capture moves each target's hierarchy to the ScreenShot layer, renders renderCamera
 * into a screen-sized texture, cuts out either the area between two marker children or a box
 * around this object, then puts the saved layers back. The result is shared by every output, whose
 * scale is adjusted on the first capture only. CaculateTransparentPercent compares the count of
 * non-transparent pixels in a new capture with the count kept from the first call for the same
 * key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 展示矩阵内容
/// </summary>
[ExecuteInEditMode()]
public class ScreenCaptureRect : MonoBehaviour
{
    public Camera renderCamera;
    public GameObject m_camereZone;
    
    public Vector2 captureOffset = Vector2.zero;
    public Vector2 captureSize = new Vector2(0.5f, 0.5f);
    public string screenShotLayer = "ScreenShot";

    public RenderTexturePainter outPutPainter;
    public SpriteRenderer outPutSprite;
    public RenderTexturePainter[] outPutPainters;
    public SpriteRenderer[] outPutSprites;

    protected SpriteRenderer defaultRender;
    protected List<Transform> _captureList = new List<Transform>();
    protected List<int> _captureListLayer = new List<int>();
    /// <summary>
    /// Start copies this array over _captureList, so targets added through AddCaptureTarget before
    /// Start are replaced.
    /// </summary>
    public Transform[] captureList;
    /// <summary>
    /// Per key, the count of pixels with alpha above 0.001 from the first measurement, used as the
    /// denominator later.
    /// </summary>
    protected Dictionary<string, int> _alphaDic = new Dictionary<string, int>();

    private bool scaleOnce;
    /// <summary>
    /// Owned here: the next capture destroys it, so a texture returned by Capture must not be kept
    /// past the following capture.
    /// </summary>
    private Texture2D m_lastCapture;

    // Use this for initialization
    void Start()
    {
        if(captureList != null)
        {
            _captureList = captureList.ToList<Transform>();
        }
    }

    public void AddCaptureTarget(Transform target)
    {
        _captureList.Add(target);
    }

    public void ClearAllCaptureTarget()
    {
        // The outputs keep the scale of the first capture.
        _captureList.Clear();
    }

    public Texture2D Capture()
    {
        // With no targets nothing is rendered and null comes back.
        if (_captureList.Count == 0)
        {
            return null;
        }
        _captureListLayer.Clear();
        for (int i = 0; i < _captureList.Count; i++)
        {
            Transform item = _captureList[i];
            // Targets and all their descendants move to the ScreenShot layer for the render. Each
            // one's layer is saved first, in the order restoring reads them back.
            foreach (var part in item.GetComponentsInChildren<Transform>(true))
            {
                _captureListLayer.Add(part.gameObject.layer);
            }
            setLayer(item, LayerMask.NameToLayer("ScreenShot"));
        }

        Texture2D result = CaptureToOutputs();
        // GetComponentsInChildren walks in the same order as when saving, target first, so saved++
        // gives each object its own earlier layer, provided the hierarchy does not change in
        // between.
        int saved = 0;
        for (int i = 0; i < _captureList.Count; i++)
        {
            Transform item = _captureList[i];
            foreach (var part in item.GetComponentsInChildren<Transform>(true))
            {
                part.gameObject.layer = _captureListLayer[saved++];
            }
        }
        return result;
    }

    /// <summary>
    /// 获取透明区域的百分比
    /// </summary>
    /// <param name="key">每一个输入的key会将变化百分比归类到同一份图像比较上</param>
    /// <returns></returns>
    public float CaculateTransparentPercent(string key)
    {

        // Pixels with alpha above 0.001 are counted; the first call for a key stores the count and
        // returns 1, later calls return count over that baseline, so 1000 stored and 250 now gives
        // 0.25.
        Texture2D texture = Capture();
        Color[] pixs = texture.GetPixels();
        int alphaCount = 0;
        for (int i = 0; i < pixs.Length; i++)
        {
            Color pix = pixs[i];
            if (pix.a > 0.001f)
            {
                alphaCount++;
            }
        }
        if (!_alphaDic.ContainsKey(key))
        {
            _alphaDic[key] = alphaCount;
            Debug.Log("alphaCount: " + alphaCount);
            return 1;
        }
        Debug.Log("alphaCount: " + alphaCount);
        return (float)alphaCount / _alphaDic[key];
    }

    /// <summary>
    /// 清空对比，还原为不透明
    /// </summary>
    /// <param name="key"></param>
    public void ClearTransparentPercent(string key)
    {
        _alphaDic.Remove(key);
    }

    /// <summary>
    /// 清空所有对比，还原为不透明
    /// </summary>
    public void ClearAllTransparentPercent()
    {
        _alphaDic.Clear();
        _alphaDic = new Dictionary<string, int>();
    }

    private void setLayer(Transform parent, int layer)
    {
        parent.gameObject.layer = layer;
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            child.gameObject.layer = layer;
            setLayer(child, layer);
        }
    }


    private Texture2D CaptureToOutputs()
    {
        Vector2 captureOffset = this.captureOffset;
        Vector2 captureSize = this.captureSize;
        // captureSize is in hundreds of pixels: the default 0.5 by 0.5 becomes a 50 by 50 pixel
        // box.
        captureSize *= 100;

        //屏幕坐标系
        Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
        Vector3 p1, p2, viewPoint;
        //如果有边界区域，就使用边界区域确定截屏大小
        if (m_camereZone && m_camereZone.activeSelf)
        {
            p1 = m_camereZone.transform.GetChild(0).position; //左上角
            p2 = m_camereZone.transform.GetChild(1).position; //右下角
            p1 = renderCamera.WorldToScreenPoint(p1);
            p2 = renderCamera.WorldToScreenPoint(p2);
            // Screen y grows upward, so the bottom edge comes from the lower-right marker and the
            // height is the top minus the bottom.
            screenRect.x = p1.x;
            screenRect.y = p2.y;
            screenRect.width = p2.x - p1.x;
            screenRect.height = p1.y - p2.y;
        }
        else
        {
            viewPoint = renderCamera.WorldToScreenPoint(transform.position);
            // Centered on this object's screen point and shifted by captureOffset in pixels: at
            // (400, 300) with zero offset the 50-pixel box starts at (375, 275).
            screenRect.x = viewPoint.x - captureSize.x / 2 + captureOffset.x;
            screenRect.y = viewPoint.y - captureSize.y / 2 + captureOffset.y;
            screenRect.size = captureSize;
        }

        //截图
        Texture2D tempTexture = CaptureCamera(renderCamera, screenRect);
        // Each capture frees the one before; the outputs take the new one below.
        if (m_lastCapture)
        {
            DestroyImmediate(m_lastCapture);
        }
        m_lastCapture = tempTexture;
        if (outPutSprites != null)
        {
            // Pivot at the center and 100 pixels per unit; FullRect keeps the mesh a plain quad.
            Sprite sp = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
            foreach (var item in outPutSprites)
            {
                item.sprite = sp;
                if (!scaleOnce)
                {
                    Vector3 temp = item.transform.localScale;
                    // The factor is Native2dScreenUtil's width times 100 over Screen.width.
                    // scaleOnce keeps this to one multiplication instead of compounding on every
                    // capture.
                    temp.x = temp.x * (Native2dScreenUtil.GetScreenWidth() * 100.0f / Screen.width);
                    temp.y = temp.y * (Native2dScreenUtil.GetScreenHeight() * 100.0f / Screen.height);
                    item.transform.localScale = temp;
                }
            }
        }
        if (outPutSprite != null)
        {
            Sprite sp = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
            outPutSprite.sprite = sp;
            if (!scaleOnce)
            {
                Vector3 temp = outPutSprite.transform.localScale;
                temp.x = temp.x * (Native2dScreenUtil.GetScreenWidth() * 100.0f / Screen.width);
                temp.y = temp.y * (Native2dScreenUtil.GetScreenHeight() * 100.0f / Screen.height);
                outPutSprite.transform.localScale = temp;
            }
        }
        if (outPutPainters != null)
        {
            foreach (var item in outPutPainters)
            {
                item.sourceTexture = tempTexture;
                if (!scaleOnce)
                {
                    Vector3 temp = item.transform.localScale;
                    temp.x = temp.x * (Native2dScreenUtil.GetScreenWidth() * 100.0f / Screen.width);
                    temp.y = temp.y * (Native2dScreenUtil.GetScreenHeight() * 100.0f / Screen.height);
                    item.transform.localScale = temp;
                }
            }
        }
        if (outPutPainter != null)
        {
            outPutPainter.sourceTexture = tempTexture;
            if (!scaleOnce)
            {
                Vector3 temp = outPutPainter.transform.localScale;
                temp.x = temp.x * (Native2dScreenUtil.GetScreenWidth() * 100.0f / Screen.width);
                temp.y = temp.y * (Native2dScreenUtil.GetScreenHeight() * 100.0f / Screen.height);
                outPutPainter.transform.localScale = temp;
            }
        }
        // Set only after every output has been scaled, so all outputs of the first capture get the
        // factor and later captures only swap the picture.
        scaleOnce = true;
        return tempTexture;
    }

    Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        //创建一个RenderTexture对象  
        Rect raw;
        raw = new Rect();
        raw.size = new Vector2(Screen.width, Screen.height);
        // The render target is screen-sized so the screen rectangle can be read from it with the
        // same coordinates.
        RenderTexture rt = new RenderTexture((int)raw.width, (int)raw.height, 0);
        //临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        Graphics.SetRenderTarget(rt);
        // Clears color and depth to white with zero alpha, so pixels the camera does not draw stay
        // transparent, which the alpha count relies on.
        GL.Clear(true, true, new Color(1, 1, 1, 0));
        RenderTexture.active = null;
        // The camera renders once into rt; its targetTexture is reset below so it draws to the
        // screen again.
        camera.targetTexture = rt;
        camera.Render();
        //激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
        // The rect is copied to the new texture's origin, so the result is exactly the rect's
        // size.
        screenShot.ReadPixels(rect, 0, 0, false);  // 注：这个时候，它是从RenderTexture.active中读取像素  
        screenShot.Compress(false);
        screenShot.Apply();

        //重置相关参数，以使用camera继续在屏幕上显示  
        camera.targetTexture = null;
        RenderTexture.active = null;
        // rt is freed right away; only the Texture2D survives, owned by m_lastCapture once
        // CaptureToOutputs stores it.
        Object.DestroyImmediate(rt);
        return screenShot;
    }

    Texture2D Capture(Rect rect)
    {
        Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
        // Reads from whichever render target is active when called, without compressing.
        texture.ReadPixels(rect, 0, 0, false);
        texture.Apply();
        return texture;
    }

}
