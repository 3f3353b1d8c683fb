/*
 * Shows hoverMaterial while a finger hovers, and restores the material captured at Start on any
 * other hover phase.
 */
using UnityEngine;

public class TBHoverChangeMaterial : MonoBehaviour {

	public Material hoverMaterial;
	Material normalMaterial;
	
	void Start () {
		normalMaterial = GetComponent<Renderer>().sharedMaterial;
	}
	
	void OnFingerHover (FingerHoverEvent e) {
		if (e.Phase == FingerHoverPhase.Enter) {
			GetComponent<Renderer>().sharedMaterial = hoverMaterial;
		} else {
			GetComponent<Renderer>().sharedMaterial = normalMaterial;
		}
	}
}
