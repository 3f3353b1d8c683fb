/*
 * Keeps a world-space UI object on a scene target: once a target is set it can follow the target's
 * position plus an offset and turn to face the main camera, and it destroys itself when the target
 * is gone or inactive.
 */
using UnityEngine;

public class SUIAdapter : MonoBehaviour
{

    private Transform mainCamera;

    public bool followTarget;

    public bool faceCamera;

    public Vector3 offset = Vector3.zero;

    private Transform target;

    public Transform Target
    {
        get { return target; }
        set
        {
            target = value;
            // Setting a target arms Update and copies the target's local scale once; setting null
            // disarms it.
            start = (target != null);
            if (start)
                transform.localScale = target.localScale;
        }
    }

    private bool start = false;

    // Use this for initialization
    void Start()
    {
        mainCamera = Camera.main.transform;
        _cacheTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (!start) return;
        if (target == null || !target.gameObject.activeSelf)
        {
            Destroy(gameObject);
            return;
        }

        if (followTarget)
        {
            _cacheTransform.position = target.position;
            _cacheTransform.position += offset;
        }

        if (faceCamera)
        {
            _cacheTransform.LookAt(mainCamera);
        }
    }

    private Transform _cacheTransform;
}
