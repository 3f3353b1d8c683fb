// Stand-in for the FingerGestures toolbox pan camera (TBPan): FlyTo glides the camera, keeping its height and
// heading, until it looks at the given point; target is the transform it pans over.
using UnityEngine;

public class TBPan : MonoBehaviour
{
    public Transform target;
    Vector3 flyTo;
    bool flying;

    public void FlyTo(Vector3 point)
    {
        Vector3 forward = transform.forward;
        Vector3 pos = transform.position;
        // Where the view ray has to start so it meets the point at the camera's present height.
        float along = Mathf.Abs(forward.y) > 0.001f ? (pos.y - point.y) / -forward.y : 0f;
        flyTo = point - forward * along;
        flyTo.y = pos.y;
        flying = true;
    }

    void Update()
    {
        if (!flying) return;
        transform.position = Vector3.Lerp(transform.position, flyTo, Mathf.Clamp01(5f * Time.deltaTime));
        if (Vector3.Distance(transform.position, flyTo) < 0.01f)
        {
            transform.position = flyTo;
            flying = false;
        }
    }
}
