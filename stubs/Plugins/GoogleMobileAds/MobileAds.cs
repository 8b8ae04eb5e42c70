// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): banner, interstitial and rewarded
// video ads that load at once and log what a real ad would show; ADMOB_NOFILL=1 makes every load fail.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Initialize only logs here, and loads work without it; the real call starts the Mobile
        /// Ads SDK before ads can load.
        /// </summary>
        public static void Initialize(string appId)
        {
            Debug.Log("AdMob: initialized with app id " + appId);
        }

        // Whether a load finds an ad (no inventory when ADMOB_NOFILL is 1).
        internal static bool Fill(string adUnitId)
        {
            bool fill = Environment.GetEnvironmentVariable("ADMOB_NOFILL") != "1";
            Debug.Log("AdMob: " + adUnitId + (fill ? " loaded" : " failed to load (no fill)"));
            return fill;
        }
    }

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

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        string adUnitId;
        AdPosition position;
        bool loaded;

        /// <summary>
        /// The ad size is ignored here; the real plugin uses it to size the banner.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = MobileAds.Fill(adUnitId);
        }

        public void Show()
        {
            Debug.Log(loaded ? "AdMob: banner " + adUnitId + " shown at the " + position + " (a real ad would show a banner there)" : "AdMob: no banner to show");
        }

        public void Hide()
        {
            Debug.Log("AdMob: banner " + adUnitId + " hidden");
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

        public void LoadAd(AdRequest request)
        {
            loaded = MobileAds.Fill(adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Debug.Log("AdMob: interstitial " + adUnitId + " shown (a real ad would cover the screen until closed)");
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        string adUnitId;
        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = MobileAds.Fill(adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The video is taken as watched to the end, so the reward is reported at once.
        public void Show()
        {
            Debug.Log("AdMob: rewarded video " + adUnitId + " played to the end (a real ad would play a video)");
            loaded = false;
            if (OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward());
            }
        }
    }
}
