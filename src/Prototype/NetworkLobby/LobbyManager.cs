using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Prototype.NetworkLobby
{
    /// <summary>
    /// Hosts the lobby on this device for the LAN, Manual and Internet tabs (GameController.GAMEMODE
    /// says which), lets the other devices join, and starts the match once every player is ready.
    /// It lives through scene loads, with the top panel under it.
    /// </summary>
    public class LobbyManager : NetworkLobbyManager
    {
        public static LobbyManager s_Singleton;

        public LobbyTopPanel topPanel;
        public GameObject lobbyPanel;

        void Awake()
        {
            // A reloaded Lobby scene brings its own copy; the first manager stays.
            if (s_Singleton != null && s_Singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            s_Singleton = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += SceneLoaded;
        }

        public void OnClickHost()
        {
            StartHost();
            Debug.Log("Lobby: hosting as player 1");
        }

        public void OnClickReady()
        {
            lobbySlots[0].SendReadyToBeginMessage();
        }

        /// <summary>
        /// Another device joins the hosted lobby with its player's name and pen, and its player is
        /// ready at once. A lobby that is not hosted, is full or is in a match takes no one.
        /// </summary>
        public void JoinDevice(string playerName, int pen)
        {
            if (!NetworkServer.active || numPlayers >= maxPlayers || topPanel.isInGame)
            {
                Debug.Log("Lobby: " + playerName + " cannot join now");
                return;
            }
            NetworkConnection conn = NetworkServer.Connect();
            LobbyPlayer player = (LobbyPlayer)lobbySlots[conn.connectionId];
            player.playerName = playerName;
            player.selectedPlayer = pen;
            Debug.Log("Lobby: " + playerName + " joined as player " + (player.playerNumber + 1) + " with pen " + pen);
            player.SendReadyToBeginMessage();
        }

        public void DropDevice(int connectionId)
        {
            NetworkServer.connections.Find(c => c.connectionId == connectionId).Disconnect();
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            Debug.Log("Lobby: player " + (conn.connectionId + 1) + " dropped");
            base.OnServerDisconnect(conn);
            if (topPanel.isInGame)
            {
                GameController.instance.turnManM.PlayerDisconnected(conn);
            }
        }

        public void BackToMultiplayerHome()
        {
            topPanel.isInGame = false;
            topPanel.ToggleVisibility(true);
            lobbyPanel.SetActive(true);
            ServerReturnToLobby();
            // The other devices have no screen here: their players are ready again at once, as on joining.
            foreach (NetworkLobbyPlayer player in lobbySlots)
            {
                if (player != null && !player.isLocalPlayer)
                {
                    player.SendReadyToBeginMessage();
                }
            }
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == playScene)
            {
                StartMatch();
            }
            else if (scene.name == lobbyScene && AdsController.MULTIAD)
            {
                // The ad that the match's end asked for, as BackToMainMenuAd shows it in single player.
                if (GameController.MULTIWIN)
                {
                    GameController.instance.ShowUnityAd();
                }
                else
                {
                    GameController.instance.ShowIntAd();
                }
                AdsController.MULTIAD = false;
            }
        }

        /// <summary>
        /// Runs after GameController.InitializeScene: each lobby player's game player appears at the
        /// next spawn point and gets its lobby choices through the hook, then the match scripts start.
        /// </summary>
        void StartMatch()
        {
            int count = 0;
            foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots)
            {
                if (lobbyPlayer == null)
                {
                    continue;
                }
                count++;
                Transform spawn = GameObject.Find("spawn" + count).transform;
                GameObject gamePlayer = Instantiate(gamePlayerPrefab, spawn.position, spawn.rotation);
                NetworkServer.AddPlayerForConnection(lobbyPlayer.connectionToClient, gamePlayer, 0);
                GetComponent<LobbyHook>().OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer.gameObject, gamePlayer);
            }
            GameObject.Find("MTurnManager").GetComponent<MTurnManager>().totalPlayer = count;
            topPanel.isInGame = true;
            lobbyPanel.SetActive(false);

            switch (GameController.GAMEMODE)
            {
                case GAMEMODES.MULTILAN:
                    UnityAnalytics.MultiPlayLANStart();
                    break;
                case GAMEMODES.MULTIMANUAL:
                    UnityAnalytics.MultiPlayManualStart();
                    break;
                case GAMEMODES.MULTIINTERNET:
                    UnityAnalytics.MultiPlayInternetStart();
                    break;
            }
            GameController.instance.EnableMPlayScripts();
        }
    }
}
