/*
 * Keeps the player's coins, XP, trophies and level in static fields and stores them in
 * PlayerPrefs. GameWin, GameDraw and GameLose are the entry points after a match. Each one adds
 * XP, coins and trophies, then reports the new totals to the GPGManager leaderboards. GameWin also
 * updates the win streak and the win count and reports achievements. ADDXP recomputes LEVEL and
 * NEXTLEVELXP each time it runs.
 */
using System;
using UnityEngine;

public static class StatsManager
{

    public static int LEVEL = 1;
    /// <summary>
    /// XP totals at which levels 2 and 3 begin; CALCULATELEVEL also uses them as the first two
    /// terms of the later thresholds.
    /// </summary>
    public static int L2XP = 50, L3XP = 100;
    public static int COINS;
    public static int XP;
    public static int TROPHY;
    public static float L2COINCONST = .5f;
    /// <summary>
    /// XP total at which the next level begins; only CALCULATELEVEL changes it.
    /// </summary>
    public static int NEXTLEVELXP = 50;

    public static void ADDCOINS(int count, int multiplier)
    {
        COINS += count;
    }

    public static void MINUSCOINS(int count, int multiplier)
    {
        COINS -= count;
    }


    public static void ADDXP(int count)
    {
        XP += count;
        CALCULATELEVEL();
    }

    public static void MINUSXP(int count)
    {
        // Clamps at zero instead of going negative.
        if (XP >= count)
            XP -= count;
        else
            XP = 0;
    }

    public static void ADDTROPHY(int count)
    {
        TROPHY += count;
    }

    public static void MINUSTROPHY(int count)
    {
        // Clamps at zero instead of going negative.
        if (TROPHY >= count)
            TROPHY -= count;
        else
            TROPHY = 0;
    }

    /// <summary>
    /// Above L3XP each threshold is the sum of the two before it, so the thresholds run 50, 100,
    /// 150, 250, 400. With XP 200, the loop passes 150, sets the next threshold to 250 and returns
    /// level 4.
    /// </summary>
    public static int CALCULATELEVEL()
    {
        int fib1, fib2;
        fib1 = L2XP;
        fib2 = L3XP;
        if (XP < L2XP)
        {
            NEXTLEVELXP = L2XP;
            LEVEL = 1;
            return LEVEL;
        }
        else if (XP < L3XP)
        {
            NEXTLEVELXP = L3XP;
            LEVEL = 2;
            return LEVEL;
        }
        else
        {
            LEVEL = 3;
            NEXTLEVELXP = fib1 + fib2;
            while (XP >= NEXTLEVELXP)
            {
                fib1 = fib2;
                fib2 = NEXTLEVELXP;
                NEXTLEVELXP = fib1 + fib2;
                LEVEL++;
            }
            return LEVEL;
        }
    }
    #region PlayerPrefs
    public static void SaveStats()
    {
        // Only the three totals are written here, while GetStats also reads the two offline
        // counters into GPGManager.
        PlayerPrefs.SetInt("COIN", COINS);
        PlayerPrefs.SetInt("XP", XP);
        PlayerPrefs.SetInt("TROPHY", TROPHY);
    }

    public static void GetStats()
    {
        COINS = PlayerPrefs.GetInt("COIN", 0);
        XP = PlayerPrefs.GetInt("XP", 0);
        TROPHY = PlayerPrefs.GetInt("TROPHY", 0);
        GPGManager.OFFLINEXP = PlayerPrefs.GetInt("OFFLINEXP", 0);
        GPGManager.OFFLINETROPHY = PlayerPrefs.GetInt("OFFLINETROPHY", 0);
    }

    public static void SaveWinstreak(int count)
    {
        PlayerPrefs.SetInt("WINSTREAK", count);
    }

    public static int GetWinstreak()
    {
        return PlayerPrefs.GetInt("WINSTREAK", 0);
    }
    public static void SaveTotalWinCounts(int count)
    {
        PlayerPrefs.SetInt("WINCOUNT", count);
    }

