/*
 * Drives an orbiting camera from FingerGestures events: drags change the ideal yaw and pitch,
 * pinches change the ideal distance, one-finger drags in panning mode change the ideal pan offset,
 * and taps pick a new target. Each LateUpdate, Apply or PlanetApply moves the current yaw, pitch,
 * distance and pan toward those ideal values and places the camera that distance back along its
 * own forward axis from the target. Saved views live in the static locations dictionary, keyed by
 * target name. screenshot writes that dictionary out, and Awake loads it back. Start must run
 * first, because it installs the recognizers and seeds the current and ideal values from the
 * camera's rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;
using TorleVan.UI;
using TorleVan.Camera;



[AddComponentMenu("FingerGestures/Toolbox/Camera/Orbit")]
public class TBOrbit : SGT_MonoBehaviour {
	/// <summary>
	/// Set in Start, so it points at the instance that started most recently.
	/// </summary>
	public static TBOrbit mainOrbit;
	
	// camera target
	public Transform target;
	public bool clampYawAngle;
	public bool allowPanning;
	public bool pan_lockX;
	public bool pan_lockY;
	public bool lockX;
	public bool lockY;
	public bool lockZ;

	public bool invertPanningDirections;
	
	// the plane on which the dragging will take place
	// by default, panningPlan = transform
	public Transform panningPlane;
	
	// camera rotation (current values)
	public float yaw;
	public float pitch;
	
	// ideal values (desired, end value)
	private float idealDistance;
	private float idealYaw;
	private float idealPitch;

	/// <summary>
	/// While true, the Target setter ignores every assignment.
	/// </summary>
	private bool isLockCamera;
	
	public bool followTargetUp;
	
	public delegate void OnTapEvent(TapGesture gesture);
	public static OnTapEvent tapEvent;
   
	public bool planetModel;
	/// <summary>
	/// Extra downward tilt used only in planet mode, eased toward planetAngle or back to 0.
	/// </summary>
	private float angle ;
	
	public bool smoothLookAt;
	
	public bool smoothRotation;
	public float initialDistance = 10f;
	public float minDistance = 1.0f;
	public float maxDistance = 20.0f;
	
	public float yawSensitivity = 80.0f;
	public float pitchSensitivity = 80.0f;
	public float minYaw = -75f;
	public float maxYaw = 75f;
	public bool clampPitchAngle = true;
	public float minPitch = -45.0f;
	public float maxPitch = 45.0f;
	public bool allowPinchZoom = true;
	public bool allowMotion = true;
	public float pinchZoomSensitivity = 2.0f;
	
	
	public bool smoothMotion = true;

	public float smoothZoomSpeed = 3f;
	public float smoothOrbitSpeed = 4f;

	public float panningSensitivity = 1f;
	public bool smoothPanning = true;
	public float smoothPanningSpeed = 8f;
	public float distance = 10f;
	public float smoothFollowSpeed = 20.0f;
	private Vector3 idealPosition = Vector3.zero;
	private Quaternion idealRotation = Quaternion.identity;
	private Vector3 idealPanOffset = Vector3.zero;
	
	private Vector3 panOffset = Vector3.zero;
	
	/// <summary>
	/// Orbit drags are ignored until this time; a pinch or a pan pushes it 0.25 s ahead so the tail
	/// of that gesture is not read as an orbit.
	/// </summary>
	private float nextDragTime;
	public Vector3 positionOffset = Vector3.zero;

	public bool useRecoverView = true;

	public float planetAngle = 40f;


	#region api
	/// <summary>
	/// Shared by all instances and keyed by the target GameObject's name, so targets with the same
	/// name share one saved view.
	/// </summary>
	public static Dictionary<string , TBOrbitData> locations = new Dictionary<string, TBOrbitData> ();
		public static string LOCATIONS = "locations";


	/// <summary>
	/// Copies the saved ideals through the clamping setters, so values outside the current limits
	/// are clamped; does nothing without a target or a saved entry.
	/// </summary>
	public void recoverPresetView()
	{

        
        if (target == null)
        {
            return;
        }


		if(locations.ContainsKey(target.name))
		{
			TBOrbitData data = locations[target.name];
			this.IdealYaw = data.idealYaw;
			this.IdealPitch = data.idealPitch;
			this.IdealDistance = data.idealDistance;
		}
	}

	/// <summary>
	/// Assumes target is set; stores the current view under the target's name and writes the whole
	/// dictionary through ToolKit.saveFile.
	/// </summary>
	public void screenshot()
	{

		TBOrbitData data = new TBOrbitData ();
		data.init (this);
		
		if(locations.ContainsKey(this.target.gameObject.name)) 
		{
			locations [this.target.name] = data;
		} else 
		{
			locations.Add(this.target.name,data);
		}

		ToolKit.saveFile (locations, LOCATIONS);
		
	}





	// ----------------------------------------------------------------
	// Parameters
	// ----------------------------------------------------------------

	public Vector3 Offset
	{
		get { return positionOffset; }
		set { positionOffset = value; }
	}
	
	public bool IsLockCamera
	{
		get { return isLockCamera; }
		set { isLockCamera = value; }
	}

	public Transform Target
	{
		get { return target; }
		// Only targets carrying an enabled TBOrbitAdapter are accepted; any other value leaves the
		// target unchanged. The old target's adapter may save state first, and adapter.init runs
		// while this.target still holds the old target.
		set
		{
            if (value == null)
            {
                return;
            }
					
			if(isLockCamera)
			   return ;
			
			


			TorleVan.Camera.TBOrbitAdapter adapter = value.GetComponent<TorleVan.Camera.TBOrbitAdapter>();
			
			if(adapter != null && adapter.enabled)
			{
				if(target != null)
				{
					TorleVan.Camera.TBOrbitAdapter cAdapter = this.target.GetComponent<TorleVan.Camera.TBOrbitAdapter>();
					
					
					if(cAdapter != null && cAdapter.enabled && cAdapter.useLastView)
					{
						cAdapter.saveState(this);
					}
				}
				
				
				adapter.init(this);
				
				target = value;
				// These flags make the next Apply snap the angles at once and glide the position.
				smoothLookAt = true;
				smoothRotation = true;
				
				return;
			}


			
		}
	}
	
	
	
	public Vector3  IdealPosition
	{
		get { return idealPosition; }
		set { idealPosition = value; }
	}

	public Quaternion IdealRotation
	{
		get { return idealRotation; }
		set { idealRotation = value; }
	}
	
	public float Distance
	{
		get { return distance; }
	}

	public float  IdealDistance
	{
		get { return idealDistance; }
		set 
		{ 
			// Example with the defaults 1 and 20: setting 25 stores 20.
			idealDistance = Mathf.Clamp( value , minDistance ,maxDistance );
	   }
	}

	public float Yaw
	{
		get { return yaw; }
	}

	public float IdealYaw
	{
		get { return idealYaw; }
		set {
            idealYaw = clampYawAngle ? ClampAngle(value, minYaw, maxYaw) : value;
		}
	}

	public float Pitch
	{
		get { return pitch; }
	}

	public float IdealPitch
	{
		get { return idealPitch; }
		set {


            idealPitch = clampPitchAngle ? ClampAngle(value, minPitch, maxPitch) : value;
		}
	}

	public Vector3 IdealPanOffset
	{
		get { return idealPanOffset; }
		set { idealPanOffset = value; }
	}

	public Vector3 PanOffset
	{
		get { return panOffset; }
	}
	#endregion

	// ----------------------------------------------------------------
	// Init
	// ----------------------------------------------------------------

	void InstallGestureRecognizers()
	{
		// Recognizers are matched by event message name, so ones already on the object are reused
		// rather than duplicated.
		List<GestureRecognizer> gestures = new List<GestureRecognizer>( GetComponents<GestureRecognizer>() );

		DragRecognizer drag = gestures.Find( r=>r.EventMessageName=="OnDrag") as DragRecognizer;
		DragRecognizer oneFingerDrag = gestures.Find( r=>r.EventMessageName=="OnOneFingerDrag") as DragRecognizer;
		PinchRecognizer pinch = gestures.Find( r=>r.EventMessageName=="OnPinch") as PinchRecognizer;

		if( !drag )
		{
			// Both this recognizer and oneFingerDrag need one finger, so a single drag raises
			// OnDrag and OnOneFingerDrag; allowPanning decides which handler acts.
			drag = gameObject.AddComponent<DragRecognizer>();
			drag.RequiredFingerCount = 1;
			drag.IsExclusive = true;
			drag.MaxSimultaneousGestures = 1;
			drag.SendMessageToSelection = GestureRecognizer.SelectionType.None;
		}

		if( !pinch )
		{
			pinch = gameObject.AddComponent<PinchRecognizer>();
		}

		if( !oneFingerDrag )
		{
			oneFingerDrag = gameObject.AddComponent<DragRecognizer>();
			oneFingerDrag.RequiredFingerCount = 1;
			oneFingerDrag.IsExclusive = true;	
			oneFingerDrag.MaxSimultaneousGestures = 1;
			oneFingerDrag.ApplySameDirectionConstraint = false;
			oneFingerDrag.EventMessageName = "OnOneFingerDrag";
		}
	}

	void Awake()
	{
		// On WebGL the file is fetched from StreamingAssets by a coroutine, so locations changes
		// only when the request finishes; elsewhere ToolKit reads it at once.
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			StartCoroutine(loadLocations ());
		} else 
		{
			object obj= ToolKit.ObjectUnSerializableByFile (LOCATIONS);
			if (obj != null) {
				locations = (Dictionary<string , TBOrbitData>) obj;
			}
		}

	}

	IEnumerator loadLocations()
	{
		
		string filePath = Path.Combine(Application.streamingAssetsPath,LOCATIONS);
		
		WWW www = new WWW(filePath);                            
		
		yield return www;
		
		// On a failed request locations keeps its previous contents.
		if (string.IsNullOrEmpty(www.error)) {
			
			MemoryStream ms = new MemoryStream(www.bytes);
			
			BinaryFormatter bf = new BinaryFormatter ();
			
			locations = (Dictionary<string , TBOrbitData>) bf.Deserialize (ms);	
		}		
		
	}
	
	void Start()
	{
		// set up camera
		mainOrbit = this;

		InstallGestureRecognizers();

		// if no panningPlane chosen, just use the camera transform
		if( !panningPlane )
			panningPlane = transform;

		// x is pitch and y is yaw. The current fields get the raw angle, while the ideal setters
		// may clamp it, so Apply then eases the current value toward the clamped one.
		Vector3 initialAngles = transform.eulerAngles;

		distance = IdealDistance = initialDistance;
		yaw = IdealYaw = initialAngles.y;
		pitch = IdealPitch = initialAngles.x;

        if (target)
        {
            // Runs the setter's adapter logic for a target assigned in the inspector.
            Target = target;
        }
            
			
		
		// Stops physics from rotating the camera while this script sets the rotation.
		if( GetComponent<Rigidbody>() )
			GetComponent<Rigidbody>().freezeRotation = true;

        Apply();
	}

    void OnEnable()
    {
    }

	/// <summary>
	/// Listeners hear every tap first. A tap on nothing cancels an active defend edit and backs out
	/// of the side bar.
	/// </summary>
	void OnTap( TapGesture gesture )
	{
		if(tapEvent!=null)
		  tapEvent(gesture);

		if( gesture.Selection )
		    Target = gesture.Selection.transform;
        else
        {
			if(DefendEdit_View.inDefendEditMode && DefendEdit_Model.EditModeIndex!=DEFENDEDIT_TYPE.NONE)
                    DefendEdit_Model.Cancel();
			if(UIManager.current.currentTag == UiTag.SideBar)
				UIManager.backPrev();
        }
			
	}

	void OnDrag( DragGesture gesture )
	{
		// Drags are ignored while the camera glides to a new target, during multi-touch, during
		// the post-pinch cooldown and in panning mode.
		if( allowMotion==false || this.smoothLookAt )
			return ;

		if( FingerGestures.Touches.Count>1 )
			return ;

		if( Time.time<nextDragTime )
			return ;

		if(allowPanning)
			return;

		if( target )
		{
			// Example: DeltaMove.x of 10 with sensitivity 80 adds 10*80*0.02 = 16 degrees of yaw.
			// Dragging up lowers the pitch.
			IdealYaw		+= gesture.DeltaMove.x * yawSensitivity * 0.02f;
			IdealPitch		-= gesture.DeltaMove.y * pitchSensitivity * 0.02f;
		}
	}
	
	void OnPinch( PinchGesture gesture )
	{
		if(allowPinchZoom)
		{
		// Example: Delta 2 with sensitivity 2 cuts the ideal distance by 4, then the setter clamps
		// it.
		IdealDistance -= gesture.Delta * pinchZoomSensitivity;
		nextDragTime = Time.time + 0.25f;
		}

	}
	void OnOneFingerDrag( DragGesture gesture )
	{
		if(allowPanning)
        {

            
            Debug.Log("----OnOneFingerDrag---");

			// Horizontal finger motion maps to the plane's right axis and vertical motion to its
			// forward axis, so a flat plane keeps the pan level.
			Vector3 dragVector_X = pan_lockX ? Vector3.zero : panningPlane.right * gesture.DeltaMove.x;
			Vector3 dragVector_Y = pan_lockY ? Vector3.zero : panningPlane.forward * gesture.DeltaMove.y;
			
			// The negative factor moves the view against the finger unless invertPanningDirections
			// flips it.
			Vector3 dragVector = -0.02f * panningSensitivity * (dragVector_X + dragVector_Y);

            if (invertPanningDirections)
                IdealPanOffset -= dragVector;
            else
                IdealPanOffset += dragVector;
			nextDragTime = Time.time + 0.25f;
		}
	}
	
	/// <summary>
	/// Clamps only x and z, into the collider's bounds shrunk by tan(fov)*distance. Example: fov 60
	/// and distance 10 give a margin of about 17.3 on each side. y is returned unchanged.
	/// </summary>
	public Vector3 ConstrainToMoveArea( Vector3 p )
	{
		if( panningPlane == null)
			return p;
		
		BoxCollider area = panningPlane.GetComponent<BoxCollider>();

		if(area == null)
		{
			Debug.LogWarning("need boxCollider Constrain To MoveArea");
			return p;
		}

		if( area )
		{
			Vector3 min = area.bounds.min;
			Vector3 max = area.bounds.max;

			float currentFOV = (float) Mathf.Tan( UnityEngine.Camera.main.fieldOfView * Mathf.Deg2Rad) * distance;

			p.x = Mathf.Clamp( p.x , min.x + currentFOV , max.x - currentFOV);
			p.z = Mathf.Clamp( p.z , min.z + currentFOV , max.z - currentFOV);
		}

		return p;
	}

	private void Apply()
	{
		// Without a target the camera is left where it is.
		if(target==null) 
			return ;

		// update position/rotation
		if( smoothMotion)
		{
			distance = Mathf.Lerp(distance, IdealDistance, Time.deltaTime * smoothZoomSpeed);
			
			// smoothRotation is a one-shot flag: the first frame after a target change snaps the
			// angles, and later frames ease them.
			if( smoothRotation) //first time to focus a object , use quickly focus ,while donot have smooth rotation
			{
				yaw = IdealYaw;
				pitch = IdealPitch;
				smoothRotation = false;
			}else
			{
				
				// LerpAngle takes the short way around 360, so 350 to 10 passes through 0.
				yaw = Mathf.LerpAngle( yaw , IdealYaw , Time.deltaTime * smoothOrbitSpeed);
				pitch = Mathf.LerpAngle(pitch , IdealPitch , Time.deltaTime * smoothOrbitSpeed);
			}
			
		}
		else
		{
			distance = IdealDistance;
			yaw = IdealYaw;
			pitch = IdealPitch;
		}

        if (followTargetUp == false)
			transform.rotation = Quaternion.Euler( pitch , yaw , 0);
		else
		{
			// The camera's up axis is aligned with the target's up, then pitch and yaw are applied
			// in that frame.
			Quaternion rot = Quaternion.FromToRotation( Vector3.up , target.up );
			transform.rotation = rot;
			transform.rotation *= Quaternion.Euler( pitch , yaw , 0);
		}
		// calc panning
		if( allowPanning)
		{
			if( smoothPanning)
				panOffset = Vector3.Lerp( panOffset, idealPanOffset , Time.deltaTime * smoothPanningSpeed );
			else
				panOffset = idealPanOffset;

			
			
			// The camera sits distance units back along its forward axis from the target plus
			// offset plus pan.
			idealPosition = target.position + positionOffset + panOffset - distance * transform.forward;
			idealPosition = ConstrainToMoveArea(idealPosition);
		}
		else
			idealPosition = target.position+positionOffset - distance * transform.forward;
		
		if(smoothMotion)
		{
			// The glide after a target change ends within 0.1 units. Until then the position is
			// eased and OnDrag stays blocked.
			if( Vector3.Distance(transform.position, idealPosition) < 0.1f)
			   smoothLookAt =false;
		
			
			if(this.smoothLookAt)
			{
				idealPosition = Vector3.Lerp(transform.position , idealPosition , Time.deltaTime * smoothFollowSpeed);
                                                                                                   
			}	
		}

		
		transform.position = idealPosition;
	}

	/// <summary>
	/// Planet mode uses no panning or positionOffset. The camera still rotates when there is no
	/// target.
	/// </summary>
	void PlanetApply()
	{
		// update position/rotation
		if( smoothMotion )
		{
			distance = Mathf.Lerp(distance, IdealDistance, Time.deltaTime * smoothZoomSpeed);
			yaw = Mathf.Lerp(yaw , IdealYaw , Time.deltaTime * smoothOrbitSpeed);
			pitch = Mathf.LerpAngle(pitch , IdealPitch , Time.deltaTime * smoothOrbitSpeed);
		}
		else
		{
			distance = IdealDistance;
			yaw = IdealYaw;
			pitch = IdealPitch;
		}
		
		Quaternion rot = Quaternion.Euler( pitch , yaw , 0);
		transform.rotation = rot;
			
		
		//calc panning
		if(target!=null)
		{
		 Vector3 ideaPos = target.position - distance * transform.forward;
		
		if(smoothLookAt)
		{
			if(Vector3.Distance(transform.position , ideaPos ) < 0.1f)
			{
				smoothLookAt = false;
			}else
				ideaPos = Vector3.Lerp(transform.position , ideaPos  , Time.deltaTime * smoothFollowSpeed);
		}
		
		transform.position = ideaPos;
		}
		
		// The casts truncate. With minDistance 1, a distance of 21.9 becomes 21, which is not
		// above 21, so the camera tilts toward planetAngle. Sensitivities are overwritten every
		// frame, to 10 near and 30 far.
		if( (int)distance <= (int)minDistance + 20 )
		{
			angle = Mathf.LerpAngle(angle,planetAngle, Time.deltaTime * smoothOrbitSpeed * 0.5f);
			Quaternion rot2 = rot * Quaternion.AngleAxis(-angle,Vector3.right);
			yawSensitivity = 10;
			pitchSensitivity = 10;
			transform.rotation = rot2;
		
		}else 
		{
			angle = Mathf.LerpAngle(angle,0, Time.deltaTime * smoothOrbitSpeed* 0.5f);
			Quaternion rot2 = rot * Quaternion.AngleAxis(-angle,Vector3.right);
			yawSensitivity = 30;
			pitchSensitivity = 30;
			transform.rotation = rot2;
		}
		

	}
	
	/// <summary>
	/// Runs in LateUpdate so the camera follows the target's position after its Update has moved
	/// it.
	/// </summary>
	void LateUpdate()
	{
		if( planetModel == false)
			Apply();
		else{
			
			PlanetApply();
			
		}
	}
	
	/// <summary>
	/// Wraps by at most one turn and then clamps. Example: -370 becomes -10, which stays inside
	/// -45..45.
	/// </summary>
	static float ClampAngle( float angle , float min , float max )
	{
		if(angle < -360)
			angle += 360;
		if(angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle,min,max);
	}

	#region api
	public enum PanMode
	{
		Disabled,
		OneFinger,
		TwoFingers
	}
	
	/// <summary>
	/// Only the ideal is cleared; with smoothPanning the actual offset eases back to zero.
	/// </summary>
	public void ResetPanning()
	{
		IdealPanOffset = Vector3.zero;
	}
	#endregion
}
