using UnityEngine;

public class TestU : MonoBehaviour {
    public float selfRadius;
    public Transform target;
    public float B = 10f;
    public float m = 2.5f;
	// Use this for initialization
	void Start () {
        // Same radius as AircraftAI, so the logged U matches its repulsion values.
        selfRadius = gameObject.GetComponent<Collider>().bounds.size.magnitude / 2;

    }
	
	// Update is called once per frame
	void Update () {

        Vector3 sub = transform.position - target.transform.position;
        float e = sub.magnitude / selfRadius;
        // If the two positions coincide, e is 0 and U is infinite.
        float U = B / Mathf.Pow(e, m);
        Debug.Log("U=" + U);
	}
}