    public static int GetTotalWinCounts()
    {
        return PlayerPrefs.GetInt("WINCOUNT", 0);
    }

    public static void SaveUnlockedPens(int penNo)
    {
        // Each pen has its own key holding its number, so pen 0 reads back the same as locked.
        PlayerPrefs.SetInt("UnlockedPen" + penNo, penNo);
    }
    public static void DelUnlockedPens(int penNo)
    {
        PlayerPrefs.SetInt("UnlockedPen" + penNo, 0);
    }

    public static int GetUnlockedPens(int penNo)
    {
        return PlayerPrefs.GetInt("UnlockedPen" + penNo, 0);
    }
    #endregion

    public static void GameWin(int count)
    {
        int gainedXP = 10;
        ADDXP(10);
        // The streak is incremented and then read back, so a bonus applies only on exactly the
        // 3rd, 5th or 10th straight win; a third straight win gives 10 + 20 = 30 XP.
        SaveWinstreak(GetWinstreak() + 1);
        switch (GetWinstreak())
        {
            case 3:
                ADDXP(20);
                gainedXP += 20;
                break;
            case 5:
                ADDXP(40);
                gainedXP += 40;
                break;
            case 10:
                ADDXP(100);
                gainedXP += 100;
                break;
        }
        // Must come before ReportAchievements, which reads WINCOUNT back from PlayerPrefs for the
        // first-win check.
        SaveTotalWinCounts(count);
        ReportAchievements();
        // The second argument is LEVEL times L2COINCONST, rounded; Mathf.RoundToInt rounds halves
        // to even, so level 1 gives 0 and level 3 gives 2.
        ADDCOINS(30, Mathf.RoundToInt(LEVEL * (L2COINCONST)));
        ADDTROPHY(7);
        // gainedXP is this win's XP gain (10 plus any streak bonus) and is passed beside the new
        // total.
        GPGManager.instance.ReportScore(XP, GPGManager.instance.XPLeaderboardID, gainedXP);
        GPGManager.instance.ReportScore(TROPHY, GPGManager.instance.TrophyLeaderboardID, 7);
    }

    public static void GameDraw()
    {
        ADDXP(9);
        ADDCOINS(20, Mathf.RoundToInt(LEVEL * (L2COINCONST)));
        ADDTROPHY(3);
        GPGManager.instance.ReportScore(XP, GPGManager.instance.XPLeaderboardID, 9);
        GPGManager.instance.ReportScore(TROPHY, GPGManager.instance.TrophyLeaderboardID, 3);
    }

    public static void GameLose()
    {
        // A loss resets the streak that GameWin counts.
        SaveWinstreak(0);
        ADDCOINS(10, Mathf.RoundToInt(LEVEL * (L2COINCONST)));
        ADDXP(5);
        ADDTROPHY(0);
        GPGManager.instance.ReportScore(XP, GPGManager.instance.XPLeaderboardID, 5);
    }

    public static void ReportAchievements()
    {
        // Achievements are reported only on mobile builds.
        if (Application.isMobilePlatform == true)
        {
            if (PlayerPrefs.GetInt("WINCOUNT", 0) == 1)
            {
                GPGManager.instance.ProgressAchievement(GPGManager.instance.achievements["Appetizer"], 100f);
            }
            if (GameController.instance.opponentCount == 3)
            {
                GPGManager.instance.ProgressAchievement(GPGManager.instance.achievements["Tri Smasher"], 100f);
            }
            GPGManager.instance.IncrementAchievement(GPGManager.instance.achievements["Half Century"], 1);
            GPGManager.instance.IncrementAchievement(GPGManager.instance.achievements["Century"], 1);
            GPGManager.instance.IncrementAchievement(GPGManager.instance.achievements["Half Kilo"], 1);
        }
    }
}
