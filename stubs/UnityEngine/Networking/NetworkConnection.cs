// Stand-in for Unity's networking (UNet, UnityEngine.Networking): a device's connection to the host, in process.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId = -1;
        internal List<GameObject> playerObjects = new List<GameObject>();

        // The device drops: the connection closes and the server hears of it.
        public void Disconnect()
        {
            NetworkServer.connections.Remove(this);
            NetworkManager.singleton.OnServerDisconnect(this);
        }
    }
}
