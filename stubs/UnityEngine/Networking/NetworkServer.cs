// Stand-in for Unity's networking (UNet, UnityEngine.Networking): the server on the host's device. No sockets:
// a device that connects gets the lowest free connection id (the host's own connection is 0).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;
        public static List<NetworkConnection> connections = new List<NetworkConnection>();

        public static void Listen()
        {
            active = true;
            connections.Clear();
        }

        // Stand-in for the transport: a device connects and asks for its player, as a client does on connecting.
        public static NetworkConnection Connect()
        {
            NetworkConnection conn = new NetworkConnection();
            conn.connectionId = 0;
            while (connections.Exists(c => c.connectionId == conn.connectionId))
            {
                conn.connectionId++;
            }
            connections.Add(conn);
            NetworkManager.singleton.OnServerAddPlayer(conn, 0);
            return conn;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            conn.playerObjects.Add(player);
            foreach (NetworkBehaviour behaviour in player.GetComponentsInChildren<NetworkBehaviour>(true))
            {
                behaviour.connectionToClient = conn;
            }
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (GameObject player in conn.playerObjects)
            {
                if (player != null)
                {
                    Object.Destroy(player);
                }
            }
            conn.playerObjects.Clear();
        }
    }
}
