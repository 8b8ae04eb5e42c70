/*
 * Makes sparkles pulse: each child, or this object itself when allChildren is off, gets a
 * coroutine that waits a random time and then runs one bouncy LeanTween scale out and back.
 */
using System.Collections;
using UnityEngine;

public class Sparkles : MonoBehaviour
{
    public bool allChildren = true;
    private Transform[] sparkleArray;
    private GameObject curGO;

    //Timings
    public Vector2 startRange = new Vector2(0, 4);
    public Vector2 loopRange = new Vector2(0.1f, 2);
    private float rand;
    // Use this for initialization
    void Start()
    {
        if(allChildren)
        {
            // The result includes this object's own transform, which the loop skips.
            sparkleArray = GetComponentsInChildren<Transform>();

            for (int i = 0; i < sparkleArray.Length; i++)
            {
                curGO = sparkleArray[i].gameObject;
                if (curGO.transform != transform)
                {
                    StartCoroutine("AnimateSparkle", curGO);
                }
            }
        }
        else
        {
            StartCoroutine("AnimateSparkle", gameObject);
        }

    }

    IEnumerator AnimateSparkle(GameObject GO)
    {

        // A random start delay, 0 to 4 seconds by default, keeps the sparkles out of step.
        rand = Random.Range(startRange.x, startRange.y);
        yield return new WaitForSeconds(rand);
        rand = Random.Range(loopRange.x, loopRange.y);
        // Grows to 1.5 over 2 seconds, ping-pongs back once, after a further random delay from
        // loopRange.
        LeanTween.scale(GO, new Vector3(1.5f, 1.5f, 1f), 2f).setEaseOutBounce().setLoopPingPong(1).setDelay(rand);

    }
}
