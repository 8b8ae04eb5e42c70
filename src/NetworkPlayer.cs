using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game player's networked values, set by the lobby hook on the server through the Network*
/// setters and read by the pen on the same object (NPen.Init).
/// </summary>
public class NetworkPlayer : NetworkBehaviour
{
    [SyncVar] public int playerType;
    [SyncVar] public string playerName;
    [SyncVar] public Color playerColor;
    [SyncVar] public int playerNumber;
    [SyncVar] public string playerImgUrl;

    public int NetworkplayerType
    {
        get { return playerType; }
        set { playerType = value; }
    }

    public string NetworkplayerName
    {
        get { return playerName; }
        set { playerName = value; }
    }

    public Color NetworkplayerColor
    {
        get { return playerColor; }
        set { playerColor = value; }
    }

    public int NetworkplayerNumber
    {
        get { return playerNumber; }
        set { playerNumber = value; }
    }

    public string NetworkplayerImgUrl
    {
        get { return playerImgUrl; }
        set { playerImgUrl = value; }
    }
}
