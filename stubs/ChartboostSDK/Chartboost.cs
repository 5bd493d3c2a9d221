// Stand-in for the Chartboost Unity SDK (namespace ChartboostSDK): interstitials cached and shown without fetching anything.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

        private readonly string name;

        private CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    public enum CBImpressionError
    {
        Internal = 0,
        InternetUnavailable,
        TooManyConnections,
        WrongOrientation,
        FirstSessionInterstitialsDisabled,
        NetworkFailure,
        NoAdFound,
        SessionNotStarted,
        ImpressionAlreadyVisible,
        NoHostActivity,
        UserCancellation,
        InvalidLocation,
    }

    /// <summary>cacheInterstitial caches at once (didCacheInterstitial); showInterstitial of a cached one asks
    /// shouldDisplayInterstitial, then raises didDisplay, didClose, didDismiss; of an uncached one, didFailToLoad (NoAdFound).</summary>
    public static class Chartboost
    {
#pragma warning disable CS0414   // never raised here: nothing initializes the SDK and nobody clicks
        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
#pragma warning restore CS0414
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;

        private static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static void cacheInterstitial(CBLocation location)
        {
            if (location == null) throw new ArgumentNullException(nameof(location));
            cached.Add(location);
            didCacheInterstitial?.Invoke(location);
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return location != null && cached.Contains(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            if (location == null) throw new ArgumentNullException(nameof(location));
            if (!cached.Contains(location))
            {
                didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                return;
            }
            Func<CBLocation, bool> should = shouldDisplayInterstitial;
            if (should != null)
                foreach (Func<CBLocation, bool> handler in should.GetInvocationList())
                    if (!handler(location)) return;   // any handler may veto; the ad stays cached
            cached.Remove(location);
            didDisplayInterstitial?.Invoke(location);
            didCloseInterstitial?.Invoke(location);
            didDismissInterstitial?.Invoke(location);
        }

        internal static void ResetState()
        {
            didInitialize = null;
            didFailToLoadInterstitial = null;
            didDismissInterstitial = null;
            didCloseInterstitial = null;
            didClickInterstitial = null;
            didCacheInterstitial = null;
            didDisplayInterstitial = null;
            shouldDisplayInterstitial = null;
            cached.Clear();
        }
    }
}
