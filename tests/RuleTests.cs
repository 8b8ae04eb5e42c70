using System;
using System.IO;
using System.Linq;
using GooglePlayGames.Native.Cwrapper;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: levels and streaks, the swipe test and force cap, the end of a
/// match, networked turns, the leaderboard sync, obstacles, the ad count and the capture response.
/// </summary>
public class RuleTests : GameTest
{
    void Single(int opponents, int seed = 1)
    {
        Boot(seed);
        Play(opponents);
    }

    void Play(int opponents)
    {
        Do("click ShowOpponentNoSelectPanel");
        Do("click SetOpponentClick " + opponents);
        Do("click LoadSinglePlayer");
        Do("wait 0.1");
    }

    void PassAndPlay()
    {
        Do("click ShowPlayerVsPlayerSelectPenPanel");
        Do("click PlayerVSPlayerNextClick");
        Do("click PlayerVSPlayerNextClick");
        Do("wait 0.1");
    }

    static void Out(params GameObject[] pens)
    {
        foreach (GameObject pen in pens)
        {
            pen.SetActive(false);
        }
    }

    /// <summary>Which end panel the player sees: "lose", "win", "draw" or "" while playing.</summary>
    string EndPanel()
    {
        UIController ui = UI;
        return ui.gameOverPanel.activeInHierarchy ? "lose" : ui.gameWinPanel.activeInHierarchy ? "win" : ui.gameDrawPanel.activeInHierarchy ? "draw" : "";
    }

    static int[] WinGains(int wins)
    {
        int[] gains = new int[wins];
        for (int i = 0; i < wins; i++)
        {
            int before = StatsManager.XP;
            StatsManager.GameWin(i + 1);
            gains[i] = StatsManager.XP - before;
        }
        return gains;
    }

    [Fact]
    public void StatsLevelsStreaksAndFloors()
    {
        Boot();
        int[] xp = { 0, 49, 50, 99, 100, 149, 150, 249, 250, 399, 400 };
        int[] level = { 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6 };
        int[] next = { 50, 50, 100, 100, 150, 150, 250, 250, 400, 400, 650 };
        for (int i = 0; i < xp.Length; i++)
        {
            StatsManager.XP = xp[i];
            Assert.Equal(level[i], StatsManager.CALCULATELEVEL());
            Assert.Equal(next[i], StatsManager.NEXTLEVELXP);
        }

        // The XP of each win in a row: 10, plus 20 on the 3rd, 40 on the 5th, 100 on the 10th; a loss
        // ends the streak, so the third win after it pays again.
        StatsManager.XP = 0;
        Assert.Equal(new[] { 10, 10, 30, 10, 50, 10, 10, 10, 10, 110, 10 }, WinGains(11));
        StatsManager.GameLose();
        Assert.Equal(new[] { 10, 10, 30 }, WinGains(3));

        StatsManager.XP = 30;
        StatsManager.TROPHY = 5;
        StatsManager.MINUSXP(20);
        StatsManager.MINUSTROPHY(5);
        Assert.Equal(10, StatsManager.XP);
        Assert.Equal(0, StatsManager.TROPHY);
        StatsManager.MINUSXP(11);
        StatsManager.MINUSTROPHY(1);
        Assert.Equal(0, StatsManager.XP);
        Assert.Equal(0, StatsManager.TROPHY);
    }

