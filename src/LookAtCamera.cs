/*
 * Turns this object every frame so its forward axis points at targetCamera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{

    public Transform targetCamera;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(targetCamera);
    }
}
