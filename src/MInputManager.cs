/*
 * Draws a straight line from where a touch started to where the finger is now, and on release
 * hands the drag to the local player's pen as a shot. Input counts only on the local player's
 * turn, with at most one finger down and input not disabled. Each finger gets its own line, which
 * is created when the finger is first set and destroyed when it lifts. If the pen accepts a shot,
 * further input stays off until the turn manager clears disableInput.
 */
using Lean.Touch;
using System.Collections.Generic;
using UnityEngine;


public class MInputManager : MonoBehaviour
{
    public List<NPen> playerPencilScripts = new List<NPen>();
    public GameObject[] playerPencils;
    public MTurnManager turnManM;
    public int localPlayerNumber = -1;
    public bool disableInput;

    [Tooltip("The line prefab")]
    public LineRenderer Prefab;

    [Tooltip("The distance from the camera the line points will be spawned in world space")]
    public float Distance = 9f;

    [System.Serializable]
    public class Link
    {
        public LeanFinger Finger;
        public LineRenderer Line;
    }

    private List<Link> links = new List<Link>();


    /// <summary>
    /// Fills playerPencilScripts from every Player-tagged object and sorts it by playerNumber, so
    /// that OnFingerUp can index the list by a player number. This lookup holds only while the
    /// numbers run 0, 1, 2 with no gaps.
    /// </summary>
    void Start()
    {
        playerPencils = GameObject.FindGameObjectsWithTag("Player");
        playerPencilScripts.Clear();
        for (int i = 0; i < playerPencils.Length; i++)
        {
            playerPencilScripts.Add(playerPencils[i].GetComponent<NPen>());
        }

        playerPencilScripts.Sort(delegate (NPen x, NPen y)
        {
            return x.playerNumber.CompareTo(y.playerNumber);
        });



        // GameController.instance must already be set when this Start runs.
        turnManM = GameController.instance.turnManM;


    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the touch handlers attached only while
    /// the component is enabled.
    /// </summary>
    protected virtual void OnEnable()
    {
        LeanTouch.OnFingerSet += OnFingerSet;
        LeanTouch.OnFingerUp += OnFingerUp;
    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnFingerSet -= OnFingerSet;
        LeanTouch.OnFingerUp -= OnFingerUp;
    }

    /// <summary>
    /// Always sets exactly two points: the finger's start and its current position, each projected
    /// Distance from the camera. The z value is pinned to -1.
    /// </summary>
    protected virtual void WritePositions(LineRenderer line, LeanFinger finger)
    {
        // Make sure we have 2 points
        var from = new Vector3(finger.GetStartWorldPosition(Distance).x, finger.GetStartWorldPosition(Distance).y, -1f);
        var to = new Vector3(finger.GetWorldPosition(Distance).x, finger.GetWorldPosition(Distance).y, -1f);

        line.positionCount = 2;
        line.SetPosition(0, from);

        line.SetPosition(1, to);
    }

    /// <summary>
    /// Returns localPlayerNumber when it matches the turn manager's playerTurn and -1 otherwise, so
    /// callers treat -1 as not our turn.
    /// </summary>
    int CheckIfCurrentPlayer()
    {
        if (turnManM.playerTurn == localPlayerNumber)
        {
            return localPlayerNumber;
        }

        return -1;
    }

    void OnFingerSet(LeanFinger finger)
    {
        if (CheckIfCurrentPlayer() != -1 && LeanTouch.Fingers.Count <= 1 && !disableInput)
        {
            // Don't bother if we have no prefab
            if (Prefab != null)
            {
                // A finger that has no line yet gets one on its first frame; on later frames the
                // same line is reused and rewritten.
                Link link = links.Find(l => l.Finger == finger);
                if (link == null)
                {
                    link = new Link();
                    link.Finger = finger;
                    link.Line = Instantiate(Prefab);
                    links.Add(link);
                }

                WritePositions(link.Line, link.Finger);
            }
        }
    }

    void OnFingerUp(LeanFinger finger)
    {
        var link = links.Find(l => l.Finger == finger);

        if (link != null)
        {
            // The pen is called only if the earlier checks pass. It receives the last position,
            // the start position, the line and SnapshotDuration, and a true result disables input
            // until ChangeTurn clears it.
            if (CheckIfCurrentPlayer() != -1 && LeanTouch.Fingers.Count <= 1 && !disableInput &&
                playerPencilScripts[CheckIfCurrentPlayer()].ApplyForceToPen(new Vector2(finger.GetLastWorldPosition(Distance).x, finger.GetLastWorldPosition(Distance).y),
                new Vector2(finger.GetStartWorldPosition(Distance).x, finger.GetStartWorldPosition(Distance).y), link.Line,
                finger.SnapshotDuration))
            {
                disableInput = true;
            }

            // The link is dropped and its line destroyed whether or not a shot was made.
            links.Remove(link);

            Destroy(link.Line.gameObject);

        }
    }
}
