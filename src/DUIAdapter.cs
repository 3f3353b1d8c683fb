/*
 * Attaches a screen-space NGUI widget to a 3D object and keeps it over that object. init
 * instantiates the prefab, places it under the DUIManager panel chosen by root and can hand the
 * adapter to a method on the same object. Update projects the object's position through the scene
 * camera to screen space, then through the UI camera back into UI space, and adds an offset.
 * Optional effects fade the widget when something else covers the object and shrink it as the
 * orbit camera moves away. IsVisiable shows or hides the widget together with its drag and pinch
 * recognizers.
 */
using UnityEngine;

//1.添加到要操作的3D对象脚本上

public class DUIAdapter : MonoBehaviour {
	public string bindMethod;
	/// <summary>
	/// Prefab for the widget; init creates nothing while it is unset.
	/// </summary>
	public GameObject uiPerfab;
	/// <summary>
	/// Names the DUIManager panel that the widget is parented under; None stops init.
	/// </summary>
	public DUIManager.UiTag root;	
	public Vector3 offset = Vector3.zero;
	public float scaleOffset = 1;
	public bool hideEffect;
	public bool defaultActive=false;
    public bool useScaleEffect=false;
    [HideInInspector]
    public GameObject uiObj;
    UIWidget _uiroot;
    public Camera _camera;
    Camera _uicamera;
    public float minAlpha=0.2f;
    public bool isVisiable=false;
    DragRecognizer drag;
    PinchRecognizer pinch;
    /// <summary>
    /// Minimum number of seconds between the occlusion raycasts in alphaUpdate.
    /// </summary>
    float updateCD=0.2f;

    //根据此参数判断是否要显示且相应UI面板状态也随之改变    
    public bool IsVisiable
    {
        get{return isVisiable;}
        set
        { 
            isVisiable = value;
            // Setting true creates the widget on demand through init if it does not exist yet.
            if (isVisiable)
            {
                if (uiObj == null)
                    init();
                if (uiObj != null)
                {
                    uiObj.SetActive(true);
                    NguiUtils.SetVisible(uiObj, true);
                }
                if (drag != null)
                    drag.enabled = true;
                if (pinch != null)
                    pinch.enabled = true;
            }
            else
            {
                if (uiObj != null)
                    uiObj.SetActive(false);
                if (drag != null)
                    drag.enabled = false;
                if (pinch != null)
                    pinch.enabled = false;
            }
        }
    }

    #region Gesture
    /// <summary>
    /// Reuses recognizers already on the object, matched by event message name. Any missing one is
    /// added disabled, so it only runs once IsVisiable turns it on.
    /// </summary>
    private void InstallGestureRecognizers()
    {
        // Check if gesture recognizers are already installed
        System.Collections.Generic.List<GestureRecognizer> installedRecognizers =
            new System.Collections.Generic.List<GestureRecognizer>(GetComponents<GestureRecognizer>());

        //Is the DragRecognizer already installed
        drag = installedRecognizers.Find(r => r.EventMessageName == "OnDrag") as DragRecognizer;

		pinch = installedRecognizers.Find(r => r.EventMessageName == "OnPinch") as PinchRecognizer;


        if (!drag)
        {
            //Not installed - Lets install and configure the DragRecognizer
            drag = this.gameObject.AddComponent<DragRecognizer>();
            drag.RequiredFingerCount = 1;
            drag.IsExclusive = true;
            drag.MaxSimultaneousGestures = 1;
            //option is available since 2.5
            drag.SendMessageToSelection = GestureRecognizer.SelectionType.None;
            drag.enabled=false;
        }
		if(!pinch)
		{
			pinch = this.gameObject.AddComponent<PinchRecognizer>();
            pinch.enabled = false;
		}

    }
    #endregion
    Vector3 _cameraRelative;

    void Start()
    {
        if (_camera == null)
            _camera = Camera.main;
		init();
		
    }

	public void init() {
		// Returns early for an inactive object or an already created widget, so repeated calls
		// create at most one widget.
		if (!this.gameObject.activeSelf) return;
		if (uiObj != null)	return;
		bool normal=string.IsNullOrEmpty(bindMethod);		
		
		if (normal)	this.gameObject.hideFlags = HideFlags.None;		

		if (uiPerfab== null || root== DUIManager.UiTag.None) return;
		uiObj = (GameObject)Instantiate(uiPerfab);
		uiObj.name = this.gameObject.name;
		_uiroot = uiObj.GetComponent<UIWidget>();

		// Runs before the bind message, so the receiving method sees the widget already created
		// and in its starting state.
		IsVisiable = defaultActive;
		if (!normal) {
            // Sends to every script on this GameObject that has a method with this name, passing
            // the adapter.
            this.gameObject.SendMessage(bindMethod, this);
        }

        // The UI camera is the one that renders the widget's layer; Update skips positioning while
        // none is found.
        _uicamera=NGUITools.FindCameraForLayer(uiObj.layer);
		DUIManager.addNode(root, uiObj);
	}

