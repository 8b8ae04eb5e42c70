/*
 * Plays a computer pen's turn. When the turn manager reports this pen's player number, a shot is
 * queued for one second later. The shot casts rays from each origin along its up axis and hands
 * the origin with the closest hit on another object to ApplyForceToPen. If nothing is hit,
 * BlankShot picks an origin from a fixed table instead. The takingShot flag, shared with
 * FixedUpdate, allows one queued shot per turn.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using Lean.Touch;

public class EnemyPen : Pen
{
    Transform screenCenter;
    public LineRenderer line;
    public Transform[] raycastPositions;
    private bool takingShot;
    private Vector2 dragStartPosition, dragEndPosition;
    public float rayDistance = 5f, randomShotDragDist = 0.5f;
    Dictionary<Transform, RaycastHit2D> hits = new Dictionary<Transform, RaycastHit2D>();

    void Start()
    {
        base.Start();
        // The main camera's first child is the reference point BlankShot measures from, so the
        // camera needs a child when Start runs.
        screenCenter = Camera.main.transform.GetChild(0);
    }

    void Update()
    {
    }

    private void FixedUpdate()
    {
        // Invoke by name runs TakeShot one second later. Setting takingShot first stops later
        // physics steps in the same turn from queuing it again.
        if (inputMan.turnMan.playerTurn == playerNumber && !takingShot)
        {
            takingShot = true;
            Invoke("TakeShot", 1f);
        }

        // The flag clears only once another player holds the turn, which arms this pen for its
        // next turn.
        if (inputMan.turnMan.playerTurn != playerNumber)
        {
            takingShot = false;
        }
    }

    void TakeShot()
    {
        selectedImage.SetActive(false);
        CalculateAndApplyForceAtPosition();
    }

    void CalculateAndApplyForceAtPosition()
    {
        // The dictionary is cleared so that hits.Count reflects only this shot's rays.
        hits.Clear();
        RaycastHit2D hit;
        // Larger than any ray can reach, so the first hit always wins. index stays 0 if nothing is
        // hit.
        float smallestDist = 10000f;
        int index = 0;
        for (int i = 0; i < raycastPositions.Length; i++)
        {
            // 1 << 9 masks layer 9 alone. RaycastAll returns every collider on the ray, including
            // the pen's own, which is skipped below.
            RaycastHit2D[] rayHits = Physics2D.RaycastAll(raycastPositions[i].position, raycastPositions[i].up, rayDistance, (1 << 9));
            if (rayHits != null && rayHits.Length > 0)
            {
                for (int j = 0; j < rayHits.Length; j++)
                {
                    hit = rayHits[j];
                    if (hit.collider.gameObject != gameObject)
                    {
                        if (hits.ContainsKey(raycastPositions[i]))
                        {
                            hits[raycastPositions[i]] = hit;
                        }
                        else
                        {
                            hits.Add(raycastPositions[i], hit);
                        }

                        // For example, if origin 0 hits at 2.5 and origin 3 at 1.2, index ends at
                        // 3.
                        if (Vector2.Distance(raycastPositions[i].position, hit.point) < smallestDist)
                        {
                            smallestDist = Vector2.Distance(raycastPositions[i].position, hit.point);
                            index = i;
                        }
                    }
                }
            }
        }
        if (hits.Count == 0)
        {
            BlankShot();
        }
        else
        {
            ApplyForceToPen(raycastPositions[index], line, false);
        }
        takingShot = true;
    }

    void BlankShot() {

        // The signs of the vector from the reference point to the pen pick one of four quadrants.
        Vector2 direction = transform.position - screenCenter.position;
        if (direction.x < 0 && direction.y < 0)
        {
            // localEulerAngles.z lies in [0, 360), so the four ranges cover every angle. For
            // example, below-left with z = 135 picks origin 4. The table needs at least six
            // origins.
            if (transform.localEulerAngles.z >= 0 && transform.localEulerAngles.z <= 90)
            {
                ApplyForceToPen(raycastPositions[3], line, true);
            }
            else if (transform.localEulerAngles.z > 90 && transform.localEulerAngles.z <= 180)
            {
                ApplyForceToPen(raycastPositions[4], line, true);
            }
            else if (transform.localEulerAngles.z > 180 && transform.localEulerAngles.z <= 270)
            {
                ApplyForceToPen(raycastPositions[2], line, true);
            }
            else if (transform.localEulerAngles.z > 270 && transform.localEulerAngles.z < 360)
            {
                ApplyForceToPen(raycastPositions[5], line, true);
            }
        }
        else if (direction.x < 0 && direction.y > 0)
        {
            if (transform.localEulerAngles.z >= 0 && transform.localEulerAngles.z <= 90)
            {
                ApplyForceToPen(raycastPositions[4], line, true);
            }
            else if (transform.localEulerAngles.z > 90 && transform.localEulerAngles.z <= 180)
            {
                ApplyForceToPen(raycastPositions[0], line, true);
            }
            else if (transform.localEulerAngles.z > 180 && transform.localEulerAngles.z <= 270)
            {
                ApplyForceToPen(raycastPositions[5], line, true);
            }
            else if (transform.localEulerAngles.z > 270 && transform.localEulerAngles.z < 360)
            {
                ApplyForceToPen(raycastPositions[3], line, true);
            }
        }
        else if (direction.x > 0 && direction.y < 0)
        {
            if (transform.localEulerAngles.z >= 0 && transform.localEulerAngles.z <= 90)
            {
                ApplyForceToPen(raycastPositions[5], line, true);
            }
            else if (transform.localEulerAngles.z > 90 && transform.localEulerAngles.z <= 180)
            {
                ApplyForceToPen(raycastPositions[3], line, true);
            }
            else if (transform.localEulerAngles.z > 180 && transform.localEulerAngles.z <= 270)
            {
                ApplyForceToPen(raycastPositions[4], line, true);
            }
            else if (transform.localEulerAngles.z > 270 && transform.localEulerAngles.z < 360)
            {
                ApplyForceToPen(raycastPositions[2], line, true);
            }
        }

        else if (direction.x > 0 && direction.y > 0)
        {
            if (transform.localEulerAngles.z >= 0 && transform.localEulerAngles.z <= 90)
            {
                Debug.Log("Apply force in top left");
                ApplyForceToPen(raycastPositions[2], line, true);
            }
            else if (transform.localEulerAngles.z > 90 && transform.localEulerAngles.z <= 180)
            {
                ApplyForceToPen(raycastPositions[5], line, true);
            }
            else if (transform.localEulerAngles.z > 180 && transform.localEulerAngles.z <= 270)
            {
                ApplyForceToPen(raycastPositions[3], line, true);
            }
            else if (transform.localEulerAngles.z > 270 && transform.localEulerAngles.z < 360)
            {
                ApplyForceToPen(raycastPositions[4], line, true);
            }
        }
        else
        {
            // Reached when the pen lines up exactly with the reference point on either axis.
            ApplyForceToPen(raycastPositions[0], line, true);
        }
    }
}
