using UnityEngine;

public class TestRay : MonoBehaviour {
    public Transform target;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Throws each frame while target is unset.
        Debug.DrawLine(transform.position, target.position, Color.red);

        RaycastHit hit;
        if (Physics.Linecast(transform.position, target.position, out hit)) {

            Debug.Log(string.Empty + hit.collider.transform.name + "/" + target.name);
            // Compares only the collider's own transform, so a hit on a child of the target
            // reports false.
            Debug.Log("is Hit Target?" +(hit.collider.transform == target));
        }
	
	}
}
