/*
 * Lets any code swap the main camera's skybox material by index, through the instance that most
 * recently ran Start.
 */
using UnityEngine;

public class SkyBoxBehaviour : MonoBehaviour {

	private static SkyBoxBehaviour current;
	
	private Skybox skybox;
	
	public Material[] materials;

	public static void setSkybox(int index){
		// Out-of-range indexes are clamped, so -1 picks the first material and 99 picks the last.
		current.skybox.material = current.materials[Mathf.Clamp(index, 0, current.materials.Length-1)];
	}

	// Use this for initialization
	void Start () {
		this.skybox = Camera.main.GetComponent<Skybox> ();
		current = this;
	}
}
