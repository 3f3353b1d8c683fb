/*
 * Unity view for the defence-formation screen. show puts the current station into defend mode: it
 * locks the camera, retags the station and its buildings as "UNIT", enables colliders, rebuilds
 * the buttons, resets the layer and mode, and refreshes the population text. hide undoes the
 * camera lock, the tags and defend mode. back leaves for the ship editor only when the formation
 * passes checkValid. While in edit mode, each frame keeps the edit buttons over the selected unit.
 */
using UnityEngine;
using TorleVan.UI;

public class DefendEdit_View : UIInterface
{	
	public Camera _uicamera;

	public Transform editButtonAnchor;
	
	/// <summary>
	/// Static flag copied into the model's BuildMode on every show.
	/// </summary>
	public static bool inBuildMode	= false;

	//是否在战斗编队
	public static bool inDefendEditMode = false;

	private DefendEdit_Model model;

	public Vector3 popButtonOffset = Vector3.zero;

	public static DefendEdit_View current = null;
	void Awake()
	{
		current = this;
		
		model = new DefendEdit_Model(this);
		initContext(model);
	}

	public void incrShipCount(Ship ship)
	{
		model.incrShipCount(ship);
	}
	
	public override void show ()
	{
		inDefendEditMode = true;
		model.initButtons ();
		model.resetLayer ();
		
		model.BuildMode = inBuildMode;
		
		changeColonizeBuildingTag (true);
		TBOrbit.mainOrbit.IsLockCamera = true;

		ColonizeShipBehaviour.current.setColliderEnable (true);
		
		DUIManager.switchTo(DUIManager.UiTag.DefendEdit);
		if(ColonizeShipBehaviour.current != null)
		{
			ColonizeShipBehaviour.current.DefendMode = true;
			ColonizeShipBehaviour.current.resetALlShipPosition();
		}
		// Population is recounted first, so the text built from DefendEditBehaviour.nowPopnum on
		// the next line uses the current layout.
		ColonizeShipBehaviour.current.defendEdit.refreshNowPopnum ();
		model.refreshDefendPopnum (DefendEditBehaviour.nowPopnum);
		DefendEdit_Model.refresh();
		base.show ();
	}
	
	private void changeColonizeBuildingTag(bool inEditMode)
	{
		ColonizeShipBehaviour.current.gameObject.tag = inEditMode ? "UNIT":"TAG_BLD";
		
		foreach(BuildingBehaviour build in ColonizeShipBehaviour.current.defendEdit.BuildUnits.Values)
		{
			build.gameObject.tag = inEditMode ? "UNIT":"TAG_BLD";
		}
	}
	
	public override void hide ()
	{
		TBOrbit.mainOrbit.IsLockCamera = false;

		changeColonizeBuildingTag (false);
		DUIManager.switchTo(DUIManager.UiTag.None);
		inDefendEditMode = false;
		ColonizeShipBehaviour.current.DefendMode = false;
		base.hide ();
	}

	override public void back()
	{
		if(ColonizeShipBehaviour.current.defendEdit.checkValid())
		{
			DefendEdit_Model.EditEnd();
			UIManager.switchTo(UiTag.ShipEdit);
		}
		else
		{
			UIManager.popWarning("defend_units_erro");
		}
	}
	
	/// <summary>
	/// Hides through the base class only, skipping the camera, tag and mode resets that hide
	/// performs.
	/// </summary>
	public void DragHide()
	{
		base.hide ();
	}

	// Use this for initialization
	void Start () {
	
	}
	// Update is called once per frame
	void Update () {
		if (DefendEdit_Model.EditModeIndex == DefendEdit_Model.EDIT_MODE 
		    && DefendEditBehaviour.selectUnit != null) 
		{
			// Projects the unit's world position to the screen with the main camera, then back
			// into the UI camera's world space; the offset is added and z set to 0 so the anchor
			// lies on the UI plane.
			Vector3 uiScreenPos = Camera.main.WorldToScreenPoint(DefendEditBehaviour.selectUnit.transform.position);
			Vector3 uiWorldPos = _uicamera.ScreenToWorldPoint(uiScreenPos);

			uiWorldPos = uiWorldPos + popButtonOffset;
			uiWorldPos.z = 0;
			editButtonAnchor.transform.position = uiWorldPos;
		}
	}
}
