// Stand-in for the Google Mobile Ads Unity plugin 3.x (namespace GoogleMobileAds.Api): a plain ad service that fetches nothing.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    /// <summary>Test hook: what the ads did, and the one way a rewarded video becomes available.</summary>
    public static class AdService
    {
        /// <summary>"banner load", "banner show", "banner hide", "banner destroy", "interstitial load",
        /// "interstitial show", "interstitial destroy", "rewarded show", in the order they happened.</summary>
        public static List<string> Log { get; } = new List<string>();

        internal static int availableVideos;

        /// <summary>Makes one rewarded video available: a pending or the next RewardBasedVideoAd.LoadAd gets it.</summary>
        public static void MakeRewardedVideoAvailable()
        {
            availableVideos++;
            RewardBasedVideoAd.Instance.TryFill();
        }

        internal static void ResetState()
        {
            Log.Clear();
            availableVideos = 0;
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public Builder() { }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize() { }
    }

    public enum AdPosition { Bottom }

    public class Reward : EventArgs
    {
    }

    /// <summary>A banner: LoadAd loads and shows it at once (nothing fetched); Show/Hide/Destroy as told.</summary>
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;

        private bool destroyed;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            if (destroyed) return;
            AdService.Log.Add("banner load");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (destroyed) return;
            AdService.Log.Add("banner show");
        }

        public void Hide()
        {
            if (destroyed) return;
            AdService.Log.Add("banner hide");
        }

        public void Destroy()
        {
            if (destroyed) return;
            AdService.Log.Add("banner destroy");
            destroyed = true;
        }
    }

    /// <summary>An interstitial: LoadAd loads it at once; Show opens it and the user closes it straight away; one show per load.</summary>
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;

        private bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            if (destroyed) return;
            AdService.Log.Add("interstitial load");
            loaded = true;
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded()) return;
            loaded = false;
            AdService.Log.Add("interstitial show");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            if (destroyed) return;
            AdService.Log.Add("interstitial destroy");
            destroyed = true;
            loaded = false;
        }
    }

    /// <summary>The rewarded video: no video is available unless a test makes one (AdService.MakeRewardedVideoAvailable).
    /// LoadAd waits for one; Show plays it and raises OnAdRewarded.</summary>
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        private bool requested, loaded;

        internal RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (loaded) return;
            requested = true;
            TryFill();
        }

        internal void TryFill()
        {
            if (!requested || loaded || AdService.availableVideos <= 0) return;
            AdService.availableVideos--;
            requested = false;
            loaded = true;
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdService.Log.Add("rewarded show");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
