// Stand-in for the Chartboost Unity SDK (ChartboostSDK namespace): an interstitial is cached at once
// and "shown" by printing a line; the events are raised as the SDK would.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public static class CBSettings
    {
        public static bool amazonBuild; // set by the player from its --amazon option

        public static bool isAmazon()
        {
            return amazonBuild;
        }
    }

    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CBImpressionError
    {
        Internal,
        InternetUnavailable,
        NoAdFound,
        NetworkFailure
    }

    public static class Chartboost
    {
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;

        private static HashSet<CBLocation> cached = new HashSet<CBLocation>();

        /// <summary>
        /// Caches at once and raises didCacheInterstitial before returning, while the Chartboost
        /// SDK loads the ad over the network and reports later.
        /// </summary>
        public static void cacheInterstitial(CBLocation location)
        {
            UnityEngine.Debug.Log("Chartboost: caching interstitial at " + location);
            cached.Add(location);
            didCacheInterstitial?.Invoke(location);
        }

        /// <summary>
        /// Nothing is displayed: a cached ad raises didCloseInterstitial at once, where the SDK
        /// raises it only after the user closes the ad.
        /// </summary>
        public static void showInterstitial(CBLocation location)
        {
            if (cached.Remove(location))
            {
                UnityEngine.Debug.Log("Chartboost: interstitial shown at " + location);
                didCloseInterstitial?.Invoke(location);
            }
            else
            {
                UnityEngine.Debug.Log("Chartboost: no interstitial cached at " + location);
                didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
            }
        }
    }
}
