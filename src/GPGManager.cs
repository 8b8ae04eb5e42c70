/*
 * Wraps Google Play Games sign-in, leaderboard reporting and fetching, and achievement reporting
 * behind one persistent instance. Awake keeps the first instance, activates the Play Games
 * platform and signs in when no user is authenticated. A successful sign-in, or a user who is
 * already authenticated, calls GameController.SyncWithGP, which runs SyncXPLB and SyncTrophyLB.
 * Those load the player's own entry on each leaderboard into maxXP or maxTrophy and call back into
 * GameController, which reports the scores through ReportScore. A score whose report fails is
 * added to OFFLINEXP or OFFLINETROPHY in PlayerPrefs, and the counter is cleared after the next
 * successful report to that leaderboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms.GameCenter;

public class GPGManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys its own GameObject, so GameController
    /// always reaches the surviving object here.
    /// </summary>
    public static GPGManager instance = null;

    //score fetched from leaderboard
    public static int maxXP;
    public static int maxTrophy;
    public static string GAMERID;

    //score HIGHEST at OFFLINE
    public static int OFFLINEXP;
    public static int OFFLINETROPHY;

    /// <summary>
    /// Set only inside the Login callback: 0 when no ID was stored before, 1 when the signed-in ID
    /// matches the stored one, 2 when it differs, -1 when sign-in fails. It keeps its default of 0
    /// if Login never completes.
    /// </summary>
    public static int LOGININFO; //0: not logged in, 1: logged in same player, 2: logged in diff player

    //ID of leaderboards
    public string XPLeaderboardID;
    /// <summary>
    /// UpdateOfflineScore compares each reported ID against these two fields; an ID matching
    /// neither leaves both offline counters unchanged.
    /// </summary>
    public string TrophyLeaderboardID;

    //Delegate of icon loading
    static Action<bool> OnXPIconUpdatedCallback;
    static Action<bool> OnTrophyIconUpdatedCallback;
    static Action<bool> OnPlayerImageDataUpdatedCallback;

    //Delegate for scores
    static Action<LeaderboardScoreData> OnLBXPScoreFetchedCallback;
    static Action<LeaderboardScoreData> OnLBTrophyScoreFetchedCallback;

    //all achievements available for Gamer
    public Dictionary<string, string> achievements = new Dictionary<string, string>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Returning right after Destroy keeps the duplicate from signing in or syncing a
            // second time.
            GameObject.Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);

        // When a user is already signed in, platform setup and Login are skipped and syncing
        // starts at once, so LOGININFO and GAMERID keep their current values. This path needs
        // GameController.instance to be set already.
        if (!Social.localUser.authenticated)
        {
            GPGInitialize();
            Login();
        }
        else
        {
            GameController.instance.SyncWithGP();
        }
        InitializeAchievementVals();
    }

    private void IOSInitialize()
    {

    }

    private void InitializeAchievementVals()
    {
        // Dictionary.Add throws on a duplicate key, so clearing first lets this method run again
        // without failing.
        achievements.Clear();
        achievements.Add("Appetizer", "ACHIEVEMENT_APPETIZER_ID");
        achievements.Add("Tri Smasher", "ACHIEVEMENT_TRI_SMASHER_ID");
        achievements.Add("Half Century", "ACHIEVEMENT_HALF_CENTURY_ID");
        achievements.Add("Century", "ACHIEVEMENT_CENTURY_ID");
        achievements.Add("Half Kilo", "ACHIEVEMENT_HALF_KILO_ID");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GPGInitialize()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate makes Play Games the Social platform, so the later Social.localUser,
        // Social.ReportScore and Social.ReportProgress calls go through it.
        PlayGamesPlatform.Activate();
    }

    public void Login()
    {
        // On non-mobile platforms nothing happens: LOGININFO stays at its current value and no
        // sync starts.
        if (Application.isMobilePlatform)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    print("loggedIn");
                    // Traced cases: nothing stored and user X signs in gives LOGININFO 0 and
                    // stores X; X stored and X signs in gives 1; Y stored and X signs in gives 2
                    // and overwrites the stored ID with X.
                    string PREVID = PlayerPrefs.GetString("GAMERID", string.Empty);

                    if (PREVID != Social.localUser.id)
                    {
                        if (PREVID == string.Empty)
                        {
                            LOGININFO = 0;
                            GAMERID = Social.localUser.id;
                            PlayerPrefs.SetString("GAMERID", GAMERID);
                        }
                        else
                        {
                            LOGININFO = 2;
                            GAMERID = Social.localUser.id;
                            PlayerPrefs.SetString("GAMERID", GAMERID);
                        }
                    }
                    else
                    {
                        LOGININFO = 1;
                        GAMERID = PREVID;
                    }

                    // Sync runs after every successful sign-in, whichever of the three cases
                    // applied.
                    GameController.instance.SyncWithGP();
                }
                else
                {
                    LOGININFO = -1;
                    print("failedToLogin");
                }
            });

        }
    }

    /// <summary>
    /// totalScore is the value sent to the leaderboard; curScore is only used when the report
    /// fails, and is then added to that leaderboard's offline counter. Off mobile, nothing is sent
    /// and the counters stay as they are.
    /// </summary>
    public void ReportScore(int totalScore, string leaderboardID, int curScore)
    {
        if (Application.isMobilePlatform)
        {
            Social.ReportScore(totalScore, leaderboardID, (bool success) =>
                {
                    if (success)
                    {
                        MonoBehaviour.print("score reported");
                        UpdateOfflineScore(leaderboardID, -1);
                    }
                    else
                    {
                        MonoBehaviour.print("failed report score");
                        UpdateOfflineScore(leaderboardID, curScore);
                    }
                });
        }
    }

    /// <summary>
    /// A negative curScore means reset. Example: OFFLINEXP stored as 30; a failed report with
    /// curScore 20 saves 50, and a later successful report saves 0.
    /// </summary>
    private void UpdateOfflineScore(string leaderboardID, int curScore)
    {
        if (leaderboardID == XPLeaderboardID)
        {
            if (curScore < 0)
            {
                OFFLINEXP = 0;
                PlayerPrefs.SetInt("OFFLINEXP", 0);
            }
            else
            {
                // The saved value is read back from PlayerPrefs, with GetInt returning 0 when the
                // key is missing, so the running total carries over between sessions.
                OFFLINEXP = PlayerPrefs.GetInt("OFFLINEXP") + curScore;
                PlayerPrefs.SetInt("OFFLINEXP", OFFLINEXP);
            }
        }
        else if (leaderboardID == TrophyLeaderboardID)
        {
            if (curScore < 0)
            {
                OFFLINETROPHY = 0;
                PlayerPrefs.SetInt("OFFLINETROPHY", 0);
            }
            else
            {
                OFFLINETROPHY = PlayerPrefs.GetInt("OFFLINETROPHY") + curScore;
                PlayerPrefs.SetInt("OFFLINETROPHY", OFFLINETROPHY);
            }
        }
    }

    /// <summary>
    /// The percentage goes to Social.ReportProgress as is; the result is only logged.
    /// </summary>
    public void ProgressAchievement(string id, float percentage)
    {
        Social.ReportProgress(id, percentage, (bool success) =>
        {
            if (success)
            {
                MonoBehaviour.print("achievement progressed");
            }
            else
            {
                MonoBehaviour.print("achievement progress failed");
            }
        });
    }

    public void IncrementAchievement(string id, int amount)
    {
        // Adds the given number of steps to an incremental achievement through the Play Games API;
        // success or failure is only logged.
        PlayGamesPlatform.Instance.IncrementAchievement(id, amount, (bool success) =>
        {
            if (success)
            {
                MonoBehaviour.print("achievement incremented");
            }
            else
            {
                MonoBehaviour.print("achievement incremente failed");
            }
        });
    }

    public void ShowLeaderBoard(string id)
    {
        MonoBehaviour.print("Show Leaderboard");
        PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
    }

    public void ShowAchievements()
    {
        MonoBehaviour.print("Show Achievements");
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void SyncXPLB()
    {
        // PlayerCentered with a row count of 1 loads the entry around the signed-in player, and
        // the all-time public board is used.
        PlayGamesPlatform.Instance.LoadScores(XPLeaderboardID, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data =>
        {
            Debug.Log(data.Valid);
            Debug.Log(data.Id);
            Debug.Log(data.PlayerScore);
            // Invalid data (a failed load, or no entry yet) carries no PlayerScore.
            Debug.Log(data.PlayerScore?.userID);
            Debug.Log(data.PlayerScore?.formattedValue);
            // When the data is not valid, maxXP keeps its old value and GameController is not
            // called back, so local XP is not reconciled this time.
            if(data.Valid)
            {
                // The leaderboard value is a long; casting it to int wraps any value outside the
                // int range.
                maxXP = (int)data.PlayerScore.value;
                GameController.instance.GPXPFetched();
            }
        });
    }

    private void GetGameCenterXP(IScore[] scores)
    {
    }

    public void SyncTrophyLB()
    {
        // Mirrors SyncXPLB for the trophy board, storing into maxTrophy and calling
        // GPTrophyFetched.
        PlayGamesPlatform.Instance.LoadScores(TrophyLeaderboardID, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data =>
        {
            Debug.Log(data.Valid);
            Debug.Log(data.Id);
            Debug.Log(data.PlayerScore);
            Debug.Log(data.PlayerScore?.userID);
            Debug.Log(data.PlayerScore?.formattedValue);
            if(data.Valid)
            {
                maxTrophy = (int)data.PlayerScore.value;
                GameController.instance.GPTrophyFetched();
            }
        });
    }

    private void GetGameCenterTrophy(IScore[] scores)
    {
    }

    //PUBLIC STUF

    public string GetUserName()
    {
        // Returns an empty string whenever no user is signed in.
        if (Social.localUser.authenticated)
        {
            return Social.localUser.userName;
        }
        return string.Empty;
    }

    public static bool IsSameUser()
    {
        // Compares the ID cached by Login with the ID of the user signed in now.
        if (GAMERID == Social.localUser.id)
        {
            return true;
        }
        return false;
    }

}
