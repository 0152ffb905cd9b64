// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): an interstitial with an ad unit
// id loads at once and "shows" by printing a line; the events are raised as the plugin would.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdFailedToLoad;
#pragma warning disable CS0067 // never raised: nothing leaves the application here
        public event EventHandler<EventArgs> AdLeftApplication;
#pragma warning restore CS0067
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<EventArgs> AdOpened;

        private readonly string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId ?? "";
        }

        /// <summary>
        /// Here loading finishes at once, raising AdLoaded or AdFailedToLoad inside this call,
        /// unlike the plugin, which loads over the network and raises them later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            UnityEngine.Debug.Log("AdMob: loading interstitial '" + adUnitId + "'");
            if (adUnitId.Length > 0)
            {
                loaded = true;
                AdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                UnityEngine.Debug.Log("AdMob: no ad unit id, interstitial failed to load");
                AdFailedToLoad?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                UnityEngine.Debug.Log("AdMob: no interstitial loaded");
                return;
            }
            UnityEngine.Debug.Log("AdMob: interstitial shown '" + adUnitId + "'");
            loaded = false;
            AdOpened?.Invoke(this, EventArgs.Empty);
            AdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
