/*
 * Fades every direct child of this object in or out over duration seconds. Each frame it sets a
 * smoothstepped alpha on the children through MaterialKit. Flipping FadeOut restarts timing from
 * now, not from the current alpha.
 */
using UnityEngine;
using TorleVan.Utils;

public class AlphaBehaviour : MonoBehaviour {
	
	private float startTime;
	private bool fadeOut;
	private float alpha;
	private bool fadeOver = true;
	private float duration = 5;
	
	public bool FadeOut {
		get {
			return this.fadeOut;
		}
		// Assigning the value it already has does nothing, so a fade in progress is not restarted.
		set {
			if (this.fadeOut != value) {
				this.startTime = Time.time;
				this.fadeOver = false;
			}
			this.fadeOut = value;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!this.fadeOver) {
			// SmoothStep clamps lerp once it passes 1 after duration seconds, so alpha reaches
			// exactly 0 or 1 and the fade stops.
			float lerp = (Time.time - this.startTime)/this.duration;
			if(FadeOut){
				this.alpha = Mathf.SmoothStep(1f,0f,lerp);
				foreach(Transform child in transform){
					MaterialKit.alphaEeffect(child.gameObject,this.alpha);
				}
				if(this.alpha <= 0) {
					this.fadeOver = true;
				}
			}else{
				this.alpha = Mathf.SmoothStep(0f,1f,lerp);
				foreach(Transform child in transform){
					MaterialKit.alphaEeffect(child.gameObject,this.alpha);
				}
				if(this.alpha >=1) {
					this.fadeOver = true;
				}
			}
		}
	}
}
