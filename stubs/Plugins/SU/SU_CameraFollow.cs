// Stand-in for the space art pack's chase camera (SU_CameraFollow): the camera follows Target from behind and
// above, closing in at followDamping and turning toward it at lookAtDamping. mainCameraFollow is the scene's one.
using UnityEngine;

public class SU_CameraFollow : MonoBehaviour
{
    public static SU_CameraFollow mainCameraFollow;
    public Transform Target;
    public float followDamping = 5f;
    public float lookAtDamping = 5f;
    const float distance = 10f, height = 3f;

    void Awake()
    {
        mainCameraFollow = this;
    }

    void LateUpdate()
    {
        if (Target == null) return;
        Vector3 wanted = Target.position - Target.forward * distance + Target.up * height;
        transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(followDamping * Time.deltaTime));
        Vector3 look = Target.position - transform.position;
        if (look != Vector3.zero)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(look), Mathf.Clamp01(lookAtDamping * Time.deltaTime));
    }
}
