/*
 * Each obstacle is a pooled child object that the spawner switches on and off. When it is enabled
 * it picks a random sprite and rotation, gets a lifetime counted in moves, and tweens its scale
 * and position toward `spawnPos`; its collider stays off until one second later. The spawner calls
 * `MoveMade` once per turn, and when the lifetime reaches zero the obstacle asks the spawner to
 * unregister it, which plays an exit tween through `UnregisterThis` and deactivates it after one
 * second. Portals move a Player or EnemyPen collider to their `pair`, using the spawner's shared
 * `isInsidePortal` flag.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public Sprite[] sprites;
    /// <summary>
    /// `weight` is added to the spawner's running total and checked against its cap; a `fixedTimer`
    /// of 0 means a random lifetime is drawn on each enable.
    /// </summary>
    public int weight = 1,fixedTimer;
    public bool slideIn = true;
    /// <summary>
    /// A `scaleIn` of 1 enters from 1.25 scale and shrinks, -1 grows from zero, and 0 plays no
    /// scale tween.
    /// </summary>
    public int scaleIn = 1, lifeTimeOnMove;
    public float effectTimer = 0.2f;
    public bool immortal;
    public Obstacle pair;
    [HideInInspector]
    public Vector3 spawnPos;
    Vector3 defaultScale;
    Collider2D myCollider;
    [HideInInspector]
    public SpriteRenderer sprRenderer;
    bool isSpinner;
    Rigidbody2D rBody;
    // The last punch tween of this obstacle, cancelled when the next one starts.
    int curTweenID = -1;
    [HideInInspector]
    public bool isUnregistering;
    public void Awake()
    {
        // The scale is captured before it is overwritten, so `OnEnable` can tween back to it.
        defaultScale = transform.localScale;
        if(scaleIn == 1)
        {
            transform.localScale = new Vector3(1.25f, 1.25f, 1);
        }
        else if(scaleIn == -1)
        {
            transform.localScale = new Vector3(0, 0, 0);
        }
        myCollider = GetComponent<Collider2D>();
        DisableCollider();
        sprRenderer = GetComponent<SpriteRenderer>();
        // Spinner behaviour depends on the GameObject being named exactly "Spinner".
        if (gameObject.name == "Spinner")
        {
            isSpinner = true;
            rBody = GetComponent<Rigidbody2D>();
        }
    }

    public void MoveMade()
    {
        if (!immortal)
        {
            // The count is clamped at zero, so an obstacle that stays registered keeps requesting
            // removal on every later move.
            lifeTimeOnMove--;
            if (lifeTimeOnMove <= 0)
            {
                lifeTimeOnMove = 0;
                GameController.instance.turnMan.obsSpawner.UnRegisterObstacle(this);
            }
        }
    }

    void OnEnable()
    {
        if (sprites.Length > 1)
        {
            GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
        }
        if (fixedTimer == 0)
        {
            // The float `Random.Range` is truncated, so a range of (10,15) nearly always yields 10
            // to 14.
            lifeTimeOnMove = (int)Random.Range(GameController.instance.turnMan.obsSpawner.lifeTimeRange.x, GameController.instance.turnMan.obsSpawner.lifeTimeRange.y);
        }
        else
        {
            lifeTimeOnMove = fixedTimer;
        }
        // `immortal` is reset on every enable, so only spinners ever skip the lifetime countdown.
        if (isSpinner)
        {
            immortal = true;
        }
        else
        {
            immortal = false;
        }        
        transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 359f));
        if (scaleIn != 0)
        {
            LeanTween.scale(gameObject, defaultScale, 0.8f).setEaseOutCirc();
        }
        if (slideIn)
        {
            LeanTween.move(gameObject, spawnPos, 1).setEaseOutCirc();
        }        
        GetComponent<SpriteRenderer>().enabled = true;
        Invoke(nameof(EnableCollider), 1f);        
    }

    /// <summary>
    /// `isUnregistering` stays set for the one-second exit, and the spawner uses it to ignore
    /// repeated unregister calls. Sliding obstacles move to `pos`, while the others tween back to
    /// their entry scale.
    /// </summary>
    public void UnregisterThis(Vector3 pos)
    {
        isUnregistering = true;
        if (slideIn)
        {
            LeanTween.move(gameObject, pos, 1).setEaseOutCirc();
        }
        else
        {
            Debug.Log("scaleIn: " + scaleIn);
            if (scaleIn == 1)
            {
                LeanTween.scale(gameObject, new Vector3(1.25f, 1.25f, 1), 1f).setEaseOutCirc();
            }
            else if (scaleIn == -1)
            {
                Debug.Log("LeanTween scaleIn: " + name);
                LeanTween.scale(gameObject, new Vector3(0, 0, 0), 1f);
            }
            
        }
        DisableCollider();
        Invoke(nameof(Deactivate), 1f);        
    }

    void EnableCollider()
    {
        myCollider.enabled = true;
        if (isSpinner)
        {
            rBody.AddTorque(Random.Range(-500f,500f));
        }
    }
    void DisableCollider()
    {
        myCollider.enabled = false;
    }
    void Deactivate()
    {
        isUnregistering = false;
        gameObject.SetActive(false);        
    }    

    void OnCollisionEnter2D(Collision2D col)
    {
        if (isSpinner)
        {
            Debug.Log("Spinner collision: "+col.rigidbody.angularVelocity);
            // The other body's angular velocity is added as torque, so contact passes spin on to
            // the spinner.
            rBody.AddTorque(col.rigidbody.angularVelocity);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Player") || col.CompareTag("EnemyPen"))
        {            
            if (name.Contains("Portal"))
            {                
                // If the flag is clear, the pen is moved to the pair and the flag is set. The
                // pair's trigger then sees the flag set and clears it 0.5 s later through
                // `PortalEnabled`, instead of sending the pen straight back.
                if (GameController.instance.turnMan.obsSpawner.isInsidePortal)
                {                        
                    PlayEffectOnEnter(true);
                }
                else
                {
                    GameController.instance.turnMan.obsSpawner.isInsidePortal = true;
                    PlayEffectOnEnter(false);
                    col.transform.SetPositionAndRotation(pair.transform.position, col.transform.rotation);
                }                
            }
        }                    
    }    
    public void PlayEffectOnEnter(bool enable)
    {
        // A running punch is cancelled first, so quick repeated entries do not stack their scale
        // tweens.
        if (LeanTween.isTweening(curTweenID))
        {
            LeanTween.cancel(curTweenID);
        }
        curTweenID = LeanTween.scale(gameObject, new Vector3(.5f, .5f, 1), effectTimer).setEasePunch().id;            
        if (enable)
        {
            Invoke(nameof(PortalEnabled), 0.5f);
        }
        else
        {
            Invoke(nameof(PortalDisabled), 0.5f);
        }
    }

    void PortalEnabled()
    {
        GameController.instance.turnMan.obsSpawner.isInsidePortal = false;
    }
    void PortalDisabled()
    {
        GameController.instance.turnMan.obsSpawner.isInsidePortal = true;
    }
}
