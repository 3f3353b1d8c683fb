/*
 * Drives the colony ship object in two settings. In the home view, init spawns the station's
 * buildings as children, mounts turrets on the turret bases and passes fleet changes to the defend
 * editor. In combat, fightInit spawns buildings, turrets and defender ships into fightBuildings
 * and fightShips, which findBuild, findShip and findFort search. Hits lower station life through
 * armor arguments and weapon effects, show a short-lived HP bar, report destruction to the server
 * and trigger a one-time explosion. It also runs a scripted war game against spawned enemy ships,
 * and each physics tick it eases the defend-range scale toward a step chosen by camera distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorleVan.Utils;
using TorleVan.Net;
using TorleVan.Camera;
using Exploder.Utils;


public class ColonizeShipBehaviour : MonoBehaviour {
	public ColonizeStation colonizeStation;


	/// <summary>
	/// Its GameObject is hidden in Start and shown or hidden through DefendMode. FixedUpdate eases
	/// its localScale, and Awake reads the DefendEditBehaviour from it when none is assigned.
	/// </summary>
	public Transform defendRange;
	bool editModel=false;
	
	public DefendEditBehaviour defendEdit;
	public  TurretBaseBehaviour[] bases;
	public Collider[] colliders;
	SU_Thruster[] thrusters;
	
	public Airway airWay;
	
	public Shader normalShader;
	public Shader buildShader;
	
	/// <summary>
	/// Set when the station dies with BattleRecord.compatible on, or from outside through
	/// DestoryType; bombed makes sure ColonizeShipBomb runs at most once.
	/// </summary>
	bool destoryType;
	bool bombed;
	
	public DUIAdapter unitInfo;
	UILabel nameLabel;
	UILabel level;
	
	BuildingBaseBehaviour[] buildingBases;
	
	public delegate void WarGameOverEvent();
	/// <summary>
	/// Static, so one listener serves every instance; HandleShipDieEvent invokes it when every
	/// war-game enemy is dead.
	/// </summary>
	public static WarGameOverEvent warGameOverEvent;
	
	bool startJumpInEffect = false;
	
	Vector3 gotoPos;
	
	public float jumpSpeed = 10f;
	/// <summary>
	/// Camera-distance steps: refreshIdelScale picks the nearest one and switchLayer indexes it
	/// after clamping to 0..3.
	/// </summary>
	public int[] rangeSteps;
	/// <summary>
	/// Static flag that stays true while defendRange's x scale is more than 0.010 away from its
	/// target.
	/// </summary>
	public static bool inLerp = false;
	public DUIAdapter hpTag;
	UIProgressBar hpProgress;
	UISprite hpBar;
	float hideHpBarTime;
	
	/// <summary>
	/// HandleShipDieEvent aims the camera at this instance's transform when a war game ends.
	/// </summary>
	public static ColonizeShipBehaviour current;
	
	/// <summary>
	/// Child components are collected once here, so bases, buildingBases and colliders reflect the
	/// hierarchy at this moment. Buildings parented later by initBuildings, with their added
	/// BoxColliders, are not in colliders. The ship-upgrade subscription made here is removed in
	/// OnDestroy.
	/// </summary>
	void Awake(){
		if(defendEdit == null) {
			defendEdit = defendRange.GetComponent<DefendEditBehaviour>();
		}
		Ship.shipAdvanceUpEvent += HandleShipAdvanceUpEvent;
		normalShader = Shader.Find ("Mobile/Bumped Specular");
		buildShader = Shader.Find ("Mobile/Particles/Additive");
		bases = gameObject.GetComponentsInChildren<TurretBaseBehaviour>();
		buildingBases = gameObject.GetComponentsInChildren<BuildingBaseBehaviour>();
		airWay = GetComponent<Airway>();
		
		colliders = gameObject.GetComponentsInChildren<Collider>();
	}
	
	void HandleShipAdvanceUpEvent (byte shipType, byte advanceLevel)
	{
		// The formation is rebuilt from colonizeStation.fleets only when the upgraded ship type
		// has deployed ships.
		if(defendEdit.getDeployShipCount(shipType)>0){
			Debug.Log("=COLO===HandleShipAdvanceUpEvent====");
			defendEdit.fleetsChange(colonizeStation.fleets);
		}
	}
	
	public void setUnitsVisiable(bool isVisiable){
		foreach (var building in defendEdit.BuildUnits.Values) {
			building.gameObject.SetActive(isVisiable);
		}
		foreach (var ship in defendEdit.ShipUnits.Values) {
			ship.gameObject.SetActive(isVisiable);
		}
	}
	
	public void BindUnitInfo(DUIAdapter adapter){
		this.unitInfo = adapter;
		// Expects the adapter's UI object to have children named "name" and "level"; a level of 5
		// reads "LV-5".
		this.nameLabel = adapter.uiObj.FindChild("name").GetComponent<UILabel>();
		this.level = adapter.uiObj.FindChild("level").GetComponent<UILabel>();
		nameLabel.text = Localization.Get(colonizeStation.name);
		this.level.text = "LV-"+colonizeStation.level;
	}
	
	public void setBattleTag(string tag){
		gameObject.tag = tag;
		foreach (var col in colliders) {
			col.tag  = tag;
		}
	}
	
	public void setColliderEnable(bool isEnable){
		foreach (var col in colliders) {
			col.enabled = isEnable;
		}
	}
	
	void Start(){
		defendRange.gameObject.SetActive(false);
	}
	
	public void showUnitInfo(bool isShow){
		// Returns when both combat lists are empty, so the ship's own unitInfo is left unchanged
		// too. Inactive or destroyed units are skipped.
		if ((fightShips == null || fightShips.Count == 0) && (fightBuildings == null || fightBuildings.Count == 0))
			return;

		if (unitInfo != null)
			this.unitInfo.IsVisiable = isShow;
		
		foreach (ShipBehaviour ship in fightShips) {
			if(ship == null || !ship.gameObject.activeSelf)
				continue;
			
			if(ship.unitInfo != null)
			ship.unitInfo.IsVisiable = isShow;
		}
		foreach (BuildingBehaviour bld in fightBuildings) {
			if(bld == null || !bld.gameObject.activeSelf)
				continue;
			
			if(bld.unitInfo != null)
				bld.unitInfo.IsVisiable = isShow;
		}
	}
	
	void OnDestroy(){
		// If the camera orbits this ship during battle, it is moved to the battle scene before the
		// object is gone. All subscriptions are then removed so static events stop calling into a
		// destroyed object.
		if(BattleScene.sceneState==BattleScene.BattleState.BATTLE_IN_BATTLE){
			if(TBOrbit.mainOrbit.Target == transform)
				TBOrbit.mainOrbit.Target = BattleSceneBehaviour.current.transform;
		}
		clearAllUnits();
		if(hpTag!=null)
			Destroy(hpTag.uiObj);
		if(colonizeStation!=null)
			colonizeStation.fleetsChange -= fleetsChange;
		Ship.shipAdvanceUpEvent -= HandleShipAdvanceUpEvent;
		Building_Model.buidOverEvent -= buidOverEvent;
		ColonizeStation.installTurretEvent -= addTurretEvent;
		ColonizeStation.unInstallTurretEvent -= removeTurretEvent;
	}
	
	/// <summary>
	/// Enemy ships spawned by StartWarGame; they are destroyed on restart and the list is emptied
	/// when the war game ends.
	/// </summary>
	List<ShipBehaviour> GameShips =new List<ShipBehaviour>();
	
	void clearAllGameUnit(){
		foreach (var ship in GameShips) {
			Destroy(ship.gameObject);
		}
		GameShips.Clear();
	}
	
	/// <summary>
	/// Each war-game enemy reports its death here. The loop returns at the first ship still alive,
	/// so the ending runs only after every ship in GameShips is dead. BATTLE_END, the event and the
	/// 3016 message (byte 3) happen only if a listener is subscribed.
	/// </summary>
	void HandleShipDieEvent (Ship ship)
	{
		if(BattleScene.sceneState==BattleScene.BattleState.BATTLE_WARGAME){
			foreach (ShipBehaviour s in GameShips) {
				if(!s.ship.isDie())
					return;
			}
			
			TBOrbit.mainOrbit.IsLockCamera=false;
			TBOrbit.mainOrbit.Target = current.transform;
			GameShips.Clear();
			
			if(warGameOverEvent != null){
				BattleScene.sceneState = BattleScene.BattleState.BATTLE_END;
				warGameOverEvent();
				ByteBuffer bf=new ByteBuffer();
				bf.writeShort(3016);
				bf.writeByte_(3);
				GameTcpClient.Send(bf);
			}    
				
		}
	}
	
	public void StartWarGame(string warGamePerfabPath){
		
		// Ships left from an earlier war game are destroyed before the new prefab loads.
		if(string.IsNullOrEmpty(warGamePerfabPath))
			return;

		clearAllGameUnit();
		GameObject wargame = ResourcesLoader.loadInstance(warGamePerfabPath);
		wargame.transform.position = transform.position;
		// The prefab is placed 20 units along its own forward axis from the station; each child
		// transform is a spawn point.
		wargame.transform.Translate(Vector3.forward*20);
		Transform lookAt = null;
		foreach (ShipBehaviour s in defendEdit.ShipUnits.Values) {
			s.initWeapons();
			s.changeCampColor(true);
			// Defenders get 10000 life and tag "1"; the enemies below get 60 life and tag "0", and
			// they face the station.
			s.ship.life=10000f;
			s.ship.reset();
			s.gameObject.tag="1";
			lookAt = s.transform;
		}
		
		foreach (Transform p in wargame.transform) {
			// The spawn point's name is parsed as a short ship sample id, so a non-numeric name
			// makes short.Parse throw.
			Ship aShip = SampleFactory.shipSample.getInstance(short.Parse(p.name)) as Ship;
			aShip.life = 60;
			aShip.reset();
			aShip.shipDieEvent += HandleShipDieEvent;
			ShipBehaviour ship = ShipBehaviour.loadShipObject(aShip);
			ship.ship.initWeapons();
			ship.hideFlags = HideFlags.None;
			ship.changeCampColor(false);
			ship.gameObject.tag="0";
			ship.transform.position = p.position;
			ship.transform.LookAt(transform);
			ship.findNearestDefenderInScene(null);
			if(ship!=null){
				GameShips.Add(ship);
			}
		}
		// The camera locks onto the last defender the loop visited.
		if(lookAt!=null){
			Debug.Log("IsLockCamera?="+TBOrbit.mainOrbit.IsLockCamera);
			TBOrbit.mainOrbit.Target=lookAt;
			TBOrbit.mainOrbit.IsLockCamera=true;
		}else{
			Debug.Log("lookAt is null");
		}
		
		BattleScene.sceneState = BattleScene.BattleState.BATTLE_WARGAME;
		Debug.Log("StartWarGame defendEdit.ShipUnits="+defendEdit.ShipUnits.Count+",BattleScene.sceneState="+BattleScene.sceneState);
	}
	
	/// <summary>
	/// Sets up the home view. Buildings are rebuilt before turrets, and the station's fleet is
	/// pushed to the editor before fleet changes are subscribed.
	/// </summary>
	public void init(ColonizeStation colonizeStation){
		if(colonizeStation==null)
			return;

		this.colonizeStation=colonizeStation;
		if(airWay!=null)
			airWay.Target = null;
		startThruster(false);
		initBuildings();
		refreshTurrets();
		defendEdit.fleetsChange(colonizeStation.fleets);
		colonizeStation.fleetsChange += fleetsChange;
		ColonizeStation.installTurretEvent += addTurretEvent;
		ColonizeStation.unInstallTurretEvent += removeTurretEvent;
		// A skinSid of 0 falls back to the station's defaultSkinSid.
		if(colonizeStation.skinSid!=0){
			ColonizeSkin skin = (ColonizeSkin)SampleFactory.colonizeSkinSample.getInstance(colonizeStation.skinSid);
			refreshSkin(skin);
		}else{
			Debug.LogError("======>>> ColonizeStation.skinSid is ERRO !!!!!!");
			ColonizeSkin skin = (ColonizeSkin)SampleFactory.colonizeSkinSample.getInstance(colonizeStation.defaultSkinSid);
			refreshSkin(skin);
		}
	}
	public void refreshSkin(ColonizeSkin skin){
		if(skin == null)
			return;
		// The skin's material string is a Resources path; the loaded material becomes the root
		// renderer's shared material.
		Material material = Resources.Load(skin.material) as Material;
		this.gameObject.GetComponent<Renderer>().sharedMaterial = material;
	}
	
	public void resetSkin(){
		Debug.Log("ColonizeShip resetSkin="+colonizeStation.skinSid);
		ColonizeSkin sc = (ColonizeSkin)SampleFactory.colonizeSkinSample.getInstance(colonizeStation.skinSid);
		Material material = Resources.Load(sc.material) as Material;	
		this.gameObject.GetComponent<Renderer>().sharedMaterial = material;
	}
			
	public void collectAllHulk(){
		Debug.Log("this.refines.Count="+this.refines.Count);
		foreach (RefineBehaviour rb in this.refines) {
			rb.collectSpaceHulk();
		}
	}
	
	public List<RefineBehaviour> refines=new List<RefineBehaviour>();
	
	/// <summary>
	/// True as soon as any refine needs collecting; null refines, or refines with no refine data,
	/// are skipped.
	/// </summary>
	public bool needCollect(){
		foreach (RefineBehaviour rb in this.refines) {
			if(rb!=null && rb.refine!=null && rb.refine.needCollect()){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Sums ResCount over valid refines, so refines holding 30 and 20 give 50.
	/// </summary>
	public int getResCount(){
		int ret = 0;
		foreach (RefineBehaviour rb in this.refines) {
			if(rb!=null && rb.refine!=null){
				ret += rb.refine.ResCount;
			}
		}
		return ret;
	}
	
	public void collectAllRes(){
		foreach (RefineBehaviour rb in this.refines) {
			if(rb!=null)
				rb.collect();
		}
	}
	
	public List<BuildingBehaviour> fightBuildings=new List<BuildingBehaviour>();
	public List<ShipBehaviour> fightShips=new List<ShipBehaviour>();
	
	/// <summary>
	/// Prepares the station for combat. colonizeStation is replaced by defender.guard and reset,
	/// then buildings, turrets and ships are spawned in that order. The skin is applied only when
	/// its sample exists.
	/// </summary>
	public void fightInit(Fleet defender){
		if(defender==null)
			return;
		this.colonizeStation=defender.guard;
		colonizeStation.reset();
		if(airWay!=null)
			airWay.Target = null;
		
		startThruster(false);
		
		fightInitBuildings();
		fightInitTurrets();
		fightInitShips(defender);
		
		ColonizeSkin skin = (ColonizeSkin)SampleFactory.colonizeSkinSample.getInstance(defender.guard.skinSid);
		if(skin!=null)
		refreshSkin(skin);
	}

	void fightInitBuildings ()
	{
		// Combat buildings are not parented. Each is placed at the station's world position plus
		// b.position, tagged "1", given a solid collider and taken off the orbit camera.
		foreach (Building b in colonizeStation.buildings.Values) {
			
			GameObject bg = ResourcesLoader.loadInstance(b.path,Vector3.zero,Quaternion.identity);
			bg.GetComponent<TBOrbitAdapter>().enabled = false;
			bg.tag="1";
			bg.GetComponent<Collider>().isTrigger = false;
			bg.transform.position = this.transform.position+b.position;
			BuildingBehaviour building = bg.GetComponent<BuildingBehaviour>();
			if(building!=null){
				b.fightReset();
				building.initBuilding(b);
			}
			// A null behaviour is still added; findBuild skips null entries.
			fightBuildings.Add(building);
		}
	}
	
	/// <summary>
	/// Calls the refines' OnEnable and OnDisable directly instead of changing their active state.
	/// </summary>
	public void setAllDredgerVisiable(bool visiable){
		foreach (RefineBehaviour rb in refines) {
			if(visiable){
				rb.OnEnable();
			}else{
				rb.OnDisable();
			}
		}
	}
	
	public void clearAllRefineBar(){
		foreach (RefineBehaviour rb in refines) {
			if(rb!=null && rb.gameObject.activeSelf)
				rb.clearRefineBar();
		}
	}
	
	/// <summary>
	/// Destroys combat units without clearing the lists; null or already destroyed entries are
	/// skipped.
	/// </summary>
	void clearAllUnits(){
		foreach (ShipBehaviour b in fightShips) {
			if(b!=null)
				Destroy(b.gameObject);
		}
		foreach (BuildingBehaviour b in fightBuildings) {
			if(b!=null)
				Destroy(b.gameObject);
		}
	}
	
	/// <summary>
	/// Every base collider is turned off. A base whose index has a fort gets a turret added to
	/// fightShips; any other base has its turret removed.
	/// </summary>
	void fightInitTurrets ()
	{
		foreach (TurretBaseBehaviour tb in bases) {
			tb.GetComponent<Collider>().enabled=false;
			byte index =(byte) tb.Index;
			if(colonizeStation.forts.ContainsKey(index)){
				ShipBehaviour ship = tb.resetTurret(colonizeStation.forts[index]);
				ship.gameObject.tag="1";
				if(ship!=null)
					fightShips.Add(ship);
			}else{
				tb.removeTurret();
			}
		}
	}
	
	void fightInitShips ( Fleet defender)
	{
		// Each formation unit's ship is looked up in the defender by ShipSid, and units whose ship
		// is missing are skipped.
		foreach (CombatUnit unit in colonizeStation.fleets) {
			Ship ship = defender.getShip(unit.ShipSid);
			
			if(ship!=null){
				ship.reset();
				ShipBehaviour sb = ShipBehaviour.loadShipObject(ship);
				
				DUIAdapter[] huds = sb.gameObject.GetComponents<DUIAdapter>();
				
				for (int i = 0,iMax=huds.Length; i < iMax; i++) {
					// HUD adapters bound to "shipPropertyBind" are removed, and in pvp those bound
					// to "bindBattleTag" are removed as well.
					if(huds[i].bindMethod.Equals("shipPropertyBind")){
						Destroy(huds[i]);
					}
					if(DynGalaxy_View.battleMode==DynGalaxy_View.BattleMode.pvp &&
							huds[i].bindMethod.Equals("bindBattleTag")){
						Destroy(huds[i]);
					}
				}
				sb.changeCampColor(false);
				sb.gameObject.GetComponent<TBOrbitAdapter>().enabled = false;
				sb.gameObject.GetComponent<Collider>().isTrigger = false;
				// findShip matches this formationUid against ids from the battle record.
				sb.formationUid = unit.uid;
				sb.gameObject.tag="1";
				sb.transform.position = this.transform.position+unit.Position;
				fightShips.Add(sb);
			}
		}
	}
	
	/// <summary>
	/// Edit-mode buildings and refines from any earlier call are cleared before rebuilding.
	/// Buildings with a zero position are skipped, and each one is parented at its local position.
	/// </summary>
	public void initBuildings(){
		foreach (BuildingBehaviour building in defendEdit.BuildUnits.Values) {
			if(building!=null)
				Destroy(building.gameObject);
		}
		defendEdit.BuildUnits.Clear();
		refines.Clear();
		foreach (Building building in colonizeStation.buildings.Values) {
			if(building.position==Vector3.zero)
				continue;
			GameObject bg = ResourcesLoader.loadInstance(building.path);
			
			DUIAdapter[]  huds = bg.GetComponents<DUIAdapter>();
			if(huds!=null){
				for (int i = 0,iMax=huds.Length; i < iMax; i++) {
					// Only the "BindRefinebar" HUD adapter is kept on edit-mode buildings.
					if(!huds[i].bindMethod.Equals("BindRefinebar")){
						Destroy(huds[i]);
					}
				}
			}
			
			bg.transform.parent = this.transform;
			bg.transform.localPosition = building.position;
			
			BuildingBehaviour bld = bg.GetComponent<BuildingBehaviour>();
			if(bld!=null){
				bld.lastPosition = bg.transform.position;
				bld.initBuilding(building);
				// A trigger BoxCollider is added so the building can be hit without colliding
				// physically.
				BoxCollider col = bg.AddComponent<BoxCollider>();
				col.isTrigger=true;
				defendEdit.BuildUnits.Add(building.type, bld);
			}
			
			if(building is RefineBuilding){
				RefineBehaviour rb= bg.GetComponent<RefineBehaviour>();
				if(rb!=null){
					if(rb.refinebar!=null){
						rb.refinebar.gameObject.SetActive(false);
						// In FACTORY view the refine bar is destroyed outright; in other views it
						// is only hidden.
						if(colonizeStation.viewMode==ColonizeStation.ViewMode.FACTORY){
							Destroy(rb.refinebar.gameObject);
						}
                    }
					rb.refreshDredgers();
					refines.Add(rb);
				}
			}
		}
		// Removed first so repeated calls keep a single handler; OnDestroy removes it too.
		Building_Model.buidOverEvent -= buidOverEvent;
		Building_Model.buidOverEvent += buidOverEvent;
	}
	
	/// <summary>
	/// 是否编辑
	/// </summary>
	/// <value><c>true</c> if defend mode; otherwise, <c>false</c>.</value>
	public bool DefendMode {
		get {
			return editModel;
		}
		set {
			editModel = value;
			defendRange.gameObject.SetActive(value);
			
		}
	}
	
	public void setBuildMode(bool isBuildMode){
		if(isBuildMode){
			// Swaps the shader across the ship hierarchy: the additive shader in build mode,
			// bumped specular otherwise.
			MaterialKit.shaderChange(this.gameObject,buildShader);
		}else{
			MaterialKit.shaderChange(this.gameObject,normalShader);
		}
	}
	
	public void setBuildingBasesColider(bool isActive){
		if(buildingBases == null)
			return;
		foreach (BuildingBaseBehaviour bb in buildingBases) {
			// Enables or disables each building base's collider; does nothing if Awake found no
			// bases array.
			bb.GetComponent<Collider>().enabled = isActive;
		}
	}
	
	void fleetsChange(System.Collections.ArrayList fleets){
		defendEdit.fleetsChange(fleets);
	}
	
	public void startThruster(bool isStart){
		// Thrusters are collected on first use and cached after that.
		if(thrusters==null)
			thrusters = this.gameObject.GetComponentsInChildren<SU_Thruster>();
		foreach (SU_Thruster item in thrusters) {
			if(isStart){
				item.StartThruster();
			}else{
				item.StopThruster();
			}
		}

	}
	
	void buidOverEvent(Building bld){
		// Only a ColonizeStation of that exact type reaches the refresh; a subclass instance would
		// not.
		if(bld.GetType().Equals(typeof(ColonizeStation))){
			refreshAllUnlockBuildings();
		}
	}
	
	public void refreshAllUnlockBuildings(){
		if(buildingBases == null)
			return;
		foreach (BuildingBaseBehaviour b in buildingBases) {
			// Shows the base UI for active bases whose required colony level is at most the
			// station level.
			if(b.gameObject.activeSelf && b.building.needColoLevel <= colonizeStation.Level)
			b.showBaseDui(true);
		}	
	}
	
	public void resetALlShipPosition(){
		foreach (ShipBehaviour sb in defendEdit.ShipUnits.Values) {
			// Moves each formation ship back to its formation position with no rotation.
			sb.transform.localPosition = sb.formationUnit.Position;
			sb.transform.localRotation = Quaternion.identity;
		}
	}
	
	TurretBaseBehaviour findBase(int index){
		// Linear search by base index; returns null when no base matches.
		foreach (TurretBaseBehaviour tbb in bases) {
			if(tbb.Index==index)
				return tbb;
		}
		return null;
	}
	
	/// <summary>
	/// The cs argument is ignored, so an install event from any station updates this ship's base
	/// with the same index.
	/// </summary>
	void addTurretEvent(ColonizeStation cs,int index,Fort newFort){
		TurretBaseBehaviour tbb = findBase(index);
		if(tbb!=null){
			ShipBehaviour turret = tbb.resetTurret(newFort);
			turret.GetComponent<Collider>().enabled = false;
		}
	}
	
	void removeTurretEvent(ColonizeStation cs, int index){
		TurretBaseBehaviour tbb = findBase(index);
		if(tbb!=null){
			tbb.removeTurret();
		}
	}
	
	public void refreshTurrets(){
		if(bases==null)
			return;
		foreach (TurretBaseBehaviour tb in bases) {
			if(this.colonizeStation.forts.ContainsKey((byte)tb.Index)){
				Fort fort = this.colonizeStation.forts[(byte)tb.Index];
				// The player's own Fort of the same type is used when one exists, so the view
				// shows the player's fort data rather than the station's copy.
				if(Player.player!=null && Player.player.Forts.ContainsKey(fort.type)){
					fort =Player.player.Forts[fort.type];
				}
				ShipBehaviour ship = tb.resetTurret(fort);
				ship.GetComponent<Collider>().enabled = false;
			}else{
				tb.removeTurret();
			}
		}
	}
	
	/// <summary>
	/// 播从飞出不同的基地动画
	/// </summary>
	public void playJumpInEffect(Vector3 startPos,Vector3 gotoPos){
		// Collider stays off until FixedUpdate's lerp reaches gotoPos.
		transform.position = startPos;
		this.gotoPos = gotoPos;
		GetComponent<Collider>().enabled = false;
		startJumpInEffect = true;
	}

	/// <summary>
	/// 当前镜头下的理想值
	/// </summary>
	Vector3 IdealScale=Vector3.zero;

	/// <summary>
	/// Multiplier on the camera distance before a range step is chosen.
	/// </summary>
	float arg = 1f;
	/// <summary>
	/// Picks the step closest to distance. With steps 10, 20, 40 and 80 and a distance of 27, the
	/// gaps are 17, 7 and 13, so 20 wins; a tie keeps the earlier step because the test is strict.
	/// A sound plays only when the step changes: zoomOut if it grew, zoomIn if it shrank.
	/// </summary>
	void refreshIdelScale(float distance){
		if(rangeSteps==null)
			return;
		float dist = float.MaxValue;
		float layer = 0;
		for (int i = 0; i < rangeSteps.Length; i++) {
			float tempDist = Mathf.Abs(rangeSteps[i] - distance);
			if(tempDist<dist){
				dist = tempDist;
				layer = rangeSteps[i];
			}
		}
		if(layer!=IdealScale.x){
			if(layer>IdealScale.x){
				SoundKit.playSound("defend_zoomOut");
			}else{
				SoundKit.playSound("defend_zoomIn");
			}
			IdealScale.x=IdealScale.y=IdealScale.z=layer;
		}
	}
	
	void FixedUpdate(){
		if(!gameObject.activeSelf)
			return;
			
		// The HP bar hides once real time passes the deadline setHp set.
		if(hpTag!=null && Time.realtimeSinceStartup>hideHpBarTime)
			hpTag.IsVisiable=false;
			
		if(startJumpInEffect){
			// Each tick covers deltaTime*jumpSpeed of the remaining gap (0.02*10 = 20%). It
			// finishes through Unity's approximate Vector3 equality, because the lerp never lands
			// exactly.
			transform.position = Vector3.Lerp(transform.position,gotoPos,Time.deltaTime*jumpSpeed);
			if(transform.position == gotoPos){
				startJumpInEffect = false;
				GetComponent<Collider>().enabled = true;
            }
		}
		if(DefendMode){
			refreshIdelScale(TBOrbit.mainOrbit.distance*arg);
			defendRange.localScale = Vector3.Lerp(defendRange.localScale,IdealScale,
			                                      Time.deltaTime*10f);
			// Compares thousandths: a scale of 1.2345 gives 1234 and a target of 1.25 gives 1250,
			// a gap of 16, so inLerp is true.
			inLerp = Mathf.Abs((int)(defendRange.localScale.x*1000)-(int)(IdealScale.x*1000))>10;
		}
		
	}
	
	
	public void switchLayer(int layer){
		// Clamps to 0..3 and sets the camera's ideal distance to that range step.
		layer = Mathf.Clamp (layer,0,3);
		TBOrbit.mainOrbit.IdealDistance=rangeSteps[layer];
	}
	
	
	void ExplodeAction(float timeMS, Exploder.ExploderObject.ExplosionState state){
		// Logs only when the explosion starts.
		if(state == Exploder.ExploderObject.ExplosionState.ExplosionStarted){
			Debug.Log("------ExplosionStarted------");
		}
	}
	
	public void bindHpbar(DUIAdapter adapter){
		this.hpTag = adapter;
		// The bar starts hidden; setHp shows it.
		hpTag.IsVisiable=false;
		hpBar = adapter.uiObj.GetComponent<UISprite>();
		hpProgress = adapter.uiObj.GetComponent<UIProgressBar>();
	}
	
	public void setHp(float nowHp){
		// Life is stored truncated to an int. The bar shows only while hp is above zero, with 750
		// of 1000 giving 0.75, and it stays for 2.5 seconds of real time after the last update.
		this.colonizeStation.currentLife =(int) nowHp;
		hpTag.IsVisiable = nowHp>0;
		if(hpTag.IsVisiable){
			hpProgress.value = nowHp / colonizeStation.life;
			hideHpBarTime = Time.realtimeSinceStartup+2.5f;
		}
	}
	
	private void ColonizeShipBomb()	{
		SoundKit.playSound(transform.position, colonizeStation.destroySound);
		// Plays the station's destroy sound and effect, then cracks the shared exploder at this
		// position. Exceptions are logged so Destroy still runs.
		GameObject fx = ResourcesLoader.rentObject(colonizeStation.destroyEffect,transform.position,transform.rotation);
		ExploderSingleton.ExploderInstance.transform.position = gameObject.transform.position;
		try {
			ExploderSingleton.ExploderInstance.ExplodeCracked();
		} catch(MissingReferenceException ex) {
			Debug.LogWarning(ex);
		} catch(System.Exception e) {
			Debug.LogWarning(e);
		}
		Destroy(gameObject);
	}
	
	public void OnAmmoHit(HitEvent hit){
		if(hit == null){	
			return;
		}
		if(colonizeStation.currentLife>0){
			// armorArgs is indexed by dmgType-1, so damage types start at 1. An argument of 1.5
			// with armorBreakFactor 0.2 scales damage by 0.5*1.2+1 = 1.6, so 100 becomes 160. An
			// argument of 0.5 scales it by -0.5/1.2+1 ≈ 0.583, so 100 becomes about 58.
			float calcArmorArg = colonizeStation.armorArgs[hit.dmgType-1];
			float calcDamageData = hit.damageData;
			if(calcArmorArg>=1f)
			calcDamageData*=(calcArmorArg-1)*(1+hit.armorBreakFactor)+1;//计算护盾的减伤害
			else
			calcDamageData*=(calcArmorArg-1)/(1+hit.armorBreakFactor)+1;//计算护盾的减伤害
			setHp(colonizeStation.currentLife-calcDamageData);
			
			if(hit.effectSid!=0){
				// addEffect applies its extra damage itself through setHp.
				float atkResd = addEffect(hit.effectSid,calcDamageData); 
			}
			// Outside replay, a death is recorded and reported to the server. The explosion is
			// queued only when BattleRecord.compatible is set.
			if(colonizeStation.currentLife <=0){
				if(!BattleSceneBehaviour.inReplayMode){
					BattleSceneBehaviour.record.addReAction(new DefColDestoryAction(),100f);
					sendColonizeShipDie();
				}
				if(BattleRecord.compatible)
					destoryType = true;
			}
		}
		// Also runs for a hit after death once destoryType is set, including when set from outside; it runs only once.
		if(destoryType && !bombed){
			bombed = true;
			ColonizeShipBomb();
		}
	}
	
	/// <summary>
	/// Extra damage comes from the weapon effect sample; it returns 0 when the sample is missing.
	/// </summary>
	private float addEffect(short effectSid,float damage){
		float result =0;
		WeaponEffect effect = SampleFactory.weaponEffectSample.getInstance(effectSid) as WeaponEffect;
		if(effect!=null){
			result = effect.getDamage(colonizeStation,damage);
			setHp(colonizeStation.currentLife-result);
		}else{
			Debug.Log("effectSid is null:"+effectSid);
		}
		return result;
	}
	
	/// <summary>
	/// Sends message 3006, subtype 13, with the station type; nothing is sent in replay mode.
	/// </summary>
	private void sendColonizeShipDie(){
		if(BattleSceneBehaviour.inReplayMode)
			return;
		ByteBuffer buf=new ByteBuffer();
		buf.writeShort(3006);
		buf.writeByte_(13);
		buf.writeByte_(colonizeStation.type );
		TorleVan.Net.GameTcpClient.Send(buf);
	}
	
	public bool DestoryType{
		get{ return destoryType;}
		set{ destoryType=value;}
	}
	
	/// <summary>
	/// Returns the first combat building with that type; null entries are skipped.
	/// </summary>
	public BuildingBehaviour findBuild(int buildingType){
		for (int i = 0; i < fightBuildings.Count; i++) {
			if(fightBuildings[i]!=null && fightBuildings[i].buildingType==buildingType){
				return fightBuildings[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Matches only active ships of normal kind with the given formationUid.
	/// </summary>
	public ShipBehaviour findShip(int uid){
		for (int i = 0; i < this.fightShips.Count; i++) {
			if(this.fightShips[i]!=null && this.fightShips[i].gameObject.activeSelf && this.fightShips[i].ship.kind==Ship.KIND_NORMAL && this.fightShips[i].formationUid==uid){
				return fightShips[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Turret-kind ships are matched by the index of the TurretBaseBehaviour on their parent.
	/// </summary>
	public ShipBehaviour findFort(int index){
		for (int i = 0; i < this.fightShips.Count; i++) {
			if(this.fightShips[i]!=null && this.fightShips[i].gameObject.activeSelf && this.fightShips[i].ship.kind==Ship.KIND_TURRET && this.fightShips[i].transform.parent.GetComponent<TurretBaseBehaviour>().Index==index){
				return fightShips[i];
			}
		}
		return null;
	}
	
}
