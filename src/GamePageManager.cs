using System;
using System.Collections;
using NativePlugins;
using UnityEngine;

/// <summary>
/// Base of the home, map and level pages. Start runs Init, preloads, then takes the loading
/// overlay away and calls OnLoadingRemoved; with no overlay OnLoadingRemoved runs at once.
/// </summary>
public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    public BaseGameUIController baseGameUIController;
    public BaseGameViewController baseGameViewController;

    [HideInInspector]
    public int currentLevelIndex;

    /// <summary>
    /// Full-screen effect.
    /// </summary>
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;

    private string[] m_praiseSounds = { "great", "cool", "wonderful", "welldone", "greatjob" };

    protected virtual void Awake()
    {
        gamePageInstance = this;
        currentLevelIndex = GetLevelIndex();
    }

    IEnumerator Start()
    {
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);

        // Subscribed before Init and the preload, so a load that ends meanwhile is not missed.
        Loading loading = Loading.current;
        bool loadEnd = false;
        if (loading != null)
        {
            loading.OnLoadEnd += (l) => { loadEnd = true; };
        }

        Init();
        StartPreLoad();
        while (!IsPreloaded)
        {
            yield return null;
        }

        if (loading == null)
        {
            OnLoadingRemoved();
            yield break;
        }

        while (!loadEnd)
        {
            yield return null;
        }
        loading.OnRemoved += (l) => { OnLoadingRemoved(); };
        loading.Remove();
    }

    protected virtual void Init()
    {
    }

    /// <summary>
    /// Pages that are not levels stay at 0.
    /// </summary>
    protected virtual int GetLevelIndex()
    {
        return 0;
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }

    /// <summary>
    /// 随机播放夸奖语音
    /// </summary>
    public void PlayRandomSound()
    {
        AudioManager.Instance.PlaySoundEffect("Vo/" + m_praiseSounds[UnityEngine.Random.Range(0, m_praiseSounds.Length)]);
    }

    /// <summary>
    /// Moves the small full-screen particle to pos and plays it, with the shiny sound unless
    /// playSound is false.
    /// </summary>
    public void PlayQuanpingsmallParticleAt(Vector3 pos, bool playSound = true)
    {
        quanpingsmallParticle.transform.position = pos;
        quanpingsmallParticle.Play();
        if (playSound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }

    /// <summary>
    /// Only the full version bought in the store unlocks a locked scene. Otherwise the IAP popup
    /// shows, and onUnlocked runs only after the store confirms the purchase.
    /// </summary>
    protected void ShowSceneLock(string sceneName, Action onUnlocked)
    {
        if (NativeStore.IsPurchased(UnlockManager.full_version))
        {
            onUnlocked();
            return;
        }

        Debug.Log("Scene locked: " + sceneName);
        var popup = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        popup.shopType = IapPopUp.IapShopType.Full_Decora;
        popup.OnPurchased = onUnlocked;
    }
}
