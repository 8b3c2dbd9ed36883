// Stand-in for the mobile ads SDK (GoogleMobileAds.Api): reports a banner or an interstitial shown.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        string adUnitId;

        public BannerView(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd()
        {
            Engine.Report("ad: banner " + adUnitId + " shown");
        }

        public void Destroy()
        {
            Engine.Report("ad: banner " + adUnitId + " removed");
        }
    }

    public class InterstitialAd
    {
        string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd()
        {
            // Loads at once here; the SDK loads over the network, and IsLoaded stays false until
            // it has.
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            loaded = false;
            Engine.Report("ad: interstitial " + adUnitId + " shown");
        }
    }
}
