/*
 * Drives the menus and the in-game panels of a Unity scene. Start uses the active scene name to
 * pick the main menu or the in-game HUD, applies the mute setting, and records the player's coin,
 * trophy and XP totals and the reward-icon positions for later comparison. Button handlers mostly
 * toggle panels, play a click sound and pass the request to the GameController singleton, which
 * holds game mode, pen selection, ads and scene loading. Stat counters are LeanTween value tweens,
 * and their callbacks write to either the menu labels or the game-end labels depending on the
 * shared gameOverStat flag. A notification strip slides in and out on a timer and can hold yes/no
 * buttons for a while.
 */
using System.Collections;
using System.Collections.Generic;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// When true, Start activates the fpsPref object; otherwise Start deactivates it.
    /// </summary>
    public bool     showFPS;
    public GameObject fpsPref;
    public TableManager tableMan;

    [Header("Main Menus")]
    public GameObject   mainMenuPanel;
    public GameObject   inGamePanel;
    public GameObject   statsPanel;
    public GameObject   rewardPanel;
    public GameObject   gameOverPanel;
    public GameObject   gameWinPanel;
    public GameObject   gameDrawPanel;
    public GameObject   pausePanel;
    public Text         gameWinText;
    public GameObject   menuPanel;
    public GameObject   helpPanel;
    public GameObject   aboutPanel;
    public GameObject   singleSelectPenPanel;
    public GameObject   playerVsPlayerSelectPenPanel;
    public GameObject   selectTablePanel;
    public GameObject   opponentSelectPanel;
    public GameObject   coinPanel;
    public GameObject   penUnlockPanel;
    public Text         penUnlockText;
    public Text         playBtnText;
    public GameObject   coinEarnPanel;
    public GameObject   noVdoPanel;
    public Text         winPanelTitle;

    [Header("Pen Buttons")]
    public Button[]     penSelectButtons;

    [Header("Other Buttons")]
    public Text         playerVsPlayerSelTitleText;
    public Button       achievementBtnAndroid;
    public Button       inGameSoundBtn;
    public Button       menuSoundBtn;
    public Button       appShareBtn;
    public Sprite       soundOff;
    public Sprite       soundOn;

    [Header("GIF And effect")]
    public GameObject   gifPanel;
    public Image        gifImage;
    public Material     gifMat;
    public GameObject   celebPanel;
    public Image        timerImage;

    public GameObject penSelPanel;

    [Header("User Stats")]
    public Text     coinText;
    public Text     trophyText;
    public Text     xpText;
    public Text     levelText;
    public Image    xpBar;

    public Text     gEcoinText;
    public Text     gEtrophyText;
    public Text     gExpText;
    public Text     gElevelText;
    public Image    gExpBar;

    public Image    gECoin;
    public Image    gETrophy;
    public Image    gEXP;

    public GameObject optionsPanel;
    public Button[] daveYesNoBtn;
    public Image    dave;
    public Sprite   happy;
    public Sprite   sad;
    public Sprite   normal;
    public Sprite   throwing;

    public GameObject progressPanel;
    public Image    progressBar;
    public Text     progressText;

    public Text     fbConnectText;
    public Image    fbProfImage;

    /// <summary>
    /// AnimateGIF cycles these frames into gifMat. The list must hold at least one texture before
    /// ShowGIF runs, because the first frame is read at index 0.
    /// </summary>
    public List<Texture2D> gifRndTexArr = new List<Texture2D>();

    [Header("Multiplayer Notification")]
    public GameObject   notificationPanel;
    public GameObject   notifPanelChild;
    public Text         notifPanelText;
    public Button       notifButtonPrefY;
    public Button       notifButtonPrefN;
    /// <summary>
    /// Local position the notification child slides to when hidden; each slide-in also starts from
    /// here.
    /// </summary>
    public Vector2      notifPanelHidePos;
    /// <summary>
    /// Start captures this from the child's initial local position, so the scene layout decides
    /// where notifications appear.
    /// </summary>
    private Vector2     notifPanelShowPos;

    /// <summary>
    /// Cleared while the coin panel is open and set again by HideCoinPanel.
    /// </summary>
    public bool swipeActive = true;
    /// <summary>
    /// Decides where SelectPen writes: true writes selectedPlayerPen, false writes
    /// selectedPlayerPen2. The player-vs-player flow clears it after the first Next click.
    /// </summary>
    public bool isPlayer1 = true;

    /// <summary>
    /// Indexed by outcome: 0 is lose, 1 is win and 2 is draw, as the SetTitle and TitleAnim methods
    /// use them.
    /// </summary>
    public Text[]       gameEndTitles;
    /// <summary>
    /// All of these are hidden when an end panel opens. GameEndButtonsActivate slides them in, and
    /// in multiplayer only those whose name contains "Back".
    /// </summary>
    public GameObject[] gameEndButtons;
    
    public GameObject pauseBtnGO;

    [HideInInspector]
    public bool showGIFBool;

    /// <summary>
    /// Resting local positions of the end-of-game reward icons, captured in Start. GameEndCoinAnim,
    /// GameEndTrophyAnim and GameEndXPAnim tween the icons back to these positions.
    /// </summary>
    private Vector3 gECoinFinalPos;
    private Vector3 gETrophyFinalPos;
    private Vector3 gEXPFinalPos;
    private Text txt;
    /// <summary>
    /// Position of the player-vs-player panel, captured when Next is clicked; Player2ScreenAnim
    /// moves the child panel back to it.
    /// </summary>
    private Vector3 startPos;
    /// <summary>
    /// Shared switch for every stat tween callback: false sends values to the main-menu labels and
    /// bar, true sends them to the game-end labels and bar. Callbacks read it on each update, so
    /// changing it in the middle of a tween redirects the remaining updates.
    /// </summary>
    private bool gameOverStat = false;
    /// <summary>
    /// Totals taken when the scene starts. The game-end counters show the difference from these,
    /// which is what was earned while this scene was loaded.
    /// </summary>
    int levelStartCoin;
    int levelStartTrophy;
    int levelStartXP;
    /// <summary>
    /// Resting position of the current end title. A SetTitle method saves it before moving the
    /// title away, and the TitleAnim methods move the title back to it.
    /// </summary>
    Vector3 topPosGETitle;
    /// <summary>
    /// Computed once in Start from GameController.GAMEMODE, so a later mode change in this scene
    /// does not update it.
    /// </summary>
    bool isMultiplayer;

    void Start()
    {
        // Read before any notification moves the child, so it records the visible position from
        // the layout.
        notifPanelShowPos = notifPanelChild.transform.localPosition;

        if (showFPS)
        {
            fpsPref.SetActive(true);
        }
        else
        {
            fpsPref.SetActive(false);
        }

        CheckSound();

        // Only the scene named "MainMenu" gets the menu layout; every other scene gets the in-game
        // HUD.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            FBManager.instance.FetchFBNameImage();
            AchievementButtonUpdate();
            mainMenuPanel.SetActive(true);
            inGamePanel.SetActive(false);
            ShowMainMenuStatsPanel();
            // Resets the opponent count to 1 each time the main menu opens.
            SetOpponent(1);
            // Punches the share button to 1.5x scale three times, starting after a one-second
            // delay.
            LeanTween.scale(appShareBtn.gameObject, new Vector3(1.5f, 1.5f, 1f), 1f).setEasePunch().setLoopCount(3).setDelay(1f);
        }
        else
        {
            mainMenuPanel.SetActive(false);
            inGamePanel.SetActive(true);
            ShowInGameStatsPanel();
        }

        // Snapshots totals and icon positions now, so the game-end counters later show only the
        // gains made in this scene.
        GameEndAnimationsInit();
        showGIFBool = false;

        // Any of the three multiplayer modes counts. The result also decides later whether the
        // end-of-game buttons return to the lobby or to the main menu.
        isMultiplayer = GameController.GAMEMODE == GAMEMODES.MULTIINTERNET || GameController.GAMEMODE == GAMEMODES.MULTILAN || GameController.GAMEMODE == GAMEMODES.MULTIMANUAL;
        if (isMultiplayer)
        {
            pauseBtnGO.SetActive(false);
        }
        else
        {
            pauseBtnGO.SetActive(true);
        }
    }

    public void AchievementButtonUpdate()
    {
        // Shows the achievement button without checking any condition.
        achievementBtnAndroid.gameObject.SetActive(true);
    }

    public void ShowMainMenuStatsPanel()
    {
        statsPanel.SetActive(true);
        // Enables the first and third children of the stats panel; the second child keeps whatever
        // state it had.
        statsPanel.transform.GetChild(0).gameObject.SetActive(true);
        statsPanel.transform.GetChild(2).gameObject.SetActive(true);
    }
    void ShowInGameStatsPanel()
    {
        statsPanel.SetActive(false);
    }

    /// <summary>
    /// Replaces the menu stats with the reward panel and starts the staged end-of-game counter
    /// animations.
    /// </summary>
    void ShowGameEndStatsPanel()
    {
        statsPanel.SetActive(false);
        rewardPanel.SetActive(true);
        UpdateGameEndStatsUI();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// GameController refreshes the unlock state first, then the buttons copy the stored flags. A
    /// stored value above 0 hides the button's first child; 0 or a missing key shows it. The loop
    /// covers pens 1 to the button count, so pen 0 has no key checked here.
    /// </summary>
    public void CheckUnlockedPens()
    {
        GameController.instance.CheckPenUnlock();

        for (int i = 1; i <= penSelectButtons.Length; i++)
        {
            if (PlayerPrefs.GetInt("UnlockedPen" + i, 0) > 0)
            {
                penSelectButtons[i - 1].transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                penSelectButtons[i - 1].transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    public void CheckBuyButtonText()
    {
        // Pen 0 always counts as owned. Any other pen shows "Buy" until its "UnlockedPen" key is
        // above 0: for example, selectedPlayerPen 3 with no stored key reads 0, so the label
        // becomes "Buy".
        if (PlayerPrefs.GetInt("UnlockedPen" + GameController.instance.selectedPlayerPen, 0) <= 0  && GameController.instance.selectedPlayerPen != 0)
        {
            playBtnText.text = "Buy";
        }
        else
        {
            playBtnText.text = "Play";
        }
    }

    public void LoadSinglePlayer()
    {
        // Uses the same ownership rule as CheckBuyButtonText. An unowned pen opens the coin panel
        // instead of loading the scene.
        if (PlayerPrefs.GetInt("UnlockedPen" + GameController.instance.selectedPlayerPen, 0) > 0 || GameController.instance.selectedPlayerPen == 0)
        {
            GameController.instance.audioMan.ButtonClickSound();
            // The scene is loaded by name, so it must be listed in the build settings.
            SceneManager.LoadScene("SinglePlayer");
        }
        else
        {
            ShowCoinPanel(GameController.instance.selectedPlayerPen);
        }
    }

    /// <summary>
    /// Tween callback that applies the given colour to txt and does nothing while txt is unset.
    /// </summary>
    public void DoColorRed(Color col)
    {
        if (txt != null)
        {
            txt.color = col;
        }
    }

    public void DoColorWhite(Color col)
    {
        if (txt != null)
        {
            txt.color = col;
        }
    }

    public void RevertColor()
    {
        // Fades txt from its current colour to white over one second through DoColorWhite. txt
        // must be set before this runs.
        LeanTween.value(txt.gameObject, DoColorWhite, txt.color, Color.white, 1.0f).setEaseOutCirc();
    }

    public void LoadPlayerVSPlayer()
    {
        GameController.instance.audioMan.ButtonClickSound();
        SceneManager.LoadScene("PlayerVSPlayer");
    }

    #region MAIN MENU

    public void SetOpponent(int opponentNo)
    {
        GameController.instance.opponentCount = opponentNo;
    }

    /// <summary>
    /// Starts single-player setup: fixes the mode, sends pen selection to player 1, stores the
    /// opponent count and opens the pen panel.
    /// </summary>
    public void SetOpponentClick(int opponentNo)
    {
        GameController.GAMEMODE = GAMEMODES.SINGLENORMAL;
        GameController.instance.uiControl.isPlayer1 = true;
        GameController.instance.opponentCount = opponentNo;
        ShowSingleSelectPenPanel();
    }

    public void ShowSingleSelectPenPanel()
    {
        menuPanel.SetActive(false);
        ShowMainMenuStatsPanel();
        GameController.instance.audioMan.ButtonClickSound();
        HideOpponentNoSelectPanel();
        // Lock overlays are refreshed each time the panel opens, so newly unlocked pens show at
        // once.
        CheckUnlockedPens();
        singleSelectPenPanel.SetActive(true);
    }

    public void HideSingleSelectPenPanel()
    {
        menuPanel.SetActive(true);
        statsPanel.SetActive(true);
        GameController.instance.audioMan.ButtonClickSound();
        singleSelectPenPanel.SetActive(false);
    }

    /// <summary>
    /// Resets the two-step pick: the count goes back to 0, player 1 becomes active and the title is
    /// reset, so a reopened panel always starts with player 1.
    /// </summary>
    public void ShowPlayerVsPlayerSelectPenPanel()
    {
        menuPanel.SetActive(false);
        statsPanel.SetActive(false);
        GameController.instance.audioMan.ButtonClickSound();
        GameController.instance.playerVplayerSelCount = 0;
        GameController.GAMEMODE = GAMEMODES.PASSNPLAY;
        isPlayer1 = true;
        playerVsPlayerSelTitleText.text = "PLAYER 1";
        playerVsPlayerSelectPenPanel.SetActive(true);
    }

    public void HidePlayerVsPlayerSelectPenPanel()
    {
        menuPanel.SetActive(true);
        statsPanel.SetActive(true);
        GameController.instance.audioMan.ButtonClickSound();
        playerVsPlayerSelectPenPanel.SetActive(false);
    }

    public void ShowOpponentNoSelectPanel()
    {
        statsPanel.SetActive(false);
        GameController.instance.audioMan.ButtonClickSound();
        opponentSelectPanel.SetActive(true);

        // The panel's first child grows from zero scale to full size over one second.
        GameObject obj = opponentSelectPanel.transform.GetChild(0).gameObject;
        obj.transform.localScale = new Vector3(0f, 0f, 0f);
        LeanTween.scale(obj, new Vector3(1f, 1f, 1f), 1f).setEaseInOutQuart();
        obj.SetActive(true);
    }

    public void HideOpponentNoSelectPanel()
    {
        GameController.instance.audioMan.ButtonClickSound();
        opponentSelectPanel.SetActive(false);
    }

    /// <summary>
    /// The first click (count 0) slides the child panel to x = 40, and its completion callback
    /// brings it back. That click also increments the count and switches selection to player 2. Any
    /// click with a count of 1 or more loads the game scene.
    /// </summary>
    public void PlayerVSPlayerNextClick()
    {
        // Captured on every click, before the child moves.
        startPos = playerVsPlayerSelectPenPanel.transform.position;
        Transform childPanel = playerVsPlayerSelectPenPanel.transform.GetChild(0);
        GameController.instance.audioMan.ButtonClickSound();
        if (GameController.instance.playerVplayerSelCount < 1)
        {
            LeanTween.move(childPanel.gameObject, new Vector3(40, childPanel.position.y, childPanel.position.z), 1f).setOnComplete(Player2ScreenAnim);
            GameController.instance.playerVplayerSelCount++;
            playerVsPlayerSelTitleText.text = "PLAYER 2";
            isPlayer1 = false;
            penSelPanel.GetComponent<StretchUIContent>().ResetPosition();
        }
        else
        {
            LoadPlayerVSPlayer();
        }
    }

    /// <summary>
    /// Completion callback of the slide-out: slides the child back to startPos and resets the
    /// stretch content for player 2's pick.
    /// </summary>
    private void Player2ScreenAnim()
    {
        Transform childPanel = playerVsPlayerSelectPenPanel.transform.GetChild(0);
        LeanTween.move(childPanel.gameObject, startPos, 1f);
        playerVsPlayerSelectPenPanel.transform.GetComponentInChildren<StretchUIContent>().ResetPosition();
    }

    public void ShowHelpPanel()
    {
        menuPanel.SetActive(false);
        statsPanel.SetActive(false);
        GameController.instance.audioMan.ButtonClickSound();
        helpPanel.SetActive(true);
    }

    public void HideHelpPanel()
    {
        menuPanel.SetActive(true);
        statsPanel.SetActive(true);
        GameController.instance.audioMan.ButtonClickSound();
        helpPanel.SetActive(false);
    }

    public void ShowAboutPanel()
    {
        menuPanel.SetActive(false);
        statsPanel.SetActive(false);
        GameController.instance.audioMan.ButtonClickSound();
        aboutPanel.SetActive(true);
    }

    public void HideAboutPanel()
    {
        menuPanel.SetActive(true);
        statsPanel.SetActive(true);
        GameController.instance.audioMan.ButtonClickSound();
        aboutPanel.SetActive(false);
    }
    #endregion MAIN MENU

    #region IN GAME

    /// <summary>
    /// Each end panel first hides the end buttons, so GameEndButtonsActivate can later slide them
    /// in from below.
    /// </summary>
    public void ShowGameLosePanel()
    {
        GameEndButtonsDectivate();
        gameOverPanel.SetActive(true);
        ShowGameEndStatsPanel();
        GameLoseSetTitle();
        showGIFBool = true;
    }

    public void ShowGameWinPanel()
    {
        GameEndButtonsDectivate();
        winPanelTitle.text = "YOU WIN";
        gameWinPanel.SetActive(true);
        // When the name is null or empty, gameWinText keeps the text it already had.
        if (FBManager.instance.fbName != null && FBManager.instance.fbName.Length > 0)
        {
            gameWinText.text = FBManager.instance.fbName + " has won";
        }
        ShowGameEndStatsPanel();
        celebPanel.SetActive(true);
        GameWinSetTitle();
        showGIFBool = true;
    }

    /// <summary>
    /// Two-player result with a zero-based winner index: winner 0 shows "PLAYER 1 WON". Unlike the
    /// other end panels, it does not open the reward panel or run the stat counters.
    /// </summary>
    public void ShowGameWinPanel(int winner)
    {
        GameEndButtonsDectivate();
        winPanelTitle.text = "WINNER";
        gameWinPanel.SetActive(true);
        gameWinText.text = "PLAYER " + (winner + 1).ToString() + " WON";
        celebPanel.SetActive(true);
        GameWinSetTitle();
        showGIFBool = true;
    }

    public void ShowGameDrawPanel()
    {
        GameEndButtonsDectivate();
        gameDrawPanel.SetActive(true);
        ShowGameEndStatsPanel();
        GameDrawSetTitle();
        showGIFBool = true;
    }

    // Pause
    public void Pause()
    {
        GameController.instance.audioMan.ButtonClickSound();
        // The panel only mirrors the pause state kept by GameController.
        GameController.instance.Pause();
        pausePanel.SetActive(true);
    }

    public void Resume()
    {
        GameController.instance.audioMan.ButtonClickSound();
        GameController.instance.Resume();
        pausePanel.SetActive(false);
    }

    /// <summary>
    /// winlose 0 or 1 gives the outcome. In multiplayer it sets GameController.MULTIWIN to true (0)
    /// or false (1), then returns to the lobby. Otherwise the main menu is requested, followed by
    /// ShowUnityAd for 0 or ShowIntAd for 1. Any other value skips both the flag and the ad.
    /// </summary>
    public void BackToMainMenuAd(int winlose)
    {
        if (isMultiplayer)
        {
            AdsController.MULTIAD = true;
            if (winlose == 0)
            {
                GameController.MULTIWIN = true;
            }
            else if (winlose == 1)
            {
                GameController.MULTIWIN = false;
            }
            BackToLobby();
        }
        else
        {
            BackToMainMenu();
            if (winlose == 0)
            {
                GameController.instance.ShowUnityAd();
            }
            else if (winlose == 1)
            {
                GameController.instance.ShowIntAd();
            }
        }
    }

    /// <summary>
    /// In multiplayer the lobby manager's server reloads its play scene and no ad is shown.
    /// Otherwise the restart is requested and the same 0/1 ad choice as in BackToMainMenuAd
    /// follows.
    /// </summary>
    public void RestartAd(int winlose)
    {
        if (isMultiplayer)
        {
            LobbyManager.s_Singleton.ServerChangeScene(LobbyManager.s_Singleton.playScene);
        }
        else
        {
            Restart();
            if (winlose == 0)
            {
                GameController.instance.ShowUnityAd();
            }
            else if (winlose == 1)
            {
                GameController.instance.ShowIntAd();
            }
        }
    }

    public void BackToMainMenu()
    {
        GameController.instance.audioMan.ButtonClickSound();
        GameController.instance.LoadMainMenu();
    }

    public void Restart()
    {
        GameController.instance.audioMan.ButtonClickSound();
        GameController.instance.RestartLevel();
    }

    /// <summary>
    /// isPlayer1 decides which slot gets the pen, so the flows above must set it before a pen
    /// button is pressed.
    /// </summary>
    public void SelectPen(int penNo)
    {
        GameController.instance.audioMan.ButtonClickSound();
        if (isPlayer1)
        {
            GameController.instance.selectedPlayerPen = penNo;
        }
        else
        {
            GameController.instance.selectedPlayerPen2 = penNo;
        }
    }
    #endregion IN GAME

    #region SOUND

    /// <summary>
    /// Applies GameController.MUTE: 1 silences the global AudioListener and shows the off sprite on
    /// both sound buttons; any other value restores full volume. Either way the value is written
    /// back to the "Mute" key.
    /// </summary>
    public void CheckSound()
    {
        if (GameController.MUTE == 1)
        {
            menuSoundBtn.image.sprite = soundOff;
            inGameSoundBtn.image.sprite = soundOff;
            AudioListener.volume = 0f;
        }
        else
        {
            menuSoundBtn.image.sprite = soundOn;
            inGameSoundBtn.image.sprite = soundOn;
            AudioListener.volume = 1f;
        }

        PlayerPrefs.SetInt("Mute", GameController.MUTE);
    }

    /// <summary>
    /// Toggles the setting: MUTE 0 becomes 1 and any other value becomes 0. Both buttons, the
    /// listener volume and the stored "Mute" key are updated to match.
    /// </summary>
    public void SoundOnOff()
    {
        if (GameController.MUTE == 0)
        {
            GameController.MUTE = 1;
            menuSoundBtn.image.sprite = soundOff;
            inGameSoundBtn.image.sprite = soundOff;
            AudioListener.volume = 0f;
            PlayerPrefs.SetInt("Mute", GameController.MUTE);
        }
        else
        {
            GameController.MUTE = 0;
            menuSoundBtn.image.sprite = soundOn;
            inGameSoundBtn.image.sprite = soundOn;
            AudioListener.volume = 1f;
            PlayerPrefs.SetInt("Mute", GameController.MUTE);
        }
    }

    // Android LeaderBoard
    public void ShowXPLeaderBoard()
    {
        // Opens the leaderboard whose ID GPGManager holds as XPLeaderboardID.
        GPGManager.instance.ShowLeaderBoard(GPGManager.instance.XPLeaderboardID);
    }

    public void ShowTrophyLeaderBoard()
    {
        GPGManager.instance.ShowLeaderBoard(GPGManager.instance.TrophyLeaderboardID);
    }

    public void ShowGPGAchievements()
    {
        GPGManager.instance.ShowAchievements();
    }
    #endregion SOUND

    #region STATS

    /// <summary>
    /// Called once from Start. Stores the reward icons' resting local positions, and the current
    /// coin, trophy and XP totals as the baseline for the game-end differences.
    /// </summary>
    private void GameEndAnimationsInit()
    {
        gECoinFinalPos = gECoin.transform.localPosition;
        gETrophyFinalPos = gETrophy.transform.localPosition;
        gEXPFinalPos = gEXP.transform.localPosition;

        levelStartCoin = StatsManager.COINS;
        levelStartTrophy = StatsManager.TROPHY;
        levelStartXP = StatsManager.XP;
    }

    /// <summary>
    /// Does nothing unless penNo is the currently selected pen. Prices are indexed from pen 1, so
    /// pen 2 reads penUnlockCoins[1]. Pen 0 would index -1; LoadSinglePlayer only calls this for a
    /// pen other than 0.
    /// </summary>
    public void ShowCoinPanel(int penNo)
    {
        if (penNo == GameController.instance.selectedPlayerPen)
        {
            // Swiping stays off while the purchase panel is open; HideCoinPanel and HideNoVdoPanel
            // turn it back on.
            swipeActive = false;
            coinPanel.SetActive(true);
            ShowPenUnlockPanel();
            penUnlockText.text = GameController.instance.penUnlockCoins[penNo - 1].ToString();
        }
    }

    public void HideCoinPanel()
    {
        swipeActive = true;
        coinPanel.SetActive(false);
    }

    public void ShowPenUnlockPanel()
    {
        penUnlockPanel.SetActive(true);
    }

    public void HidePenUnlockPanel()
    {
        penUnlockPanel.SetActive(false);
    }

    /// <summary>
    /// Unlocks the selected pen at once when GameController reports enough coins for its price;
    /// otherwise opens the panel for earning coins. The price lookup uses pen - 1, so
    /// selectedPlayerPen must be 1 or higher.
    /// </summary>
    public void ShowRewardVideoPanel()
    {
        if (GameController.instance.CoinAvailable(GameController.instance.penUnlockCoins[GameController.instance.selectedPlayerPen - 1]))
        {
            GameController.instance.UnlockPen(GameController.instance.selectedPlayerPen);
        }
        else
        {
            coinEarnPanel.SetActive(true);
        }
    }

    public void HideRewardVideoPanel()
    {
        coinEarnPanel.SetActive(false);
    }

    public void CancelBuy100Coin()
    {
        UnityAnalytics.CancelBuy100Coin();
    }

    /// <summary>
    /// Logs the attempt, then tries the UnityAd rewarded ad first and the AdsController reward ad
    /// second. If neither is available, it closes both purchase panels and shows the no-video
    /// panel.
    /// </summary>
    public void EarnCoin()
    {
        UnityAnalytics.Buy100Coin();
        if (UnityAd.instance.IsRewardedAdAvailable())
        {
            UnityAd.instance.ShowRewardedAd();
            HideRewardVideoPanel();
        }
        else if (AdsController.IsAdmobRwdVdoAvailable())
        {
            GameController.instance.ShowAdmobRewardAd();
            HideRewardVideoPanel();
        }
        else
        {
            HidePenUnlockPanel();
            HideRewardVideoPanel();
            ShowNoVdoPanel();
        }
    }

    public void ShowNoVdoPanel()
    {
        noVdoPanel.SetActive(true);
    }

    public void HideNoVdoPanel()
    {
        // Also closes the coin panel, which turns swiping back on.
        HideCoinPanel();
        noVdoPanel.SetActive(false);
    }
    #endregion STATS
    
    public void ShowOptionsPanel()
    {
        optionsPanel.SetActive(true);
    }
    
    public void HideOptionsPanel()
    {
        optionsPanel.SetActive(false);
    }

    public void EnableObstacles()
    {
        GameController.instance.EnableObstacles();
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.charLaugh, 0.1f);
    }

    public void DisableObstacles()
    {
        GameController.instance.DisableObstacles();
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.charSad, 0.1f);
    }

    public void ShareGIF()
    {
        FBManager.instance.ShareGIFCheckInternet(); 
    }

    public void ShowGIF()
    {
        // Turning the image off and on again re-runs its OnEnable before the panel shows. The
        // coroutine is started by name, so HideGIF can stop it with the same name.
        gifImage.gameObject.SetActive(false);
        gifImage.gameObject.SetActive(true);
        gifPanel.SetActive(true);
        StartCoroutine("AnimateGIF");
    }

    /// <summary>
    /// Each button is moved 20 world units down and then tweened back to its captured position over
    /// one second. All positions are captured before any button is activated.
    /// </summary>
    public void GameEndButtonsActivate()
    {
        Vector3[] finalPos = new Vector3[gameEndButtons.Length];
        if (isMultiplayer)
        {
            // In multiplayer no buttons are shown while NetworkServer has no connections.
            if (NetworkServer.connections.Count <= 0)
            {
                return;
            }
            Debug.Log("GameEndButtonsActivate");
            for (int i = 0; i < gameEndButtons.Length; i++)
            {
                // Multiplayer uses only buttons whose name contains "Back"; the other finalPos
                // entries are left unset and are not used.
                if (gameEndButtons[i].name.Contains("Back"))
                {
                    finalPos[i] = gameEndButtons[i].transform.position;
                    gameEndButtons[i].transform.position = new Vector3(gameEndButtons[i].transform.position.x, gameEndButtons[i].transform.position.y - 20, gameEndButtons[i].transform.position.z);
                }
            }

            for (int i = 0; i < gameEndButtons.Length; i++)
            {
                if (gameEndButtons[i].name.Contains("Back"))
                {
                    gameEndButtons[i].SetActive(true);
                    LeanTween.move(gameEndButtons[i], finalPos[i], 1f);
                }
            }
        }
        else
        {
            for (int i = 0; i < gameEndButtons.Length; i++)
            {
                finalPos[i] = gameEndButtons[i].transform.position;
                gameEndButtons[i].transform.position = new Vector3(gameEndButtons[i].transform.position.x, gameEndButtons[i].transform.position.y - 20, gameEndButtons[i].transform.position.z);
            }

            for (int i = 0; i < gameEndButtons.Length; i++)
            {
                gameEndButtons[i].SetActive(true);
                LeanTween.move(gameEndButtons[i], finalPos[i], 1f);
            }
        }
    }

    public void GameEndButtonsDectivate()
    {
        for (int i = 0; i < gameEndButtons.Length; i++)
        {
            gameEndButtons[i].SetActive(false);
        }
    }

    /// <summary>
    /// Runs until stopped. Every 0.07 s the next texture is written to gifMat, with the image
    /// disabled around the swap and then enabled again. With 10 textures, one full cycle takes 0.7
    /// s before wrapping to index 0.
    /// </summary>
    IEnumerator AnimateGIF()
    {
        int frameCount = 0;
        while (true)
        {
            gifImage.enabled = false;
            gifMat.mainTexture = gifRndTexArr[frameCount];
            gifImage.enabled = true;
            yield return new WaitForSeconds(.07f);
            frameCount++;
            if(frameCount >= gifRndTexArr.Count)
            {
                frameCount = 0;
            }
        }
    }

    public void HideGIF()
    {
        // Stopping by name works only because ShowGIF started the coroutine by its string name.
        StopCoroutine("AnimateGIF");
        gifPanel.SetActive(false);
    }

    public void ShowProgressPanel()
    {
        progressPanel.SetActive(true);
        progressBar.fillAmount = 0;
    }

    public void HideProgressPanel()
    {
        progressPanel.SetActive(false);
        progressBar.fillAmount = 0;
    }

    /// <summary>
    /// percentage goes straight into fillAmount, so it is expected as 0 to 1 rather than 0 to 100;
    /// Unity clamps fillAmount to that range.
    /// </summary>
    public void UpdateProgress(float percentage, string text)
    {
        progressBar.fillAmount = percentage;
        progressText.text = text;
    }

    /// <summary>
    /// Does nothing while the panel is active, which includes the hide slide, so overlapping calls
    /// are dropped rather than queued. Otherwise it snaps the child to the hidden position, sets
    /// the text, slides to the shown Y over 0.5 s and schedules HideNotification after hideTime
    /// seconds.
    /// </summary>
    public void ShowNotification(string text, float hideTime)
    {
        if (!notificationPanel.activeInHierarchy)
        {
            notifPanelChild.transform.localPosition = notifPanelHidePos;
            notificationPanel.SetActive(true);
            notifPanelText.text = text;
            LeanTween.moveLocalY(notifPanelChild, notifPanelShowPos.y, .5f);
            Invoke("HideNotification", hideTime);
        }
    }

    public void HideNotification()
    {
        // Removes any yes/no buttons first, then slides the child back to the hidden Y over 0.4 s.
        // The panel is deactivated only when that slide finishes.
        DeleteNotiButtons();
        LeanTween.moveLocalY(notifPanelChild, notifPanelHidePos.y, 0.4f).setOnComplete(NotificationHide);
    }

    void NotificationHide()
    {
        notificationPanel.SetActive(false);
    }

    void DeleteNotiButtons()
    {
        GameObject[] notifArr;
        // Searches the whole scene by tag, so any active object tagged "NotifBtn" is destroyed,
        // not only those under the notification panel.
        notifArr = GameObject.FindGameObjectsWithTag("NotifBtn");
        for (int i = 0; i < notifArr.Length; i++)
        {
            Destroy(notifArr[i]);
        }
    }

    public void FBLogin()
    {
        // A logged-in user is asked to confirm the logout; otherwise FBManager starts a login.
        if (FBManager.IsLoggedIn())
        {
            PromptFBLogout();
        }
        else
        {
            FBManager.instance.Login();
        }
    }

    public void FBLoggedIn()
    {
        fbConnectText.text = FBManager.instance.fbName;
        // Builds a sprite that covers the whole userImage texture, using the image's own
        // RectTransform pivot.
        fbProfImage.sprite = Sprite.Create(FBManager.instance.userImage, new Rect(0.0f, 0.0f, FBManager.instance.userImage.width, FBManager.instance.userImage.height), fbProfImage.rectTransform.pivot);
    }

    public void FBLoggedOut()
    {
        fbConnectText.text = "Connect";
        fbProfImage.sprite = FBManager.instance.fbImage;
    }

    void PromptFBLogout()
    {
        // Buttons are added only when no notification is showing, and each is placed last among
        // the notification child's children. DeleteNotiButtons removes them only if they carry the
        // NotifBtn tag. The prompt hides itself after 5 seconds.
        if (!notificationPanel.activeInHierarchy)
        {
            Button yes = Instantiate(notifButtonPrefY);
            Button no = Instantiate(notifButtonPrefN);
            yes.transform.SetParent(notifPanelChild.transform);
            yes.transform.localScale = new Vector3(1, 1, 1);
            yes.GetComponent<RectTransform>().SetAsLastSibling();

            no.transform.SetParent(notifPanelChild.transform);
            no.transform.localScale = new Vector3(1, 1, 1);
            no.GetComponent<RectTransform>().SetAsLastSibling();

            yes.onClick.AddListener(FBYesOnClick);
            no.onClick.AddListener(FBNoOnClick);
        }
        ShowNotification("Want to log out?", 5f);
    }

    void FBYesOnClick()
    {
        FBManager.instance.Logout();
        HideNotification();
    }

    void FBNoOnClick()
    {
        HideNotification();
    }

    public void FBShareAppLink()
    {
        FBManager.instance.ShareAppLink();
    }

    public void UpdateTurnTimer(float timerVal)
    {
        // The label shows whole seconds rounded up, and the fill is the fraction of
        // GameController.TURNTIMER that remains. For example, with TURNTIMER 10 and timerVal 3.2,
        // the text reads 4 and the fill is 0.32.
        timerImage.transform.GetComponentInChildren<Text>().text = Mathf.CeilToInt(timerVal).ToString();
        timerImage.fillAmount = timerVal / GameController.TURNTIMER;
    }

    public void HideTurnTimer()
    {
        // The timer's parent object is what gets shown or hidden; the check skips a redundant
        // SetActive call.
        if (timerImage.transform.parent.gameObject.activeInHierarchy)
        {
            timerImage.transform.parent.gameObject.SetActive(false);
        }
    }

    public void ShowTurnTimer()
    {
        if (!timerImage.transform.parent.gameObject.activeInHierarchy)
        {
            timerImage.transform.parent.gameObject.SetActive(true);
        }
    }

    public void UpdateStatsUI()
    {
        // Menu mode: clearing gameOverStat points every counter at the menu labels, and each one
        // animates from 0 up to the full total.
        gameOverStat = false;
        levelText.text = StatsManager.LEVEL.ToString();
        LevelTextAnim();
        CoinTextAnim();
        XPBarAnim();
        TrophyTextAnim();
    }

    public void DaveHappy()
    {
        // Both reactions lock the yes/no buttons; DaveNormal and DaveThrow change only the sprite
        // and leave the buttons as they are.
        for (int i = 0; i < daveYesNoBtn.Length; i++)
        {
            daveYesNoBtn[i].interactable = false;
        }
        dave.sprite = happy;
    }
    public void DaveSad()
    {
        for (int i = 0; i < daveYesNoBtn.Length; i++)
        {
            daveYesNoBtn[i].interactable = false;
        }
        dave.sprite = sad;
    }
    public void DaveNormal()
    {
        dave.sprite = normal;
    }
    public void DaveThrow()
    {
        dave.sprite = throwing;
    }

    public void UpdateGameEndStatsUI()
    {
        // Game-end mode: sets gameOverStat, hides the XP bar and the level label, and slides in
        // the reward panel. After one second, the length of that slide, it starts the counters,
        // which count gains since Start rather than totals, and reveals the bar and the level.
        gameOverStat = true;
        gExpBar.transform.parent.gameObject.SetActive(false);
        gElevelText.transform.gameObject.SetActive(false);
        gElevelText.text = StatsManager.LEVEL.ToString();
        GameEndRewardPanelAnim();
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.conAnimSound, 0.5f);
        Invoke("CoinTextAnim", 1f);
        Invoke("TrophyTextAnim", 1f);
        Invoke("GameEndXPAnim", 1f);
        Invoke("XPTextAnim", 1f);
        Invoke("LevelTextAnim", 1f);
    }

    public void GameLoseTitleAnim()
    {
        // Moves the lose title up to the position saved by GameLoseSetTitle. If no SetTitle method
        // ran first, topPosGETitle is still Vector3.zero.
        LeanTween.move(gameEndTitles[0].gameObject, topPosGETitle, 0.5f).setEaseOutCubic();
    }

    public void GameWinTitleAnim()
    {
        LeanTween.move(gameEndTitles[1].gameObject, topPosGETitle, 0.5f).setEaseOutCubic();
    }

    public void GameDrawTitleAnim()
    {
        LeanTween.move(gameEndTitles[2].gameObject, topPosGETitle, 0.5f).setEaseOutCubic();
    }

    private void GameLoseSetTitle()
    {
        // Saves the title's current world position as its later resting place, then drops the
        // title from (0, 20, 0) to the world origin over 0.5 s.
        topPosGETitle = gameEndTitles[0].transform.position;
        Vector3 startPos = new Vector3(0, 20, 0);
        gameEndTitles[0].transform.position = startPos;
        LeanTween.move(gameEndTitles[0].gameObject, new Vector3(0, 0, 0), 0.5f).setEaseOutCubic();
    }

    private void GameWinSetTitle()
    {
        // Same sequence as GameLoseSetTitle, applied to the win title at index 1.
        topPosGETitle = gameEndTitles[1].transform.position;
        Vector3 startPos = new Vector3(0, 20, 0);
        gameEndTitles[1].transform.position = startPos;
        LeanTween.move(gameEndTitles[1].gameObject, new Vector3(0, 0, 0), 0.5f).setEaseOutCubic();
    }

    private void GameDrawSetTitle()
    {
        // Same sequence as GameLoseSetTitle, applied to the draw title at index 2.
        topPosGETitle = gameEndTitles[2].transform.position;
        Vector3 startPos = new Vector3(0, 20, 0);
        gameEndTitles[2].transform.position = startPos;
        LeanTween.move(gameEndTitles[2].gameObject, new Vector3(0, 0, 0), 0.5f).setEaseOutCubic();
    }

    void GameEndRewardPanelAnim()
    {
        // Remembers the panel's layout position, jumps the panel to (0, 20, 0) and slides it back
        // over one second.
        Vector3 finalPos = rewardPanel.transform.position;
        Vector3 startPos = new Vector3(0, 20, 0);
        rewardPanel.transform.position = startPos;
        LeanTween.move(rewardPanel, finalPos, 1f);
    }

    void GameEndCoinAnim()
    {
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.rewardAnimSound, 0);
        // Returns the coin icon to the local position captured in Start, with a bouncing ease.
        LeanTween.moveLocal(gECoin.transform.gameObject, gECoinFinalPos, 1f).setEaseInOutBounce();
    }

    void GameEndTrophyAnim()
    {
        LeanTween.moveLocal(gETrophy.transform.gameObject, gETrophyFinalPos, 1f).setEaseInOutBounce();
    }

    void GameEndXPAnim()
    {
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.rewardAnimSound, 0);
        // Reveals the XP bar that UpdateGameEndStatsUI hid, and returns the XP icon to its
        // captured local position.
        gExpBar.transform.parent.gameObject.SetActive(true);
        LeanTween.moveLocal(gEXP.transform.gameObject, gEXPFinalPos, 1f).setEaseInOutBounce();
    }

    void LevelTextAnim()
    {
        if (!gameOverStat)
        {
            LeanTween.scale(levelText.gameObject, new Vector3(2, 2, 1), 1f).setEasePunch().setDelay(0.1f);
        }
        else
        {
            // In game-end mode the level label is made visible first, since UpdateGameEndStatsUI
            // hid it. Both modes punch the label to twice its size.
            gElevelText.transform.gameObject.SetActive(true);
            LeanTween.scale(gElevelText.gameObject, new Vector3(2, 2, 1), 1f).setEasePunch().setDelay(0.1f);
        }
    }

    void CoinTextAnim()
    {
        if (!gameOverStat)
        {
            // Menu mode counts from 0 to the full coin total.
            LeanTween.value(0, StatsManager.COINS, 1f).setOnUpdate(CoinTxtUpdate).setEaseOutCirc().setDelay(0.1f);
        }
        else
        {
            // Game-end mode counts only the gain: finishing with 250 coins after starting the
            // scene with 200 counts from 0 to 50.
            LeanTween.value(0, StatsManager.COINS - levelStartCoin, 1f).setOnUpdate(CoinTxtUpdate).setEaseOutCirc().setDelay(0.1f);
        }
    }

    void TrophyTextAnim()
    {
        if (!gameOverStat)
        {
            LeanTween.value(0, StatsManager.TROPHY, 1f).setOnUpdate(TrophyTxtUpdate).setEaseOutCirc().setDelay(0.1f);
        }
        else
        {
            LeanTween.value(0, StatsManager.TROPHY - levelStartTrophy, 1f).setOnUpdate(TrophyTxtUpdate).setEaseOutCirc().setDelay(0.1f);
        }
    }

    void XPBarAnim()
    {
        // Multiplying by 1f forces float division. With XP 150 and NEXTLEVELXP 400, the bar fills
        // from 0 to 0.375 instead of the 0 that integer division would give. The fill always uses
        // total XP, whatever gameOverStat holds.
        LeanTween.value(0, (StatsManager.XP * 1f) / (StatsManager.NEXTLEVELXP), 1f).setOnUpdate(XPBarUpdate).setEaseOutCirc().setDelay(0.1f);
        XPTextAnim();
    }

    void XPBarUpdate(float val)
    {
        // Chooses the menu bar or the game-end bar from gameOverStat on every update, and skips a
        // bar that is missing.
        if (!gameOverStat)
        {
            if (xpBar != null)
            {
                xpBar.fillAmount = val;
            }
        }
        else
        {
            if (gExpBar != null)
            {
                gExpBar.fillAmount = val;
            }
        }
    }

    void XPTextAnim()
    {
        if (!gameOverStat)
        {
            LeanTween.value(0, StatsManager.XP, 1f).setOnUpdate(XPBarUpdateTxt).setEaseOutCirc().setDelay(0.1f);
        }
        else
        {
            // Game-end mode counts the XP gained since Start: going from 30 to 75 counts from 0 to
            // 45.
            LeanTween.value(0, StatsManager.XP - levelStartXP, 1f).setOnUpdate(XPBarUpdateTxt).setEaseOutCirc().setDelay(0.1f);
        }
    }

    void XPBarUpdateTxt(float val)
    {
        if (!gameOverStat)
        {
            if (xpText != null)
            {
                // The menu label reads "current/next", for example "150/400"; the game-end label
                // shows only the gained amount.
                xpText.text = ((int)val).ToString() + "/" + StatsManager.NEXTLEVELXP;
            }
        }
        else
        {
            if (gExpText != null)
            {
                gExpText.text = ((int)val).ToString();
            }
        }
    }

    void TrophyTxtUpdate(float val)
    {
        if (!gameOverStat)
        {
            if (trophyText != null)
            {
                // Truncates the tweened float to an int for display, so 12.9 shows as 12 until the
                // tween reaches its end value.
                trophyText.text = ((int)val).ToString();
            }
        }
        else
        {
            if (gEtrophyText != null)
            {
                gEtrophyText.text = ((int)val).ToString();
            }
        }
    }

    void CoinTxtUpdate(float val)
    {
        if (!gameOverStat)
        {
            if (coinText != null)
            {
                coinText.text = ((int)val).ToString();
            }
        }
        else
        {
            if (gEcoinText != null)
            {
                gEcoinText.text = ((int)val).ToString();
            }
        }
    }

    #region MULTIPLAYER
    public void LoadLobbyScene()
    {
        // Sets the mode to MULTILAN before loading the "Lobby" scene.
        GameController.GAMEMODE = GAMEMODES.MULTILAN;
        SceneManager.LoadScene("Lobby");
    }

    public void BackToLobby()
    {
        // Hands navigation back to the lobby manager singleton.
        LobbyManager.s_Singleton.BackToMultiplayerHome();
    }
    #endregion MULTIPLAYER
}
