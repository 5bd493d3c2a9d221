using System;
using GoogleMobileAds.Api;
using NativePlugins;
using UnityEngine;

/// <summary>
/// Store popup. Buy asks the store, and only a purchase the store confirms unlocks (and runs
/// OnPurchased). With SetVideoUnlockCallback its video button also unlocks one id through a
/// rewarded video.
/// </summary>
public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        Full_Decora,
        All_Content,
        No_Ads,
    }

    /// <summary>
    /// Set while a store popup is open.
    /// </summary>
    public static IapPopUp Instance;

    public IapShopType shopType = IapShopType.Full_Decora;

    /// <summary>
    /// Hidden unless SetVideoUnlockCallback gives it something to unlock.
    /// </summary>
    public GameObject btnVideo;

    public string videoAdUnitId = string.Empty;

    public Action OnPurchased;

    private Action m_onVideoUnlocked;

    void Awake()
    {
        Instance = this;
    }

    public void SetVideoUnlockCallback(string id, Action onUnlocked)
    {
        m_onVideoUnlocked = onUnlocked;
        btnVideo.SetActive(true);
        RewardBasedVideoAd.Instance.OnAdRewarded += OnVideoRewarded;
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), videoAdUnitId);
    }

    public void OnClickVideo()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("No video is available now. Please try again later.");
        }
    }

    /// <summary>
    /// Saves the id and runs the unlock callback, then closes.
    /// </summary>
    void OnVideoRewarded(object sender, Reward reward)
    {
        RewardBasedVideoAd.Instance.OnAdRewarded -= OnVideoRewarded;
        m_onVideoUnlocked();
        Close();
    }

    public void OnClickBuy()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        NativeStore.Purchase(GetProductId(), (bought) =>
        {
            if (!bought)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Purchase failed.");
                return;
            }
            UnlockManager.instance.GetUnlockAllContent();
            if (OnPurchased != null)
            {
                OnPurchased();
            }
            Close();
        });
    }

    string GetProductId()
    {
        switch (shopType)
        {
            case IapShopType.All_Content:
                return UnlockManager.all_content;
            case IapShopType.No_Ads:
                return UnlockManager.no_ads;
            default:
                return UnlockManager.full_version;
        }
    }

    protected override void OnDestroy()
    {
        RewardBasedVideoAd.Instance.OnAdRewarded -= OnVideoRewarded;
        if (Instance == this)
        {
            Instance = null;
        }
        base.OnDestroy();
    }
}
