/*
 * Persistent controller for match flow, scene setup and player stats. Awake keeps one instance,
 * loads stats and subscribes to sceneLoaded, so InitializeScene runs after each scene load.
 * InitializeScene chooses a branch by scene name, spawns the pens, re-enables the turn and input
 * scripts, and computes the obstacle-prompt panel positions. The match-end methods update
 * StatsManager, show a result panel, count ad triggers and schedule a GIF save; Pause and Resume
 * toggle time scale and the input script for the current mode. GPXPFetched and GPTrophyFetched
 * reconcile local XP and trophies with the values GPGManager fetched, then report them back. Stats
 * are saved on disable, on pause and on quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The aliases share values: SINGLEPLAYER, SINGLENORMAL and NORMAL equal SINGLE, and PASSNPLAY
/// equals DOUBLE, so any comparison treats them as the same mode.
/// </summary>
public enum GAMEMODES { SINGLE, DOUBLE, MULTIINTERNET, MULTILAN, MULTIMANUAL, SINGLEPLAYER = SINGLE, SINGLENORMAL = SINGLE, NORMAL = SINGLE, PASSNPLAY = DOUBLE }

public class GameController : MonoBehaviour
{
    //Instance
    public static GameController instance;

    public static bool MULTIWIN;
    public static bool GAMEOVERBOOL;
    public static int SELECTEDCAR;
    public static int MUTE;
    public static int SELECTEDLEVEL;
    public static int WINCOUNT;
    /// <summary>
    /// Incremented once by every match-end method.
    /// </summary>
    public static int SHOWADCOUNT;
    public static GAMEMODES GAMEMODE;

    //*** Singleplayer variables ***//
    public static int TURNTIMER = 20;

    //*** Public variables ***//
    public int[] penUnlockCoins;

    //UI controller
    public UIController uiControl;

    public GameObject[] playerPens;
    public GameObject[] enemyPens;

    public int selectedPlayerPen;
    public int selectedPlayerPen2;
    public float maxMassOfPens = 200;
    public float maxSpinOfPens = 100;

    public int COUNTDOWNTIMER = 3;

    /// <summary>
    /// Filled by DisablePlayScripts and EnablePlayScripts. Pause and Resume use inputMan in every
    /// mode except the three MULTI ones.
    /// </summary>
    [HideInInspector] public InputManager inputMan;
    [HideInInspector] public TurnManager turnMan;

    /// <summary>
    /// The MULTI modes use these instead. inputManM is found by DisableMPlayScripts on multiplayer
    /// scene load.
    /// </summary>
    [HideInInspector] public MInputManager inputManM;
    [HideInInspector] public MTurnManager turnManM;

    /// <summary>
    /// Below 2, one enemy spawns on a fixed pair of spawn points. From 2 up, that many enemies take
    /// shuffled Spawn-tagged points. SpawnPlayerVSPlayer overwrites it with 1.
    /// </summary>
    public int opponentCount = 3;
    public int playerVplayerSelCount;

    public GameObject hitParticleP;
    public GameObject hitParticleE;

    //RECORD GIF
    [HideInInspector]
    public Record gifRecorder;
    /// <summary>
    /// Seconds between a match-end call and RecordGIF, scheduled with Invoke.
    /// </summary>
    private float gifRecDelay = 1.5f;

    [HideInInspector] public bool ConnectedToInternet;

    [HideInInspector]
    public ObstacleSpawner obsSpawner;

    private GameObject levelObjects;

    public int totalPlayers;

    public AudioManager audioMan;

    public Sprite[] penSprites;

    public Vector3[] penRBodyMLA;
    public Vector2[] penBColliderOffset;
    public Vector2[] penBColliderSize;
    public Vector3[] penSelPositions;

    private bool isMainMenu;


    /// <summary>
    /// Recomputed on each gameplay scene load from the options panel's current local position. The
    /// hidden position is 250 units below it in single-player and PvP scenes and 250 above it in
    /// multiplayer scenes.
    /// </summary>
    private Vector3 obsPanelHidePos;
    private Vector3 obsPanelShowPos;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Only the surviving instance subscribes, so InitializeScene runs once per scene load.
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }
        else if (instance != this)
        {
            // Returning here keeps the duplicate from reloading the saved stats over the live ones.
            Destroy(gameObject);
            return;
        }

        // Keeps the screen from dimming or sleeping while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // WINCOUNT starts from the saved total; GameWin and GameWinMulti increment it before
        // passing it to StatsManager.
        WINCOUNT = StatsManager.GetTotalWinCounts();
        MUTE = PlayerPrefs.GetInt("Mute", 0);

        DontDestroyOnLoad(gameObject);

        // Both lookups need objects with these exact names in the first scene; if either is
        // missing, GetComponent is called on null and throws.
        uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        audioMan = GameObject.Find("AudioManager").GetComponent<AudioManager>();

        // Stats are loaded before CALCULATELEVEL so the level is derived from saved values.
        StatsManager.GetStats();
        CheckPenUnlock();
        StatsManager.CALCULATELEVEL();
    }

    public void SyncWithGP()
    {
        GPGManager.instance.SyncXPLB();
        GPGManager.instance.SyncTrophyLB();
    }

    /// <summary>
    /// The LOGININFO 0, 1 and 2 branches do the same thing: when local XP differs from the
    /// leaderboard value, it becomes that value plus OFFLINEXP. Example: leaderboard 100, offline
    /// 20, local 90 gives 120, while local 100 stays 100. With -1, local XP is left alone.
    /// </summary>
    public void GPXPFetched()
    {
        if (GPGManager.LOGININFO == 1 || GPGManager.LOGININFO == 2)
        {
            if (StatsManager.XP != GPGManager.maxXP)
            {
                StatsManager.XP = GPGManager.maxXP + GPGManager.OFFLINEXP;
            }
        }
        else
        {
            if (GPGManager.LOGININFO == 0)
            {
                if (StatsManager.XP != GPGManager.maxXP)
                {
                    StatsManager.XP = GPGManager.maxXP + GPGManager.OFFLINEXP;
                }
            }
        }
        // The two fetches are not ordered, so the fetched XP is counted and reported here too.
        StatsManager.CALCULATELEVEL();
        uiControl.UpdateStatsUI();
        // curScore is 0, so a failed report adds nothing to the offline counter, while a success
        // clears it.
        GPGManager.instance.ReportScore(StatsManager.XP, GPGManager.instance.XPLeaderboardID, 0);
    }

    /// <summary>
    /// Same reconciliation as GPXPFetched, using trophies, maxTrophy and OFFLINETROPHY.
    /// </summary>
    public void GPTrophyFetched()
    {
        if (GPGManager.LOGININFO == 1 || GPGManager.LOGININFO == 2)
        {
            if (StatsManager.TROPHY != GPGManager.maxTrophy)
            {
                StatsManager.TROPHY = GPGManager.maxTrophy + GPGManager.OFFLINETROPHY;
            }
        }
        else
        {
            if (GPGManager.LOGININFO == 0)
            {
                if (StatsManager.TROPHY != GPGManager.maxTrophy)
                {
                    StatsManager.TROPHY = GPGManager.maxTrophy + GPGManager.OFFLINETROPHY;
                }
            }
        }
        // Level, UI and both reports follow each fetch, whichever finishes first.
        StatsManager.CALCULATELEVEL();
        uiControl.UpdateStatsUI();
        GPGManager.instance.ReportScore(StatsManager.XP, GPGManager.instance.XPLeaderboardID, 0);
        GPGManager.instance.ReportScore(StatsManager.TROPHY, GPGManager.instance.TrophyLeaderboardID, 0);
    }

    private void TestStats()
    {
        // Sets fixed values of 40 XP and 300 coins, then recomputes the level from them.
        StatsManager.XP = 40;
        StatsManager.COINS = 300;
        StatsManager.CALCULATELEVEL();
    }

    private void TestValues()
    {
        LockAllPens();
    }

    private void LockAllPens()
    {
        // Starts at 1, so pen 0 is never locked; pens 1 to 7 are removed from the saved unlocks.
        for (int i = 1; i < 8; i++)
        {
            StatsManager.DelUnlockedPens(i);
        }
    }

    private void UnlockAllPens()
    {
        for (int i = 1; i < 8; i++)
        {
            StatsManager.SaveUnlockedPens(i);
        }
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        InitializeScene();
    }

    void InitializeScene()
    {
        // Pause sets timeScale to 0, so it is reset here; otherwise a scene loaded from a paused
        // match would stay frozen.
        Time.timeScale = 1;

        // Objects from the previous scene are gone after a load, so the UI and audio references
        // are looked up again.
        uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        audioMan = GameObject.Find("AudioManager").GetComponent<AudioManager>();

        FBManager.shareGIFAfterLogin = false;

        // Matching is by substring, so any scene whose name contains the text takes the branch,
        // and the branches are checked in this order.
        if (SceneManager.GetActiveScene().name.Contains("SinglePlayer"))
        {
            audioMan.PlayGameplayBGSound();
            // Scripts are disabled before spawning and enabled afterwards; EnablePlayScripts calls
            // TurnManager.Init only after the pens exist.
            DisablePlayScripts();

            SpawnPlayersPlayerVsAI();

            EnablePlayScripts();

            UnityAnalytics.SinglePlayRunning(opponentCount);
            UnityAnalytics.SinglePlay();

            levelObjects = GameObject.Find("LevelObjects");
            obsSpawner = levelObjects.GetComponentInChildren<ObstacleSpawner>();

            obsPanelHidePos = new Vector3(uiControl.optionsPanel.transform.localPosition.x, uiControl.optionsPanel.transform.localPosition.y - 250f, 0);
            obsPanelShowPos = new Vector3(uiControl.optionsPanel.transform.localPosition.x, uiControl.optionsPanel.transform.localPosition.y, 0);

            gifRecorder = FindObjectOfType<Record>();
            AdsController.ShowBanAds();
        }
        else if (SceneManager.GetActiveScene().name.Contains("PlayerVSPlayer"))
        {
            audioMan.PlayGameplayBGSound();
            DisablePlayScripts();

            SpawnPlayerVSPlayer();

            EnablePlayScripts();

            UnityAnalytics.DualPlay();

            levelObjects = GameObject.Find("LevelObjects");
            obsSpawner = levelObjects.GetComponentInChildren<ObstacleSpawner>();

            obsPanelHidePos = new Vector3(uiControl.optionsPanel.transform.localPosition.x, uiControl.optionsPanel.transform.localPosition.y - 250f, 0);
            obsPanelShowPos = new Vector3(uiControl.optionsPanel.transform.localPosition.x, uiControl.optionsPanel.transform.localPosition.y, 0);

            gifRecorder = FindObjectOfType<Record>();
            AdsController.ShowBanAds();
        }
        else if (SceneManager.GetActiveScene().name.Contains("Multiplayer"))
        {
            audioMan.PlayGameplayBGSound();
            // The multiplayer branch spawns nothing and only disables input; EnableMPlayScripts is
            // not called here.
            DisableMPlayScripts();
            levelObjects = GameObject.Find("LevelObjects");
            obsSpawner = levelObjects.GetComponentInChildren<ObstacleSpawner>();

            obsPanelHidePos = new Vector3(uiControl.optionsPanel.transform.localPosition.x, uiControl.optionsPanel.transform.localPosition.y + 250f, 0);
            obsPanelShowPos = new Vector3(uiControl.optionsPanel.transform.localPosition.x, uiControl.optionsPanel.transform.localPosition.y, 0);

            gifRecorder = FindObjectOfType<Record>();
            AdsController.ShowBanAds();
        }

        audioMan = GameObject.Find("AudioManager").GetComponent<AudioManager>();
        // MainMenu needs an exact name, and any name containing Lobby also matches. Both reset the
        // pen selection to 0 and turn on Escape-to-quit in Update.
        if (SceneManager.GetActiveScene().name == "MainMenu" || SceneManager.GetActiveScene().name.Contains("Lobby"))
        {
            AdsController.HideBannerAds();
            audioMan.PlayMainMenuBGSound();

            isMainMenu = true;
            selectedPlayerPen = 0;
            selectedPlayerPen2 = 0;
        }
        else
        {
            isMainMenu = false;
        }

        uiControl.UpdateStatsUI();

        // Cleared on every scene load, including restarts.
        GAMEOVERBOOL = false;
    }

    public void DisableMPlayScripts()
    {
        inputManM = GameObject.Find("MInputManager").GetComponent<MInputManager>();

        inputManM.enabled = false;
    }

    public void EnableMPlayScripts()
    {
        inputManM = GameObject.Find("MInputManager").GetComponent<MInputManager>();
        turnManM = GameObject.Find("MTurnManager").GetComponent<MTurnManager>();
        turnManM.enabled = true;
        inputManM.enabled = true;

        turnManM.Init();
    }

    public void DisablePlayScripts()
    {
        inputMan = GameObject.Find("InputManager").GetComponent<InputManager>();
        turnMan = GameObject.Find("TurnManager").GetComponent<TurnManager>();

        turnMan.enabled = false;
        inputMan.enabled = false;
    }

    public void EnablePlayScripts()
    {
        inputMan = GameObject.Find("InputManager").GetComponent<InputManager>();
        turnMan = GameObject.Find("TurnManager").GetComponent<TurnManager>();

        turnMan.enabled = true;
        inputMan.enabled = true;

        turnMan.Init();
    }

    void SpawnPlayersPlayerVsAI()
    {
        if (opponentCount < 2)
        {
            // The int overload of Random.Range excludes its upper bound, so this is 0 or 1 and
            // picks the spawn1/spawn2 or spawn3/spawn4 pair.
            int spawnPosIndex = UnityEngine.Random.Range(0, 2);
            Transform spawn1, spawn2;

            // The enemy uses the pen after the player's, unless the player's index is the last one
            // or higher. Example: with 8 enemy pens, player 3 faces 4 and player 7 faces 7.
            int selected = (selectedPlayerPen >= (enemyPens.Length - 1)) ? selectedPlayerPen : selectedPlayerPen + 1;

            if (spawnPosIndex == 0)
            {
                spawn1 = GameObject.Find("spawn1").transform;
                spawn2 = GameObject.Find("spawn2").transform;
                Instantiate(enemyPens[selected], spawn1.position, spawn1.rotation);
                Instantiate(playerPens[selectedPlayerPen], spawn2.position, spawn2.rotation);
            }
            else
            {
                spawn1 = GameObject.Find("spawn3").transform;
                spawn2 = GameObject.Find("spawn4").transform;
                Instantiate(enemyPens[selected], spawn1.position, spawn1.rotation);
                Instantiate(playerPens[selectedPlayerPen], spawn2.position, spawn2.rotation);
            }
        }
        else
        {
            // Enemies take the first opponentCount shuffled points and the player takes the last.
            // These points are distinct only when there are more Spawn objects than opponents, and
            // enemyPens needs at least opponentCount entries.
            GameObject[] spawns = GameObject.FindGameObjectsWithTag("Spawn");
            spawns = ShuffleGameObjectArray(spawns);
            for (int i = 0; i < opponentCount; i++)
            {
                Instantiate(enemyPens[i], spawns[i].transform.position, spawns[i].transform.rotation);
            }
            Instantiate(playerPens[selectedPlayerPen], spawns[spawns.Length - 1].transform.position, spawns[spawns.Length - 1].transform.rotation);
        }
    }

    void SpawnPlayerVSPlayer()
    {
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("Spawn");
        spawns = ShuffleGameObjectArray(spawns);
        opponentCount = 1;
        // Both players take distinct shuffled spawn points 0 and 1, so the scene needs at least
        // two Spawn-tagged objects.
        Pen p1 = Instantiate(playerPens[selectedPlayerPen], spawns[0].transform.position, spawns[0].transform.rotation).GetComponent<Pen>();
        Pen p2 = Instantiate(playerPens[selectedPlayerPen2], spawns[1].transform.position, spawns[1].transform.rotation).GetComponent<Pen>(); 
        p1.playerNumber = 0;
        p2.playerNumber = 1;
    }

    GameObject[] ShuffleGameObjectArray(GameObject[] arr)
    {
        // In-place Fisher–Yates shuffle: r falls in t to Length-1, so each slot swaps with itself
        // or a later slot. The same array is returned.
        for (int t = 0; t < arr.Length; t++)
        {
            GameObject tmp = arr[t];
            int r = UnityEngine.Random.Range(t, arr.Length);
            arr[t] = arr[r];
            arr[r] = tmp;
        }
        return arr;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // isMainMenu is true only on MainMenu and Lobby scenes, so Escape quits only there.
        if (isMainMenu && Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void RestartLevel()
    {
        // Reloading fires sceneLoaded, so InitializeScene respawns the pens and resets time scale
        // and state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Pause()
    {
        Time.timeScale = 0;
        // The three MULTI modes toggle inputManM; every other mode toggles inputMan, which must
        // have been found by a single-device scene load.
        if (GAMEMODE != GAMEMODES.MULTIINTERNET && GAMEMODE != GAMEMODES.MULTILAN && GAMEMODE != GAMEMODES.MULTIMANUAL)
        {
            inputMan.enabled = false;
        }
        else
        {
            inputManM.enabled = false;
        }
    }

    public void Resume()
    {
        Time.timeScale = 1;
        if (GAMEMODE != GAMEMODES.MULTIINTERNET && GAMEMODE != GAMEMODES.MULTILAN && GAMEMODE != GAMEMODES.MULTIMANUAL)
        {
            inputMan.enabled = true;
        }
        else
        {
            inputManM.enabled = true;
        }
    }

    private void RecordGIF()
    {
        gifRecorder.SaveGIF();
    }

    public void GameOver()
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverLowScoreSound();
        StatsManager.GameLose();
        if(uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameLosePanel();
        SHOWADCOUNT++;
        UnityAnalytics.GameLoseEvent();
        // Invoke runs on scaled time, so the GIF save waits while timeScale is 0.
        Invoke("RecordGIF", gifRecDelay);
    }

    public void GameWin()
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverHighScoreSound();
        // Incremented first, so StatsManager receives the new total; GameWinMulti does the same.
        WINCOUNT++;
        StatsManager.GameWin(WINCOUNT);
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameWinPanel();
        SHOWADCOUNT++;
        UnityAnalytics.GameWinEvent();
        Invoke("RecordGIF", gifRecDelay);
    }

    /// <summary>
    /// PvP result: shows the winner's panel without changing stats or WINCOUNT.
    /// </summary>
    public void GameWin(int winner)
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverHighScoreSound();
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameWinPanel(winner);
        SHOWADCOUNT++;
        UnityAnalytics.GameWinPvP();
        Invoke("RecordGIF", gifRecDelay);
    }

    public void GameDraw()
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverLowScoreSound();
        StatsManager.GameDraw();
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameDrawPanel();
        SHOWADCOUNT++;
        UnityAnalytics.GameDrawEvent();
        Invoke("RecordGIF", gifRecDelay);
    }

    /// <summary>
    /// Same steps as GameOver without the analytics event.
    /// </summary>
    public void GameOverMulti()
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverLowScoreSound();
        StatsManager.GameLose();
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameLosePanel();
        SHOWADCOUNT++;
        Invoke("RecordGIF", gifRecDelay);
    }

    public void GameWinMulti()
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverHighScoreSound();
        WINCOUNT++;
        StatsManager.GameWin(WINCOUNT);
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameWinPanel();
        SHOWADCOUNT++;
        Invoke("RecordGIF", gifRecDelay);
    }

    /// <summary>
    /// Shows the winner's panel and leaves stats and WINCOUNT unchanged.
    /// </summary>
    public void GameWinMulti(int winner)
    {
        audioMan.PlayGameOverHighScoreSound();
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameWinPanel(winner);
        SHOWADCOUNT++;
        Invoke("RecordGIF", gifRecDelay);
    }

    public void GameDrawMulti()
    {
        AdsController.HideBannerAds();
        audioMan.PlayGameOverLowScoreSound();
        StatsManager.GameDraw();
        if (uiControl == null)
        {
            uiControl = GameObject.Find("UIControl").GetComponent<UIController>();
        }

        uiControl.ShowGameDrawPanel();
        SHOWADCOUNT++;
        Invoke("RecordGIF", gifRecDelay);
    }

    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void CheckPenUnlock()
    {
    }

    public void UnlockPen(int penNo)
    {
        UnityAnalytics.UnlockChar(penNo);
        // The price comes from penUnlockCoins at selectedPlayerPen - 1, so selectedPlayerPen must
        // be at least 1 when this runs. The UI refresh calls that follow run after the pen is
        // saved, so they see it as unlocked.
        StatsManager.MINUSCOINS(penUnlockCoins[selectedPlayerPen - 1], 1);
        StatsManager.SaveUnlockedPens(penNo);
        uiControl.UpdateStatsUI();
        uiControl.CheckUnlockedPens();
        uiControl.HideCoinPanel();
        uiControl.CheckBuyButtonText();
    }

    public bool CoinAvailable(int coin)
    {
        // Uses >=, so an exact balance is enough: 300 coins against a price of 300 returns true.
        if (StatsManager.COINS >= coin)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void EnableObstacles()
    {
        Debug.Log("EnableObstacles");
        obsSpawner.enabled = true;
        HidePromptObsClick(true);
        // Clears promptObs on the single-device TurnManager; DisableObstacles does the same after
        // hiding the prompt with the sad face.
        turnMan.promptObs = false;
    }

    public void DisableObstacles()
    {
        Debug.Log("DisableObstacles");
        obsSpawner.enabled = false;
        HidePromptObsClick(false);
        turnMan.promptObs = false;
    }

    public void ShowIntAd()
    {
        AdsController.ShowIntAds();
        AdsController.ReqIntAds();
    }

    public void ShowAdmobRewardAd()
    {
        AdsController.ShowRewardAds();
        AdsController.ReqRwdAds();
    }

    public void ShowPromptObs()
    {
        // Runs only while the panel is inactive, so repeated calls don't stack tweens. The panel
        // starts at the hidden position, slides to the shown position over 1 second, and hides
        // itself after 5 seconds.
        if(!uiControl.optionsPanel.activeInHierarchy)
        {
            uiControl.optionsPanel.transform.localPosition = obsPanelHidePos;
            uiControl.ShowOptionsPanel();
            instance.audioMan.Stab(instance.audioMan.charKnock, 1.25f);
            LeanTween.moveLocalY(uiControl.optionsPanel, obsPanelShowPos.y, 1f).setEaseInCubic();
            Invoke("HidePromptObs", 5f);
        }
    }

    public void HidePromptObs()
    {
        LeanTween.moveLocalY(uiControl.optionsPanel, obsPanelHidePos.y, 1f).setEaseOutCubic().setOnComplete(CbHidePromptObs);
    }

    public void HidePromptObsClick(bool daveHappy)
    {
        if (daveHappy)
        {
            uiControl.DaveHappy();
        }
        else
        {
            uiControl.DaveSad();
        }
        // Cancels the scheduled auto-hide so it can't start a second slide-out after this one.
        CancelInvoke("HidePromptObs");
        LeanTween.moveLocalY(uiControl.optionsPanel, obsPanelHidePos.y, 1f).setEaseOutCubic().setOnComplete(CbHidePromptObs);
    }

    void CbHidePromptObs()
    {
        // Runs when the slide-out finishes; deactivating the panel lets ShowPromptObs run again.
        uiControl.DaveNormal();
        uiControl.HideOptionsPanel();
    }

    public void ShowUnityAd()
    {
        UnityAd.instance.ShowAd();
    }

    private void OnDisable()
    {
        StatsManager.SaveStats();
    }

    /// <summary>
    /// Saves only when the app goes into the background; resuming passes false and saves nothing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            StatsManager.SaveStats();
        }
    }

    private void OnApplicationQuit()
    {
        StatsManager.SaveStats();
    }

    /// <summary>
    /// Coroutine: waits for the end of the frame, requests a fixed address, sets
    /// ConnectedToInternet to false on any request error and to true otherwise, then passes the
    /// result to callback, which must not be null.
    /// </summary>
    public IEnumerator CheckInternetConnection(System.Action<bool> callback)
    {
        yield return new WaitForEndOfFrame();

        WWW www = new WWW("http://google.com");  //https://stackoverflow.com/questions/46060175/unity-5-6-quick-and-easy-internet-connection-check-function
        yield return www;

        Debug.Log("CheckInternetConnection: " + ConnectedToInternet);
        if (www.error != null)
        {
            if (ConnectedToInternet)
            {   
                ConnectedToInternet = false;
            }
        }
        else
        {
            if (!ConnectedToInternet)
            {
                ConnectedToInternet = true;
            }
        }
        www.Dispose();
        callback(ConnectedToInternet);
    }
}
