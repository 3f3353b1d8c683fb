using UnityEngine;

public class TestTime : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        
        
	}

    void FixedUpdate() {
        // Inside FixedUpdate, deltaTime reports the fixed step, not the frame time.
        Debug.Log("deltaTime=" +Time.deltaTime);
        Debug.Log("smoothDeltaTime=" + Time.smoothDeltaTime);
        Debug.Log("fixedDeltaTime="+Time.fixedDeltaTime);
    }
}
