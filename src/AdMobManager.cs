using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// A banner and one loaded interstitial, neither of them once the player has bought no-ads.
/// </summary>
public class AdMobManager : MonoBehaviour
{
    public GameManager _gameManager;

    public string bannerId;
    public string interstitialId;

    BannerView bannerView;
    InterstitialAd interstitialAd;

    public void Init()
    {
        if (!_gameManager.noAds)
        {
            bannerView = new BannerView(bannerId);
            bannerView.LoadAd();

            interstitialAd = new InterstitialAd(interstitialId);
            interstitialAd.LoadAd();
        }
    }

    /// <summary>
    /// Shows the loaded interstitial and loads the next one.
    /// </summary>
    public void Interstitial()
    {
        if (!_gameManager.noAds)
        {
            if (interstitialAd != null && interstitialAd.IsLoaded())
            {
                interstitialAd.Show();
            }

            interstitialAd = new InterstitialAd(interstitialId);
            interstitialAd.LoadAd();
        }
    }

    public void DestroyBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
    }
}