    [Fact]
    public void PenSwipeHitsAndForceCap()
    {
        Single(1);
        GameObject go = Pens()[0];
        Pen pen = go.GetComponent<Pen>();
        Rigidbody2D body = go.GetComponent<Rigidbody2D>();
        body.drag = 0;
        // Turned as after a shot: at 0 or 90 degrees, as pens spawn, about half the swipes across
        // the pen miss by float rounding (see the report).
        go.transform.eulerAngles = new Vector3(0, 0, 30);

        // (from, to) in the pen's own frame: its long axis runs along y, 2 units long, 0.3 wide.
        float[][] hits =
        {
            new[] { -0.5f, 0.3f, 0.5f, 0.3f },     // across the long axis
            new[] { 0.25f, -1.3f, 0.25f, -0.7f },  // across the bottom crosswise segment only
            new[] { 0.25f, 0.7f, 0.25f, 1.3f },    // the top one
            new[] { 0.25f, -0.3f, 0.25f, 0.3f },   // the middle one
        };
        float[][] misses =
        {
            new[] { 0.5f, -1.5f, 0.5f, 1.5f },     // along the pen, beside it
            new[] { -0.5f, 1.3f, 0.5f, 1.3f },     // across, past the tip
        };
        foreach (float[] s in hits.Concat(misses))
        {
            body.velocity = Vector2.zero;
            body.angularVelocity = 0;
            Vector2 from = go.transform.TransformPoint(new Vector2(s[0], s[1]));
            Vector2 to = go.transform.TransformPoint(new Vector2(s[2], s[3]));
            bool hit = hits.Contains(s);
            Assert.Equal(hit, pen.ApplyForceToPen(from, to, null, 0.2f));
            EngineHost.Frame();
            if (hit)
            {
                // Pushed from the swipe's end toward its start.
                Assert.True(Vector2.Dot(body.velocity, (from - to).normalized) > 0.5f, "velocity " + body.velocity);
            }
            else
            {
                Assert.Equal(Vector2.zero, body.velocity);
                Assert.Equal(0f, body.angularVelocity);
            }
        }

        // A very fast swipe is capped at a force that grows with the mass: twice the mass, twice the push.
        float[] push = new float[3];
        for (int mass = 1; mass <= 2; mass++)
        {
            body.velocity = Vector2.zero;
            body.mass = mass;
            Vector2 from = go.transform.TransformPoint(new Vector2(-0.5f, 0));
            Vector2 to = go.transform.TransformPoint(new Vector2(0.5f, 0));
            Assert.True(pen.ApplyForceToPen(from, to, null, 0.001f));
            EngineHost.Frame();
            push[mass] = body.velocity.magnitude * mass;
        }
        Assert.Equal(2f, push[2] / push[1], 3);
    }

    [Fact]
    public void SinglePlayerMatchEnds()
    {
        Single(2);
        GameObject player = Pens()[0];
        GameObject[] cpu = Pens("EnemyPen");
        // The player's pen out with a computer pen still in: lost, even with another computer pen out.
        Out(player, cpu[0]);
        Do("wait 0.1");
        Assert.Equal("lose", EndPanel());

        Do("click Restart");
        Do("wait 0.1");
        Out(Pens()[0]);
        Out(Pens("EnemyPen"));
        Do("wait 0.1");
        Assert.Equal("draw", EndPanel());

        Do("click Restart");
        Do("wait 0.1");
        cpu = Pens("EnemyPen");
        Out(cpu[0]);
        Do("wait 0.1");
        Assert.Equal("", EndPanel());
        Out(cpu[1]);
        Do("wait 0.1");
        Assert.Equal("win", EndPanel());
    }

    [Fact]
    public void PassAndPlayFirstPenOutNamesWinner()
    {
        // Player 2's pen out first: player 1 has won (player 1's pen out is the pass-and-play job's case).
        Boot();
        PassAndPlay();
        Out(Pens().First(p => p.GetComponent<Pen>().playerNumber == 1));
        Do("wait 0.1");
        Assert.Equal("win", EndPanel());
        Assert.Equal("PLAYER 1 WON", UI.gameWinText.text);
    }

    [Fact]
    public void UnityAdEveryThirdFinishedMatch()
    {
        // Every finished match counts, whatever its kind; the interstitial leaves the count alone.
        Single(1);
        Out(Pens()[0]);
        Do("wait 0.1");
        Assert.Equal("lose", EndPanel());
        Do("click RestartAd 1");
        Do("wait 0.1");
        Out(Pens("EnemyPen"));
        Do("wait 0.1");
        Do("click BackToMainMenuAd 0");
        Assert.Equal(0, UnityAdsShown());
        PassAndPlay();
        Out(Pens()[0]);
        Do("wait 0.1");
        Do("click BackToMainMenuAd 0");
        Assert.Equal(1, UnityAdsShown());
        // The ad starts the count again.
        Play(1);
        Out(Pens().Concat(Pens("EnemyPen")).ToArray());
        Do("wait 0.1");
        Assert.Equal("draw", EndPanel());
        Do("click BackToMainMenuAd 0");
        Assert.Equal(1, UnityAdsShown());
    }

    static int UnityAdsShown()
    {
        return EngineHost.Logged.Count(l => l.Contains("Unity ad 'video' shown"));
    }

