using System;
using NativePlugins;
using UnityEngine;

/// <summary>
/// Hands work to the phone's native side: alerts, the photo permission, saving to the album and
/// quitting. Ads count as removed only when the store says no_ads or full_version is bought.
/// </summary>
public class PluginManager
{
    /// <summary>
    /// 原生提示框
    /// </summary>
    public class InternalSDK
    {
        public void popAlertDialog(string message)
        {
            NativeDialog.Alert(message);
        }
    }

    /// <summary>
    /// Saves to the photo album, then raises OnImageSaveSuccessed or OnImageSaveFailed.
    /// </summary>
    public class SharePlugin
    {
        public void SaveImage(string albumName, byte[] data, int length)
        {
            Instance.OnImageSaved(NativeAlbum.Save(albumName, data, length));
        }
    }

    private static PluginManager m_instance;
    public static PluginManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PluginManager();
            }
            return m_instance;
        }
    }

    public event Action OnImageSaveFailed;
    public event Action OnImageSaveSuccessed;
    public event Action OnShareDidFailed;
    public event Action OnShareDidSuccessed;

    public InternalSDK internalSDk = new InternalSDK();
    public SharePlugin sharePlugin = new SharePlugin();

    /// <summary>
    /// Gets the answer of RequestPermission; setting it replaces the earlier handler.
    /// </summary>
    public Action<bool> OnPermissionAction;

    public bool IsAdRemovedByIAP
    {
        get { return NativeStore.IsPurchased(UnlockManager.no_ads) || NativeStore.IsPurchased(UnlockManager.full_version); }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void RequestPermission()
    {
        NativePermission.Request((granted) =>
        {
            if (OnPermissionAction != null)
            {
                OnPermissionAction(granted);
            }
        });
    }

    private void OnImageSaved(bool saved)
    {
        Action handler = saved ? OnImageSaveSuccessed : OnImageSaveFailed;
        if (handler != null)
        {
            handler();
        }
    }
}
