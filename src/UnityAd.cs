using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;


public class UnityAd : MonoBehaviour
{

    public static UnityAd instance;

    string gameId = "ANDROID_GAME_ID";

    public string gameIdAndroid = "ANDROID_GAME_ID", gameIdIOS = "IOS_GAME_ID";

    public void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);


#if UNITY_ANDROID
        gameId = gameIdAndroid;
#elif UNITY_IPHONE
        gameId = gameIdIOS;
#else
        gameId = gameIdAndroid;
#endif

        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId);
        }
    }

    public void ShowAd()
    {
        Debug.Log("ShowAd: "+Advertisement.IsReady());
        if (Advertisement.IsReady())
        {

            if (GameController.SHOWADCOUNT >= 3)
            {
                GameController.SHOWADCOUNT = 0;
                UnityAnalytics.NormalAdInt();
                Advertisement.Show();
            }
           
        }
        else
        {
            if (!Advertisement.isInitialized)
            {
                Advertisement.Initialize(gameId);
            }
        }
    }

    public bool IsRewardedAdAvailable()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            return true;
        }
        else
        {
            if (!Advertisement.isInitialized)
            {
                Advertisement.Initialize(gameId);
            }
        }
        return false;
    }
    public void ShowRewardedAd()
    {
        UnityAnalytics.RewardAdReq();
        const string RewardedPlacementId = "rewardedVideo";
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(RewardedPlacementId, options);
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                UnityAnalytics.RewardAdGain();
                StatsManager.ADDCOINS(100, 1);
                GameController.instance.uiControl.UpdateStatsUI();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
