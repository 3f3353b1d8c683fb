using UnityEngine;

public class LookAtBehaviourScript : MonoBehaviour {
    public Transform target;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Throws each frame while target is unset.
        transform.LookAt(target);
	
	}
}
