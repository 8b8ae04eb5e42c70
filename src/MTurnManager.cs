/*
 * Runs turn order and end-of-game checks for a networked pen game. Init gathers the Player-tagged
 * pens, remembers which one is local, and starts at turn 0. On each FixedUpdate, once every living
 * pen has settled after the local player's shot, the local pen requests a turn change. ChangeTurn
 * then advances playerTurn and re-enables input, and ActivateNextPen updates the highlight and
 * starts or stops the turn timer. The timer and the disconnect handling can also request turn
 * changes, and CheckGameOverCondition reports a draw or a winner through the local pen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MTurnManager : NetworkBehaviour
{

    public bool gameOver;
    public bool shotTaken;
    public int playerTurn;
    public List<Rigidbody2D> penRigidBodies;
    public List<NPen> penScripts;
    public ObstacleSpawner obsSpawner;
    public int totalPlayer;
    public GameObject[] playerPens;
    /// <summary>
    /// A pen counts as stopped when its speed and angular speed are at or below these thresholds.
    /// For example, a pen moving at 0.3 is still moving under the default of 0.2.
    /// </summary>
    public float penStopVelocity = 0.2f, penStopAngVel = 1f;
    int penOutOfPlayCount;
    public int moveCount;

    private GameObject[] players;
    /// <summary>
    /// Starts true and is rewritten by CheckAllRigidBodiesStopped. FixedUpdate reads it to decide
    /// whether the top indicators are shown or hidden.
    /// </summary>
    private bool allStopped=true;

    public bool isInitialized;
    Coroutine timerCoroutine;
    public NPen localPen;

    int rangePromptObs = 2;
    public bool promptObs = true;
    /// <summary>
    /// Both highlight colours use alpha 180/255. White marks the local pen's turn and blue marks an
    /// opponent's.
    /// </summary>
    Color myPlayerCol = new Color(1f, 1f, 1f, 180f / 255f);
    Color enemyPlayerCol = new Color(0f, 0f, 1f, 180f / 255f);


    /// <summary>
    /// penRigidBodies and penScripts are filled in the same loop, so index i in both lists refers
    /// to the same pen. The later loops rely on that pairing.
    /// </summary>
    public void Init()
    {
        penRigidBodies = new List<Rigidbody2D>();
        penScripts = new List<NPen>();
        playerPens = GameObject.FindGameObjectsWithTag("Player");
        penRigidBodies.Clear();
        penScripts.Clear();
        for (int i = 0; i < playerPens.Length; i++)
        {
            penRigidBodies.Add(playerPens[i].GetComponent<Rigidbody2D>());
            penScripts.Add(playerPens[i].GetComponent<NPen>());
            playerPens[i].GetComponent<NPen>().Init();
            if (penScripts[i].isLocalPlayer)
            {
                localPen = penScripts[i];
            }

        }

        // Must come after the loop, because it reads penScripts.
        AssignTopIndicators();
        obsSpawner = GameObject.Find("Obstacles").GetComponent<ObstacleSpawner>();
        isInitialized = true;
        // playerTurn is set to 0 before ActivateNextPen, so the first highlight and timer follow
        // player 0.
        playerTurn = 0;
        ActivateNextPen();
    }

    List<GameObject> playerTopIndicators = new List<GameObject>();
    bool topIndicatorEnabled = true;
    /// <summary>
    /// The flag makes this a one-time toggle, so calling it on every FixedUpdate does nothing until
    /// the indicators have been disabled. It works through the pens directly and skips dead ones,
    /// whereas DisableTopIndicators hides every object collected in playerTopIndicators.
    /// </summary>
    public void EnableTopIndicators()
    {
        if (!topIndicatorEnabled)
        {


            for (int i = 0; i < playerPens.Length; i++)
            {
                if (playerPens[i] != null)
                {
                    NPen pen = playerPens[i].GetComponent<NPen>();
                    if (!pen.isDead)
                    {
                        pen.FixRotationOfTopCircle();
                        pen.topCircle.SetActive(true);
                        pen.playerNumberMesh.gameObject.SetActive(true);
                    }
                }
            }
            topIndicatorEnabled = true;
        }
    }

    public void DisableTopIndicators()
    {
        if (topIndicatorEnabled)
        {
            for (int i = 0; i < playerTopIndicators.Count; i++)
            {
                if (playerTopIndicators[i] != null)
                {
                    playerTopIndicators[i].SetActive(false);
                }
            }
            topIndicatorEnabled = false;
        }
    }

    /// <summary>
    /// Collects two objects per pen for DisableTopIndicators. It shows the selection image only on
    /// player 0, which matches the starting turn.
    /// </summary>
    void AssignTopIndicators()
    {
        for (int i = 0; i < penScripts.Count; i++)
        {
            NPen pen = penScripts[i];
            playerTopIndicators.Add(pen.topCircle);
            playerTopIndicators.Add(pen.playerNumberMesh.gameObject);
            if (pen.playerNumber == 0)
            {
                pen.selectedImage.SetActive(true);
            }
            else
            {
                pen.selectedImage.SetActive(false);
            }

        }
    }

    void FixedUpdate()
    {
        if (isInitialized)
        {
            // The order matters here. The stop check runs first and refreshes allStopped for the
            // indicator code below. CheckGameOverCondition can end the game and send commands, and
            // it runs only when the pens are stopped, the game is live and it is the local
            // player's turn. shotTaken keeps the turn from passing before a shot has been made.
            if (CheckAllRigidBodiesStopped() && !gameOver &&  localPen.playerNumber == playerTurn && !CheckGameOverCondition() && shotTaken)
            {
                shotTaken = false;
                localPen.CallCmdChangeTurn();
            }           
        }
        // Before Init runs, allStopped keeps its starting value of true, so the indicators stay
        // on.
        if (!gameOver)
        {
            if (!allStopped)
            {
                DisableTopIndicators();
            }
            else
            {
                EnableTopIndicators();
            }
        }

    }

    /// <summary>
    /// Null bodies and dead pens are ignored, and the first living pen above either threshold ends
    /// the scan. Once gameOver is set, the scan is skipped and the result is true.
    /// </summary>
    bool CheckAllRigidBodiesStopped()
    {
        allStopped = true;
        if (!gameOver)
        {
            for (int i = 0; i < penRigidBodies.Count; i++)
            {
                if (penRigidBodies[i] != null)
                {
                    if (penRigidBodies[i].velocity.magnitude > penStopVelocity || Mathf.Abs(penRigidBodies[i].angularVelocity) > penStopAngVel)
                    {
                        if (!penScripts[i].isDead)
                        {
                            allStopped = false;
                            break;
                        }
                    }
                }
            }
        }
        return allStopped;
    }

    /// <summary>
    /// Clears shotTaken and re-enables touch input on the input manager before moving the turn on.
    /// </summary>
    public void ChangeTurn()
    {
        shotTaken = false;
        GameController.instance.inputManM.disableInput = false;
        playerTurn++;

        bool penFound = false;
        foreach (NPen pen in penScripts)
        {
            if (pen != null)
            {
                if (pen.playerNumber == playerTurn)
                {
                    penFound = true;
                }
            }
        }

        // Only one gap is skipped. From turn 1 with no pen numbered 2, the turn becomes 3, and
        // with totalPlayer 3 the check below then wraps it to 0.
        if (!penFound)
        {
            playerTurn++;
        }

        Debug.Log("NextPenActivateAft: "+playerTurn+"::"+totalPlayer);
        if (playerTurn >= totalPlayer)
        {
            playerTurn = 0;
        }

        ActivateNextPen();
    }



    /// <summary>
    /// When a dead local pen's turn comes up, it asks for the next turn at once, so the turn moves
    /// past it.
    /// </summary>
    void ActivateNextPen()
    {
        Debug.Log("localPen.playerNumber: " + localPen.playerNumber + "::" + playerTurn);
        if (localPen.playerNumber == playerTurn && localPen.isDead)
        {
            shotTaken = false;
            Debug.Log("CmdChangeTurn in ActivateNextPen");
            localPen.CallCmdChangeTurn();
        }
        HandleSelectedImage();
    }


    /// <summary>
    /// Every pen other than the current one has its selection image hidden. The current pen shows
    /// the image in the local or opponent colour if it is alive, and hides it if it is dead. The
    /// timer runs only while it is the local player's turn.
    /// </summary>
    void HandleSelectedImage()
    {

        for (int i = 0; i < penScripts.Count; i++)
        {
            NPen pen = penScripts[i];

            if (pen.playerNumber == playerTurn)
            {
                if (pen != null)
                {
                    if (!pen.isDead)
                    {
                        if (pen == localPen)
                        {
                            pen.selectedImage.GetComponent<SpriteRenderer>().color = myPlayerCol;
                        }
                        else
                        {
                            pen.selectedImage.GetComponent<SpriteRenderer>().color = enemyPlayerCol;
                        }
                        pen.selectedImage.SetActive(true);
                    }
                    else
                    {
                        pen.selectedImage.SetActive(false);
                    }


                }
            }
            else
            {
                if (pen != null)
                {
                    pen.selectedImage.SetActive(false);
                }
            }
        }

        if (localPen.playerNumber != playerTurn)
        {
            StopTimer();
        }
        else
        {
            StartTimer();
            
        }
    }

    /// <summary>
    /// Counts null and dead pens against totalPlayer. With totalPlayer 3, three pens out is a draw,
    /// and two out makes the last living pen found in the list the winner.
    /// </summary>
    bool CheckGameOverCondition()
    {

        int winner = 0;
        penOutOfPlayCount = 0;


        for (int i = 0; i < penScripts.Count; i++)
        {
            if (penScripts[i] == null)
            {
                penOutOfPlayCount++;
                continue;
            }
            if (penScripts[i].isDead)
            {
                penOutOfPlayCount++;
            }
        }

        if (penOutOfPlayCount == totalPlayer)
        {
            gameOver = true;
            if(localPen != null)
            localPen.CallCmdGameDraw();
            return true;
        }
        else if (penOutOfPlayCount >= totalPlayer - 1)
        {
            gameOver = true;
            for (int i = 0; i < penScripts.Count; i++)
            {
                if (penScripts[i] != null)
                {
                    if (!penScripts[i].isDead)
                    {
                        winner = penScripts[i].playerNumber;
                    }
                }
            }
            if(localPen != null)
            localPen.CallCmdGameWinLose(winner);
            return true;
        }

        // Resets gameOver whenever the check finds the game still running.
        gameOver = false;
        return false;
    }


    /// <summary>
    /// Each of the four end handlers pushes end-of-game analytics before handing over to
    /// GameController.
    /// </summary>
    public void GameDraw()
    {
        PushGameEndAnalytics();
        GameController.instance.GameDrawMulti();
    }
    public void GameOver()
    {
        PushGameEndAnalytics();
        GameController.instance.GameOverMulti();
    }

    public void GameWin(int winner)
    {
        PushGameEndAnalytics();
        GameController.instance.GameWinMulti(winner);
    }

    public void GameWin()
    {
        PushGameEndAnalytics();
        GameController.instance.GameWinMulti();
    }

    /// <summary>
    /// Counts down in steps of 0.02 seconds and refreshes the UI at each step, so a value of 10
    /// takes about 500 steps. WaitForSeconds uses scaled time, so a time scale of 0 pauses the
    /// countdown. When the time runs out, the local pen requests a turn change.
    /// </summary>
    IEnumerator StartTurnTimer(float timerVal)
    {
        

        while (timerVal > 0)
        {
            GameController.instance.uiControl.UpdateTurnTimer(timerVal);
            yield return new WaitForSeconds(0.02f);
            timerVal -= 0.02f;
        }
        Debug.LogError("Timeout");

        shotTaken = false;
        Debug.Log("CmdChangeTurn in StartTurnTimer");
        localPen.CallCmdChangeTurn();
    }

    /// <summary>
    /// Stops any running countdown first, so only one timer coroutine is active, then restarts it
    /// from GameController.TURNTIMER.
    /// </summary>
    public void StartTimer()
    {
        Debug.Log("StartTimer");
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }
        timerCoroutine = StartCoroutine(StartTurnTimer(GameController.TURNTIMER));
        GameController.instance.uiControl.ShowTurnTimer();
    }

    public void StopTimer()
    {
        Debug.Log("StopTimer");
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }
        GameController.instance.uiControl.HideTurnTimer();
    }

    /// <summary>
    /// Sends an end event only while the network server's connection list is non-empty, and only
    /// for the three multiplayer modes. Any other mode returns without sending anything.
    /// </summary>
    void PushGameEndAnalytics()
    {
        if (NetworkServer.connections.Count > 0)
        {
            switch (GameController.GAMEMODE)
            {
                case GAMEMODES.MULTILAN:
                    UnityAnalytics.MultiPlayLANEnd();
                    break;
                case GAMEMODES.MULTIMANUAL:
                    UnityAnalytics.MultiPlayManualEnd();
                    break;
                case GAMEMODES.MULTIINTERNET:
                    UnityAnalytics.MultiPlayInternetEnd();
                    break;
                default: return;
            }
        }
    }

    /// <summary>
    /// The connection id is taken as the disconnected player's number.
    /// </summary>
    public void PlayerDisconnected(NetworkConnection conn)
    {
        int playerNo = conn.connectionId;
        Debug.Log("Disconnected player: " + (conn.connectionId));
        StartCoroutine(ChangeToNextConnectedPlayer(playerNo));


    }

    /// <summary>
    /// After half a second, looks through the input manager's list, which is sorted by player
    /// number. It picks the first living pen numbered above playerTurn, or the pen at index 0 if
    /// none is found. That pen requests a turn change only when the disconnected player held the
    /// turn.
    /// </summary>
    IEnumerator ChangeToNextConnectedPlayer(int disconnectedPlayerNo)
    {
        yield return new WaitForSeconds(0.5f);

        int activePlayerCount = 0;
        int nextTurn = 0;
        NPen nextPen=null;
        bool loopBroken = false;
        for (int i = 0; i < GameController.instance.inputManM.playerPencilScripts.Count; i++)
        {
            if (GameController.instance.inputManM.playerPencilScripts[i] != null)
            {
                if (!GameController.instance.inputManM.playerPencilScripts[i].isDead)
                {
                    activePlayerCount++;

                    if (GameController.instance.inputManM.playerPencilScripts[i].playerNumber > playerTurn)
                    {
                        nextPen = GameController.instance.inputManM.playerPencilScripts[i];
                        nextTurn = nextPen.playerNumber;
                        Debug.Log("NextTurnLoop: " + nextTurn);
                        loopBroken = true;
                        break;
                    }
                }
            }
        }

        if (!loopBroken)
        {
            nextPen = GameController.instance.inputManM.playerPencilScripts[0];
            nextTurn = 0;
            Debug.Log("NextTurnZero");
        }


        if (nextPen != null)
        {
            Debug.Log("playerTurn: " + playerTurn + ":" + disconnectedPlayerNo);
            if (playerTurn == disconnectedPlayerNo)
            {
                nextPen.CallCmdChangeTurn();
            }
        }
        else
        {
            // If no pen was picked, the local pen passes 0 to CallCmdGameWinLose.
            Debug.LogError("No pen available");
            localPen.CallCmdGameWinLose(0);
        }
    }

    private void UNetVersion()
    {

    }
}
