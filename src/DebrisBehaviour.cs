/*
 * Makes a debris body tumble and drift. Every frame it applies torque and, when isMove is set,
 * force to its Rigidbody along random axes that are re-rolled after a random interval.
 */
using UnityEngine;

public class DebrisBehaviour : MonoBehaviour
{


    public bool beLock = false;

    public SpaceHulk hulk;
    
    public bool isMove = true;
 
    private Vector3 rotationalAxis = Vector3.up;

    private Vector3 driftAxis = Vector3.up;

    public float driftSpeed = 1f;

    public float rotationSpeed;

    private Transform _cacheTransform;

    private float nextRefreshTime = 0f;

    /// <summary>
    /// Start replaces this default with a random value before it is first used.
    /// </summary>
    private float refreshCD = 5f;



    // Use this for initialization
    void Start()
    {
        beLock = false;

        _cacheTransform = transform;

        refreshDriftAxis();

        nextRefreshTime = Time.realtimeSinceStartup + refreshCD;

    }

    public void OnDisable()
    {
        beLock = false;
    }

    void refreshDriftAxis()
    {
        // Each refresh also picks the next interval, between 0.25 and 5 s. Axis components lie in
        // [-1, 1] and are not normalized, so the push strength varies up to about 1.73 times.
        refreshCD = Random.Range(0.25f, 5f);
        rotationalAxis = new Vector3(
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f)
            );
        driftAxis = new Vector3(
           Random.Range(-1f, 1f),
           Random.Range(-1f, 1f),
           Random.Range(-1f, 1f)
           );
    }


    // Update is called once per frame
    void Update()
    {
        if (Time.realtimeSinceStartup > nextRefreshTime)
        {
            refreshDriftAxis();
            nextRefreshTime = Time.realtimeSinceStartup + refreshCD;
        }

        if (_cacheTransform != null)
        {
            _cacheTransform.GetComponent<Rigidbody>().AddTorque(rotationalAxis * rotationSpeed * Time.deltaTime);
            if (isMove)
            {
                _cacheTransform.GetComponent<Rigidbody>().AddForce(driftAxis * driftSpeed * Time.deltaTime);
            }

        }
    }
}
