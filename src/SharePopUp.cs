/*
 * Captures a still of the game screen, shows it in a popup, and lets the player save it to the
 * device album. Start pauses the game and works out the capture rectangle, which is either the
 * full screen or the box between two CameraZone markers. It hides the popup, reads that rectangle
 * from the rendered frame, restores the popup, flashes a fading overlay, shows the photo, then
 * encodes it as JPEG and writes it to a file. The save button asks PluginManager for permission
 * before saving those bytes. Plugin result events are hooked only while the popup is enabled on
 * iOS or Android, and closing resumes the game and destroys the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using DG.Tweening;

public class SharePopUp : MonoBehaviour
{

    public Image mask;
    public Transform container;
    public RawImage pic;
    public RectTransform photoIn;

    public string albumName = "DefaultAlbum";
    public string emailTitle = "email title";
    public string emailContent = "email content!";
    public string facebookContent = "facebook content";
    public string insContent = "ins content";
    public string saveSuccessContent = "Saved succesfully.";

    /// <summary>
    /// JPEG bytes of the capture; null until the end of Start.
    /// </summary>
    private byte[] m_bytes;
    private string m_tempPath;

    /// <summary>
    /// Screen-pixel rectangle read by Capture; it starts as the whole screen.
    /// </summary>
    private Rect m_rect;

    private GameObject m_camereZone;

    IEnumerator Start()
    {
        Messenger.DispatchEvent(Director.EVENT_PAUSE);
        Messenger.DispatchEvent("event_popup");
        m_rect = new Rect(0, 0, Screen.width, Screen.height);
        m_camereZone = GameObject.FindGameObjectWithTag("CameraZone");
        if (m_camereZone && m_camereZone.activeSelf)
        {
            // Child 0 is the top marker and child 1 the bottom one; either may be the left one.
            Vector3 zoneTop = m_camereZone.transform.GetChild(0).position;
            Vector3 zoneBottom = m_camereZone.transform.GetChild(1).position;

            zoneTop = Camera.main.WorldToScreenPoint(zoneTop);
            zoneBottom = Camera.main.WorldToScreenPoint(zoneBottom);

            // Takes x from the left marker and the width between the two. Example: markers at
            // screen x 900 and 100, y 700 and 200 give x 100, y 200, width 800, height 500.
            m_rect.x = Mathf.Min(zoneTop.x, zoneBottom.x);
            m_rect.y = zoneBottom.y;
            m_rect.width = Mathf.Abs(zoneBottom.x - zoneTop.x);
            // Height is positive only when child 0 projects above child 1 on screen; the texture
            // size in Capture depends on it.
            m_rect.height = zoneTop.y - zoneBottom.y;

        }
        Canvas canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        RectTransform canvasTransform = canvas.GetComponent<RectTransform>();

        // Float division, so a zero-height rectangle gives an infinite ratio rather than an
        // exception.
        pic.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;

        // Scaling the popup to zero keeps it out of the captured frame until it is restored after
        // the capture.
        transform.localScale = Vector3.zero;
        pic.rectTransform.sizeDelta = new Vector2(canvasTransform.sizeDelta.x, canvasTransform.sizeDelta.y);

        float distance = canvas.planeDistance;
        // The old plane distance is kept in distance and put back once the pixels have been read.
        canvas.planeDistance = 10000;

        // DontRequireReceiver lets the message go out even when nothing on the canvas handles it.
        canvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

        // ReadPixels copies whatever has been rendered so far. Waiting for the end of a frame lets
        // the hidden popup and the changed canvas be drawn before the read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Texture2D texture = Capture();
        yield return new WaitForEndOfFrame();
        transform.localScale = Vector3.one;
        canvas.planeDistance = distance;

        canvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);

        // Builds a brief flash: an Image at 0.1 alpha and 2048 square, centred on the canvas.
        // After a 0.25 s delay it fades to zero over 0.75 s and is then destroyed.
        var go = new GameObject("__temp");
        var img = go.AddComponent<Image>();
        var color = img.color;
        color.a = 0.1f;
        img.color = color;
        img.rectTransform.sizeDelta = new Vector2(2048, 2048);
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        img.DOFade(0, 0.75f).SetDelay(0.25f).OnComplete(() =>
        {
            Destroy(go);
        });

        yield return new WaitForSeconds(0.1f);
        pic.texture = texture;
        // Grows the photo frame by the picture's size, so the frame wraps the photo plus its
        // original padding.
        photoIn.sizeDelta += (pic.transform as RectTransform).sizeDelta;
        yield return new WaitForSeconds(0.1f);
        m_bytes = texture.EncodeToJPG(90);
        // Each capture overwrites the same screenshot file.
        m_tempPath = SaveToLocal();
    }

    /// <summary>
    /// Subscriptions are made only on mobile players, matching OnDisable. OnClickClose disables the
    /// component, so handlers are dropped as soon as closing starts.
    /// </summary>
    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;    
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;  
        }
    }

    void OnShareDidSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("分享成功。");
    }

    void OnShareDidFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("保存失败，请检查你的设置。");
    }

    private void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("保存失败，获取照片或视频权限失败。");
    }


    private void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog(saveSuccessContent);
    }

    Texture2D Capture()
    {
        Texture2D texture = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(m_rect, 0, 0, false);
        texture.Apply();
        return texture;
    }

    public void OnClickClose()
    {
        // enabled is cleared below, so a second tap during the close animation does nothing.
        if (!enabled) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1, 0);
        enabled = false;
        container.DOScale(0, 0.5f).SetEase(Ease.InBack);
        // The mask fades out from 0.4 s to 0.65 s, overlapping the end of the 0.5 s container
        // shrink. Only once that fade completes does the game resume and the popup get destroyed.
        mask.DOFade(0, 0.25f).SetDelay(0.4f).OnComplete(() =>
        {
            Messenger.DispatchEvent(Director.EVENT_RESUME);
            Destroy(gameObject);
        });

    }


    public void OnClickDown()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);

        // Assigning with = replaces any earlier permission callback, so only the latest request's
        // handler runs.
        PluginManager.Instance.OnPermissionAction = (value) =>
        {
            if (value)
            {
                // Before the image is encoded there is nothing to save.
                if (m_bytes != null)
                {
                    PluginManager.Instance.sharePlugin.SaveImage(albumName, m_bytes, m_bytes.Length);
                }
            }
            else
            {
                // A refused permission is reported to the player only on Android.
                if (Application.platform == RuntimePlatform.Android)
                {
                    OnImageSaveFailed();
                }
            }
        };

        PluginManager.Instance.RequestPermission();
    }

    public void OnClickFB()
    {
    }

    public void OnClickTwitter()
    {
    }

    public void OnClickEmail()
    {
    }

    public void OnClickIns()
    {
    }

    private string SaveToLocal()
    {
        if (m_bytes == null || m_bytes.Length == 0) return null;

        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the editor, dataPath ends in "/Assets" (six characters), so trimming it leaves
            // the project folder. For example, "/proj/Assets" becomes "/proj/screenshot.png".
            string path = Application.dataPath.Substring(0, Application.dataPath.Length -6) + "/screenshot.png";
            File.WriteAllBytes(path, m_bytes);
            return path;
        }
        else
        {
            string path = Application.persistentDataPath + "/screenshot.png";
            File.WriteAllBytes(path, m_bytes);
            return path;
        }
     
    }

    void OnDestroy()
    {
        // A Texture2D created at runtime stays in memory until destroyed, so the captured one is
        // released here.
        Destroy(pic.texture);
        m_bytes = null;
    }
}
