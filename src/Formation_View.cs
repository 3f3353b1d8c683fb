/*
 * Drives the formation editing screen, and Awake builds a Formation_Model bound to this view and
 * registers the view statically on FormationBehaviour. show locks the camera, disables stargate
 * portal colliders, sorts the shared formation list, picks the formation tied to the current
 * building and fills the fleet name and ship type into the model. hide re-enables the colliders,
 * restores the camera target and calls done on the model and on each formation. back closes an
 * open ship selection box before leaving for the battle or main screen.
 */
using UnityEngine;
using TorleVan.UI;
using System;

public class Formation_View : UIInterface
{
	public GameObject formationRoot;
	private Formation_Model formationContext;
	private Transform lastTarget;


	void Awake()
	{

		formationContext = new Formation_Model(this);
		initContext(formationContext);

		FormationBehaviour.view = this;

	}

	void setStargateCollider(bool isOpen)
	{
		// Without a station or a building list there is nothing to toggle, so the call returns
		// without changing anything.
		if (SpaceStationBehaviour.spaceStation == null
			|| SpaceStationBehaviour.spaceStation.buildings == null)
		{
			return;
		}
		foreach (BuildingBehaviour buildingBeha in SpaceStationBehaviour.spaceStation.buildings) {

			if (buildingBeha.building is PortalBuilding)
			{

				buildingBeha.GetComponent<Collider>().enabled = isOpen;
				
			}
			
			
		}

		

	}

	public override void show ()
	{

		SoundKit.playSound("ad_stargate");
		TBOrbit.mainOrbit.IsLockCamera = true;
		setStargateCollider(false);

		formationRoot.SetActive(true);


		DUIManager.switchTo(DUIManager.UiTag.Formation);


		TDUIManager.switchTo(TDUIManager.UiTag.None);

		// A null or empty list ends show here, before the camera target is saved and before
		// base.show runs.
		if (FormationRoot.formations == null
			|| FormationRoot.formations.Length == 0)
		{
			return;
		}
		// Sorting in place keeps SelectIndex and the array handed to the model in the same order.
		Array.Sort(FormationRoot.formations);


		formationContext.setFormations(FormationRoot.formations);
		for (int i = 0, length = FormationRoot.formations.Length; i < length; i++) {
			if (FormationRoot.formations[i].formation == null) {
				continue;
			}
			FormationRoot.formations[i].refresh();

			if (Building_Model.CurrentBuilding != null
			    && FormationRoot.formations[i].bindBldType == Building_Model.CurrentBuilding.type) {
				formationContext.SelectIndex = i;

				FormationBehaviour.current = FormationRoot.formations[i];
			
				if (FormationBehaviour.current.formation != null) {
					Formation_Model.SelectShipType = FormationBehaviour.current.formation.useShipType;
				}else {
					Formation_Model.SelectShipType = 0;
				}
			}



			if (FormationRoot.formations[i].transform.parent.GetComponent<Collider>() != null) {
				FormationRoot.formations[i].transform.parent.GetComponent<Collider>().enabled = false;
			}


		}

		// current is static and is not cleared by show, so a choice left from an earlier opening
		// survives when no formation matches; the first entry becomes current only when it is
		// still null.
		if (FormationBehaviour.current == null) {
			FormationBehaviour.current = FormationRoot.formations[0];
		}
		lastTarget = TBOrbit.mainOrbit.Target;
		TBOrbit.mainOrbit.Target = TBOrbit.mainOrbit.Target;

		if (FormationBehaviour.current != null) {
			formationContext.FleetName = FormationBehaviour.current.getForamtionName();
			formationContext.LayerIndex = 2;

			if (string.IsNullOrEmpty(formationContext.FleetName)) {
				// The fallback name uses a one-based index: SelectIndex 0 yields the localized
				// BattleGroup text followed by :[1].
				formationContext.FleetName  = Localization.Get("BattleGroup") + ":[" + (formationContext.SelectIndex +1) + "]";
			}
		}else {
			Debug.LogWarning("Not Found FormationBehaviour at:"+TBOrbit.mainOrbit.Target.name);
		}
		refreshView();

		lockCameraMove(true);
		base.show();
		
	}
	
	void lockCameraMove(bool isLock)
	{
	}
	
	public override void hide()
	{

		setStargateCollider(true);			





		DUIManager.switchTo(DUIManager.UiTag.None);
		formationContext.Done();

		if (FormationRoot.formations != null) {
			foreach (FormationBehaviour item in FormationRoot.formations)
			{
				if (item == null) {
					continue;

				}
				item.done();
			}
		}


		TBOrbit.mainOrbit.IsLockCamera = false;
		TBOrbit.mainOrbit.Target = lastTarget;
		lockCameraMove(false);

		base.hide();
		
	}
	
	public override void back()
	{
		// Both in battle and out of it, an open ship selection box is closed first and the screen
		// is left only on a later call.
		if (BattleScene.InBattle 
			|| BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY)
		{
			if (Formation_Model.ShowSelectShip)
			{
				Formation_Model.hideSelectShipBox();
			} else {
				TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Battle);
			}
		} else {
			if (Formation_Model.ShowSelectShip)
			{
				Formation_Model.hideSelectShipBox();
			} else{
				
				TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
			} 
		}
	}

	public void refreshView()
	{
		formationContext.refreshFormationView();
		
	}
	/// <summary>
	/// DragHide and DragOverShow call only the base hide and show, skipping the camera, collider
	/// and formation work in the overrides.
	/// </summary>
	public void DragHide()
	{
		base.hide();
	}
	
	public void DragOverShow()
	{		
		base.show();
	}

	void Start()
	{
		panCamera = Camera.main.GetComponent<TBPan>();
	}
	public TBPan panCamera;
}
