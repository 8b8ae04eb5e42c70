/*
 * When the lobby server loads the game scene for a player, copies the lobby player's selected
 * type, name, colour, number and image URL onto that player's NetworkPlayer. The two fields keep
 * only the most recent pair handled.
 */
using UnityEngine;
using UnityEngine.Networking;

using Prototype.NetworkLobby;

public class MyLobbyHook : LobbyHook 
{

    LobbyPlayer lPlayer;
    NetworkPlayer nPlayer;

    public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
    {
        lPlayer = lobbyPlayer.GetComponent<LobbyPlayer>();
        nPlayer = gamePlayer.GetComponent<NetworkPlayer>();


        nPlayer.NetworkplayerType = lPlayer.selectedPlayer;
        nPlayer.NetworkplayerName = lPlayer.playerName;
        nPlayer.NetworkplayerColor = lPlayer.playerColor;
        nPlayer.NetworkplayerNumber = lPlayer.playerNumber;
        nPlayer.NetworkplayerImgUrl = lPlayer.playerImgURL;

    }

}
