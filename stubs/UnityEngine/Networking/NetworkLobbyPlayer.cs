// Stand-in for Unity's networking (UNet, UnityEngine.Networking): NetworkLobbyPlayer, a device's entry in the lobby.
namespace UnityEngine.Networking
{
    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot;
        public bool readyToBegin;

        public virtual void OnClientEnterLobby()
        {
        }

        public void SendReadyToBeginMessage()
        {
            readyToBegin = true;
            ((NetworkLobbyManager)NetworkManager.singleton).CheckReadyToBegin();
        }
    }
}
