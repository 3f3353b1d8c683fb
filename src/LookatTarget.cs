/*
 * Keeps the object it sits on (the battle camera) turned toward the target set with SetTarget,
 * after the target has moved in the frame. A null or destroyed target leaves it as it is.
 */
using UnityEngine;

public class LookatTarget : MonoBehaviour
{
    public Transform target;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
