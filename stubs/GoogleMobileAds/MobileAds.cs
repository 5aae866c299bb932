// Stand-in for the mobile ad SDK's Api (MobileAds, BannerView, AdSize, AdRequest and the event
// arguments the scripts name). No ad service is reached: each call is written to the log, and a
// banner reports on a later frame that it loaded, as the SDK reports on the main thread.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Ads initialised for " + appId);
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        // The banner on screen once it has loaded, for the host to show.
        public static BannerView Loaded { get; private set; }

        public AdPosition position { get; }

        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable CS0067 // the stand-in's ads never fail
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Banner ad requested for " + adUnitId + " at " + position);
            Loaded = null;
            new GameObject("Banner ad").AddComponent<BannerLoad>().banner = this;
        }

        class BannerLoad : MonoBehaviour
        {
            public BannerView banner;

            void Update()
            {
                Loaded = banner;
                Debug.Log("Banner ad loaded");
                banner.OnAdLoaded?.Invoke(banner, EventArgs.Empty);
                Destroy(gameObject);
            }
        }
    }
}
