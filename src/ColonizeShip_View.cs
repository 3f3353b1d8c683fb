/*
 * Controls the colony ship screen. Showing it focuses the camera on ColonizeShipBehaviour.current,
 * hides the home station, asks for fresh resources and starts the model's refreshSafeTime
 * coroutine. Back first recenters the camera on the ship, and only a later back leaves for the
 * main screen. Hide stops the coroutine.
 */
using UnityEngine;
using TorleVan.UI;

public class ColonizeShip_View : UIInterface {

	public GameObject playerHome;
	public GameObject collectBar;
	/// <summary>
	/// Static copy of collectBar, so setCollectBarActive works without an instance; it is null
	/// until Awake runs.
	/// </summary>
	public static GameObject _collectBar;

	private ColonizeShip_Model model;

	public static ColonizeShip_View current;

	public static void setCollectBarActive(bool isActive){
		if( _collectBar != null ){
			_collectBar.SetActive( isActive );
		}
	}

	private void Awake ()
	{
		_collectBar = collectBar;
		this.model = new ColonizeShip_Model (this);
		initContext (model);
		ColonizeShip_View.current = this;
	}

	void Start(){
		TorleVan.Net.Client.playerLoadedEvent += HandlePlayerLoaded;
		ColonizeShip_View.setCollectBarActive( false );
	}

	void OnDestroy(){
		TorleVan.Net.Client.playerLoadedEvent -= HandlePlayerLoaded;
	}

	void HandlePlayerLoaded (Player player)
	{
		model.resetCollectState( );
	}
	
	public override void back ()
	{
		// Back does nothing during the wargame battle state.
		if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME) {
			return;
		}

		// If the camera follows something other than the ship, back only refocuses the camera on
		// the ship, so leaving takes a second press.
		if (ColonizeShipBehaviour.current != null && TBOrbit.mainOrbit.Target != ColonizeShipBehaviour.current.transform) {
			TBOrbit.mainOrbit.IsLockCamera = false;
			TBOrbit.mainOrbit.Target = ColonizeShipBehaviour.current.transform;
			return;
		}
				
		TBOrbit.mainOrbit.IsLockCamera = false;
		if (PlanetBehaviour.selectedPlanet != null) {
			PlanetBehaviour.selectedPlanet.logoutColonialShip ();
		}
		SpaceStationBehaviour.playerStation.SetActive (true);
		TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
	
	}

	public void refreshCollectState ()
	{
		model.refreshCanCollectState ();
	}
	
	public override void show ()
	{
		playerHome.SetActive (true);
		// playerHome is always activated, but without a ship or a selected planet the method
		// returns before base.show.
		if (ColonizeShipBehaviour.current == null) {
			return;
		}
		if (PlanetBehaviour.selectedPlanet == null) {
			return;
		}
		if (SpaceStationBehaviour.spaceStation.freeColonialShip != null) {
			Destroy (SpaceStationBehaviour.spaceStation.freeColonialShip.gameObject);
		}
		refreshCollectState ();
		model.ColonizeType = ColonizeShipBehaviour.current.colonizeStation.type;
		ColonizeShipBehaviour.current.resetSkin ();
		ColonizeShipBehaviour.current.setColliderEnable (true);

		ColonizeShipBehaviour.current.colonizeStation.sendRefreshRes ();
		SpaceStationBehaviour.playerStation.SetActive (false);
		buildMode (false);
		if (TBOrbit.mainOrbit.Target != ColonizeShipBehaviour.current.transform) {
			TBOrbit.mainOrbit.Target = ColonizeShipBehaviour.current.transform;
		}
		model.initColonizeStation (ColonizeShipBehaviour.current);

		DUIManager.switchTo (DUIManager.UiTag.ColonizeShip);
		base.show ();
		// Runs until hide calls StopAllCoroutines.
		StartCoroutine (model.refreshSafeTime ());
	}

	public void buildMode (bool b)
	{
		if (ColonizeShipBehaviour.current == null) {
			return;
		}
		// Only true acts: it sets location 2 so the side bar builds on the colony station. False
		// does nothing.
		if (b) {
			SideBar_Model.BuildLocation = 2;
			TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.SideBar);
		}else {
		}
	}
	
	public override void hide ()
	{
		DUIManager.switchTo (DUIManager.UiTag.None);
		buildMode (false);
		StopAllCoroutines ();
		base.hide ();
	}
	
}
