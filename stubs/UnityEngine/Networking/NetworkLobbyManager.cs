// Stand-in for Unity's networking (UNet, UnityEngine.Networking): NetworkLobbyManager, the lobby's slots and
// ready check. Each connected device gets a lobby player; once all are ready the play scene loads.
namespace UnityEngine.Networking
{
    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene = "";
        public string playScene = "";
        public int minPlayers = 1;
        public int maxPlayers = 4;
        public NetworkLobbyPlayer[] lobbySlots;

        public override void StartHost()
        {
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
            base.StartHost();
        }

        // The lobby player lives through scene changes, in the slot of its connection id.
        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            int slot = conn.connectionId;
            NetworkLobbyPlayer player = Instantiate(lobbyPlayerPrefab);
            DontDestroyOnLoad(player.gameObject);
            player.slot = (byte)slot;
            lobbySlots[slot] = player;
            NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId);
            player.OnClientEnterLobby();
        }

        public void CheckReadyToBegin()
        {
            int readyCount = 0;
            foreach (NetworkLobbyPlayer player in lobbySlots)
            {
                if (player == null)
                {
                    continue;
                }
                if (!player.readyToBegin)
                {
                    return;
                }
                readyCount++;
            }
            if (readyCount >= minPlayers)
            {
                OnLobbyServerPlayersReady();
            }
        }

        public virtual void OnLobbyServerPlayersReady()
        {
            ServerChangeScene(playScene);
        }

        // Every player is taken back to the lobby scene, not ready.
        public void ServerReturnToLobby()
        {
            foreach (NetworkLobbyPlayer player in lobbySlots)
            {
                if (player != null)
                {
                    player.readyToBegin = false;
                }
            }
            ServerChangeScene(lobbyScene);
        }
    }
}
