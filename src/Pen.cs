/*
 * Turns a player's drag, or a CPU aim transform, into a force on this pen's Rigidbody2D, and gives
 * particle and sound feedback when the pen hits something. For a drag, ApplyForceToPen rebuilds
 * four world-space test segments from the BoxCollider2D. IsIntersecting checks the drag against
 * each segment through IntersectionOfLines and stores the crossing in intersectPoint, which
 * becomes the point where the force is applied. Both overloads can start ChangeShotTakenState,
 * which flags the turn manager a moment later. Start must run first, because it caches the body,
 * collider and top-circle sprite that the other methods use.
 */
using System.Collections;
using UnityEngine;

public class Pen : MonoBehaviour
{
    private Rigidbody2D pencilRigidBody;
    /// <summary>
    /// Numerator of the drag force: it is divided by the drag time, so a quicker flick pushes
    /// harder. The CPU overload overwrites it.
    /// </summary>
    public float forceQuantity = 1;
    public float blankShotForce = 50f;
    public float enemyMinForce = 300f;
    public float enemyMaxForce = 400f;
    /// <summary>
    /// Force cap per unit of mass; the real cap is this value times the body's mass.
    /// </summary>
    private float playerMaxForce = 300f;
    private float playerCurForce;

    /// <summary>
    /// Written by every IsIntersecting call and read as the point where a drag force is applied, so
    /// it must be read right after the test that matched.
    /// </summary>
    private Vector2 intersectPoint;
    public GameObject selectedImage;
    public TextMesh playerNumberMesh;
    public GameObject topCircle;
    /// <summary>
    /// World-space ends of the test segments: the long axis, then crosswise lines at the bottom
    /// edge, the top edge and the centre.
    /// </summary>
    private Vector2 pencilStart, pencilEnd, pencilStartHor1, pencilEndHor1, pencilStartHor2, pencilEndHor2, pencilStartHor3, pencilEndHor3;
    private BoxCollider2D pencilCollider;
    public int playerNumber;
    public InputManager inputMan;
    /// <summary>
    /// Scratch bounds of the two segments, refilled by each IsIntersecting call.
    /// </summary>
    private float start1x, start2x, end1x, end2x, start1y, start2y, end1y, end2y;
    private Renderer sprtRnd;
    private Vector2 offset;
    private Vector2 extents;
    public Material spriteDefMat;
    private SpriteRenderer topCircleSprite;
    public Material spriteMaskMat;

