/*
 * Runs one persistent ad object in a Unity app, covering an AdMob banner, AdMob interstitials and
 * a Chartboost cached interstitial. Start launches a staggered preload coroutine, and
 * PreloadAllAds does the same loads at once; both share the _isPreloaded flag, so only the first
 * caller loads anything. ShowAds and RemoveAd take AdType values as bit flags and show or destroy
 * each type that is asked for. The banner hides itself after loading unless _isNeedBannerShow is
 * set. Interstitials live in a list, and each one is replaced by a fresh load when it closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using ChartboostSDK;

public class AdsManager : MonoBehaviour {
    /// <summary>
    /// Only Awake assigns this. AddComponent in the getter runs Awake at once, so the new component
    /// stores itself here before the getter returns it.
    /// </summary>
    private static AdsManager m_instance;
    public static AdsManager Instance {
        get{
            if (m_instance == null) {
                GameObject go = new GameObject ("[AdsManager]");
                return go.AddComponent<AdsManager> ();
            }
            return m_instance;
        }
    }
    
    void Awake(){
        // A second copy, for example one placed in a scene that loads later, destroys its own
        // GameObject so the first instance stays the only one across scene loads.
        if (m_instance) {
            Destroy (gameObject);
        } else {
            name = "[AdsManager]";
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    
    public AdsLoadingLayer.AdsLoadingStudio studio;
    public InterstitialAdType defaultInterstitialAdType = InterstitialAdType.Admob;
    public bool forKids = false;

    /// <summary>
    /// Read and set by both preload paths, so whichever runs first does the loading and the other
    /// returns without loading again.
    /// </summary>
    private bool _isPreloaded = false;
    
    void Start () {
        StartCoroutine (_PreloadAllAds());
    }

    IEnumerator _PreloadAllAds()
    {
        if (_isPreloaded) {
            yield return null;
            yield break;
        }
        
        _isPreloaded = true;

        // The waits add up, so after Start the Vungle step runs at about 0.2 s, the banner at 2.2
        // s, the AdMob interstitial at 2.7 s and Chartboost at 3.2 s.
        yield return new WaitForSeconds(0.2f);
        PreloadVungleAds();

        yield return new WaitForSeconds(2f);
        PreLoadBannerAds();
        
        yield return new WaitForSeconds(0.5f);
        PreloadAdmobInterintialAds();
        
        yield return new WaitForSeconds(0.5f);        
        PreloadCrosspromAds();
    }
    
    public void PreloadAllAds()
    {
        if (_isPreloaded) {
            return;
        }
        
        _isPreloaded = true;
        
        PreLoadBannerAds(); 
        PreloadAdmobInterintialAds();
        PreloadVungleAds();
        PreloadCrosspromAds();
    }

    public string admobBannerId = string.Empty;
    public string admobInterstitialId = string.Empty;

    /// <summary>
    /// ShowAds sets this and RemoveAd clears it. The OnAdLoaded handler reads it to decide whether
    /// a banner that has just loaded stays visible.
    /// </summary>
    private bool   _isNeedBannerShow;
    private void PreLoadBannerAds()
    {
        // Only one banner exists at a time. Later calls keep the current one until RemoveAd or
        // RemoveAllAds destroys it and sets the field to null.
        if (_bannerView != null) {
            return;
        }
        _bannerView = new BannerView(admobBannerId, AdSize.SmartBanner, AdPosition.Bottom);
        // A loaded banner shows by itself, so it stays hidden until ShowAds asks for it.
        _bannerView.OnAdLoaded += (sender, args) => {
            if (!_isNeedBannerShow) {
                _bannerView.Hide();
            }
        };
        _bannerView.LoadAd(new AdRequest.Builder().Build());
    }

    /// <summary>
    /// The list can hold ads that are still loading, because an ad is added right after LoadAd.
    /// ShowAds shows only one whose IsLoaded reports true.
    /// </summary>
    private List<InterstitialAd> _interstitials = new List<InterstitialAd>();
    private void PreloadAdmobInterintialAds()
    {
        var interstitial = new InterstitialAd(admobInterstitialId);
        // One show per load: a closed ad is dropped and the next one loaded.
        interstitial.OnAdClosed += (sender, args) => {
            interstitial.Destroy();
            // The close handler removes the ad and then loads a new one, so each close keeps the
            // count the same.
            _interstitials.Remove(interstitial);
            PreloadAdmobInterintialAds();
        };
        interstitial.LoadAd(new AdRequest.Builder().Build());
        _interstitials.Add(interstitial);
    }

    private bool _isRewardAdsReady;
    private bool _isVungleIntertitialAdsReady;
    private string[] _vunglePlacementArray;
    enum VungleID {
        Reward = 0,
        Intertitial = 1,
    }
    private void PreloadVungleAds()
    {
    }

    private bool _isCrosspromAdsReady;
    private void PreloadCrosspromAds()
    {
        SetupDelegates();
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    private void SetupDelegates(){
        //Listen to all impression-related events
		Chartboost.didInitialize += cbDidInitialize;
        Chartboost.didFailToLoadInterstitial += cbDidFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += cbDidDismissInterstitial;
        Chartboost.didCloseInterstitial += cbDidCloseInterstitial;
        Chartboost.didClickInterstitial += cbDidClickInterstitial;
        Chartboost.didCacheInterstitial += cbDidCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += cbShouldDisplayInterstitial;
    }

    private void cbDidInitialize(bool status)
    {
        Debug.Log("AdsManager--->" + "CrosspromAds DidInitialize !!! " + status.ToString());
    }
    
    private void cbDidFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
        Debug.Log("AdsManager--->" + "CrosspromAds failed loaded!!! " + error);
    }
    
    private void cbDidDismissInterstitial(CBLocation location) {
        Debug.Log("AdsManager--->" + "CrosspromAds didDismiss: " + location);
    }
    
    private void cbDidCloseInterstitial(CBLocation location) {
        Debug.Log("AdsManager--->" + "CrosspromAds didClose: " + location);
    }
    
    private void cbDidClickInterstitial(CBLocation location) {
        Debug.Log("AdsManager--->" + "CrosspromAds didClick: " + location);
    }

    private void cbDidCacheInterstitial(CBLocation location)
    {
        Debug.Log("AdsManager--->" + "CrosspromAds is ready to play! location: " + location);
        // Set by the cache callback and never cleared in this class.
        _isCrosspromAdsReady = true;
    }
    
    private bool cbShouldDisplayInterstitial(CBLocation location) 
    {
        Debug.Log("AdsManager--->" + "CrosspromAds ShouldDisplay @" + location);
        // Returning true lets Chartboost go ahead and display the interstitial at that location.
        return true;
    }
    
    private void cbDidDisplayInterstitial(CBLocation location) {
        Debug.Log("AdsManager--->" + "CrosspromAds didDisplay: " + location);

    }

    //for interstitial
    public enum InterstitialAdType{
        Admob,
        Vungle,
    }
    
    private bool showInterstitialAsPossible = true;
    public bool ShowInterstitialWithLoading()
    {
        return false;
    }
    
    /// <summary>
    /// Loads what is not loaded yet, shows the asked types and tells whether anything was shown.
    /// </summary>
    public bool ShowAds(AdType type){
        bool shown = false;
        // Each type is tested on its own. For example, Banner | Interstitial passes both tests and
        // runs both blocks, and the method returns true if either one was shown.
        if ((type & AdType.Banner) == AdType.Banner) {
            _isNeedBannerShow = true;
            PreLoadBannerAds();
            // If the banner has already loaded, it shows at once. If it is still loading, the
            // OnAdLoaded handler sees _isNeedBannerShow as true and leaves it visible.
            SetBannerVisible(true);
            shown = true;
        }
        if ((type & AdType.Interstitial) == AdType.Interstitial) {
            // An ad created here has only just started loading. It takes part in the Find below
            // only once IsLoaded reports true, which may be on a later call.
            if (_interstitials.Count == 0) {
                PreloadAdmobInterintialAds();
            }
            var interstitial = _interstitials.Find(ad => ad.IsLoaded());
            if (interstitial != null) {
                interstitial.Show();
                shown = true;
            }
        }
        return shown;
    }
    
    /// <summary>
    /// Clearing _isNeedBannerShow means a banner made later by PreLoadBannerAds hides itself again
    /// when it loads.
    /// </summary>
    public void RemoveAd(AdType type){
        if ((type & AdType.Banner) == AdType.Banner && _bannerView != null) {
            _isNeedBannerShow = false;
            _bannerView.Destroy();
            _bannerView = null;
        }
        // After this the list is empty, so the next ShowAds call for an interstitial starts a new
        // load.
        if ((type & AdType.Interstitial) == AdType.Interstitial) {
            foreach (var interstitial in _interstitials) {
                interstitial.Destroy();
            }
            _interstitials.Clear();
        }
    }
    
    /// <summary>
    /// Unlike RemoveAd, this leaves _isNeedBannerShow as it is, so a banner created later shows on
    /// load if ShowAds had asked for one before.
    /// </summary>
    public void RemoveAllAds(){
        foreach(var interstitial in _interstitials)
        {
            interstitial.Destroy();
        }
        
        if (_bannerView != null) {
            _bannerView.Destroy();
        }
        
        _interstitials.Clear();
        _bannerView = null;
            
    }


    private BannerView _bannerView;
    /// <summary>
    /// Does nothing when no banner exists. A banner still loading is handled by the OnAdLoaded
    /// handler instead.
    /// </summary>
    public void SetBannerVisible(bool visiable){
        if (_bannerView == null) {
            return;
        }
        if (visiable) {
            _bannerView.Show();
        } else {
            _bannerView.Hide();
        }
    }
    
    void OnAdsLoaded(AdType type)
    {
        
    }
    
    void OnAdsLoadFailed(AdType type)
    {

    }
    
    void OnAdsShow (AdType type)
    {
        
    }
    
    void OnAdsClose (AdType type)
    {
        
    }

    void OnAdsReward(string placementID, bool isSkip)
    {
        
    }
}
