/*
 * Follows a target every Update by easing the rotation toward facing it. It also eases the
 * position toward a point distance units behind it along the current forward axis. Setting Target
 * through the property snaps the position at once, and a null value is ignored.
 */
using UnityEngine;

public class ViewPortCamera : MonoBehaviour
{
    public Transform target;
    public Transform Target { get { return target; } set { if (value == null)return; target = value; this.transform.position = target.position - distance * this.transform.forward; } }
    Quaternion torotation;
    public Vector3 cameraOffset = new Vector3(-0.1f, 0.1f, 0.3f);
    public float distance = 1.0f;
    public float followSpeed = 1.0f;
    public float lookSpeed = 0.1f;
    Vector3 idealPosition = Vector3.zero;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
        Apply();
    }

    void Apply()
    {
        if (target == null)
        {
            return;
        }
        torotation = Quaternion.LookRotation(target.position - transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, torotation, Time.deltaTime * lookSpeed);
        idealPosition = target.position - distance * transform.forward;
        // The blend factor is Time.deltaTime * followSpeed, about 1/60 at 60 fps with followSpeed
        // 1, so only a small part of the gap closes each frame.
        idealPosition = Vector3.Lerp(transform.position, idealPosition, Time.deltaTime * followSpeed);
        transform.position = idealPosition;
    }
}
