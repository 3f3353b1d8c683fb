/*
 * Keeps this object IdealDistance behind its target along its own forward axis, without rotating
 * it. With smoothing on, both the distance and the position ease toward their ideal values every
 * frame; otherwise the object snaps into place.
 */
using UnityEngine;

public class CameraLookAt : MonoBehaviour
{
    public float IdealDistance = 1f;
    public float smoothSpeed = 2f;
    public bool openSmooth = true;
    private Transform _target;
    public Transform Target { get { return _target; } set { _target = value; } }

    float distance;

    Vector3 nextPosition;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_target != null)
        {
            if (openSmooth)
            {
                // distance starts at 0, so the object starts at the target and backs out. With
                // smoothSpeed 2 at 60 fps, each frame closes about 3% of the gap.
                distance = Mathf.Lerp(distance, IdealDistance, Time.deltaTime * smoothSpeed);
                nextPosition = _target.position - distance * transform.forward;
                transform.position = Vector3.Lerp(transform.position, nextPosition, Time.deltaTime * smoothSpeed);
            }
            else
            {
                nextPosition = _target.position - IdealDistance * transform.forward;
                transform.position = nextPosition;
            }
        }


    }
}
