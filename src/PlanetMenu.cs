using UnityEngine;

/// <summary>
/// Has no behaviour; every member is empty.
/// </summary>
public class PlanetMenu : MonoBehaviour {


    public PlanetMenu()
    {
    }
   

    public static void PopMenu(Transform parent,Vector3 pos)
    {
    }

    public void selectRefine(int type)
    {
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
