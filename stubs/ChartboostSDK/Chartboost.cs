// Stand-in for the Chartboost Unity SDK (namespace ChartboostSDK): interstitials cached without fetching anything.
using System;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string m_name;

        CBLocation(string name) { m_name = name; }

        public override string ToString() => m_name;
    }

    public enum CBImpressionError { Internal, NoAdFound }

    /// <summary>
    /// Unlike the Chartboost SDK, which raises didCacheInterstitial later once an ad has loaded,
    /// this stub runs those handlers inside cacheInterstitial before it returns.
    /// </summary>
    public static class Chartboost
    {
        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;

        /// <summary>Caches at once: nothing is fetched.</summary>
        public static void cacheInterstitial(CBLocation location) => didCacheInterstitial?.Invoke(location);

        internal static void ResetState()
        {
            didInitialize = null;
            didFailToLoadInterstitial = null;
            didDismissInterstitial = null;
            didCloseInterstitial = null;
            didClickInterstitial = null;
            didCacheInterstitial = null;
            shouldDisplayInterstitial = null;
        }
    }
}
