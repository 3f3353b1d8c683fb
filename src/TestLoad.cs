/*
 * Loads several named assets from Resources at start and logs each result, which shows null for
 * any that weren't found.
 */
using UnityEngine;

public class TestLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
        TextAsset textAsset = Resources.Load<TextAsset>("Localization");
        Debug.Log("Load<TextAsset> (\"Localization\")=" + textAsset);
        GameObject ammo = (Resources.Load("ammo-c1")) as GameObject;
        Debug.Log("Load ammo=" + ammo);
        TextAsset textAsset2 = Resources.Load<TextAsset>("sample.ammo");
        Debug.Log("Load sample=" + textAsset2);
        TextAsset textAsset3 = Resources.Load<TextAsset>("Localization");
        Debug.Log("Load language=" + textAsset3);
    }
	


	// Update is called once per frame
	void Update () {
	
	}
}
