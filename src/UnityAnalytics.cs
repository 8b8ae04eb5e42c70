/*
 * Static helpers that each send one Unity Analytics custom event with a fixed name. Most of them
 * build a new dictionary holding a single key and value. Several helpers share an event name and
 * differ only in that value, so one event such as "GameOver" or "AdShow" can be split into cases
 * in reports.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class UnityAnalytics
{
	/// <summary>
	/// Shares its event name with the lose, draw and PvP helpers; only the "gameover" value tells
	/// them apart.
	/// </summary>
	public static void GameWinEvent()
	{
        string eventName = "GameOver";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gameover", "win");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void GameLoseEvent()
    {
        string eventName = "GameOver";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gameover", "lose");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void GameDrawEvent()
    {
        string eventName = "GameOver";

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gameover", "draw");

        Analytics.CustomEvent(eventName, eventData);

    }

    public static void GameWinPvP()
    {
        string eventName = "GameOver";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gameover", "winPvP");
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// The "Play" event is shared by the single, passNplay and multiplay helpers, which differ in
    /// the "gamemode" key.
    /// </summary>
    public static void SinglePlay()
    {
        string eventName = "Play";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "single");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void DualPlay()
    {
        string eventName = "Play";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "passNplay");
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// The count is sent as an integer under "opponents", not as text.
    /// </summary>
    public static void SinglePlayRunning(int opponentCount)
    {
        string eventName = "SinglePlayRunning";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("opponents", opponentCount);
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// The only helper that sends an event with no data dictionary.
    /// </summary>
    public static void PassNPlayRunning()
    {
        string eventName = "PassNPlayRunning";
        Analytics.CustomEvent(eventName);
    }

    /// <summary>
    /// Confirming and cancelling a purchase share the "Buy100Coin" event and differ only in the
    /// "BuyCoin" value, Yes or No.
    /// </summary>
    public static void Buy100Coin()
    {
        string eventName = "Buy100Coin";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("BuyCoin", "Yes");
        Analytics.CustomEvent(eventName, eventData);
    }
    public static void CancelBuy100Coin()
    {
        string eventName = "Buy100Coin";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("BuyCoin", "No");
        Analytics.CustomEvent(eventName, eventData);
    }
    /// <summary>
    /// Requests and gains are logged separately. UnityAd logs the request before showing the
    /// rewarded placement, and logs the gain only when the ad finishes, so the two counts can be
    /// compared.
    /// </summary>
    public static void RewardAdReq()
    {
        string eventName = "AdShow";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("AdType", "Reward-Req");
        Analytics.CustomEvent(eventName, eventData);
    }
    public static void RewardAdGain()
    {
        string eventName = "AdShow";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("AdType", "Reward-Gain");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void NormalAdBanner()
    {
        string eventName = "AdShow";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("AdType", "Normal-Ban");
        Analytics.CustomEvent(eventName, eventData);
    }
    /// <summary>
    /// UnityAd sends this just before showing an ad, once its counter has reached 3, and then
    /// resets the counter to 0.
    /// </summary>
    public static void NormalAdInt()
    {
        string eventName = "AdShow";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("AdType", "Normal-Int");
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// The character number is sent as an integer under "CharNo".
    /// </summary>
    public static void UnlockChar(int charNo)
    {
        string eventName = "UnlockChar";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("CharNo", charNo);
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void MultiPlay()
    {
        string eventName = "Play";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "multiplay");
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// Uses the same "opponents" key as SinglePlayRunning, but under a separate event name.
    /// </summary>
    public static void MultiPlayRunning(int count)
    {
        string eventName = "MultiPlayRunning";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("opponents", count);
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// The three Start helpers and the three End helpers all share the "MultiPlay" event. The End
    /// helpers are sent from MTurnManager.PushGameEndAnalytics, which chooses one by game mode.
    /// </summary>
    public static void MultiPlayLANStart()
    {
        string eventName = "MultiPlay";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "LAN-Start");
        Analytics.CustomEvent(eventName, eventData);

    }

    public static void MultiPlayManualStart()
    {
        string eventName = "MultiPlay";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "Manual-Start");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void MultiPlayInternetStart()
    {
        string eventName = "MultiPlay";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "Internet-Start");
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// Sent only from the LAN branch of that game-mode switch.
    /// </summary>
    public static void MultiPlayLANEnd()
    {
        string eventName = "MultiPlay";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "LAN-End");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void MultiPlayManualEnd()
    {
        string eventName = "MultiPlay";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "Manual-End");
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void MultiPlayInternetEnd()
    {
        string eventName = "MultiPlay";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("gamemode", "Internet-End");
        Analytics.CustomEvent(eventName, eventData);
    }
}
