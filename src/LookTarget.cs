/*
 * Marks this object's position in the Scene view with a solid cyan sphere, unlike LookPoint's wire
 * one.
 */
using UnityEngine;

public class LookTarget : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(transform.position, 0.25f);
    }
}
