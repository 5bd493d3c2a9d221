/*
 * Shows a popup that pauses the game, shows a background sprite preloaded from bgUrl and plays the
 * sound track for as long as it is open. Start adds the background to the base preload list, and
 * OnStart applies the loaded sprite. Close stops the music, and OnClickClose animates the popup
 * out, resumes the game and destroys the popup. The download button runs a coroutine that captures
 * the background, flashes the screen and writes a JPEG copy to disk. It then asks the plugin for
 * permission before saving to the photo library. On iOS and Android only, plugin callbacks report
 * each result in an alert dialog.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MenuPopup : BasePopUp
{
    public GameObject bg;
    [HideInInspector]
    /// <summary>
    /// 背景图
    /// </summary>
    public string bgUrl;

    [HideInInspector]
    public string sound;

    public ScreenCaptureRect screenCaptureRect;

    public UnityEngine.Events.UnityEvent OnClickDownloadEvent;

    /// <summary>
    /// JPEG bytes of the capture, kept from ScreenShot until the permission callback saves them.
    /// </summary>
    private byte[] m_bytes;

    private string m_tempPath;

    private Rect m_rect;

    private GameObject m_camereZone;

    /// <summary>
    /// Unity runs this as the Start coroutine after ShowMenu has set bgUrl, so the background joins
    /// the preload list before the base preload begins. The pause event holds the game until
    /// OnClickClose sends the resume event.
    /// </summary>
    protected override IEnumerator Start()
    {
        List<BasePageManager.Asset> preLoad = new List<BasePageManager.Asset>(preLoadTextures);
        preLoad.Add(new BasePageManager.Asset { path = bgUrl, folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Sprite });
        preLoadTextures = preLoad.ToArray();

        Messenger.DispatchEvent("event_popup");
        Messenger.DispatchEvent(Director.EVENT_PAUSE);

        return base.Start();
    }

    protected override void OnStart()
    {
        // The key is missing when preloading failed, and then bg keeps the sprite it already had.
        if (loadedSprite.ContainsKey(bgUrl))
        {
            bg.GetComponent<SpriteRenderer>().sprite = loadedSprite[bgUrl];
        }
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlayMusic(sound);
    }


    /// <summary>
    /// bgUrl is assigned after Show returns. This is in time because Unity calls Start later,
    /// before the popup's first update.
    /// </summary>
    public static MenuPopup ShowMenu(string bgurl)
    {
        MenuPopup menuPopup = Show<MenuPopup>("MenuPopup");
        menuPopup.bgUrl = bgurl;
        return menuPopup;
    }

    public override void Close()
    {
        // Cancels any pending Invoke of Close, so a scheduled close cannot run again after this
        // one.
        CancelInvoke("Close");
        base.Close();
        AudioManager.Instance.StopMusicByPath(sound);
    }

    private void OnEnable()
    {
        // Limited to iOS and Android, matching OnDisable, so no handler stays attached to the
        // PluginManager singleton after the popup is disabled.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        }
    }

    private void OnDisable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
        }
    }

    private void OnShareDidSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
    }

    private void OnShareDidFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
    }

    private void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }

    private void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }

    private Texture2D Capture()
    {
        // Copies m_rect from the active render target into a texture of the same size. ReadPixels
        // needs m_rect set and the frame rendered first.
        Texture2D tex = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
        tex.ReadPixels(m_rect, 0, 0, false);
        tex.Apply();

        return tex;
    }

    public void OnClickClose()
    {
        if (enabled == false)
            return;

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");

        enabled = false;
        // The container shrinks over 0.5s while the mask fades from 0.4s to 0.65s. Resuming and
        // destroying wait for the fade to finish.
        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.25f).SetDelay(0.4f).OnComplete(() =>
        {
            Messenger.DispatchEvent(Director.EVENT_RESUME);
            Destroy(gameObject);
        });
    }



    /// <summary>
    /// The waits spread capture, flash, encoding, the disk write and the permission request over
    /// several frames.
    /// </summary>
    IEnumerator ScreenShot()
    {
        m_rect = new Rect(0f, 0f, Screen.width, Screen.height);


        screenCaptureRect.ClearAllCaptureTarget();
        // Clearing first leaves bg as the only capture target, even when ScreenShot runs more than
        // once.
        screenCaptureRect.AddCaptureTarget(bg.transform);

        Texture2D tex = screenCaptureRect.Capture();

        yield return new WaitForEndOfFrame();

        transform.localScale = Vector3.one;

        // A temporary white 2048x2048 Image centred under the object tagged Canvas acts as a
        // flash. It fades out over 0.75s after 0.25s, then destroys itself.
        var go = new GameObject("__temp");
        var img = go.AddComponent<Image>();
        img.rectTransform.sizeDelta = new Vector2(2048, 2048);
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        img.DOFade(0f, 0.75f).SetDelay(0.25f).OnComplete(() =>
        {
            Destroy(go);
        });


        yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.1f);
        m_bytes = tex.EncodeToJPG(90);
        Destroy(tex);
        m_tempPath = SaveToLocal();
        yield return new WaitForSeconds(0.1f);

        // The callback is set before RequestPermission so the answer is handled. A grant saves
        // m_bytes, and a denial reports a save failure.
        PluginManager.Instance.OnPermissionAction = (value) =>
        {
            Debug.Log("=====> OnPermissionAction");
            if (value)
            {
                PluginManager.Instance.sharePlugin.SaveImage("Ice Lolly Shop", m_bytes, m_bytes.Length);
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    OnImageSaveFailed();
                }
                else
                {
                    OnImageSaveFailed();
                }
            }
        };

        PluginManager.Instance.RequestPermission();
        Debug.Log("=====> RequestPermission");
    }

    public void OnClickDown()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_camera");

        OnClickDownloadEvent.Invoke();

        StartCoroutine(ScreenShot());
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

    private string SaveToLocal()
    {
        if (m_bytes == null || m_bytes.Length == 0)
            return null;

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            // In the editor, cutting the last six characters (the Assets folder name) from
            // dataPath puts the file in the project folder. Every call overwrites the same file.
            var path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.png";
            File.WriteAllBytes(path, m_bytes);
            return path;
        }
        else
        {
            var path = Application.persistentDataPath + "/screenshot.png";
            File.WriteAllBytes(path, m_bytes);
            return path;
        }
    }

    protected override void OnDestroy()
    {
        m_bytes = null;
        base.OnDestroy();
    }
}
