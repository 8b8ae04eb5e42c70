/*
 * Component with empty Start and Update methods; attaching it adds no behaviour.
 */
using UnityEngine;

public class FbLogin : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
