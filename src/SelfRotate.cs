using UnityEngine;

/// <summary>
/// Spins this object every frame at rotationSpeed, in degrees per second on each axis.
/// </summary>
public class SelfRotate : MonoBehaviour {

	private Transform _cacheTransform;
	public Vector3 rotationSpeed = new Vector3(0.0f,1.0f,0.0f);
	public bool isRotate=true;
	// Use this for initialization
	void Start () 
	{
		_cacheTransform = this.transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isRotate&&_cacheTransform!=null)
		{
			// Multiplying by deltaTime makes the rotation rate independent of frame rate.
			_cacheTransform.Rotate(rotationSpeed*Time.deltaTime);
		}
	}
}
