using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The pen of a networked match. It shoots by Pen's rules; its player's values and its ownership come
/// from the NetworkPlayer on the same object. Turn changes and results go through commands, which the
/// server passes on to every player.
/// </summary>
public class NPen : Pen
{
    [SyncVar] public bool isDead;

    public bool NetworkisDead
    {
        get { return isDead; }
        set { isDead = value; }
    }

    public bool isLocalPlayer
    {
        get { return GetComponent<NetworkPlayer>().isLocalPlayer; }
    }

    /// <summary>
    /// Takes on the player's number, the look and body of the chosen pen, its colour and its name.
    /// </summary>
    public void Init()
    {
        NetworkPlayer player = GetComponent<NetworkPlayer>();
        GameController gc = GameController.instance;
        int type = player.playerType;

        playerNumber = player.playerNumber;
        gameObject.name = player.playerName;
        GetComponent<SpriteRenderer>().sprite = gc.penSprites[type];
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        body.mass = gc.penRBodyMLA[type].x;
        body.drag = gc.penRBodyMLA[type].y;
        body.angularDrag = gc.penRBodyMLA[type].z;
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        box.offset = gc.penBColliderOffset[type];
        box.size = gc.penBColliderSize[type];
        topCircle.GetComponent<SpriteRenderer>().color = player.playerColor;

        if (isLocalPlayer)
        {
            gc.inputManM.localPlayerNumber = playerNumber;
        }
    }

    // Started by name from Pen.ApplyForceToPen.
    IEnumerator ChangeShotTakenState()
    {
        yield return new WaitForSeconds(0.1f);
        GameController.instance.turnManM.shotTaken = true;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.CompareTag("Player") || coll.gameObject.CompareTag("Obstacle"))
        {
            if (GameController.instance.turnManM.playerTurn == playerNumber)
            {
                Instantiate(GameController.instance.hitParticleP, new Vector3(coll.contacts[0].point.x, coll.contacts[0].point.y, -2f), GameController.instance.hitParticleP.transform.rotation);
            }
            GameController.instance.audioMan.PlayDestructionSound(transform.position, coll.collider.sharedMaterial);
        }
    }

    public void CallCmdChangeTurn()
    {
        CmdChangeTurn();
    }

    public void CallCmdGameDraw()
    {
        CmdGameDraw();
    }

    public void CallCmdGameWinLose(int winner)
    {
        CmdGameWinLose(winner);
    }

    [Command]
    void CmdChangeTurn()
    {
        RpcChangeTurn();
    }

    [Command]
    void CmdGameDraw()
    {
        RpcGameDraw();
    }

    [Command]
    void CmdGameWinLose(int winner)
    {
        RpcGameWinLose(winner);
    }

    [ClientRpc]
    void RpcChangeTurn()
    {
        GameController.instance.turnManM.ChangeTurn();
    }

    [ClientRpc]
    void RpcGameDraw()
    {
        GameController.instance.turnManM.GameDraw();
    }

    // Each player learns the winner: the winner's player wins, the others lose.
    [ClientRpc]
    void RpcGameWinLose(int winner)
    {
        MTurnManager turnManM = GameController.instance.turnManM;
        if (turnManM.localPen.playerNumber == winner)
        {
            turnManM.GameWin();
        }
        else
        {
            turnManM.GameOver();
        }
    }
}
