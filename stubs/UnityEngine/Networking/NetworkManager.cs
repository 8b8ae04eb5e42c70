// Stand-in for Unity's networking (UNet, UnityEngine.Networking): NetworkManager, hosting in process.
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public int numPlayers
        {
            get { return NetworkServer.connections.Count; }
        }

        // The server starts on this device and the device joins it as connection 0.
        public virtual void StartHost()
        {
            singleton = this;
            NetworkServer.Listen();
            NetworkServer.Connect();
        }

        // Every device changes to the scene; they share one world, so it loads once.
        public virtual void ServerChangeScene(string newSceneName)
        {
            SceneManager.LoadScene(newSceneName);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }
    }
}
