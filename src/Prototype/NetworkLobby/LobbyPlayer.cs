using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    /// <summary>
    /// A player's entry in the lobby: the pen, name, colour, number and picture its device chose.
    /// </summary>
    public class LobbyPlayer : NetworkLobbyPlayer
    {
        static Color[] slotColors = { new Color(1f, 0f, 0f), new Color(0f, 0f, 1f), new Color(0f, 1f, 0f), new Color(1f, 1f, 0f) };

        [SyncVar] public int selectedPlayer;
        [SyncVar] public string playerName = "";
        [SyncVar] public Color playerColor;
        [SyncVar] public int playerNumber;
        [SyncVar] public string playerImgURL = "";

        /// <summary>
        /// The number is the connection id, 0 for the host. The host's own device fills in its selected
        /// pen and its Facebook name; a joined device sends its own name and pen after this.
        /// </summary>
        public override void OnClientEnterLobby()
        {
            playerNumber = connectionToClient.connectionId;
            playerColor = slotColors[slot];
            playerName = "Player " + (playerNumber + 1);
            if (isLocalPlayer)
            {
                selectedPlayer = GameController.instance.selectedPlayerPen;
                if (FBManager.IsLoggedIn())
                {
                    playerName = FBManager.instance.fbName;
                }
            }
        }
    }
}
