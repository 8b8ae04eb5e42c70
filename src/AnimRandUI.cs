/*
 * Each animator's object is switched on after its own random delay, with a crackle sound, and then
 * replayed with Play(0) every two to five seconds. Disabling the component stops all of these
 * timers at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimRandUI : MonoBehaviour {

    public Animator[] animatedObjects;
    public Vector2 startTimeRange = new Vector2(1,3);

    void Start () {
	}

    private void OnEnable()
    {
        for (int i = 0; i < animatedObjects.Length; i++)
        {
            // Float Random.Range includes both ends, so the default (1,3) gives each object a
            // delay from 1 to 3 seconds, drawn once per enable.
            StartCoroutine(ActivateGO(i, Random.Range(startTimeRange.x, startTimeRange.y)));
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
    IEnumerator ActivateGO(int i, float waitTime) {
        yield return new WaitForSeconds(waitTime);
        animatedObjects[i].gameObject.SetActive(true);
        GameController.instance.audioMan.Stab(GameController.instance.audioMan.fireCrackSound, 0f);
        StartCoroutine(LoopAnim(i));
    }
    IEnumerator LoopAnim(int i)
    {
        // Disabling the component stops these coroutines; re-enabling runs OnEnable again and starts
        // fresh ones.
        while (enabled)
        {
            yield return new WaitForSeconds(Random.Range(2f,5f));
            animatedObjects[i].Play(0);
            GameController.instance.audioMan.Stab(GameController.instance.audioMan.fireCrackSound, 0f);
        }
    }
}
