/*
 * Scales this object uniformly to twice shipRange, so a range of 5 gives a scale of 10.
 */
using UnityEngine;

public class UnitLocation : MonoBehaviour {


	// Use this for initialization
	void Start () {
	}

	public void init (float shipRange)
	{
		float range = 2 * shipRange;
		transform.localScale = new Vector3 (range, range, range);
	}
}