    [Fact]
    public void PlayGamesSyncWithOfflineGains()
    {
        // Signed out: each failed report adds its amount to the offline total.
        Boot();
        GPGManager gpg = GPGManager.instance;
        gpg.ReportScore(500, gpg.XPLeaderboardID, 25);
        gpg.ReportScore(505, gpg.XPLeaderboardID, 5);
        gpg.ReportScore(70, gpg.TrophyLeaderboardID, 7);
        Assert.Equal(30, PlayerPrefs.GetInt("OFFLINEXP"));
        Assert.Equal(7, PlayerPrefs.GetInt("OFFLINETROPHY"));
        StatsManager.XP = 100;
        StatsManager.TROPHY = 40;

        // Signed in next run; the server holds XP 120 and trophies 40.
        string store = Environment.GetEnvironmentVariable("PLAYGAMES_STORE");
        File.WriteAllLines(store, new[] { "alice\tscore\tLEADERBOARD_XP_ID\t120", "alice\tscore\tLEADERBOARD_TROPHY_ID\t40" });
        Environment.SetEnvironmentVariable("PLAYGAMES_ACCOUNT", "alice");
        Relaunch();
        // A local value that differs from the server's becomes server plus offline gains; an equal one stays.
        Assert.Equal(150, StatsManager.XP);
        Assert.Equal(40, StatsManager.TROPHY);
        // The sync's successful reports clear both offline totals.
        Assert.Equal(0, PlayerPrefs.GetInt("OFFLINEXP"));
        Assert.Equal(0, PlayerPrefs.GetInt("OFFLINETROPHY"));
    }

    [Fact]
    public void CaptureResponseSucceedsAboveZero()
    {
        // Null for a zero handle and the single native dispose are the capture job's test.
        var statuses = new[] { CommonErrorStatus.ResponseStatus.ERROR_TIMEOUT, CommonErrorStatus.ResponseStatus.ERROR_LICENSE_CHECK_FAILED,
            (CommonErrorStatus.ResponseStatus)0, CommonErrorStatus.ResponseStatus.VALID, CommonErrorStatus.ResponseStatus.VALID_BUT_STALE };
        bool[] succeeds = { false, false, false, true, true };
        for (int i = 0; i < statuses.Length; i++)
        {
            using (GetCaptureCapabilitiesResponse response = GetCaptureCapabilitiesResponse.FromPointer(
                VideoManager.PutCaptureCapabilitiesResponse(statuses[i], null)))
            {
                Assert.Equal(succeeds[i], response.RequestSucceeded());
            }
        }
    }

    MTurnManager Lobby(params string[] joins)
    {
        Boot(3);
        Do("click LoadLobbyScene");
        Do("wait 1");
        Do("click LobbyManager.OnClickHost");
        foreach (string join in joins)
        {
            Do("join " + join);
        }
        Do("click LobbyManager.OnClickReady");
        Do("wait 1");
        return GameController.instance.turnManM;
    }

    [Fact]
    public void NetworkTurnOrderAndDrops()
    {
        MTurnManager turns = Lobby("Bob 3", "Carl 2", "Dan 1");
        Assert.Equal(4, turns.totalPlayer);
        // After the host's shot a pen still turning clockwise holds up the turn until it rests.
        turns.penRigidBodies.First(b => b.name == "Dan").angularVelocity = -90;
        turns.shotTaken = true;
        Do("wait 0.2");
        Assert.Equal(0, turns.playerTurn);
        Do("wait 3");
        Assert.Equal(1, turns.playerTurn);
        // Carl (number 2) drops while it is Bob's turn: the turn stays.
        Do("drop 2");
        Do("wait 1");
        Assert.Equal(1, turns.playerTurn);
        // No pen holds 2 any more: it is skipped; past the last number the turn wraps to 0.
        turns.ChangeTurn();
        Assert.Equal(3, turns.playerTurn);
        turns.ChangeTurn();
        Assert.Equal(0, turns.playerTurn);
        // Bob drops on his own turn: it passes on.
        turns.ChangeTurn();
        Do("drop 1");
        Do("wait 1");
        Assert.Equal(3, turns.playerTurn);
    }

