/*
 * A component with no logic; its only method, Start, is empty.
 */
using UnityEngine;

public class StargateBehaviour : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }


}
