/*
 * Runs the game's jobs end to end as a player would, through the base class's Do actions (clicks,
 * swipes, keys, waits, joins and drops), each against a fresh run built by the base constructor.
 * Most tests first set files or environment variables (saved prefs, Play Games scores, account
 * names, ad fill), boot the main menu with a seed for UnityEngine.Random, then check UI fields,
 * statics, prefs, log lines and written files. Match, PassAndPlay and Lobby walk the menus into
 * the three kinds of match, and Flick and FlickOff shoot a pen by swiping across it. LoseMatch and
 * WaitPrompt poll in fixed waits with a cap and assert afterwards, so a stalled game fails instead
 * of hanging, and Relaunch carries saved state into a new boot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.Native.Cwrapper;
using GooglePlayGames.Native.PInvoke;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test per job of JOBS.md, each driven from its start as the player does it.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Searches every scene object and all its children, inactive ones included, for the first
    /// transform with this name; First throws when none matches, which fails the test.
    /// </summary>
    static GameObject Find(string name) =>
        EngineHost.SceneObjects().SelectMany(g => g.GetComponentsInChildren<Transform>(true)).First(t => t.name == name).gameObject;

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Pens() orders the Player-tagged objects by name, so this is the first of them; in
    /// single-player there is only one (Job12 asserts a single Player pen).
    /// </summary>
    static Pen Mine => Pens()[0].GetComponent<Pen>();

    static GameController GC => GameController.instance;

    /// <summary>
    /// Goes from the main menu to a single-player match against the given number of computer pens;
    /// the closing wait lets frames run after the scene change before callers look the pens up.
    /// </summary>
    void Match(int opponents)
    {
        Do("click ShowOpponentNoSelectPanel");
        Do("click SetOpponentClick " + opponents);
        Do("click LoadSinglePlayer");
        Do("wait 0.1");
    }

    /// <summary>A hard flick across the pen, away from the table's centre.</summary>
    void FlickOff(GameObject pen)
    {
        Vector3 side = pen.transform.right;
        Vector3 p = pen.transform.position;
        // The world origin stands for the table's centre: when the right axis points toward it
        // (negative dot product with the position) the swipe is reversed. Example: a pen at (2, 0)
        // with right (1, 0) gives 2 > 0, so sign 3 and Flick swipes from x 0.5 to 3.5, outward.
        float sign = side.x * p.x + side.y * p.y < 0 ? -3 : 3;
        Flick(pen, side.x * sign, side.y * sign);
    }

    /// <summary>Plays the player's pen off the table on its turn until the match is over.</summary>
    void LoseMatch()
    {
        Pen mine = Mine;
        // Polls at most 60 times with half a second of game time each, about 30 seconds in all,
        // and stops early once the first end-of-game button shows.
        for (int i = 0; i < 60 && !UI.gameEndButtons[0].activeSelf; i++)
        {
            // Shoots only when the pen is still in play, marked as on turn and input is accepted;
            // otherwise the wait lets the computer's turn or the turn timer run.
            if (InPlay(mine.gameObject) && mine.selectedImage.activeSelf && !GC.inputMan.disableInput)
            {
                FlickOff(mine.gameObject);
            }
            Do("wait 0.5");
        }
        // Checks both that the capped loop saw the match end and that it ended as a loss, not a
        // win or a draw.
        Assert.True(UI.gameOverPanel.activeSelf);
    }

    [Fact]
    public void Job01_MenuShowsSavedStats()
    {
        // Prefs lines are type, key and value separated by tabs, the form PlayerPrefs reads back;
        // "i" marks an int.
        File.WriteAllLines(PrefsFile, new[] { "i\tCOIN\t120", "i\tXP\t130", "i\tTROPHY\t14" });
        Boot();
        Do("wait 2");
        Assert.Equal("120", UI.coinText.text);
        Assert.Equal("14", UI.trophyText.text);
        // 130 XP is expected to put the player at level 3, with 150 as the XP needed for the next
        // level.
        Assert.Equal("3", UI.levelText.text);
        Assert.Equal("130/150", UI.xpText.text);
    }

    [Fact]
    public void Job02_SoundOnOffRemembered()
    {
        Boot();
        Do("click SoundOnOff");
        Assert.Equal(0f, AudioListener.volume);
        // Relaunch quits (saving prefs) and boots again, and Statics puts the volume back to 1 in
        // between, so the muted volume here must come from the saved setting.
        Relaunch();
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(UI.soundOff, UI.menuSoundBtn.image.sprite);
        Do("click ShowHelpPanel");
        // A button click while muted is expected to log the click sound as muted rather than
        // playing it.
        Assert.True(Logged("buttonClickSound muted"));
        Do("click SoundOnOff");
        Relaunch();
        Assert.Equal(1f, AudioListener.volume);
        Assert.Same(UI.soundOn, UI.menuSoundBtn.image.sprite);
    }

    [Fact]
    public void Job03_HelpAndAboutPanels()
    {
        Boot();
        Do("click ShowHelpPanel");
        Assert.True(UI.helpPanel.activeSelf);
        Assert.False(UI.menuPanel.activeSelf);
        Do("click HideHelpPanel");
        Assert.False(UI.helpPanel.activeSelf);
        Assert.True(UI.menuPanel.activeSelf);
        Do("click ShowAboutPanel");
        Assert.True(UI.aboutPanel.activeSelf);
        Assert.False(UI.statsPanel.activeSelf);
        Do("click HideAboutPanel");
        Assert.False(UI.aboutPanel.activeSelf);
        Assert.True(UI.menuPanel.activeSelf && UI.statsPanel.activeSelf);
    }

    [Fact]
    public void Job04_SinglePlayerSetUp()
    {
        Boot();
        Do("click ShowOpponentNoSelectPanel");
        Assert.True(UI.opponentSelectPanel.activeSelf);
        Do("click SetOpponentClick 3");
        Assert.Equal(3, GC.opponentCount);
        Assert.False(UI.opponentSelectPanel.activeSelf);
        Assert.True(UI.singleSelectPenPanel.activeSelf);
        Assert.Equal("Play", UI.playBtnText.text);
        StretchUIContent strip = UI.singleSelectPenPanel.GetComponentInChildren<StretchUIContent>();
        // A right-to-left swipe across the pen strip moves the selection one pen on, to pen 1,
        // which is still locked, so the play button reads Buy.
        Do("swipe 1 0 -1 0");
        Do("wait 1");
        Assert.Equal(1, GC.selectedPlayerPen);
        Assert.Equal("Buy", UI.playBtnText.text);
        // pen 1 is heavier and turns less than pen 0
        Assert.True(strip.pwrFills[1].fillAmount > strip.pwrFills[0].fillAmount && strip.pwrFills[0].fillAmount >= 0.5f);
        Assert.True(strip.spinFills[1].fillAmount < strip.spinFills[0].fillAmount && strip.spinFills[1].fillAmount > 0.5f);
        // Playing a locked pen stays in the menu and opens the coin panel with the unlock price of
        // 100.
        Do("click LoadSinglePlayer");
        Assert.Equal("MainMenu", Scene);
        Assert.True(UI.coinPanel.activeSelf);
        Assert.Equal("100", UI.penUnlockText.text);
        Do("click HideCoinPanel");
        Do("swipe -1 0 1 0");
        Assert.Equal(0, GC.selectedPlayerPen);
        Assert.Equal("Play", UI.playBtnText.text);
        Do("click LoadSinglePlayer");
        Assert.Equal("SinglePlayer", Scene);
        Assert.Equal(3, Pens("EnemyPen").Length);
    }

    [Fact]
    public void Job05_UnlockPenWithCoins()
    {
        // 170 coins pay for one unlock of 100, leaving 70, which is too few for the next pen.
        File.WriteAllLines(PrefsFile, new[] { "i\tCOIN\t170" });
        Boot();
        Do("click ShowOpponentNoSelectPanel");
        Do("click SetOpponentClick 1");
        // The first child of a pen button is its lock image; button 0 is the one whose lock goes
        // when pen 1 is unlocked below.
        GameObject lock1 = UI.penSelectButtons[0].transform.GetChild(0).gameObject;
        Assert.True(lock1.activeSelf);
        Do("swipe 1 0 -1 0");
        Do("click LoadSinglePlayer");
        Do("click ShowRewardVideoPanel");
        Assert.Equal(70, StatsManager.COINS);
        Assert.False(lock1.activeSelf);
        Assert.False(UI.coinPanel.activeSelf);
        Assert.Equal("Play", UI.playBtnText.text);
        Do("swipe 1 0 -1 0");
        Do("click LoadSinglePlayer");
        // With 70 coins the second purchase fails: coins stay at 70, the earn-coins panel opens
        // and the next pen's lock stays shown.
        Do("click ShowRewardVideoPanel");
        Assert.Equal(70, StatsManager.COINS);
        Assert.True(UI.coinEarnPanel.activeSelf);
        Assert.True(UI.penSelectButtons[1].transform.GetChild(0).gameObject.activeSelf);
        // After a relaunch, the unlock and the 70 coins must come back from the saved prefs.
        Relaunch();
        Do("click ShowOpponentNoSelectPanel");
        Do("click SetOpponentClick 1");
        Assert.False(UI.penSelectButtons[0].transform.GetChild(0).gameObject.activeSelf);
        Do("wait 1.5");
        Assert.Equal("70", UI.coinText.text);
    }

    [Fact]
    public void Job06_EarnCoinsWithRewardedVideo()
    {
        Boot();
        Do("click ShowOpponentNoSelectPanel");
        Do("click SetOpponentClick 1");
        // Four swipes move the selection from pen 0 to pen 4.
        for (int i = 0; i < 4; i++)
        {
            Do("swipe 1 0 -1 0");
        }
        Do("click LoadSinglePlayer");
        Do("click ShowRewardVideoPanel");
        Do("click EarnCoin");
        Assert.True(Logged("Unity ad 'rewardedVideo' shown"));
        // The rewarded video is worth 100 coins, from a start of 0.
        Assert.Equal(100, StatsManager.COINS);
        Assert.False(UI.coinEarnPanel.activeSelf);
        Do("wait 1.5");
        Assert.Equal("100", UI.coinText.text);
        // Unity Ads has no ad; AdMob plays the video it loaded before running out of ads too
        Environment.SetEnvironmentVariable("UNITY_ADS_NOFILL", "1");
        Environment.SetEnvironmentVariable("ADMOB_NOFILL", "1");
        // With both ad networks out of fill, the AdMob video loaded earlier still plays once,
        // bringing coins to 200.
        Do("click ShowRewardVideoPanel");
        Do("click EarnCoin");
        Assert.True(Logged("AdMob: rewarded video ANDROID_REWARDED_ID played"));
        Assert.Equal(200, StatsManager.COINS);
        // The next try has no video left: coins stay at 200 and the no-video panel replaces both
        // coin panels.
        Do("click ShowRewardVideoPanel");
        Do("click EarnCoin");
        Assert.Equal(200, StatsManager.COINS);
        Assert.True(UI.noVdoPanel.activeSelf);
        Assert.False(UI.coinEarnPanel.activeSelf || UI.penUnlockPanel.activeSelf);
        Do("click HideNoVdoPanel");
        Assert.False(UI.coinPanel.activeSelf);
    }

    [Fact]
    public void Job07_PassAndPlaySetUp()
    {
        Boot();
        // Backing out from player 2's choice and opening the panel again starts over at player 1
        Do("click ShowPlayerVsPlayerSelectPenPanel");
        Do("click PlayerVSPlayerNextClick");
        Do("wait 2.5");
        Do("click HidePlayerVsPlayerSelectPenPanel");
        Do("click ShowPlayerVsPlayerSelectPenPanel");
        Assert.True(UI.playerVsPlayerSelectPenPanel.activeSelf);
        Assert.Equal("PLAYER 1", UI.playerVsPlayerSelTitleText.text);
        Do("swipe 1 0 -1 0");
        // Player 1 swipes once to pen 1 and player 2 swipes twice to pen 2, which the clone names
        // below reflect; Pens sorts by name.
        Do("click PlayerVSPlayerNextClick");
        Assert.Equal("PLAYER 2", UI.playerVsPlayerSelTitleText.text);
        Do("wait 2.5");
        Do("swipe 1 0 -1 0");
        Do("swipe 1 0 -1 0");
        Do("click PlayerVSPlayerNextClick");
        Assert.Equal("PlayerVSPlayer", Scene);
        Do("wait 0.1");
        GameObject[] pens = Pens();
        Assert.Equal(new[] { "Pen1(Clone)", "Pen2(Clone)" }, pens.Select(p => p.name));
        Assert.Equal(new[] { "1", "2" }, pens.Select(p => p.GetComponent<Pen>().playerNumberMesh.text));
        Assert.Empty(Pens("EnemyPen"));
    }

    [Fact]
    public void Job08_FacebookConnectLogoutShare()
    {
        // The account set here is what the Facebook login is expected to return, and its name then
        // shows on the connect button.
        Environment.SetEnvironmentVariable("FB_ACCOUNT", "Alice Doe");
        Boot();
        Do("click FBLogin");
        Do("wait 1");
        Assert.Equal("Alice Doe", UI.fbConnectText.text);
        Assert.Same(FBManager.instance.userImage, UI.fbProfImage.sprite.texture);
        Do("click FBShareAppLink");
        Assert.True(Logged("Facebook: shared link https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_NAME"));
        // A login click on a connected account asks to log out; No keeps the session, and Yes
        // below ends it and restores the default image.
        Do("click FBLogin");
        Do("wait 0.5");
        Assert.True(UI.notificationPanel.activeSelf);
        Assert.Equal("Want to log out?", UI.notifPanelText.text);
        Do("click No");
        Do("wait 1");
        Assert.False(UI.notificationPanel.activeSelf);
        Assert.Equal("Alice Doe", UI.fbConnectText.text);
        Do("click FBLogin");
        Do("wait 0.5");
        Do("click Yes");
        Do("wait 1");
        Assert.Equal("Connect", UI.fbConnectText.text);
        Assert.Same(FBManager.instance.fbImage, UI.fbProfImage.sprite);
        Assert.False(FBManager.IsLoggedIn());
    }

    [Fact]
    public void Job09_PlayGamesSignInAndSync()
    {
        // With no Play Games account set, sign-in fails and LOGININFO reads -1, so the lost
        // match's 5 XP are kept as OFFLINEXP.
        Boot(5);
        Assert.Equal(-1, GPGManager.LOGININFO);
        Match(1);
        FlickOff(Mine.gameObject);
        Do("wait 5");
        Assert.True(UI.gameOverPanel.activeSelf);
        Assert.Equal(5, PlayerPrefs.GetInt("OFFLINEXP"));
        Environment.SetEnvironmentVariable("PLAYGAMES_ACCOUNT", "alice");
        string store = Path.Combine(Dir, "playgames.txt");
        // Store lines are account, kind, leaderboard and score, tab separated; this account starts
        // with 40 XP and 20 trophies on the leaderboards.
        File.WriteAllLines(store, new[] { "alice\tscore\tLEADERBOARD_XP_ID\t40", "alice\tscore\tLEADERBOARD_TROPHY_ID\t20" });
        Relaunch();
        Do("wait 2");
        // The 5 offline XP are added to the leaderboard's 40, giving 45 toward the next level at
        // 50; the sum is written back to the store and OFFLINEXP drops to 0.
        Assert.Equal("45/50", UI.xpText.text);
        Assert.Equal("20", UI.trophyText.text);
        Assert.Contains("alice\tscore\tLEADERBOARD_XP_ID\t45", File.ReadAllLines(store));
        Assert.Equal(0, PlayerPrefs.GetInt("OFFLINEXP"));
        Do("click ShowXPLeaderBoard");
        Do("click ShowTrophyLeaderBoard");
        Do("click ShowGPGAchievements");
        Assert.True(Logged("PlayGames leaderboard LEADERBOARD_XP_ID: alice 45"));
        Assert.True(Logged("PlayGames leaderboard LEADERBOARD_TROPHY_ID: alice 20"));
        Assert.True(Logged("PlayGames achievements of alice"));
        Relaunch();
        // A relaunch with the same account is expected to give LOGININFO 1 and the same user;
        // switching to an account without entries gives 2.
        Assert.Equal(1, GPGManager.LOGININFO);
        Assert.True(GPGManager.IsSameUser());
        // An account with no leaderboard entries yet keeps the local totals
        Environment.SetEnvironmentVariable("PLAYGAMES_ACCOUNT", "bob");
        Relaunch();
        Do("wait 2");
        Assert.Equal(2, GPGManager.LOGININFO);
        Assert.False(Logged("NullReferenceException"));
        // The second account has no entries, so the local 45 XP stay shown instead of being
        // replaced, and nothing throws.
        Assert.Equal("45/50", UI.xpText.text);
    }

    [Fact]
    public void Job10_EscapeQuitsSavingStats()
    {
        File.WriteAllLines(PrefsFile, new[] { "i\tCOIN\t70" });
        Boot();
        Do("click ShowOpponentNoSelectPanel");
        // Escape quits even while the opponent panel is open, and quitting writes every stat, XP 0
        // included, to the prefs file.
        Do("key Escape");
        Assert.True(EngineHost.QuitRequested);
        Assert.Contains("i\tCOIN\t70", File.ReadAllLines(PrefsFile));
        Assert.Contains("i\tXP\t0", File.ReadAllLines(PrefsFile));
    }

    [Fact]
    public void Job11_MenuDecorationsAnimate()
    {
        Boot();
        Transform pen = Find("MenuPen0").transform, spark = Find("Sparkle0").transform;
        Vector3 pos = pen.position;
        Sprite eyes = pen.GetComponent<Image>().sprite;
        bool moved = false, sparkled = false, blinked = false;
        // 150 steps of 0.04 seconds give 6 seconds of game time in which the menu pen must move,
        // the sparkle grow past 1.01 and the pen's sprite change at least once.
        for (int i = 0; i < 150; i++)
        {
            Do("wait 0.04");
            moved |= pen.position != pos;
            sparkled |= spark.localScale.x > 1.01f;
            blinked |= pen.GetComponent<Image>().sprite != eyes;
        }
        Assert.True(moved && sparkled && blinked);
        Assert.True(Find("FireCrack0").activeSelf && Find("FireCrack1").activeSelf);
        Assert.True(Logged("fireCrackSound plays"));
    }

    [Fact]
    public void Job12_SinglePlayerSetUp()
    {
        Boot(2);
        Match(3);
        GameObject[] pens = Pens().Concat(Pens("EnemyPen")).ToArray();
        // Seed 2 with three opponents gives four pens, one the player's, each on a different spawn
        // point and numbered 1 to 4, with only number 1 on turn.
        Assert.Equal(4, pens.Length);
        Assert.Single(Pens());
        Vector3[] spawns = GameObject.FindGameObjectsWithTag("Spawn").Select(s => s.transform.position).ToArray();
        Assert.All(pens, p => Assert.Contains(p.transform.position, spawns));
        Assert.Equal(4, pens.Select(p => p.transform.position).Distinct().Count());
        Assert.Equal(new[] { "1", "2", "3", "4" }, pens.Select(p => p.GetComponent<Pen>().playerNumberMesh.text).OrderBy(t => t));
        Assert.Equal(new[] { "1" }, pens.Where(p => p.GetComponent<Pen>().selectedImage.activeSelf).Select(p => p.GetComponent<Pen>().playerNumberMesh.text));
        Assert.True(UI.timerImage.transform.parent.gameObject.activeInHierarchy);
        Assert.Equal("20", UI.timerImage.GetComponentInChildren<Text>().text);
        TableManager tm = UnityEngine.Object.FindObjectOfType<TableManager>();
        Assert.Contains(tm.tableRenderer.sprite, tm.tableSprites);
        Assert.Contains(tm.floorRenderer.material, tm.floorMats);
        // A banner is expected as soon as a single-player match starts.
        Assert.True(Logged("AdMob: banner ANDROID_BANNER_ID shown"));
    }

    [Fact]
    public void Job13_PlayerShot()
    {
        Boot(5);
        Match(1);
        GameObject pen = Mine.gameObject;
        Vector3 at = pen.transform.position;
        // A swipe not built around the pen's position is expected to miss it: the pen keeps its
        // exact place, input stays open and the pen stays on turn.
        Do("swipe 0.2 -0.5 0.9 0.5 0.06");
        Do("wait 0.5");
        Assert.Equal(at, pen.transform.position);
        Assert.False(GC.inputMan.disableInput);
        Assert.True(Mine.selectedImage.activeSelf);
        // A flick across the pen closes input and clears the on-turn mark before any time passes,
        // and moves the pen up within 0.3 seconds.
        Flick(pen, 0.3f, 0.8f);
        Assert.True(GC.inputMan.disableInput);
        Assert.False(Mine.selectedImage.activeSelf);
        Do("wait 0.3");
        Assert.True(pen.transform.position.y > at.y + 0.1f);
        // No object whose name starts with "Line(" may remain after the shot.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.name.StartsWith("Line(")));
    }

    [Fact]
    public void Job14_ComputerShot()
    {
        Boot(1);
        Match(1);
        GameObject enemy = Pens("EnemyPen")[0], mine = Mine.gameObject;
        Vector3 at = enemy.transform.position, minePos = mine.transform.position;
        // With seed 1 the computer's pen is on turn first; it holds still for 0.8 seconds, has
        // shot toward +x by 1.3 seconds, and within 3 more seconds the player's pen has been
        // moved.
        Assert.True(enemy.GetComponent<Pen>().selectedImage.activeSelf);
        Do("wait 0.8");
        Assert.Equal(at, enemy.transform.position);
        Do("wait 0.5");
        Assert.False(enemy.GetComponent<Pen>().selectedImage.activeSelf);
        Assert.True(enemy.transform.position.x > at.x + 0.1f);
        Do("wait 3");
        Assert.NotEqual(minePos, mine.transform.position);
    }

    [Fact]
    public void Job15_TurnFlow()
    {
        Boot(1);
        Match(1);
        Pen enemy = Pens("EnemyPen")[0].GetComponent<Pen>();
        // By 1.2 seconds neither pen shows its top circle; the loop then waits up to 4 seconds for
        // the turn to reach the player.
        Do("wait 1.2");
        Assert.False(enemy.topCircle.activeSelf || Mine.topCircle.activeSelf);
        for (int i = 0; i < 40 && !Mine.selectedImage.activeSelf; i++)
        {
            Do("wait 0.1");
        }
        Assert.True(Mine.selectedImage.activeSelf && Mine.topCircle.activeSelf);
        Assert.False(enemy.selectedImage.activeSelf);
        Assert.Equal(1, GC.turnMan.playerTurn);
        Assert.True(Logged("penHitSound plays"));
        Assert.Contains(EngineHost.SceneObjects(), g => g.name == "HitParticleE(Clone)");
        // The turn timer starts at 20, so 10 remain after 10 seconds; 10.4 more runs it out and
        // passes the turn to the computer (playerTurn 0).
        Do("wait 10");
        Assert.Equal("10", UI.timerImage.GetComponentInChildren<Text>().text);
        Do("wait 10.4");
        Assert.Equal(0, GC.turnMan.playerTurn);
        Assert.False(Mine.selectedImage.activeSelf);
    }

    [Fact]
    public void Job16_PenOffTableLeavesPlay()
    {
        Boot(5);
        Match(1);
        GameObject pen = Mine.gameObject;
        // At seed 5 a one-unit flick to +x takes the pen off the table: its collider turns off
        // while the object stays active, it shrinks below half size, then is hidden, all within
        // about 1.8 seconds.
        Flick(pen, 1, 0);
        for (int i = 0; i < 50 && pen.GetComponent<Collider2D>().enabled; i++)
        {
            Do("wait 0.02");
        }
        Assert.False(pen.GetComponent<Collider2D>().enabled);
        Assert.True(pen.activeSelf);
        Do("wait 0.4");
        Assert.True(pen.transform.localScale.x < 0.5f);
        Do("wait 0.4");
        Assert.False(pen.activeSelf);
        // The computer's pen must stay in play, untouched by this.
        Assert.True(InPlay(Pens("EnemyPen")[0]));
    }

    [Fact]
    public void Job17_MatchResults()
    {
        // seed 5: the player's pen (on turn) and the computer's face each other across the table
        var cases = new (float dx, string panel, string result, int coins, int trophies, int xp)[]
        {
            (-1.5f, "GameWinPanel", "win", 30, 7, 10), (-3f, "GameDrawPanel", "draw", 20, 3, 9), (1f, "GameOverPanel", "lose", 10, 0, 5)
        };
        int coins = 0;
        Boot(5);
        foreach (var c in cases)
        {
            Match(1);
            Flick(Mine.gameObject, c.dx, 0);
            Do("wait 10");
            Assert.True(Find(c.panel).activeSelf, c.panel);
            // Exactly one of the three end panels may be open.
            Assert.Equal(1, new[] { UI.gameWinPanel, UI.gameDrawPanel, UI.gameOverPanel }.Count(p => p.activeSelf));
            Assert.Equal(new[] { c.coins, c.trophies, c.xp }.Select(v => v.ToString()), new[] { UI.gEcoinText.text, UI.gEtrophyText.text, UI.gExpText.text });
            Assert.All(UI.gameEndButtons, b => Assert.True(b.activeSelf));
            Assert.Equal(coins += c.coins, StatsManager.COINS);
            Assert.True(Logged("analytics: GameOver gameover=" + c.result));
            // Seed 5 again, so the next case starts from the same layout.
            Relaunch(5);
        }
        // The last case is a loss, so the win streak is back at 0, and only the first case was a
        // win.
        Assert.Equal(0, PlayerPrefs.GetInt("WINSTREAK"));
        Assert.Equal(1, PlayerPrefs.GetInt("WINCOUNT"));
    }

    void WaitPrompt()
    {
        // Polls up to 300 half-second waits, 150 seconds of game time, for the options panel to
        // open.
        for (int i = 0; i < 300 && !UI.optionsPanel.activeSelf; i++)
        {
            Do("wait 0.5");
        }
        Assert.True(UI.optionsPanel.activeSelf);
    }

    [Fact]
    public void Job18_ObstaclePrompt()
    {
        // The prompt and the spawner are the turn manager's, in every local match; in pass-and-play
        // nobody is knocked off while the turn timer passes the turns.
        Boot(7);
        PassAndPlay();
        WaitPrompt();
        // Left alone, the prompt stays open at least 4 seconds and is gone 2.5 seconds later.
        Do("wait 4");
        Assert.True(UI.optionsPanel.activeSelf);
        Do("wait 2.5");
        Assert.False(UI.optionsPanel.activeSelf);
        Do("click Restart");
        WaitPrompt();
        Do("click DisableObstacles");
        // Disabling closes the prompt and turns the obstacle spawner off; Restart brings the
        // prompt back for the next choice.
        Do("wait 1.5");
        Assert.False(UI.optionsPanel.activeSelf);
        Assert.False(GC.obsSpawner.enabled);
        Do("click Restart");
        WaitPrompt();
        Do("click EnableObstacles");
        Assert.True(GC.obsSpawner.enabled);
        // Waits up to 250 seconds of game time for the first obstacle; 1.1 seconds later it must
        // rest on its spawn point, one of the children of ObstacleSpots (Skip(1) drops
        // ObstacleSpots itself, which GetComponentsInChildren lists first), with its collider on.
        for (int i = 0; i < 500 && GC.obsSpawner.activeObstacles.Count == 0; i++)
        {
            Do("wait 0.5");
        }
        Obstacle obs = GC.obsSpawner.activeObstacles.First();
        Assert.True(obs.gameObject.activeSelf);
        Do("wait 1.1");
        Assert.Equal(obs.spawnPos, obs.transform.position);
        Assert.Contains(obs.spawnPos, Find("ObstacleSpots").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position));
        Assert.True(obs.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void Job19_PauseRestartBackAndAds()
    {
        Boot(1);
        Match(1);
        GameObject enemy = Pens("EnemyPen")[0];
        Vector3 at = enemy.transform.position;
        Do("click Pause");
        Assert.True(UI.pausePanel.activeSelf);
        // While paused, 3 seconds must leave the computer's pen where it was; after Resume it
        // moves within 1.5 seconds.
        Do("wait 3");
        Assert.Equal(at, enemy.transform.position);
        Do("click Resume");
        Assert.False(UI.pausePanel.activeSelf);
        Do("wait 1.5");
        Assert.NotEqual(at, enemy.transform.position);
        Do("click Restart");
        Assert.Equal("SinglePlayer", Scene);
        // Restart reloads the single-player scene with every pen at rest.
        Assert.All(Pens().Concat(Pens("EnemyPen")), p => Assert.Equal(0f, p.GetComponent<Rigidbody2D>().velocity.magnitude));
        Do("click Pause");
        Do("click BackToMainMenu");
        Assert.Equal("MainMenu", Scene);
        // Going back to the menu from pause must leave game time at normal speed.
        Assert.Equal(1f, Time.timeScale);
        Match(1);
        LoseMatch();
        // After a lost match RestartAd 1 is expected to show an AdMob interstitial; of the two
        // later returns through BackToMainMenuAd 0, only the second shows the Unity video.
        Do("click RestartAd 1");
        Assert.True(Logged("AdMob: interstitial ANDROID_INTERSTITIAL_ID shown"));
        LoseMatch();
        Do("click BackToMainMenuAd 0");
        Assert.False(Logged("Unity ad 'video' shown"));
        Match(1);
        LoseMatch();
        Do("click BackToMainMenuAd 0");
        Assert.Equal("MainMenu", Scene);
        Assert.True(Logged("Unity ad 'video' shown"));
    }

    [Fact]
    public void Job20_ReplayGif()
    {
        Environment.SetEnvironmentVariable("FB_ACCOUNT", "Alice Doe");
        Boot(5);
        Match(1);
        // At seed 5 this flick takes the player's pen off and ends the match; the replay is
        // written as replay.gif in the data folder and must start with the GIF89a header.
        Flick(Mine.gameObject, 1, 0);
        Do("wait 5");
        string gif = Path.Combine(Dir, "replay.gif");
        Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(gif), 0, 6));
        Assert.True(UI.gifPanel.activeSelf);
        Assert.True(UI.gifRndTexArr.Count > 10);
        HashSet<Texture> shown = new HashSet<Texture>();
        // Over 60 steps of 0.02 seconds the replay must show more than 10 different frames.
        for (int i = 0; i < 60; i++)
        {
            Do("wait 0.02");
            shown.Add(UI.gifMat.mainTexture);
        }
        Assert.True(shown.Count > 10);
        Do("click HideGIF");
        Assert.False(UI.gifPanel.activeSelf);
        Do("click ShowGIF");
        Assert.True(UI.gifPanel.activeSelf);
        // With the local proxy dropping connections, sharing reports no connection; once it
        // answers again the GIF is posted through the Facebook account and the progress panel
        // closes within 1.5 seconds.
        NetUp = false;
        Do("click ShareGIF");
        Do("wait 0.5");
        Assert.Equal("No internet connection", UI.notifPanelText.text);
        NetUp = true;
        Do("click ShareGIF");
        Do("wait 0.5");
        Assert.True(Logged("Facebook: posted replay.gif (" + new FileInfo(gif).Length + " bytes) to /me/photos as Alice Doe"));
        Assert.Equal("GIF shared", UI.progressText.text);
        Do("wait 1.5");
        Assert.False(UI.progressPanel.activeSelf);
    }

    /// <summary>
    /// Starts a pass-and-play match without changing either player's pen; the waits let the choice
    /// move on to player 2 and the match scene come up.
    /// </summary>
    void PassAndPlay()
    {
        Do("click ShowPlayerVsPlayerSelectPenPanel");
        Do("click PlayerVSPlayerNextClick");
        Do("wait 2.5");
        Do("click PlayerVSPlayerNextClick");
        Do("wait 0.5");
    }

    [Fact]
    public void Job21_PassAndPlayMatch()
    {
        Boot(3);
        PassAndPlay();
        // Ordering by playerNumber puts player 1 first, so pens[turn] is the pen on turn in each
        // round.
        Pen[] pens = Pens().Select(p => p.GetComponent<Pen>()).OrderBy(p => p.playerNumber).ToArray();
        foreach (int turn in new[] { 0, 1 })
        {
            Pen pen = pens[turn];
            Assert.True(pen.selectedImage.activeSelf && !pens[1 - turn].selectedImage.activeSelf);
            // A short flick of 0.2 along the pen's right axis uses the turn; the loop then waits
            // up to 8 seconds for the other pen to be on turn.
            Flick(pen.gameObject, 0.2f * pen.transform.right.x, 0.2f * pen.transform.right.y);
            for (int i = 0; i < 40 && !pens[1 - turn].selectedImage.activeSelf; i++)
            {
                Do("wait 0.2");
            }
        }
        Assert.True(pens[0].selectedImage.activeSelf);
        // Back on player 1's turn, that pen is flicked off, so player 2 is expected to win.
        FlickOff(pens[0].gameObject);
        Do("wait 5");
        Assert.True(UI.gameWinPanel.activeSelf);
        Assert.Equal("PLAYER 2 WON", UI.gameWinText.text);
        Assert.Equal("WINNER", UI.winPanelTitle.text);
    }

    /// <summary>
    /// Hosts from the lobby screen, lets a second player join with pen 3 and readies up, which
    /// starts the networked match.
    /// </summary>
    void Lobby()
    {
        Do("click LoadLobbyScene");
        Do("wait 1");
        Do("click LobbyManager.OnClickHost");
        Do("join Bob 3");
        Do("click LobbyManager.OnClickReady");
        Do("wait 0.5");
    }

    [Fact]
    public void Job22_LobbyToMatch()
    {
        Environment.SetEnvironmentVariable("FB_ACCOUNT", "Alice Doe");
        Boot(3);
        Do("click FBLogin");
        Do("click LoadLobbyScene");
        Do("wait 1");
        Assert.Equal("Lobby", Scene);
        Assert.Equal(GAMEMODES.MULTILAN, GameController.GAMEMODE);
        LobbyTopPanel top = UnityEngine.Object.FindObjectOfType<LobbyTopPanel>();
        GAMEMODES[] modes = { GAMEMODES.MULTILAN, GAMEMODES.MULTIMANUAL, GAMEMODES.MULTIINTERNET };
        // Tabs 1, 2 and 0 in turn each set the game mode at the same index of modes and leave only
        // that tab shown.
        foreach (int tab in new[] { 1, 2, 0 })
        {
            Do("click LobbyTopPanel.ShowPanel " + tab);
            Assert.Equal(modes[tab], GameController.GAMEMODE);
            Assert.Equal(new[] { tab }, Enumerable.Range(0, 3).Where(i => top.tabs[i].activeSelf));
        }
        Do("click LobbyManager.OnClickHost");
        Do("join Bob 3");
        Do("click LobbyManager.OnClickReady");
        Do("wait 0.5");
        Assert.Equal("Multiplayer", Scene);
        NPen[] pens = Pens().Select(p => p.GetComponent<NPen>()).OrderBy(p => p.playerNumber).ToArray();
        // Networked pens are named after their players: the local one after the Facebook account,
        // the joined one after the name given to the join action.
        Assert.Equal(new[] { "Alice Doe", "Bob" }, pens.Select(p => p.name));
        Assert.Equal(new[] { "1", "2" }, pens.Select(p => p.playerNumberMesh.text));
        // The joined player's pen 3 sets both its sprite and its mass, the latter from the x of
        // penRBodyMLA[3]; the host keeps pen 0.
        Assert.Same(GC.penSprites[3], pens[1].GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(GC.penRBodyMLA[3].x, pens[1].GetComponent<Rigidbody2D>().mass);
        Assert.Same(GC.penSprites[0], pens[0].GetComponent<SpriteRenderer>().sprite);
        Assert.NotEqual(pens[0].topCircle.GetComponent<SpriteRenderer>().color, pens[1].topCircle.GetComponent<SpriteRenderer>().color);
        Assert.True(pens[0].isLocalPlayer && !pens[1].isLocalPlayer);
        Assert.True(pens[0].selectedImage.activeSelf);
    }

    [Fact]
    public void Job23_LobbyMatch()
    {
        Boot(3);
        Lobby();
        NPen mine = GC.turnManM.localPen;
        // Knocking the local pen off ends the first lobby match as a loss; RestartAd 1 then starts
        // a new one in the same scene.
        FlickOff(mine.gameObject);
        Do("wait 5");
        Assert.True(mine.isDead);
        Assert.True(UI.gameOverPanel.activeSelf);
        Do("click RestartAd 1");
        Do("wait 0.5");
        Assert.Equal("Multiplayer", Scene);
        mine = GC.turnManM.localPen;
        NPen bob = Pens().Select(p => p.GetComponent<NPen>()).First(p => p != mine);
        Flick(mine.gameObject, 0.2f * mine.transform.right.x, 0.2f * mine.transform.right.y);
        Do("wait 5");
        Assert.Equal(bob.playerNumber, GC.turnManM.playerTurn);
        Assert.True(bob.selectedImage.activeSelf);
        // After the local pen's short flick the turn passes to the other player; when that player
        // drops out, the turn returns and the local player wins.
        Do("drop 1");
        Do("wait 2");
        Assert.Equal(mine.playerNumber, GC.turnManM.playerTurn);
        Assert.True(UI.gameWinPanel.activeSelf);
        GameObject tab = UnityEngine.Object.FindObjectOfType<LobbyTopPanel>().transform.GetChild(0).gameObject;
        Assert.True(tab.activeSelf);
        // Escape toggles the lobby's first tab off and on while the match stays up.
        Do("key Escape");
        Assert.False(tab.activeSelf);
        Do("key Escape");
        Assert.True(tab.activeSelf);
        // Leaving a lobby match through BackToMainMenuAd 0 returns to the lobby panel rather than
        // the main menu, and the ad choice is logged as True.
        Do("click BackToMainMenuAd 0");
        Do("wait 1");
        Assert.Equal("Lobby", Scene);
        Assert.True(LobbyManager.s_Singleton.lobbyPanel.activeSelf);
        Assert.True(Logged("ShowAd: True"));
    }

    [Fact]
    public void Job24_CaptureCapabilitiesResponse()
    {
        // Needs no Boot, since it only exercises the response wrapper over VideoManager's handle
        // table; a zero pointer gives no response at all.
        Assert.Null(GetCaptureCapabilitiesResponse.FromPointer(IntPtr.Zero));
        NativeVideoCapabilities caps = new NativeVideoCapabilities { IsCameraSupported = true };
        // VALID_BUT_STALE counts as success, and the wrapper hands back the very capabilities
        // object stored.
        IntPtr handle = VideoManager.PutCaptureCapabilitiesResponse(CommonErrorStatus.ResponseStatus.VALID_BUT_STALE, caps);
        GetCaptureCapabilitiesResponse response = GetCaptureCapabilitiesResponse.FromPointer(handle);
        Assert.Equal(CommonErrorStatus.ResponseStatus.VALID_BUT_STALE, response.GetStatus());
        Assert.True(response.RequestSucceeded());
        Assert.Same(caps, response.GetData());
        int disposed = VideoManager.DisposedResponses;
        // Disposing twice releases the handle only once and removes it from the table.
        response.Dispose();
        response.Dispose();
        Assert.Equal(disposed + 1, VideoManager.DisposedResponses);
        Assert.False(VideoManager.Handles.ContainsKey(handle));
        // Status 0 is not a success and carries no data; the using block disposes the response at
        // its end.
        using (GetCaptureCapabilitiesResponse failed = GetCaptureCapabilitiesResponse.FromPointer(
            VideoManager.PutCaptureCapabilitiesResponse((CommonErrorStatus.ResponseStatus)0, null)))
        {
            Assert.False(failed.RequestSucceeded());
            Assert.Null(failed.GetData());
        }
    }
}