    [Fact]
    public void NetworkDeadPens()
    {
        MTurnManager turns = Lobby("Bob 3", "Carl 2");
        NPen[] pens = turns.penScripts.OrderBy(p => p.playerNumber).ToArray();
        // One of three out: the match goes on; all but the host's out: the host wins.
        pens[2].isDead = true;
        Do("wait 0.1");
        Assert.Equal("", EndPanel());
        pens[1].isDead = true;
        Do("wait 0.1");
        Assert.Equal("win", EndPanel());

        // A dead local pen passes its turn as soon as it comes.
        EngineHost.Reset();
        turns = Lobby("Bob 3", "Carl 2");
        turns.localPen.isDead = true;
        turns.ChangeTurn();
        turns.ChangeTurn();
        Assert.Equal(2, turns.playerTurn);
        turns.ChangeTurn();
        Assert.Equal(1, turns.playerTurn);
    }

    /// <summary>
    /// A one-opponent match (the player's turn first) without the named obstacles and spots,
    /// the spawner turned on by "yes".
    /// </summary>
    ObstacleSpawner Obstacles(params string[] drop)
    {
        Single(1, 5);
        foreach (Transform t in GameObject.Find("LevelObjects").GetComponentsInChildren<Transform>(true).Where(t => drop.Contains(t.name)))
        {
            UnityEngine.Object.Destroy(t.gameObject);
        }
        EngineHost.Frame();
        Do("click EnableObstacles");
        Do("wait 0.1");
        return GameObject.Find("Obstacles").GetComponent<ObstacleSpawner>();
    }

    [Fact]
    public void ObstacleWeightCapAndExpiry()
    {
        // Spots near the ends of the table only (0, -3.3) and (0, 3.3): an obstacle leaving from
        // nearer the middle is unregistered twice while the tween stand-in ignores setEaseOutCirc (see the report).
        ObstacleSpawner spawner = Obstacles("Portal1", "Portal2", "Spinner", "Spot0", "Spot1", "Spot2", "Spot3", "Spot4", "Spot7", "Spot8");
        Obstacle[] kept = spawner.obstacles;
        foreach (Obstacle o in kept)
        {
            o.weight = 2;
        }
        int spawns = 0, expiries = 0;
        Obstacle[] before = new Obstacle[0];
        for (int move = 0; move < 50; move++)
        {
            spawner.MoveMade();
            Do("wait 0.25");
            Obstacle[] now = spawner.activeObstacles.ToArray();
            // Two weights of 2 never fit under the cap of 3.
            Assert.True(now.Sum(o => o.weight) <= spawner.maxObsAtaTime);
            // An obstacle is either on the table or back among those that can spawn.
            Assert.All(kept, o => Assert.True(now.Contains(o) != spawner.spawnableObstacles.Contains(o)));
            spawns += now.Except(before).Count();
            expiries += before.Except(now).Count();
            before = now;
        }
        Assert.True(expiries >= 1 && spawns >= 2, spawns + " spawns, " + expiries + " expiries");
    }

    [Fact]
    public void PortalPairNeedsTwoSpotsAndTeleportsOnce()
    {
        // Two free spots are left, (0, 0) and (0, 3.3).
        ObstacleSpawner spawner = Obstacles("Book", "Box", "Spinner", "Spot0", "Spot1", "Spot2", "Spot3", "Spot5", "Spot7", "Spot8");
        GameObject pen = Pens()[0];
        Vector3 home = pen.transform.position;
        // The player's pen covers one of the two free spots: no room for the pair.
        pen.transform.position = Vector3.zero;
        for (int move = 0; move < 12; move++)
        {
            spawner.MoveMade();
            Do("wait 0.1");
            Assert.Empty(spawner.activeObstacles);
        }
        pen.transform.position = home;
        for (int move = 0; move < 12 && spawner.activeObstacles.Count == 0; move++)
        {
            spawner.MoveMade();
            Do("wait 0.1");
        }
        Obstacle[] portals = spawner.obstacles.OrderBy(o => o.name).ToArray();
        Assert.Equal(portals, spawner.activeObstacles.OrderBy(o => o.name));
        Assert.Equal(new[] { 0f, 3.3f }, portals.Select(o => o.spawnPos.y).OrderBy(y => y));

        // A pen that enters one portal comes out of the other and stays there.
        Do("wait 1.5");
        pen.transform.position = portals[0].spawnPos;
        for (int frame = 0; frame < 60; frame++)
        {
            EngineHost.Frame();
            if (frame > 1)
            {
                Assert.True(Vector2.Distance(pen.transform.position, portals[1].spawnPos) < 0.01f, "frame " + frame + " at " + pen.transform.position);
            }
        }
    }
}
