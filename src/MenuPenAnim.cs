/*
 * Every descendant transform except this object's own gets a looping punch-eased bob of one unit
 * up and a ten-degree z tilt over four seconds. Random start delays keep the pens out of step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuPenAnim : MonoBehaviour
{
    Transform[] penArray;
    GameObject curGO;
    float rand;
    
	void Start ()
    {
        penArray = GetComponentsInChildren<Transform>();
        for (int i = 0; i < penArray.Length; i++)
        {
            curGO = penArray[i].gameObject;

            if (curGO.transform != transform)
            {
                StartCoroutine("AnimatePen", curGO);
            }
        }
	}

    IEnumerator AnimatePen(GameObject GO)
    {
        Vector3 pos = GO.transform.position, rot = GO.transform.eulerAngles;
        rand = Random.Range(0f, 1f);
        yield return new WaitForSeconds(rand);
        // This second delay of 0 to 2 seconds is applied by LeanTween on top of the first wait.
        rand = Random.Range(0f, 2f);
        LeanTween.move(GO, new Vector3(pos.x, pos.y + 1f, pos.z), 4f).setEasePunch().setDelay(rand).setLoopPingPong();
        LeanTween.rotate(GO, new Vector3(rot.x, rot.y, rot.z+10), 4f).setEasePunch().setDelay(rand).setLoopPingPong();
    }
}
