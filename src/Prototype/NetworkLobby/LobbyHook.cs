using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    // Subclass this and put it on the LobbyManager's object to pass lobby choices on to the game players.
    public class LobbyHook : MonoBehaviour
    {
        public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
        }
    }
}
