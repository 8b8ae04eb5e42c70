/*
 * Runs the turn order for the pens on the table. Init gathers the Rigidbody2D of every pen tagged
 * EnemyPen or Player and gives each pen a turn number. Each FixedUpdate waits until every active
 * pen has settled. It then checks whether the game is over and, once a shot has been taken, passes
 * the turn on. ChangeTurn stops the turn timer and schedules NextPenActivate, which restarts the
 * timer and highlights the pen whose number matches playerTurn. If the timer runs out, it forces a
 * turn change on its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TurnManager : MonoBehaviour
{
    /// <summary>
    /// A pen counts as moving while its speed is above 0.2 or its absolute angular velocity is
    /// above 1.
    /// </summary>
    [HideInInspector]
    public float penStopVelocity = 0.2f;
    [HideInInspector]
    public float penStopAngVel = 1;


    public bool gameOver;
    public bool shotTaken;
    public List<Rigidbody2D> penRigidBodies;
    [HideInInspector]
    public int playerTurn;
    /// <summary>
    /// Turn numbers of the pens tagged Player.
    /// </summary>
    public List<int> inputPlayerNumber = new List<int>();
    /// <summary>
    /// Turn numbers run from 0 to totalPlayer - 1.
    /// </summary>
    private int totalPlayer = 2;
    private List<int> playerNumbers;
    private bool allStopped = true;

    private bool singlePlayer = true;
    [HideInInspector]
    public GameObject[] enemyPens;
    public GameObject[] playerPens;
    private int penOutOfPlayCount;
    public ObstacleSpawner obsSpawner;
    public List<GameObject> playerTopIndicators = new List<GameObject>();
    private bool topIndicatorEnabled = true;
    private int moveCount;
    /// <summary>
    /// Turn changes left before the next obstacle prompt; after each prompt it is reset to a value
    /// from 4 to 9.
    /// </summary>
    private int rangePromptObs = 2;
    public bool promptObs = true;

    Coroutine timerCoroutine;

    public void Init()
    {
        penRigidBodies = new List<Rigidbody2D>();
        playerNumbers = new List<int>();
        totalPlayer = GameController.instance.opponentCount + 1;
        enemyPens = GameObject.FindGameObjectsWithTag("EnemyPen");
        playerPens = GameObject.FindGameObjectsWithTag("Player");
        playerNumbers.Clear();
        penRigidBodies.Clear();
        // Enemy pens go first, then player pens; this order is the index that
        // AssignRandomPlayerNumber walks.
        for (int i = 0; i < enemyPens.Length; i++)
        {
            penRigidBodies.Add(enemyPens[i].GetComponent<Rigidbody2D>());
        }
        for (int i = 0; i < playerPens.Length; i++)
        {
            penRigidBodies.Add(playerPens[i].GetComponent<Rigidbody2D>());
        }
        // If the scene name matches neither pattern, singlePlayer keeps its current value.
        if (SceneManager.GetActiveScene().name.Contains("SinglePlayer"))
        {
            singlePlayer = true;
        }
        else if (SceneManager.GetActiveScene().name.Contains("PlayerVSPlayer"))
        {
            singlePlayer = false;
        }

        // Must run after penRigidBodies is filled, since it loops over that list.
        AssignRandomPlayerNumber();
        obsSpawner = GameObject.Find("Obstacles").GetComponent<ObstacleSpawner>();
    }

    private void EnableTopIndicators()
    {
        for (int i = 0; i < playerTopIndicators.Count; i++)
        {
            playerTopIndicators[i].SetActive(true);
        }
        for (int i = 0; i < playerPens.Length; i++)
        {
            playerPens[i].GetComponent<Pen>().FixRotationOfTopCircle();
        }
        topIndicatorEnabled = true;
    }

    private void DisableTopIndicators()
    {
        for (int i = 0; i < playerTopIndicators.Count; i++)
        {
            playerTopIndicators[i].SetActive(false);
        }
        topIndicatorEnabled = false;
    }

    private void AssignRandomPlayerNumber()
    {
        int numberIndex;
        inputPlayerNumber.Clear();
        // Builds the pool of turn numbers 0 to n-1 for n pens.
        for (int i = 0; i < penRigidBodies.Count; i++)
        {
            playerNumbers.Add(i);
        }
        if (singlePlayer)
        {
            for (int i = 0; i < penRigidBodies.Count; i++)
            {
                Pen p = penRigidBodies[i].gameObject.GetComponent<Pen>();
                playerTopIndicators.Add(p.topCircle);
                playerTopIndicators.Add(p.playerNumberMesh.gameObject);
                // Numbers are drawn without replacement, so each pen gets a distinct number. With
                // three pens and pool {0,1,2}, drawing index 1 gives number 1 and leaves {0,2}.
                numberIndex = UnityEngine.Random.Range(0, playerNumbers.Count);
                p.playerNumber = playerNumbers[numberIndex];
                if (penRigidBodies[i].gameObject.CompareTag("Player"))
                {
                    inputPlayerNumber.Add(p.playerNumber);
                }
                playerNumbers.RemoveAt(numberIndex);
                // playerTurn starts at 0, so the pen numbered 0 is highlighted as the one to move
                // first.
                if (p.playerNumber == 0)
                {
                    p.selectedImage.SetActive(true);
                }
                else
                {
                    p.selectedImage.SetActive(false);
                }
            }
        }
        else
        {
            // In player-versus-player the turn numbers already set on the pens are kept.
            for (int i = 0; i < penRigidBodies.Count; i++)
            {
                Pen p = penRigidBodies[i].gameObject.GetComponent<Pen>();
                playerTopIndicators.Add(p.topCircle);
                playerTopIndicators.Add(p.playerNumberMesh.gameObject);

                if (penRigidBodies[i].gameObject.CompareTag("Player"))
                {
                    inputPlayerNumber.Add(p.playerNumber);
                }

                if (p.playerNumber == 0)
                {
                    p.selectedImage.SetActive(true);
                }
                else
                {
                    p.selectedImage.SetActive(false);
                }
            }
        }
    }

    void Start()
    {
        StartTimer();
    }

    void FixedUpdate()
    {
        // Game-over checks and turn changes happen only once every active pen has settled.
        if (CheckAllRigidBodiesStopped() && !gameOver)
        {
            if (!CheckGameOverCondition(singlePlayer))
            {
                // shotTaken keeps a resting table from moving the turn on before anyone has shot.
                if (shotTaken)
                {
                    ChangeTurn();
                }
            }
        }
        else
        {
            // While pens are moving, the turn indicators are hidden once.
            if (!gameOver)
            {
                if (topIndicatorEnabled)
                {
                    DisableTopIndicators();
                }
            }

        }
    }

    private bool CheckAllRigidBodiesStopped()
    {
        allStopped = true;
        for (int i = 0; i < penRigidBodies.Count; i++)
        {
            if (penRigidBodies[i].velocity.magnitude > penStopVelocity ||
                Mathf.Abs(penRigidBodies[i].angularVelocity) > penStopAngVel)
            {
                // Inactive pens are out of play, so their leftover velocity is ignored.
                if (penRigidBodies[i].gameObject.activeSelf == true)
                {
                    allStopped = false;
                    break;
                }

            }
        }
        return allStopped;
    }
    public void ChangeTurn()
    {
        StopTimer();
        moveCount++;
        if (promptObs)
        {
            rangePromptObs--;
            if (rangePromptObs <= 0)
            {
                // Random.Range with ints excludes the upper bound, so the count is between 4 and
                // 9.
                rangePromptObs = UnityEngine.Random.Range(4, 10);
                GameController.instance.ShowPromptObs();
            }
        }
        if (obsSpawner != null)
        {
            if (obsSpawner.gameObject.activeInHierarchy)
            {
                obsSpawner.MoveMade();
            }
        }
        shotTaken = false;
        GameController.instance.inputMan.disableInput = false;
        // NextPenActivate is called by name after 0.25 s, so renaming that method breaks the turn
        // change.
        Invoke("NextPenActivate", 0.25f);
    }

    private void NextPenActivate()
    {
        StartTimer();
        if(!topIndicatorEnabled)
        {
            EnableTopIndicators();
        }
        playerTurn++;
        // Wraps around; with three players, turn 2 goes to 0.
        if (playerTurn >= totalPlayer)
        {
            playerTurn = 0;
        }
        for (int i = 0; i < penRigidBodies.Count; i++)
        {
            Pen p = penRigidBodies[i].GetComponent<Pen>();
            if (p.playerNumber == playerTurn)
            {
                // When the pen for this number is out of play, the method calls itself to move to
                // the next number.
                if (!penRigidBodies[i].gameObject.activeSelf)
                {
                    NextPenActivate();
                }
                p.selectedImage.SetActive(true);
            }
            else
            {
                p.selectedImage.SetActive(false);
            }
        }
    }

    private bool CheckGameOverCondition(bool singlePlayer)
    {
        bool playerLost = false;
        int winner = 0;
        penOutOfPlayCount = 0;
        // In single player, the player loses when any Player pen is out. If every pen is out, it
        // is a draw. The player wins once at least totalPlayer - 1 pens are out; with three
        // opponents, three knocked out pens give a win.
        if (singlePlayer)
        {
            for (int i = 0; i < penRigidBodies.Count; i++)
            {
                if (penRigidBodies[i].gameObject.activeSelf == false)
                {
                    penOutOfPlayCount++;
                    if (penRigidBodies[i].gameObject.CompareTag("Player"))
                    {
                        playerLost = true;
                    }
                }
            }
            if (playerLost)
            {
                if (penOutOfPlayCount == totalPlayer)
                {
                    gameOver = true;
                    GameDraw();
                    return true;
                }
                else
                {
                    gameOver = true;
                    GameOver();
                    return true;
                }

            }
            else
            {
                if (penOutOfPlayCount >= totalPlayer - 1)
                {
                    gameOver = true;
                    GameWin();
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
        else
        {
            for (int i = 0; i < penRigidBodies.Count; i++)
            {
                if (penRigidBodies[i].gameObject.activeSelf == false)
                {
                    penOutOfPlayCount++;
                }
            }
            // In player-versus-player, any pen out ends the game. The winner is the turn number of
            // the last active pen in list order, and a draw is declared when every pen is out.
            if (penOutOfPlayCount == totalPlayer)
            {
                gameOver = true;
                GameDraw();
                return true;
            }
            else if (penOutOfPlayCount > 0)
            {
                gameOver = true;
                for (int j = 0; j < penRigidBodies.Count; j++)
                {
                    if (penRigidBodies[j].gameObject.activeSelf)
                    {
                        winner = penRigidBodies[j].GetComponent<Pen>().playerNumber;
                    }
                }
                GameWin(winner);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public void GameDraw()
    {
        StopTimer();
        GameController.instance.GameDraw();
    }
    public void GameOver()
    {
        StopTimer();
        GameController.instance.GameOver();
    }
    public void GameWin()
    {
        StopTimer();
        GameController.instance.GameWin();
    }

    public void GameWin(int winner)
    {
        StopTimer();
        GameController.instance.GameWin(winner);
    }

    public void StartTimer()
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }
        // Stopping the running countdown first means only one timer runs at a time.
        timerCoroutine = StartCoroutine(StartTurnTimer(GameController.TURNTIMER));
        GameController.instance.uiControl.ShowTurnTimer();
    }

    public void StopTimer()
    {
        if (timerCoroutine != null)
            StopCoroutine(timerCoroutine);
        GameController.instance.uiControl.HideTurnTimer();
    }
    /// <summary>
    /// Counts down in 0.02 s steps and updates the UI each step. At zero it clears shotTaken and
    /// forces ChangeTurn, which stops the timer and schedules NextPenActivate, and that restarts
    /// the timer.
    /// </summary>
    IEnumerator StartTurnTimer(float timerVal)
    {
        while (timerVal > 0)
        {
            GameController.instance.uiControl.UpdateTurnTimer(timerVal);
            yield return new WaitForSeconds(.02f);
            timerVal -= 0.02f;
        }
        shotTaken = false;
        ChangeTurn();
    }
}
