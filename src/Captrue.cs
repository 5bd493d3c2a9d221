/*
 * Takes a one-time snapshot of what a given camera sees and puts it on screen for painting. On
 * Start it sizes the RawImage to a fixed 768 by 1136 region and waits for the end of the frame. It
 * then renders the camera into an offscreen target the size of the UI canvas and reads that region
 * into a Texture2D. The same texture is shown by pic and handed to the RenderTexturePainter on
 * eatPic. Because both use it, it is destroyed only when this component is destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Level1;

public class Captrue : MonoBehaviour {
    public RawImage pic;
    public GameObject eatPic;
    public RectTransform photoIn;

    byte[] m_bytes;
    Rect m_rect;
    public Camera captruCamers;

    IEnumerator Start() {
        // Fixed read region, starting at the render target's origin. CaptureCamera reads this
        // rect, so it must fit inside the canvas-sized render texture.
        m_rect = new Rect(0, 0, 768, 1136);
        var canvas = LevelPageManager.Instance.uiController.GetComponent<Canvas>();
        var canvasRect = canvas.GetComponent<RectTransform>();
        pic.GetComponent<AspectRatioFitter>().aspectRatio = 0;
        pic.rectTransform.sizeDelta = new Vector2(768, 1136);
        var orDis = canvas.planeDistance;
        // Capture waits until the frame has finished rendering before the camera is rendered again
        // offscreen.
        yield return new WaitForEndOfFrame();

        var t = CaptureCamera(captruCamers, m_rect);
        pic.texture = t;
        eatPic.SetActive(true);
        // The painter's canvas takes the UI canvas size, the same size CaptureCamera uses for its
        // render texture.
        eatPic.GetComponent<RenderTexturePainter>().canvasHeight = (int)canvasRect.sizeDelta.y;
        eatPic.GetComponent<RenderTexturePainter>().canvasWidth = (int)canvasRect.sizeDelta.x;
        eatPic.GetComponent<RenderTexturePainter>().sourceTexture = t;
        canvas.planeDistance = orDis;

        // Adds to the current size rather than setting it. A 100 by 100 rect becomes 868 by 1236.
        photoIn.sizeDelta += new Vector2(768, 1136);
        //作相机截图
        yield return new WaitForSeconds(0.1f);

    }

    /// <summary>
    /// 识别当前相机拍到的图像
    /// </summary>
    Texture2D CaptureCamera(Camera camera_, Rect rect) {
        // The render texture and the output texture both take the canvas size. For a 768 by 1136
        // canvas, the fixed read rect covers the whole target.
        var canvasSource = LevelPageManager.Instance.uiController.GetComponent<Canvas>();
        var canvasRect = canvasSource.GetComponent<RectTransform>();

        RenderTexture rt = new RenderTexture((int) canvasRect.sizeDelta.x, (int) canvasRect.sizeDelta.y, -3);
        Graphics.SetRenderTarget(rt);
        // Clears the new target to transparent white, so any pixel the camera does not draw reads
        // back as transparent.
        GL.Clear(true, true, new Color(1, 1, 1, 0));
        RenderTexture.active = null;

        camera_.targetTexture = rt;
        camera_.Render();
        // ReadPixels copies from RenderTexture.active, so the target must be active before the
        // read.
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int) canvasRect.sizeDelta.x, (int) canvasRect.sizeDelta.y, TextureFormat.RGBA32, false);
        screenShot.ReadPixels(rect, 0, 0, false);
        // Compression happens before Apply, so the uploaded GPU copy is the compressed one.
        screenShot.Compress(false);
        screenShot.Apply();
        // Detaches the camera and the active target before the render texture is destroyed, so
        // neither still points at it.
        camera_.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);

        return screenShot;
    }

    void OnDestroy() {
        // The texture made in CaptureCamera belongs to this component and is released with it.
        Destroy(pic.texture);
        m_bytes = null;
    }
}
