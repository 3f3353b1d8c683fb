/*
 * Drives an Exploder demonstration. ready clears old fragments, swaps in a new random prefab from
 * objs at the origin, makes it explodable and pre-cracks it; action then explodes the cracked
 * object, so ready must come first.
 */
using UnityEngine;

public class Test : MonoBehaviour {
    public GameObject[] objs;
    private GameObject obj = null;
	// Use this for initialization
	void Start () {
	
	}

    GameObject getNewObj() {
        if (objs == null) {
            return null;
        }
        // The integer overload excludes the upper bound, so the index runs from 0 to Length − 1.
        return (GameObject)Instantiate(objs[Random.Range(0, objs.Length)]);
    }
    GameObject getNewPrimitiveObj() {
        int rd = Random.Range(0, 4);
        switch (rd) {
            case 0:return GameObject.CreatePrimitive(PrimitiveType.Cube);
            case 1: return GameObject.CreatePrimitive(PrimitiveType.Capsule);
            case 2: return GameObject.CreatePrimitive(PrimitiveType.Sphere);
            case 3: return GameObject.CreatePrimitive(PrimitiveType.Plane);
           
        }
        return GameObject.CreatePrimitive(PrimitiveType.Cube);
    }
    public void ready() {

        // Fragments from the previous explosion are cleared before a new object is cracked.
        if (Exploder.FragmentPool.Instance != null) {
            Exploder.FragmentPool.Instance.DestroyFragments();
        }
        
        if (obj != null) {
            Destroy(obj);
        }
        obj = getNewObj();
        obj.AddComponent<Exploder.Explodable>();
        obj.transform.position = new Vector3(0, 0, 0);

        Exploder.Utils.ExploderSingleton.ExploderInstance.Crack();
        Debug.Log("---ready---");
    }
    public void action() {
        Debug.Log("---action---");

        Exploder.Utils.ExploderSingleton.ExploderInstance.ExplodeCracked();
        
    }
	// Update is called once per frame
	void Update () {
	
	}
}