	void OnEnable(){
		isVisiable=true;
	}

    void OnDestroy()
    {
        // The widget is parented under a DUIManager panel rather than under this object, so it has
        // to be destroyed here.
        Destroy(uiObj);
    }
    float lastUpdateTime;
    void Update()
    {
		if (!IsVisiable) return;
        if (_camera == null || uiObj==null || _uicamera==null) return;
        //只显示正面

        _cameraRelative = _camera.transform.InverseTransformPoint(transform.position);

        // A negative z in camera space means the object is behind the camera. The widget is faded
        // to 0 when hideEffect is on and is not moved this frame.
        if (_cameraRelative.z < 0)
        {
            if (hideEffect)
                makeInvisible(0);
            return;
        }
        if (isVisiable)
        {            
            var screenPos = _camera.WorldToScreenPoint(this.transform.position);
            Vector3 curOffset = offset;
            if (hideEffect)
            {
                alphaUpdate(screenPos);
                // Eases toward the target alpha at ten times the frame time, e.g. at 0.02 seconds
                // per frame the alpha covers 20% of the remaining gap.
                _alpha = Mathf.Lerp(_alpha, idealAlpha, Time.deltaTime * 10f);
                makeInvisible(_alpha);
            }
            if (useScaleEffect)
            {
                float dis = TBOrbit.mainOrbit.transform.DistanceTo(transform.position);
                // Scale falls linearly with distance from the orbit camera and is held between 0.1
                // and 1. With maxDistance 100, a distance of 70 gives 0.3, and a distance of 95
                // gives 0.05, which is raised to 0.1.
                float height = Mathf.Clamp(TBOrbit.mainOrbit.maxDistance - dis, 0, TBOrbit.mainOrbit.maxDistance);
                float scale = height / TBOrbit.mainOrbit.maxDistance;
                float tmpscale = Mathf.Clamp(scale, 0.1f, 1);
                uiObj.transform.localScale = new Vector3(tmpscale * scaleOffset, tmpscale * scaleOffset, tmpscale * scaleOffset);
                // This scales a copy of the stored offset for this frame only.
                curOffset = offset * tmpscale;
            }
            // The z from WorldToScreenPoint is the depth. After conversion to UI space z is forced
            // to 0, so the widget stays on the UI plane.
            screenPos = _uicamera.ScreenToWorldPoint(screenPos);
            screenPos += curOffset; //加上偏移
            screenPos.z = 0;
            uiObj.transform.position = screenPos;
        }
        else
        {
            if (uiObj.activeSelf)
                uiObj.SetActive(false);
        }
    }
	public void makeInvisible(float v){
        if (_uiroot != null)
            _uiroot.alpha = v;
	}

    float _alpha;

    float idealAlpha = 1;
    //若与3D物体调整/远近不一致需要调整下
    void alphaUpdate(Vector3 screenPos)
    {
        // Throttles the raycast to once per updateCD seconds; between casts the last target alpha
        // is kept.
        if (Time.time - lastUpdateTime > updateCD)
        {
            lastUpdateTime = Time.time;

            Ray ray = _camera.ScreenPointToRay(screenPos);
            RaycastHit hit;
            // Only a hit changes the target, so when the ray hits nothing the last alpha and
            // collider state stay.
            if (Physics.Raycast(ray, out hit))
            {
                // The hit is matched by name, not by reference, so any collider whose object has
                // this object's name counts as unblocked.
                if (hit.collider.gameObject.name.Equals(this.transform.name))
                {
                    idealAlpha = 1;
                    if (uiObj != null && uiObj.GetComponent<Collider>() != null)
                    {
                        uiObj.GetComponent<Collider>().enabled = true;
                    }
                }
                else
                {
                    // Something else is in front, so the widget dims to minAlpha and its collider
                    // is turned off so it takes no clicks.
                    idealAlpha = minAlpha;
                    if (uiObj != null && uiObj.GetComponent<Collider>() != null)
                    {
                        uiObj.GetComponent<Collider>().enabled = false;
                    }
                }
            }
        }
    }
}
