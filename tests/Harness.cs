using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh app run per test: its own PlayerPrefs, data and Play Games files, no accounts, no ad
/// settings, the engine and the game's statics as a new process has them.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "pentest" + Guid.NewGuid().ToString("N"));

    /// <summary>The internet as the game's check sees it: HTTP_PROXY points at a local listener that
    /// answers 200 while this is true and closes the connection otherwise.</summary>
    protected static volatile bool NetUp = true;

    static GameTest()
    {
        TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        foreach (string v in new[] { "HTTP_PROXY", "http_proxy" })
        {
            Environment.SetEnvironmentVariable(v, "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
        }
        new Thread(() =>
        {
            while (true)
            {
                using (TcpClient c = proxy.AcceptTcpClient())
                {
                    NetworkStream s = c.GetStream();
                    s.Read(new byte[4096], 0, 4096);
                    if (NetUp)
                    {
                        byte[] ok = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        s.Write(ok, 0, ok.Length);
                    }
                }
            }
        }) { IsBackground = true }.Start();
    }

    protected GameTest()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Dir);
        Environment.SetEnvironmentVariable("PLAYGAMES_STORE", Path.Combine(Dir, "playgames.txt"));
        foreach (string v in new[] { "PLAYGAMES_ACCOUNT", "FB_ACCOUNT", "UNITY_ADS_NOFILL", "ADMOB_NOFILL" })
        {
            Environment.SetEnvironmentVariable(v, null);
        }
        NetUp = true;
        EngineHost.Reset();
        Statics();
    }

    protected static void Statics()
    {
        GameController.GAMEMODE = default(GAMEMODES);
        GameController.SHOWADCOUNT = 0;
        GameController.MULTIWIN = false;
        GameController.GAMEOVERBOOL = false;
        GPGManager.LOGININFO = 0;
        GPGManager.maxXP = 0;
        GPGManager.maxTrophy = 0;
        GPGManager.GAMERID = null;
        GPGManager.OFFLINEXP = 0;
        GPGManager.OFFLINETROPHY = 0;
        FBManager.shareGIFAfterLogin = false;
        AdsController.MULTIAD = false;
        AdsController.ReqIntAds();
        AdsController.ReqRwdAds();
        StatsManager.COINS = 0;
        StatsManager.XP = 0;
        StatsManager.TROPHY = 0;
        StatsManager.LEVEL = 1;
        StatsManager.NEXTLEVELXP = 50;
        Time.timeScale = 1;
        AudioListener.volume = 1;
        Facebook.Unity.FB.LogOut();
    }

    protected string PrefsFile => Path.Combine(Dir, "prefs.txt");

    protected void Boot(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Scenes.Register();
        LobbyScenes.Register();
        EngineHost.Boot("MainMenu");
        EngineHost.Frame();
    }

    /// <summary>One of the start's actions: click, swipe, key, wait, join, drop.</summary>
    protected void Do(string action)
    {
        Program.Act(action.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>The player leaves the app (PlayerPrefs written) and starts it again with the same files.</summary>
    protected void Relaunch(int seed = 1)
    {
        Application.Quit();
        EngineHost.Reset();
        Statics();
        Boot(seed);
    }

    protected UIController UI => UnityEngine.Object.FindObjectOfType<UIController>();

    protected static GameObject[] Pens(string tag = "Player") =>
        GameObject.FindGameObjectsWithTag(tag).OrderBy(g => g.name).ToArray();

    protected static bool InPlay(GameObject pen) => pen.activeSelf && pen.GetComponent<Collider2D>().enabled;

    /// <summary>A swipe of (dx, dy) centred on the pen's live position, so it crosses its long axis.</summary>
    protected void Flick(GameObject pen, float dx, float dy, float seconds = 0.06f)
    {
        Vector3 p = pen.transform.position;
        Do(string.Format(CultureInfo.InvariantCulture, "swipe {0} {1} {2} {3} {4}",
            p.x - dx / 2, p.y - dy / 2, p.x + dx / 2, p.y + dy / 2, seconds));
    }

    protected static bool Logged(string part) => EngineHost.Logged.Any(l => l.Contains(part));

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try
        {
            Directory.Delete(Dir, true);
        }
        catch (IOException)
        {
        }
    }
}
