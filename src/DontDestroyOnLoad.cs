using UnityEngine;

/// <summary>
/// Keeps this object and its children alive across scene loads.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
	
		DontDestroyOnLoad(this.gameObject);
	}
	

}