    // Use this for initialization
    public virtual void Start()
    {
        //Finding Objects
        inputMan = GameObject.Find("InputManager")?.GetComponent<InputManager>();
        //Getting Components
        pencilRigidBody = GetComponent<Rigidbody2D>();
        pencilCollider = GetComponent<BoxCollider2D>();
        sprtRnd = GetComponent<Renderer>();
        //Setting variables
        offset = pencilCollider.offset;
        extents = pencilCollider.size * 0.5f;
        // Ends of the long axis through the collider centre, taken to world space so the pen's
        // rotation and scale count.
        pencilStart = transform.TransformPoint(new Vector2(0, -extents.y) + offset);
        pencilEnd = transform.TransformPoint(new Vector2(0, extents.y) + offset);

        //Set player display number
        playerNumberMesh.text = (playerNumber + 1).ToString();
        topCircleSprite = topCircle.GetComponent<SpriteRenderer>();
        topCircleSprite.material = spriteDefMat;
        topCircleSprite.transform.localScale = new Vector3(0.8f , 0.8f , 1f);
        // Only the first pass-and-play player, or the single player, gets the loaded profile
        // picture. It uses the mask material and a scale of 0.5 instead of the default 0.8.
        if (gameObject.CompareTag("Player"))
        {
            if ((GameController.GAMEMODE == GAMEMODES.PASSNPLAY && playerNumber == 0) || GameController.GAMEMODE == GAMEMODES.SINGLEPLAYER)
            {
                if (FBManager.instance.userImage != null)
                {
                    topCircleSprite.sharedMaterial = spriteMaskMat;
                    // The whole texture becomes the sprite, pivoted at its centre.
                    topCircleSprite.sprite = Sprite.Create(FBManager.instance.userImage, new Rect(0, 0, FBManager.instance.userImage.width, FBManager.instance.userImage.height), new Vector2(0.5f, 0.5f));
                    topCircleSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }
        }

        FixRotationOfTopCircle();
    }

    /// <summary>
    /// Sets the world rotation to identity, so the circle stays upright however the pen is turned.
    /// </summary>
    public void FixRotationOfTopCircle()
    {        
        topCircleSprite.transform.rotation = Quaternion.identity;
    }
   
    #region ApplyForce

    //called by the dragControl script
    public bool ApplyForceToPen(Vector2 dragStartPos, Vector2 dragEndPos, LineRenderer line, float time)
    {
        //Change collider values when scaling
        offset = pencilCollider.offset;
        // Recomputed on every call, so the segments follow the collider's current size and the
        // transform's current pose.
        extents = pencilCollider.size * 0.5f;
        pencilStart = transform.TransformPoint(new Vector2(0, -extents.y - 0.1f) + offset);
        pencilEnd = transform.TransformPoint(new Vector2(0, extents.y + 0.1f) + offset);
        pencilStartHor1 = transform.TransformPoint(new Vector2(-extents.x - 0.15f, -extents.y) + offset);
        pencilEndHor1 = transform.TransformPoint(new Vector2(extents.x + 0.15f, -extents.y) + offset);
        pencilStartHor2 = transform.TransformPoint(new Vector2(-extents.x - 0.15f, extents.y) + offset);
        pencilEndHor2 = transform.TransformPoint(new Vector2(extents.x + 0.15f, extents.y) + offset);
        pencilStartHor3 = transform.TransformPoint(new Vector2(-extents.x - 0.15f, 0) + offset);
        pencilEndHor3 = transform.TransformPoint(new Vector2(extents.x + 0.15f, 0) + offset);
        // Capping time at 0.25 sets the weakest drag force: with forceQuantity 1 it is 1 / 0.25 =
        // 4. A time of 0.1 gives 10, and a time of 0 divides to infinity, which the next clamp
        // turns into the cap.
        time = Mathf.Clamp(time, 0, 0.25f);

        // Segments are tried in the order axis, bottom, top, centre. The first hit wins, and its
        // intersectPoint is where the force lands.
        if (IsIntersecting(dragStartPos, dragEndPos, pencilStart, pencilEnd))
        {
            // Hides the selection marker once a shot is taken.
            selectedImage.SetActive(false);

            // The cap scales with mass: a mass of 2 allows up to 600.
            playerCurForce = Mathf.Clamp(forceQuantity / time, 0 , playerMaxForce * pencilRigidBody.mass);
           
            // The force points opposite the drag. A drag from (0,0) to (1,0) pushes toward
            // negative x, scaled by the clamped magnitude.
            pencilRigidBody.AddForceAtPosition((dragStartPos - dragEndPos) * playerCurForce, intersectPoint);
            // Started by its name as a string, so the string must match the coroutine's name.
            StartCoroutine("ChangeShotTakenState");
            return true;
        }
        else if (IsIntersecting(dragStartPos, dragEndPos, pencilStartHor1, pencilEndHor1))
        {
            selectedImage.SetActive(false);

            playerCurForce = Mathf.Clamp(forceQuantity / time, 0, playerMaxForce * pencilRigidBody.mass);
            pencilRigidBody.AddForceAtPosition((dragStartPos - dragEndPos) * playerCurForce, intersectPoint);
            StartCoroutine("ChangeShotTakenState");
            return true;
        }
        else if (IsIntersecting(dragStartPos, dragEndPos, pencilStartHor2, pencilEndHor2))
        {
            selectedImage.SetActive(false);

            playerCurForce = Mathf.Clamp(forceQuantity / time, 0, playerMaxForce * pencilRigidBody.mass);
            pencilRigidBody.AddForceAtPosition((dragStartPos - dragEndPos) * playerCurForce, intersectPoint);
            StartCoroutine("ChangeShotTakenState");
            return true;
        }
        else if (IsIntersecting(dragStartPos, dragEndPos, pencilStartHor3, pencilEndHor3))
        {
            selectedImage.SetActive(false);

            playerCurForce = Mathf.Clamp(forceQuantity / time, 0, playerMaxForce * pencilRigidBody.mass);
            pencilRigidBody.AddForceAtPosition((dragStartPos - dragEndPos) * playerCurForce, intersectPoint);
            StartCoroutine("ChangeShotTakenState");
            return true;
        }
        // The drag missed all four segments: no force is applied, the turn is not flagged, and the
        // caller gets false.
        return false;
    }

    //Called by the enemy pen CPU
    public void ApplyForceToPen(Transform origin, LineRenderer line, bool applyMinForce)
    {
        // A blank shot uses the fixed small force; otherwise a random value between enemyMinForce
        // and enemyMaxForce is picked. Either way forceQuantity is overwritten, and the drag
        // overload also divides that field by time.
        if (applyMinForce)
        {
            forceQuantity = blankShotForce;
        }        
        else
        {
            forceQuantity = Random.Range(enemyMinForce, enemyMaxForce);
        }
        
        // Pushes along the aim transform's up direction at its position, so that transform sets
        // both the direction and the lever arm.
        pencilRigidBody.AddForceAtPosition(origin.up * forceQuantity, origin.position);
        // The turn is handed over only while the game is still running.
        if (!GameController.instance.turnMan.gameOver)
        {
            StartCoroutine("ChangeShotTakenState");
        }       
    }

    #endregion
    #region IsIntersecting

    //Called the ApplyForce functions
    private bool IsIntersecting(Vector2 line1Start, Vector2 line1End, Vector2 line2Start, Vector2 line2End)
    {
        // Works on infinite lines first; the bounds tests below narrow them to segments.
        intersectPoint = IntersectionOfLines(line1Start, line1End, line2Start, line2End);

        // Takes the min and max of each segment on each axis, which gives their bounding boxes.
        start1x = line1Start.x < line1End.x ? line1Start.x : line1End.x;
        start2x = line2Start.x < line2End.x ? line2Start.x : line2End.x;
        end1x = line1Start.x >= line1End.x ? line1Start.x : line1End.x;
        end2x = line2Start.x >= line2End.x ? line2Start.x : line2End.x;
        start1y = line1Start.y < line1End.y ? line1Start.y : line1End.y;
        start2y = line2Start.y < line2End.y ? line2Start.y : line2End.y;
        end1y = line1Start.y >= line1End.y ? line1Start.y : line1End.y;
        end2y = line2Start.y >= line2End.y ? line2Start.y : line2End.y;
        // to check intersection is withing bound or not
        if (((intersectPoint.x) >= start1x && (intersectPoint.x) <= end1x) && ((intersectPoint.x) >= start2x && (intersectPoint.x) <= end2x))
        {
            // to check intersection is withing bound or not
            if (((intersectPoint.y) >= start1y && (intersectPoint.y) <= end1y) && ((intersectPoint.y) >= start2y && (intersectPoint.y) <= end2y))
            {
                // Reached only when the crossing lies inside both segments' boxes on both axes.
                // The bounds are inclusive, so touching an end point counts as a hit.
                return true;
            }
            else return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Standard two-line intersection from determinants: x1/x2 hold the x of line 1's ends and
    /// y1/y2 their y, likewise x3/x4 and y3/y4 for line 2. Parallel lines make the shared
    /// denominator zero, giving infinity or NaN, which then fails the bounds test.
    /// </summary>
    private Vector2 IntersectionOfLines(Vector2 line1Start, Vector2 line1End, Vector2 line2Start, Vector2 line2End)
    {
        float intersectX, intersectY;
        float x1 = line1Start.x;
        float x2 = line1End.x;
        float x3 = line2Start.x;
        float x4 = line2End.x;
        float y1 = line1Start.y;
        float y2 = line1End.y;
        float y3 = line2Start.y;
        float y4 = line2End.y;

        intersectX = ((x1 * y2 - y1 * x2) * (x3 - x4) - (x1 - x2) * (x3 * y4 - y3 * x4)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));
        intersectY = ((x1 * y2 - y1 * x2) * (y3 - y4) - (y1 - y2) * (x3 * y4 - y3 * x4)) / ((x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4));

        return new Vector2(intersectX, intersectY);
    }
    #endregion

    //called by the apply force functions
    IEnumerator ChangeShotTakenState()
    {
        // Waits briefly, then flags the shot through the input manager's turn manager.
        yield return new WaitForSeconds(0.1f);
        inputMan.turnMan.shotTaken = true;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        
        // Only contacts with pens and obstacles trigger feedback; all other contacts are ignored.
        if ((coll.gameObject.tag == "Player" || coll.gameObject.tag == "EnemyPen" || coll.gameObject.tag == "Obstacle") )
        {
            // Particles show only for the pen whose player has the turn, and the pen's own tag
            // picks the player or enemy effect.
            if (GameController.instance.turnMan.playerTurn == playerNumber)
            {
                if (transform.CompareTag("Player"))
                {
                    // Spawned at the first contact point with z at -2, using the prefab's own
                    // rotation.
                    Instantiate(GameController.instance.hitParticleP, new Vector3(coll.contacts[0].point.x, coll.contacts[0].point.y, -2f), GameController.instance.hitParticleP.transform.rotation);

                }
                else if (transform.CompareTag("EnemyPen"))
                {
                       Instantiate(GameController.instance.hitParticleE, new Vector3(coll.contacts[0].point.x, coll.contacts[0].point.y, -2f), GameController.instance.hitParticleE.transform.rotation);
                }
            }

            // Sound plays for every matching contact, whoever has the turn, chosen by the other
            // collider's physics material.
            GameController.instance.audioMan.PlayDestructionSound(transform.position, coll.collider.sharedMaterial);
        }
    }
}
