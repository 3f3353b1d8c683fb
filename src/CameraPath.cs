/*
 * Moves this object along movePath and a follow target along lookPath at a shared percentage, and
 * turns toward the matching point on lookPath every frame. MoveTo tweens that percentage with
 * iTween. The paths come from a CameraPathData, set either in the inspector or through PathData.
 */
using UnityEngine;

public class CameraPath : MonoBehaviour {
	
	public enum pathTag{
		path_colonialShip
	};
	public bool debug;	
	public CameraPathData pathData;
	
	private Transform followTarget;
	private Transform[] movePath;
	private Transform[] lookPath;

	public float percentage;
    public CameraPathData PathData
    {
        set
        {
            pathData = value;
            initPath();
        }
        get
        {
            return pathData;
        }
    }
	// Use this for initialization
	void Start () {
		if (pathData != null) {
			initPath ();
		}
	}
	
	/// <summary>
	/// The paths are only read through PathData, so pathData must be set before this runs.
	/// </summary>
	public void initPath(){
			movePath = PathData.movePath;
			lookPath = PathData.lookPath;
			followTarget = PathData.followTarget;
	}
	
	/// <summary>
	/// Running tweens are stopped first so two ValueTo calls never fight over percentage; iTween
	/// then calls Move by name on each update.
	/// </summary>
	public void MoveTo(float position,int time_sec = 2){		
		
		iTween.Stop(gameObject);
		
		iTween.ValueTo(gameObject, iTween.Hash (
			"from",this.percentage,
			"to",position,
			"time",time_sec,
			"easetype",iTween.EaseType.easeInOutCubic,
			"onupdate","Move"
		));
	}
	
	public void Move(float p){
		percentage = p;
	}
	
	// Update is called once per frame
	void Update () {
		if (movePath == null || lookPath == null || followTarget == null) {
			return;
		}
		iTween.PutOnPath(gameObject, this.movePath, percentage);
		iTween.PutOnPath(followTarget, this.lookPath, percentage);
		transform.LookAt(iTween.PointOnPath(lookPath,percentage));
	}
}
