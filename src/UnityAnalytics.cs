using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Each method sends one Analytics.CustomEvent. Several share an event name and differ only in one
/// parameter value: "GameOver" by gameover, "Play" and "MultiPlay" by gamemode, "AdShow" by AdType,
/// "Buy100Coin" by BuyCoin. Reports split on these strings, so renaming any of them starts a
/// separate series.
/// </summary>
public static class UnityAnalytics
{
	/// <summary>
	/// Single-device outcomes report win, lose or draw. Networked wins use GameWinPvP, which
	/// reports "winPvP" under the same event.
	/// </summary>
	public static void GameWinEvent()
	{
        string eventvariable = "GameOver";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gameover", "win");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void GameLoseEvent()
    {
        string eventvariable = "GameOver";
        Dictionary<string, object> ageevent = new Dictionary<string, object>();
        ageevent.Add("gameover", "lose");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void GameDrawEvent()
    {
        string eventvariable = "GameOver";

        Dictionary<string, object> ageevent = new Dictionary<string, object>();
        ageevent.Add("gameover", "draw");

        Analytics.CustomEvent(eventvariable, ageevent);

    }

    public static void GameWinPvP()
    {
        string eventvariable = "GameOver";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gameover", "winPvP");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void SinglePlay()
    {
        string eventvariable = "Play";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "single");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void DualPlay()
    {
        string eventvariable = "Play";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "passNplay");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    /// <summary>
    /// The opponent count is sent as an integer, so reports can group single-player runs by
    /// opponent count.
    /// </summary>
    public static void SinglePlayRunning(int opponentCount)
    {
        string eventvariable = "SinglePlayRunning";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("opponents", opponentCount);
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    /// <summary>
    /// This event has no parameters. It only counts how many same-device games get under way.
    /// </summary>
    public static void PassNPlayRunning()
    {
        string eventvariable = "PassNPlayRunning";
        Analytics.CustomEvent(eventvariable);
    }

    public static void Buy100Coin()
    {
        string eventvariable = "Buy100Coin";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("BuyCoin", "Yes");
        Analytics.CustomEvent(eventvariable, ageevent);
    }
    public static void CancelBuy100Coin()
    {
        string eventvariable = "Buy100Coin";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("BuyCoin", "No");
        Analytics.CustomEvent(eventvariable, ageevent);
    }
    /// <summary>
    /// UnityAd.ShowRewardedAd sends this before showing the ad. RewardAdGain is sent only on
    /// ShowResult.Finished, so the gap between the two counts covers skipped and failed ads.
    /// </summary>
    public static void RewardAdReq()
    {
        string eventvariable = "AdShow";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("AdType", "Reward-Req");
        Analytics.CustomEvent(eventvariable, ageevent);
    }
    public static void RewardAdGain()
    {
        string eventvariable = "AdShow";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("AdType", "Reward-Gain");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void NormalAdBanner()
    {
        string eventvariable = "AdShow";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("AdType", "Normal-Ban");
        Analytics.CustomEvent(eventvariable, ageevent);
    }
    /// <summary>
    /// UnityAd.ShowAd sends this only when an interstitial is actually shown, which is every third
    /// call once the counter reaches 3.
    /// </summary>
    public static void NormalAdInt()
    {
        string eventvariable = "AdShow";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("AdType", "Normal-Int");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void UnlockChar(int charNo)
    {
        string eventvariable = "UnlockChar";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("CharNo", charNo);
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void MultiPlay()
    {
        string eventvariable = "Play";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "multiplay");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void MultiPlayRunning(int count)
    {
        string eventvariable = "MultiPlayRunning";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("opponents", count);
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    /// <summary>
    /// Start and End events share the "MultiPlay" name. MTurnManager.PushGameEndAnalytics sends the
    /// End variants, and only on the host.
    /// </summary>
    public static void MultiPlayLANStart()
    {
        string eventvariable = "MultiPlay";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "LAN-Start");
        Analytics.CustomEvent(eventvariable, ageevent);

    }

    public static void MultiPlayManualStart()
    {
        string eventvariable = "MultiPlay";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "Manual-Start");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void MultiPlayInternetStart()
    {
        string eventvariable = "MultiPlay";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "Internet-Start");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void MultiPlayLANEnd()
    {
        string eventvariable = "MultiPlay";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "LAN-End");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void MultiPlayManualEnd()
    {
        string eventvariable = "MultiPlay";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "Manual-End");
        Analytics.CustomEvent(eventvariable, ageevent);
    }

    public static void MultiPlayInternetEnd()
    {
        string eventvariable = "MultiPlay";
        Dictionary<string, object> ageevent = new System.Collections.Generic.Dictionary<string, object>();
        ageevent.Add("gamemode", "Internet-End");
        Analytics.CustomEvent(eventvariable, ageevent);
    }
}
