/*
 * Removes a pen or obstacle from play when this child trigger leaves the object named Table. The
 * parent's collider is turned off and the parent shrinks. After 0.75 seconds the parent is
 * deactivated, flagged dead in network modes, or hidden and unregistered as an obstacle, with this
 * object's tag picking which.
 */
using UnityEngine;

public class TableExit : MonoBehaviour
{
    /// <summary>
    /// Stops the same exit from being handled twice while the shrink runs.
    /// </summary>
    private bool outOfPlay;

    // Use this for initialization
    void Start()
    {
        
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.name == "Table")
        {
            if (!outOfPlay)
            {
                outOfPlay = true;
                transform.parent.GetComponent<Collider2D>().enabled = false;

                //Pen animate out
                LeanTween.scale(transform.parent.gameObject, new Vector3(0.25f, 0.25f, 0.25f), 0.5f).setEaseInCubic();

                if (gameObject.CompareTag("TableExitPen"))
                {
                    // The delay is longer than the 0.5-second shrink, so the tween finishes first.
                    Invoke("DeactivatePen", 0.75f);
                }
                else if (gameObject.CompareTag("TableExitObs"))
                {
                    Invoke("DeactivateObstacle", 0.75f);
                }
            } 
        }
    }

    void DeactivatePen()
    {
        if(GameController.GAMEMODE == GAMEMODES.MULTIINTERNET || GameController.GAMEMODE == GAMEMODES.MULTILAN || GameController.GAMEMODE == GAMEMODES.MULTIMANUAL)
        {
            Debug.Log("DeactivatePen: " + GameController.GAMEMODE);
            // Network modes mark the NPen as dead instead of deactivating it.
            this.transform.parent.gameObject.GetComponent<NPen>().NetworkisDead = true;
        }
        else
        {
            this.transform.parent.gameObject.SetActive(false);
        }
    }

    void DeactivateObstacle()
    {
        var obstacle = transform.parent.GetComponent<Obstacle>();
        obstacle.sprRenderer.enabled = false;
        obstacle.scaleIn = -1;
        GameController.instance.turnMan.obsSpawner.UnRegisterObstacle(obstacle);
        // Cleared so that the obstacle's next exit from the table is handled again.
        outOfPlay = false;
    }
}
