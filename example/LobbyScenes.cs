using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders of the Lobby and Multiplayer scenes, and the other devices of a lobby match: they join
/// the host's lobby and drop from it (the start's "join NAME PEN" and "drop N").
/// </summary>
public static class LobbyScenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("Lobby", Lobby);
        EngineHost.RegisterScene("Multiplayer", Multiplayer);
    }

    public static void Join(string name, int pen)
    {
        LobbyManager.s_Singleton.JoinDevice(name, pen);
    }

    public static void Drop(int number)
    {
        LobbyManager.s_Singleton.DropDevice(number);
    }

    /// <summary>
    /// The lobby manager lives through scene loads with its UI under it: the top panel with the
    /// tab buttons, the lobby panel with the LAN / Manual / Internet tabs, and the backgrounds.
    /// </summary>
    static void Lobby()
    {
        SceneKit.BuildCommon();
        // The manager that a match came back from is still there.
        if (LobbyManager.s_Singleton != null)
        {
            return;
        }
        GameObject root = SceneKit.Obj("LobbyManager");
        LobbyManager manager = root.AddComponent<LobbyManager>();
        root.AddComponent<MyLobbyHook>();
        manager.lobbyScene = "Lobby";
        manager.playScene = "Multiplayer";
        manager.minPlayers = 2;
        manager.maxPlayers = 4;
        manager.lobbyPlayerPrefab = SceneKit.Prefab(SceneKit.Obj("LobbyPlayer")).AddComponent<LobbyPlayer>();
        GameObject pen = SceneKit.Pen<NPen>("NetworkPen", "Player");
        pen.AddComponent<NetworkPlayer>();
        manager.gamePlayerPrefab = SceneKit.Prefab(pen);

        LobbyTopPanel top = manager.topPanel = SceneKit.Img("LobbyTopPanel", root).gameObject.AddComponent<LobbyTopPanel>();
        string[] tabNames = { "LAN", "Manual", "Internet" };
        for (int i = 0; i < 3; i++)
        {
            SceneKit.Txt("Label", SceneKit.Btn("LobbyTopPanel.ShowPanel " + i, top.gameObject).gameObject, tabNames[i]);
        }

        GameObject lobby = manager.lobbyPanel = SceneKit.Obj("LobbyPanel", root);
        top.tabs = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject tab = top.tabs[i] = SceneKit.Obj(tabNames[i] + "Panel", lobby, null, i == 0);
            SceneKit.Txt("Label", SceneKit.Btn("LobbyManager.OnClickHost", tab).gameObject, "Host " + tabNames[i] + " game");
        }
        SceneKit.Txt("Label", SceneKit.Btn("LobbyManager.OnClickReady", lobby).gameObject, "Ready");
        top.bgImage2 = SceneKit.Img("LobbyBackground2", root);
        top.bgImage3 = SceneKit.Img("LobbyBackground3", root);
    }

    /// <summary>The table scene of a networked match; the lobby manager spawns the pens on load.</summary>
    static void Multiplayer()
    {
        SceneKit.BuildCommon();
        SceneKit.BuildTable();
        SceneKit.Obj("MInputManager").AddComponent<MInputManager>().Prefab = SceneKit.LinePrefab();
        SceneKit.Obj("MTurnManager").AddComponent<MTurnManager>();
    }
}
