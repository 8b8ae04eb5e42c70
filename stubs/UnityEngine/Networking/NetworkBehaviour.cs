// Stand-in for Unity's networking (UNet, UnityEngine.Networking): NetworkBehaviour. The host's device and the
// devices that join share one world and only the host has a screen, so the host's players are the local ones.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        // The connection that owns this player object; null for scene objects.
        public NetworkConnection connectionToClient { get; internal set; }

        public bool isServer
        {
            get { return NetworkServer.active; }
        }

        public bool isLocalPlayer
        {
            get { return connectionToClient != null && connectionToClient.connectionId == 0; }
        }
    }
}
