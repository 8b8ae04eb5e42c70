using GoogleMobileAds.Api;

/// <summary>
/// AdMob banner, interstitial and rewarded video. The first use initializes the SDK and loads the
/// interstitial and the rewarded video; the banner is made when it is first shown.
/// </summary>
public static class AdsController
{
    public static bool MULTIAD;

    static string appId = "ANDROID_ADMOB_APP_ID";
    static string bannerId = "ANDROID_BANNER_ID";
    static string interstitialId = "ANDROID_INTERSTITIAL_ID";
    static string rewardedId = "ANDROID_REWARDED_ID";

    static BannerView bannerView;
    static InterstitialAd interstitial;
    static RewardBasedVideoAd rewardBasedVideo;

    static AdsController()
    {
        MobileAds.Initialize(appId);
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        ReqIntAds();
        ReqRwdAds();
    }

    public static void ShowBanAds()
    {
        if (bannerView == null)
        {
            bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);
            bannerView.LoadAd(new AdRequest.Builder().Build());
        }
        bannerView.Show();
    }

    public static void HideBannerAds()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    public static void ReqIntAds()
    {
        // An interstitial shows once, so each request makes a new one.
        interstitial = new InterstitialAd(interstitialId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public static void ShowIntAds()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    public static void ReqRwdAds()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedId);
    }

    public static void ShowRewardAds()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    public static bool IsAdmobRwdVdoAvailable()
    {
        return rewardBasedVideo.IsLoaded();
    }

    // Same reward as UnityAd.HandleShowResult for a finished video.
    static void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        UnityAnalytics.RewardAdGain();
        StatsManager.ADDCOINS(100, 1);
        GameController.instance.uiControl.UpdateStatsUI();
    }
}
