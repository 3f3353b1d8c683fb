using UnityEngine;

public class LockRotationBehaviour : MonoBehaviour
{
    private Transform _parent;

	// Use this for initialization
	void Start ()
	{
	    // The parent is read once at Start, so later reparenting is not seen.
	    _parent = transform.parent;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (_parent != null)
	    {
	    }

	}
}
