/*
 * Drives obstacle spawning once per turn. `Start` gathers every child Obstacle, including inactive
 * ones, into the spawnable pool, and collects the BoxCollider2D spawn points under
 * `spawnPosParent`. On each `MoveMade` the spawner forwards the move to the active obstacles,
 * counts down a random number of moves, and refreshes which spawn points are free, meaning they
 * touch nothing on `penObsLayer`. One move before the countdown ends, a taunt animation plays; at
 * zero, one obstacle or a pair is drawn, positioned, activated and moved from the spawnable set
 * into the active set. `curObsWeight` holds the summed weight of active obstacles and is checked
 * against `maxObsAtaTime`. A position with z = -100 marks that no spawn point was free.
 */
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class ObstacleSpawner : MonoBehaviour
{
    public int maxObsAtaTime = 3;
    public bool drawGizmos, hardMode;
    public HashSet<Obstacle> spawnableObstacles = new HashSet<Obstacle>();
    [SerializeField]
    public HashSet<Obstacle> activeObstacles = new HashSet<Obstacle>();
    public Vector2 lifeTimeRange = new Vector2(10,15), spawnMoveRange = new Vector2(3, 10);
    public Transform spawnPosParent;
    List<BoxCollider2D> obsSpawnPosArr = new List<BoxCollider2D>();
    /// <summary>
    /// This holds the currently free spawn points. It is rebuilt from `obsSpawnPosArr` each move,
    /// and each point handed out is removed from it.
    /// </summary>
    HashSet<BoxCollider2D> obsSpawnPosMap = new HashSet<BoxCollider2D>();
    public Obstacle[] obstacles;
    public LayerMask penObsLayer;
    [HideInInspector]
    public bool isInsidePortal;
    public Transform dave;
    int curMoveCount;
    Obstacle[] spawnableObsArr;
    System.Random randomizer;
    [SerializeField]
    int curObsWeight;    
    Collider2D curObsCol;
    Obstacle curObs;
    Obstacle[] activeObsArr;

    void OnDrawGizmos()
    {
        if (drawGizmos)
        {
            Gizmos.color = Color.red;
            tempArr = new BoxCollider2D[obsSpawnPosMap.Count];
            obsSpawnPosMap.CopyTo(tempArr);
            for (int i = 0; i < tempArr.Length; i++)
            {
                Gizmos.DrawCube(tempArr[i].transform.position, new Vector3(1, 1, 1));
            }
        }
    }
    void Start()
    {        
        obstacles = GetComponentsInChildren<Obstacle>(true);
        // The float range is truncated, so a range of (3,10) nearly always gives a count of 3 to 9
        // moves.
        curMoveCount = (int)Random.Range(spawnMoveRange.x, spawnMoveRange.y);
        for (int i = 0; i < obstacles.Length; i++)
        {            
            spawnableObstacles.Add(obstacles[i]);
        }
        obsSpawnPosArr.Clear();
        foreach (Transform child in spawnPosParent)
        {
            BoxCollider2D curCol = child.GetComponent<BoxCollider2D>();
            AddObsPos(curCol);
            obsSpawnPosArr.Add(curCol);
        }
        UpdateObsSpawnPosList();
    }

    void FixedUpdate()
    {
        
    }

    public void MoveMade()
    {
        // The active set is copied first because an obstacle's `MoveMade` can call
        // `UnRegisterObstacle`, which removes it from `activeObstacles` while the loop runs.
        int count = activeObstacles.Count;
        activeObsArr = new Obstacle[count];
        activeObstacles.CopyTo(activeObsArr);
        for (int i = 0; i < count; i++)
        {
            if (activeObsArr[i] != null)
            {
                activeObsArr[i].MoveMade();
            }
        }        
        curMoveCount--;
        UpdateObsSpawnPosList();
        // For example, with a count of 4 the next moves leave 3, 2 and 1, and the taunt plays at
        // 1; the move after that reaches 0 and spawns. The taunt only plays if a spawn could
        // happen.
        if (curMoveCount == 1 && activeObstacles.Count < maxObsAtaTime && spawnableObstacles.Count > 0)
        {
            ShowDaveOnce();
        }
        else if (curMoveCount <= 0)
        {            
            SpawnNewObsIfNeeded();
            curMoveCount = (int)Random.Range(spawnMoveRange.x, spawnMoveRange.y);
        }        
    }
    /// <summary>
    /// This returns the number of free points, which `SpawnNewObsIfNeeded` uses to decide whether a
    /// pair can be placed.
    /// </summary>
    int UpdateObsSpawnPosList()
    {
        for (int i = 0; i < obsSpawnPosArr.Count; i++)
        {
            if (!CheckPenObsInBound(obsSpawnPosArr[i]))
            {
                AddObsPos(obsSpawnPosArr[i]);
            }
            else
            {
                RemoveObsPos(obsSpawnPosArr[i]);
            }
        }
        return obsSpawnPosMap.Count;
    }

    void AddObsPos(BoxCollider2D obsPos)
    {
        if (!obsSpawnPosMap.Contains(obsPos))
        {
            obsSpawnPosMap.Add(obsPos);
        }        
    }
    void RemoveObsPos(BoxCollider2D obsPos)
    {
        if (obsSpawnPosMap.Contains(obsPos))
        {
            obsSpawnPosMap.Remove(obsPos);
        }
    }

    void SpawnNewObsIfNeeded()
    {
        // A paired pick needs room for two in the active count and at least two free points. If it
        // fails, nothing spawns this round, and `MoveMade` still resets the countdown.
        if (activeObstacles.Count < maxObsAtaTime && spawnableObstacles.Count > 0)
        {
            spawnableObsArr = new Obstacle[spawnableObstacles.Count];
            randomizer = new System.Random();
            spawnableObstacles.CopyTo(spawnableObsArr);
            curObs = spawnableObsArr[randomizer.Next(spawnableObsArr.Length)];
            if (curObs.pair != null && activeObstacles.Count < maxObsAtaTime-1)
            {
                if (UpdateObsSpawnPosList() >= 2)
                {
                    RegisterObstacle(curObs,curObs.pair);
                }
            }
            else if(curObs.pair == null)
            {
                RegisterObstacle(curObs);
            }
        }        
    }

    /// <summary>
    /// With no free point, z = -100 is returned; the register code checks for this value instead of
    /// null.
    /// </summary>
    Vector3 AssignSpawnPos()
    {
        if (obsSpawnPosMap.Count > 0)
        {
            if (hardMode)
            {
                return AssignIntersectPos();
            }
            else
            {
                return AssignRandPos();
            }           
        }
        else
        {
            return new Vector3(0, 0, -100);
        }               
    }

    Vector3 AssignRandPos()
    {        
        // `tempArr` is shared scratch space with `OnDrawGizmos`.
        tempArr = new BoxCollider2D[obsSpawnPosMap.Count];
        obsSpawnPosMap.CopyTo(tempArr);
        Reshuffle(tempArr);
        // The chosen point is taken out of the free set, so two calls made for a pair get
        // different points.
        RemoveObsPos(tempArr[0]);        
        return tempArr[0].transform.position;
    }

    Vector3 AssignIntersectPos()
    {
        BoxCollider2D found = CheckIntersection();
        if (found != null)
        {
            RemoveObsPos(found);
            return found.transform.position;
        }
        else
        {
            Debug.LogError("AssignRandPos");
            // Hard mode falls back to a random free point when no free point lies on the ray.
            return AssignRandPos();
        }
    }

    [SerializeField]
    BoxCollider2D[] tempArr;
    BoxCollider2D CheckIntersection()
    {        
        RaycastHit2D[] hits;               
        // A 10-unit ray is cast from the first player pen toward the farthest pen. The first free
        // spawn collider of exact type BoxCollider2D in the returned hits is used, so hard-mode
        // obstacles land between the pens. Other game modes return null.
        Vector2 origin = GameController.instance.turnMan.playerPens[0].transform.position;
        Debug.Log(GameController.GAMEMODE);
        if (GameController.GAMEMODE == GAMEMODES.NORMAL || GameController.GAMEMODE == GAMEMODES.PASSNPLAY)
        {
            hits = Physics2D.RaycastAll(origin, (Vector2)FarthestPenPos() - origin, 10);
            if (hits != null)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.GetType() == typeof(BoxCollider2D))
                    {
                        if (obsSpawnPosMap.Contains((BoxCollider2D)hits[i].collider))
                        {
                            Debug.Log("Found Interseection: " + hits[i].collider.name);
                            return ((BoxCollider2D)hits[i].collider);
                        }
                    }
                }
            return null;
            }
            return null;
        }
        return null;
    }

    Vector3 FarthestPenPos()
    {
        // In pass-and-play the target is the second player pen. In normal mode it is the enemy pen
        // farthest from player pen 0. Any other mode logs an error and returns the origin.
        if (GameController.GAMEMODE == GAMEMODES.PASSNPLAY)
        {
            return GameController.instance.turnMan.playerPens[1].transform.position;
        }        
        if (GameController.GAMEMODE == GAMEMODES.NORMAL)
        {
            float farthestDist = 0f;
            Vector3 player = GameController.instance.turnMan.playerPens[0].transform.position;
            GameObject enemyPen = GameController.instance.turnMan.enemyPens[0];
            for (int i = 0; i < GameController.instance.turnMan.enemyPens.Length; i++)
            {
                float dist = Vector3.Distance(player, GameController.instance.turnMan.enemyPens[i].transform.position);
                if (dist > farthestDist)
                {
                    enemyPen = GameController.instance.turnMan.enemyPens[i];
                    farthestDist = dist;
                }
            }
            return enemyPen.transform.position;
        }
        Debug.LogError("Farthest Pen pos not initialized");
        return Vector3.zero;
    }

    bool CheckPenObsInBound(BoxCollider2D source)
    {
        // A spawn point counts as occupied while its collider touches any collider on
        // `penObsLayer`.
        return source.IsTouchingLayers(penObsLayer);
    }
    void RegisterObstacle(Obstacle obs, Obstacle obsPair = null)
    {        
        // An obstacle that is already active is never placed again.
        if (obs.gameObject.activeInHierarchy)
        {
            return;
        }       
        if(obsPair != null)
        {
            if (obs.gameObject.activeInHierarchy || obsPair.gameObject.activeInHierarchy)
            {
                return;
            }
            // The weight limit is separate from the count limit: with a cap of 3 and a current
            // weight of 1, a pair of weight-1 obstacles fits (3 ≤ 3), but not if either pair
            // member has weight 2.
            if(curObsWeight + obs.weight + obsPair.weight <= maxObsAtaTime)
            {
                Vector3 pos = AssignSpawnPos();
                Vector3 pairPos = AssignSpawnPos();
                if(pos.z != -100f || pairPos.z != -100f)
                {
                    //spawn main
                    if (obs.slideIn)
                    {
                        // Sliding obstacles start at y = ±10 on the side of their target, and
                        // `Obstacle.OnEnable` then slides them in. The thrower starts from the
                        // same off-screen x.
                        obs.transform.position = ObsBeforeAnimPos(pos);
                        obsPair.transform.position = ObsBeforeAnimPos(pairPos);
                        ShowDave(DaveBeforeAnimPos(obs.transform.position), 0.5f);
                    }
                    else
                    {
                        obs.transform.position = pos;
                        obsPair.transform.position = pairPos;
                    }
                }
                else
                {
                    Debug.Log("Can't find a pos to spawn obs");
                    return;
                }                
                // `spawnPos` must be set before `SetActive`, because the obstacle's `OnEnable`
                // starts its move tween toward it.
                obs.spawnPos = pos;
                obsPair.spawnPos = pairPos;
                if (!obs.gameObject.activeInHierarchy || !obsPair.gameObject.activeInHierarchy)
                {
                    //obs active
                    dave.gameObject.SetActive(true);
                    obs.gameObject.SetActive(true);
                    obsPair.gameObject.SetActive(true);
                    activeObstacles.Add(obs);
                    activeObstacles.Add(obsPair);
                    spawnableObstacles.Remove(obs);
                    spawnableObstacles.Remove(obsPair);
                    curObsWeight += obs.weight + obsPair.weight;
                    Debug.Log("Registering Pair: " + curObsWeight);
                }
                
            }
        }
        else if(curObsWeight + obs.weight <= maxObsAtaTime)
        {            
            //spawn main
            Vector3 pos = AssignSpawnPos();
            if (pos.z != -100f)
            {
                if (obs.slideIn)
                {
                    obs.transform.position = ObsBeforeAnimPos(pos);
                    ShowDave(DaveBeforeAnimPos(obs.transform.position), 0.5f);
                }
                else
                {
                    obs.transform.position = pos;
                }
            }
            else
            {
                Debug.Log("Can't find a pos to spawn obs");
                return;
            }

            obs.spawnPos = pos;
            if (!obs.gameObject.activeInHierarchy)
            {
                //obs active
                dave.gameObject.SetActive(true);
                obs.gameObject.SetActive(true);
                GameController.instance.audioMan.Stab(GameController.instance.audioMan.charThrow, 0.1f);
                activeObstacles.Add(obs);
                spawnableObstacles.Remove(obs);
                // Weight is added only after a successful activation, and `UnRegisterObstacle`
                // subtracts the same amount.
                curObsWeight += obs.weight;
                Debug.Log("Registering: " + curObsWeight);
            } 
        }
    }

    void ShowDaveOnce()
    {
        // The happy sprite rises to local y 4.5 or -5 on the side Dave is already on, then leaves
        // after 2 s.
        dave.GetComponent<SpriteRenderer>().sprite = GameController.instance.uiControl.happy;
        if (dave.position.y > 0)
        {
            LeanTween.moveLocalY(dave.gameObject, 5-.5f, 0.5f);
            Invoke(nameof(HideDave), 2f);
        }
        else
        {
            LeanTween.moveLocalY(dave.gameObject, -5, 0.5f);
            Invoke(nameof(HideDave), 2f);
        }
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.charLaugh, 0.1f);
    }
    void ShowDave(Vector3 pos, float delay)
    {
        // The throwing sprite is placed off-screen by the caller, slides in after `delay`, and is
        // hidden at `delay` + 1.5 s.
        dave.localPosition = pos;
        dave.GetComponent<SpriteRenderer>().sprite = GameController.instance.uiControl.throwing;
        if (dave.position.y > 0)
        {
            LeanTween.moveLocalY(dave.gameObject, 4.5f, 0.5f).setDelay(delay);
            Invoke(nameof(HideDave), delay + 1.5f);
        }
        else
        {
            LeanTween.moveLocalY(dave.gameObject, -5f, 0.5f).setDelay(delay);
            Invoke(nameof(HideDave), delay + 1.5f);
        }
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.charLaugh2, 1.3f);

    }

    void HideDave()
    {
        if (dave.position.y > 0)
        {
            LeanTween.moveLocalY(dave.gameObject, 10, 1f);
        }
        else
        {
            LeanTween.moveLocalY(dave.gameObject, -10, 1f);
        }
    }

    public void UnRegisterObstacle(Obstacle obs)
    {        
        // Repeated calls during an obstacle's one-second exit are ignored, so its weight is
        // subtracted only once.
        if (obs.isUnregistering)
        {
            return;
        }      
        spawnableObstacles.Add(obs);
        activeObstacles.Remove(obs);
        curObsWeight -= obs.weight;
        Debug.Log("UnRegistering: " + curObsWeight);
        // The exit target is off-screen on the same half as the obstacle, matching where it
        // entered from.
        obs.UnregisterThis(ObsBeforeAnimPos(obs.transform.position));
        
    }

    Vector3 ObsBeforeAnimPos(Vector3 curPos)
    {
        if (curPos.y > 0f)
        {
            return new Vector3(curPos.x, 10, 0);
        }
        else
        {
            return new Vector3(curPos.x, -10, 0);
        }
    }
    Vector3 DaveBeforeAnimPos(Vector3 curPos)
    {
        if (curPos.y > 0)
        {
            // Dave is flipped 180° when entering from the top, so he faces into the screen.
            dave.localEulerAngles = new Vector3(0, 0, 180);
            return new Vector3(curPos.x, 10, 0);
        }
        else
        {
            dave.localEulerAngles = new Vector3(0, 0, 0);
            return new Vector3(curPos.x, -10, 0);
        }
    }

    void OnEnable()
    {
        // This runs before `Start`, which replaces the list with one that also includes inactive
        // children.
        obstacles = GetComponentsInChildren<Obstacle>();
    }

    void OnDisable()
    {
    }

    void Reshuffle(BoxCollider2D[] sources)
    {
        for (var i = 0; i < sources.Length; i++)
        {
            var temp = sources[i];
            // Unity's integer `Random.Range` excludes its maximum, so for 4 points step 0 picks an
            // index from 0 to 3. This is a Fisher–Yates shuffle, and only element 0 is then used.
            var randomIndex = Random.Range(i, sources.Length);
            sources[i] = sources[randomIndex];
            sources[randomIndex] = temp;
        }
    }
}
