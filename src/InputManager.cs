/*
 * Turns one-finger touch drags into shots for the player whose turn it is. While the finger is
 * held, a line is drawn from where the drag started to where the finger is now. When the finger
 * lifts, those points, the line and the drag duration go to that player's Pen. If the Pen accepts
 * the shot, disableInput blocks further input. Each finger's line is destroyed when it lifts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using Lean.Touch;
using System;

public class InputManager : MonoBehaviour
{
    public GameObject[] playerPencils;
    public List<Pen> playerPencilScripts = new List<Pen>();
    public TurnManager turnMan;
    public bool disableInput;
    [Tooltip("The line prefab")]
    public LineRenderer Prefab;
    [Tooltip("The distance from the camera the line points will be spawned in world space")]
    public float Distance = 9.0f;
    private List<Link> links = new List<Link>();

    [System.Serializable]
    public class Link
    {
        public LeanFinger Finger;
        public LineRenderer Line;
    }

    void Start()
    {
        // Pens are found by the Player tag, and their order must match turnMan.inputPlayerNumber.
        // CheckIfCurrentPlayer's index is used on both lists.
        playerPencils = GameObject.FindGameObjectsWithTag("Player");
        playerPencilScripts.Clear();
        for (int i = 0; i < playerPencils.Length; i++)
        {
            playerPencilScripts.Add(playerPencils[i].GetComponent<Pen>());
        }
        turnMan = GameController.instance.turnMan;
    }

    protected virtual void OnEnable()
    {
        // Handlers are added on enable and removed on disable, so a disabled manager stops
        // receiving finger events.
        LeanTouch.OnFingerSet += OnFingerSet;
        LeanTouch.OnFingerUp += OnFingerUp;
    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnFingerSet -= OnFingerSet;
        LeanTouch.OnFingerUp -= OnFingerUp;
    }

    private void OnFingerSet(LeanFinger finger)
    {
        // A line is drawn only on a listed player's turn, with at most one finger down and input
        // not blocked.
        if (CheckIfCurrentPlayer() != -1 && LeanTouch.Fingers.Count <= 1 && !disableInput)
        {

            if (Prefab != null)
            {
                // Get the link the matches this finger
                var link = links.Find(l => l.Finger == finger);

                // Create link
                if (link == null)
                {
                    link = new Link();
                    link.Finger = finger;
                    link.Line = Instantiate(Prefab);

                    links.Add(link);
                }
                // Update line
                WritePositions(link.Line, link.Finger);
            }
        }
    }

    protected virtual void WritePositions(LineRenderer line, LeanFinger finger)
    {
        // Both ends sit at z = -1, projected Distance units from the camera.
        Vector3 pos1 = new Vector3(finger.GetStartWorldPosition(Distance, null).x, finger.GetStartWorldPosition(Distance, null).y, -1), 
            pos2 = new Vector3(finger.GetWorldPosition(Distance, null).x, finger.GetWorldPosition(Distance, null).y, -1);
        line.positionCount = 2;
        line.SetPosition(0, pos1);
        line.SetPosition(1, pos2);
    }

    /// <summary>
    /// Gives the position of the current turn in inputPlayerNumber. For example, list [0, 2] with
    /// playerTurn 2 gives 1. The result is -1 when no listed player holds the turn.
    /// </summary>
    private int CheckIfCurrentPlayer()
    {
        for (int i = 0; i < turnMan.inputPlayerNumber.Count; i++)
        {
            if (turnMan.playerTurn == turnMan.inputPlayerNumber[i])
            {
                return i;
            }
        }
        return -1;
    }

    private void OnFingerUp(LeanFinger finger)
    {
        // Get the link the matches this finger
        var link = links.Find(l => l.Finger == finger);

        if (link != null)
        {
            if (CheckIfCurrentPlayer() != -1 && LeanTouch.Fingers.Count <= 1 && !disableInput &&
                playerPencilScripts[CheckIfCurrentPlayer()].ApplyForceToPen(new Vector2(finger.GetLastWorldPosition(Distance, null).x, finger.GetLastWorldPosition(Distance, null).y),
                new Vector2(finger.GetStartWorldPosition(Distance, null).x, finger.GetStartWorldPosition(Distance, null).y), link.Line,  finger.SnapshotDuration))
            {
                disableInput = true;
            }

            // Remove link and prevent the line from sticking around
            links.Remove(link);
            // The line is destroyed whether or not the pen accepted the shot.
            Destroy(link.Line.gameObject);
        }
    }
}
