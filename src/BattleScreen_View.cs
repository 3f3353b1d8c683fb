/*
 * Drives the battle screen's UI through each phase of a fight, and keeps a BattleScreen_Model it
 * creates in Awake in step with the battle scene. checkBattleReady shows the formation and waits
 * for the server. startBattle switches to the orbit camera and loads the defender's data.
 * HandleSendFleetEvent and HandleStartBattleEvent track fleets being sent. endBattle fades out to
 * the result screen and uploads the replay. Static cameras cached in Start let static helpers
 * place UI markers over world objects, always by projecting world to screen to UI space with z
 * cleared. Static BattleScreen_Model.ScreenMode picks what FixedUpdate tracks each physics step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorleVan.UI;
using TorleVan.Utils;
using TorleVan.Net;
using TorleVan.Camera;
using TorleVan.Effect;

public class BattleScreen_View : UIInterface {
	
	/// <summary>
	/// Raised with no arguments once the model reports that every attacking fleet has been sent.
	/// </summary>
	public delegate void BattleFleetSendOver();
	/// <summary>
	/// Raised when the fade-in at the end of startBattle completes.
	/// </summary>
	public delegate void ClientBattleReady();
	public LookatTarget lookatCamera;

	public UIPlayTween refineTween;

	public UITable battleBuffTable;

	public Transform ammosRoot;

	public BattleSceneBehaviour battleScene;
	
	private BattleScreen_Model model;
	
	public UISprite lockTag;
	public UISprite lockTarget;
	
	private TBOrbitAdapter battleSceneView;
	
	private Vector2 screenAnchor;
	
	/// <summary>
	/// Distance from BattleSceneBehaviour.current beyond which checkStarShipDistance starts its
	/// ten-second countdown.
	/// </summary>
	public static float SATRSHIP_MAX_DISTANCE=60f;
	
	public GameObject playerHome;
	public GameObject formationRoot;
	public Transform stargate;
	
	/// <summary>
	/// Set by startBattle and cleared by hide and back, so SailFleet and startBattle run their
	/// setup once per battle.
	/// </summary>
	private bool battleReady = false;

	/// <summary>
	/// Cached in Start; static helpers such as showEnemyWarning and lockPointFireTarget need Start
	/// to have run first.
	/// </summary>
	private static Camera _camera;
	private static Camera _uicamera;
	
	/// <summary>
	/// Setting it through PointFireTarget moves the tag at once instead of waiting for the next
	/// FixedUpdate.
	/// </summary>
	private static GameObject _pointFireTarget;
	
	public static GameObject PointFireTarget
	{
		get {return BattleScreen_View._pointFireTarget;}
		set {
			BattleScreen_View._pointFireTarget = value;
			if(BattleScreen_View._pointFireTarget != null){
				lockPointFireTarget();
			}
		}
	}
	
	public GameObject pointFireTag;
	/// <summary>
	/// Static copy of pointFireTag made in Awake, so the static lockPointFireTarget can reach the
	/// instance's tag.
	/// </summary>
	private static GameObject _pointFireTag;
	
	public static UIPlayTween PointFireTag;
	
	
	/// <summary>
	/// Last aim point found by lockTargetByPosition; it falls back to 1000 units ahead of the
	/// flagship when nothing tagged "1" is hit.
	/// </summary>
	public static Vector3 curretHitPos=Vector3.zero;
	
	public static BattleFleetSendOver battleFleetSendOverEvent;
	
	/// <summary>
	/// Maps each enemy object to its warning marker; being static, it is shared by every instance
	/// of this view.
	/// </summary>
	private static Dictionary<GameObject, GameObject> enemyTagList = new Dictionary<GameObject, GameObject>();
	
	private Vector3 pos;
	private RaycastHit hit;
	
	/// <summary>
	/// Collider hit by the most recent lockTargetByPosition, or null when the aim ray found nothing
	/// tagged "1".
	/// </summary>
	public static GameObject curretLockEnemy;
	
	private float startLockTime;
	
	private float startWaitTime;
	
	/// <summary>
	/// Kept so startBattle can stop the same waiting coroutine that readyForBattle started.
	/// </summary>
	private IEnumerator waitForBattle;
	
	/// <summary>
	/// Creates the model and caches the tag and orbit adapter, then subscribes to the battle
	/// scene's events. Screen recording counts as supported only on the gameCenter platform, and
	/// only when Everyplay reports both general and recording support.
	/// </summary>
	void Awake()
	{
		_pointFireTag = pointFireTag;
		
		model = new BattleScreen_Model(this);
		initContext(model);
		
		PointFireTag = pointFireTag.GetComponent<UIPlayTween>();
		PointFireTag.resetOnPlay = true;
		
		battleSceneView = battleScene.GetComponent<TBOrbitAdapter>();
		
		BattleScene.battleStartEvent += new BattleScene.StartBattleEvent(HandleStartBattleEvent);
		BattleScene.endBattleEvent += new BattleScene.EndBattleEvent(endBattle);
		battleScene.sendFleetEvent += new BattleSceneBehaviour.SendFleetEvent(HandleSendFleetEvent);
		
		BattleScene.errorCloseBattleEvent += back;
		BattleScene.errorBattleStartEvent += stopBattle;

		if(GameComponent.PLATFORM_TYPE == AccountType.gameCenter)
		{
			model.IsSupportedRec = Everyplay.IsSupported() && Everyplay.IsRecordingSupported();
			Everyplay.RecordingStopped += RecordingStoppedDelegate;
		}
		else
		{
			model.IsSupportedRec = false;
		}
	}
	
	private void closePointFireTag(){
		pointFireTag.SetActive(false);
	}
	
	public void playRefineTween(){
		if(refineTween != null)
		{
			refineTween.Play(true);
		}
	}
	
	public void reposBuffTable()
	{
		if(battleBuffTable != null)
		{
			battleBuffTable.Reposition();
			battleBuffTable.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Server start of battle: switches the view to mode 2, builds the fleet list from the attacker
	/// and fills the ammo slots. Everyplay recording starts only if the player opted in through
	/// BattleScreen_Model.IsRecord.
	/// </summary>
	private void HandleStartBattleEvent(Fleet attacker)
	{
		model.BattleViewMode = 2;
		model.initFleets(attacker);
		refreshAmmos(attacker.flagship);
		
		if(Everyplay.IsSupported() && BattleScreen_Model.IsRecord){
			Everyplay.StartRecording();
		}
	}
	
	/// <summary>
	/// Runs after each fleet is sent. Once the model says all are out, it clears the fleet
	/// selection, frees the camera and allows the star-ship jump, in that order, before raising
	/// battleFleetSendOverEvent.
	/// </summary>
	private void HandleSendFleetEvent(int fleetIndex)
	{
		int shipCount = BattleSceneBehaviour.current.attackFleets[fleetIndex].RemainShipCount();
		
		model.refreshFleetCount(fleetIndex, shipCount);
		if(model.checkSendOver())
		{
			BattleScreen_Model.SelectFleetIndex = -1;
			model.ShowMasterMode = false;
			
			UnLockCamera();
			
			model.CanJumpStarShip = true;

			if(battleFleetSendOverEvent !=null)
				battleFleetSendOverEvent();
		}
	}
	
	/// <summary>
	/// Frees the orbit camera with pitch limited to ±45 degrees and stops the adapter from using
	/// its preset view, leaving far mode as the starting view.
	/// </summary>
	private void UnLockCamera(){
		TBOrbit.mainOrbit.IsLockCamera = false;
		TBOrbit.mainOrbit.minPitch = -45f;
		TBOrbit.mainOrbit.maxPitch = 45f;
			
		TBOrbitAdapter orbitAdapter = battleScene.GetComponent<TBOrbitAdapter>();				
		orbitAdapter.usePersetView = false;
		
		orbitAdapter.initViewMode = ViewMode.FAR_MODE;
	}
	
	public void editFleet(){
		StatusBar_View.statusBar.show();
		formationRoot.SetActive(true);
		UIManager.switchTo(UiTag.Formation);
	}
	
	/// <summary>
	/// Static exit path that resets music, status bar, skybox, scene state and replay flag, then
	/// clears the scene before returning to the previous UI.
	/// </summary>
	public static void QuitBattleScreen(){
		
		BGMManager.switchBGM(BGMManager.BgmTag.None);
		
		StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.MAIN, false);
		StatusBar_View.statusBar.show();
		
		SkyBoxBehaviour.setSkybox(0);
		BattleScene.sceneState = BattleScene.BattleState.BATTLE_END;
		TDUIManager.switchTo(TDUIManager.UiTag.None);
		
		BattleSceneBehaviour.current.clearBattleScene();
		BattleSceneBehaviour.inReplayMode = false;
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		
		UIManager.backPrev();
	}
	
	public void StartRecTimeCounter()
	{
		
	}
	
	public void StopRecTimeCounter()
	{
		
	}
	
	/// <summary>
	/// Clears the fleet selection and stores the report for the result screen. stopBattleClock uses
	/// StopAllCoroutines, so this also ends the runaway check and any battle wait. A black fade
	/// then calls popEndBattlePanel when it finishes.
	/// </summary>
	private void endBattle(BattleReport report)
	{
		BattleScreen_Model.SelectFleetIndex = -1;
		
		stopBattleClock();
		StartCoroutine(ScreenShort());
		BattleEnd_Model.Report = report;
		
		CameraFade.StartAlphaFade( Color.black, false, 1.5f, 2f, popEndBattlePanel, false );
		
	}
	
	/// <summary>
	/// Waits one second into the end-of-battle fade before taking the Everyplay thumbnail.
	/// </summary>
	private IEnumerator ScreenShort()
	{
		yield return new WaitForSeconds(1);
		Everyplay.TakeThumbnail();
	}

	/// <summary>
	/// Closes the replay with a ReplayEnd action. For pvp, slg, revenge, corpsFight and exercise it
	/// sends a packet made of a short, a byte, the report uid and then the recorded actions. The
	/// record is then dropped and ScreenMode reset to 0, and a fade back in calls checkShare.
	/// </summary>
	private void popEndBattlePanel(){
		if(BattleSceneBehaviour.record != null){
			BattleSceneBehaviour.record.addReAction(new ReplayEnd());
		}
		if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pvp
			||DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.slg
			||DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.revenge
			||DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.corpsFight
			||DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.exercise )
			{
			if(BattleSceneBehaviour.record != null && BattleEnd_Model.Report != null){
				ByteBuffer buff = new ByteBuffer();
				buff.writeShort(3020);
				buff.writeByte_(1);
				buff.writeInt(BattleEnd_Model.Report.uid);
				BattleSceneBehaviour.record.bytesWrite(buff);
				GameTcpClient.Send(buff);
			}
		}
		
		BattleSceneBehaviour.record = null;
		if(StatusBar_View.statusBar!=null){
			StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.BATTLE, false);
			StatusBar_View.statusBar.showBackButton(true);
			
			StatusBar_View.statusBar.show();
		}
		BattleScreen_Model.ScreenMode = 0;
		
		UIManager.switchTo(UiTag.BattleResult);
		CameraFade.StartAlphaFade( Color.black, true, 1.5f, 0f, checkShare, false );
		
	}
	
	private void checkShare(){
		if(BattleScreen_Model.IsRecord){
			Everyplay.StopRecording();
		}
	}

	/// <summary>
	/// Runs after Everyplay stops recording; sets the video title and lets the result screen offer
	/// the replay.
	/// </summary>
	private void RecordingStoppedDelegate()
	{
		Everyplay.SetMetadata("title", Localization.Get("Best Sci-Fi Game on Mobile"));
		BattleEnd_Model.ShowReplay = true;
	}
	
	// Use this for initialization
	void Start () {
		_camera = Camera.main;
		
		_uicamera = NGUITools.FindCameraForLayer(lockTag.gameObject.layer);
		
		// Integer division, so a 1921×1080 screen gives (960, 540).
		screenAnchor = new Vector2(Screen.width/2, Screen.height/2);
	}
	
	public void startBattleClock(){
		model.resetBattleTime();
		StartCoroutine (model.refreshBattleClock());
	}
	
	public void stopBattleClock(){
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Mode 2 aims from the flagship and updates the lock markers. Mode 1 keeps the enemy warnings
	/// and the point-fire tag over their targets. Any other mode does nothing.
	/// </summary>
	void FixedUpdate () {
		
		if(model == null)
			return;
		
		if(BattleScreen_Model.ScreenMode == 2)
		{
			if(BattleSceneBehaviour.FlagShip != null)
			{
				Ray ray = new Ray(BattleSceneBehaviour.FlagShip.transform.position, BattleSceneBehaviour.FlagShip.transform.forward);
				// Projects a point 10 units ahead of the flagship's nose, so the aim tag follows
				// its heading rather than the enemy.
				pos = Camera.main.WorldToScreenPoint(ray.GetPoint(10));
				pos.z = 0;
				
				lockTag.transform.position = _uicamera.ScreenToWorldPoint(pos);
				
				lockTargetByPosition(ray);
			}
		}
		else if(BattleScreen_Model.ScreenMode == 1)
		{
			refreshEnemyTags();
			lockPointFireTarget();
		}
	}
	
	/// <summary>
	/// Spawns an "underAttack" marker under the Battle UI node at the enemy's projected position
	/// and records the pair. Dictionary.Add throws if that enemy already has a marker.
	/// </summary>
	public static void showEnemyWarning(GameObject enemy){
		GameObject warning = ResourcesLoader.loadInstance("underAttack", Vector3.zero, Quaternion.identity);
		if(warning != null)
		{
			DUIManager.addNode(DUIManager.UiTag.Battle, warning);
			
			Vector3 pos = _camera.WorldToScreenPoint(enemy.transform.position);
			pos = _uicamera.ScreenToWorldPoint(pos);
			pos.z = 0;
			warning.transform.position = pos;
			
			enemyTagList.Add(enemy, warning);
		}
	}
	
	private void refreshEnemyTags()
	{
		if(enemyTagList.Count == 0)
			return;
		
		foreach(KeyValuePair<GameObject,GameObject> ship in enemyTagList)
		{
			// Unity's null check also skips pairs whose enemy or marker was destroyed.
			if(ship.Key != null && ship.Value != null)
			{
				Vector3 pos = _camera.WorldToScreenPoint(ship.Key.transform.position);
				pos = _uicamera.ScreenToWorldPoint(pos);
				pos.z = 0;
				ship.Value.transform.position = pos;
			}
		}
	}
	
	private static void lockPointFireTarget(){
		if(_pointFireTarget != null)
		{
			Vector3 pos = _camera.WorldToScreenPoint(_pointFireTarget.transform.position);
			pos = _uicamera.ScreenToWorldPoint(pos);
			pos.z = 0;
			_pointFireTag.transform.position = pos;
		}
	}
	
	public void checkRunaway(){

		StartCoroutine(checkStarShipDistance());
	}
	
	/// <summary>
	/// Checks once a second while the flagship is alive and not jumping in. Each second beyond
	/// SATRSHIP_MAX_DISTANCE raises count and puts 10 - count in place of "#" in the warning: the
	/// first second shows 9, and the tenth calls FlagShipDie and ends the loop. Coming back in
	/// range clears the warning and resets count to 0, so only ten seconds in a row out of range
	/// are fatal.
	/// </summary>
	private IEnumerator checkStarShipDistance(){
		
		int count = 0;
		while(true){
			yield return new WaitForSeconds(1);
			if(BattleSceneBehaviour.FlagShip != null 
				&& !BattleSceneBehaviour.FlagShip.ship.isDie() 
				&& !BattleSceneBehaviour.FlagShip.startJumpInEffect){
				
				float dis = Vector3.Distance(BattleSceneBehaviour.FlagShip.transform.position, BattleSceneBehaviour.current.transform.position);
				if(dis > SATRSHIP_MAX_DISTANCE){
					model.RunawayWarning = true;
					count++;
					
					
					string txt = Localization.Get("runaway_warning");
					txt = txt.Replace("#",(10- count).ToString());
					
					model.RunerWarning = txt;
					if(count >= 10){
						BattleSceneBehaviour.FlagShip.FlagShipDie();
						break;
					}
				}else{
					model.RunawayWarning = false;
					count = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Casts a 0.1-radius sphere along the aim ray with no distance limit. Every hit whose collider
	/// or its root is tagged "1" overwrites the result, so the last match in the array wins. A
	/// match becomes the flagship's target and moves lockTarget onto the hit point.
	/// </summary>
	private void lockTargetByPosition(Ray ray)
	{
		curretHitPos = ray.GetPoint(1000);
		
		RaycastHit[] _hits = Physics.SphereCastAll(ray,0.1f);
		curretLockEnemy = null;
		if(_hits!=null)
		{
			foreach(RaycastHit _hit in _hits){
				if(_hit.collider.gameObject.tag.Equals("1") || _hit.collider.transform.root.tag.Equals("1")){
					curretHitPos = _hit.point;
					curretLockEnemy = _hit.collider.gameObject;
				}
			}
		}
		
		if(curretLockEnemy!=null){
			BattleSceneBehaviour.FlagShip.target = curretLockEnemy;
			
			BattleScreen_Model.IsLockTarget = true;
			pos = Camera.main.WorldToScreenPoint(BattleScreen_View.curretHitPos);
			pos.z = 0;
			lockTarget.transform.position = _uicamera.ScreenToWorldPoint(pos);
		}else{
			BattleScreen_Model.IsLockTarget = false;
		}
	}
	
	private void readyForBattle()
	{
		// Real time is used so the five-second timeout keeps running even if the time scale
		// changes.
		startWaitTime = Time.realtimeSinceStartup;
		waitForBattle = waiteForBattle();
		StartCoroutine(waitForBattle);
	}
	
	/// <summary>
	/// Polls once a second while the scene is still in BATTLE_REQ. After more than five seconds it
	/// warns and calls back(), which sets BATTLE_END, so the loop exits and the state is logged. If
	/// the server moves the scene to BATTLE_READY, the fleet sails.
	/// </summary>
	private IEnumerator waiteForBattle(){
		bool needWaite = true;
		while(needWaite && BattleScene.sceneState == BattleScene.BattleState.BATTLE_REQ){
			
			yield return new WaitForSeconds(1);
			if((Time.realtimeSinceStartup - startWaitTime)>5){
				UIManager.popWarning("Battle_connect_erro");
				needWaite = false;
				back();
			}
		}
		
		
		if(BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY){
			SailFleet();
		}else{
			UnityEngine.Debug.Log("-----waiteForBattle----BattleScene.sceneState code:"+ BattleScene.sceneState);
		}
	}
	
	private void playSailEffect(){
		if(FormationRoot.formations != null)
		{
			
			// Walks the formations from last to first, calling each one's sail effect.
			for(int i=FormationRoot.formations.Length-1;i>=0;i--){
				FormationRoot.formations[i].playSailEffect();
			}
		}
	}
	
	/// <summary>
	/// Plays the sail effects and fades to black; startBattle runs when the fade completes. It does
	/// nothing once battleReady is set.
	/// </summary>
	public void SailFleet()
	{
		if(battleReady)
			return;
		
		playSailEffect();
		CameraFade.StartAlphaFade( Color.black, false, 1.5f, 3, startBattle, false );
	}
	
	private void startBattle(){
		
		// The camera swap happens before the battleReady guard, so even a repeated call leaves the
		// orbit camera active.
		lookatCamera.gameObject.SetActive(false);
		TBOrbit.mainOrbit.gameObject.SetActive(true);
		
		if(battleReady)
			return;
		
		if(StatusBar_View.statusBar != null)
			StatusBar_View.statusBar.hide();
		
		battleReady = true;
		
		StopCoroutine(waitForBattle);
		
		BGMManager.switchBGM(BGMManager.BgmTag.battleReadyBGM);
		
		if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pve)
		{
			SkyBoxBehaviour.setSkybox(2);
		}
		else if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pvp
			|| DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.revenge
			||DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.corpsFight
			||DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.exercise )
		{
			SkyBoxBehaviour.setSkybox(1);
		}
		else if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.slg)
		{
		}
		
		// From here on it loads the defender's data into the model for the battle UI.
		TBOrbit.mainOrbit.allowPinchZoom= true;
		// 改变战斗环境物件
		playerHome.SetActive(false);
		formationRoot.SetActive(false);
		
		// 初始化防守方数据
		battleScene.initDefender();
		
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		TBOrbit.mainOrbit.Target = battleScene.transform; 
		
		// 战斗数据界面
		model.DefendName = battleScene.defender.roleName;
		model.CorpsName = battleScene.defender.CorpsName;
		model.ResMetal = battleScene.defender.resMetal;
		model.ResCrystal = battleScene.defender.resCrystal;
		model.WinHonor = "+"+battleScene.defender.winHonor.ToString();
		model.LoseHonor = battleScene.defender.loseHonor.ToString();
		model.ResMerit = battleScene.defender.resMerit;
		model.ColonizeType = battleScene.defender.guard.type;
		model.ColonizeLevel = battleScene.defender.guard.Level;
		// Falls back to a default honor icon when the defender's rank id has no entry.
		MilitaryRank rank = SampleFactory.miltaryRank.get(battleScene.defender.rankSid) as MilitaryRank;
		if(rank != null)
		{
			model.RankIcon = rank.rankIcon;
		}
		else
		{
			model.RankIcon = "Icon_Honor_01";
		}
		BattleScreen_Model.ScreenMode = 1;
		model.BattleViewMode = 1;
		
		
		model.editNotEnough = !Formation_Model.IsFleetFull();
		model.BattleMode = (int)DynGalaxy_View.battleMode;
		
		model.resetBattleTime();
		TBOrbit.mainOrbit.IsLockCamera = true;
		// Fades back in and raises clientBattleReady when the fade completes.
		CameraFade.StartAlphaFade( Color.black, true, 1.5f, 0f, ClientBattleReadyEvent, false );
	}
	
	public static ClientBattleReady clientBattleReady;
	private void ClientBattleReadyEvent(){
		if(clientBattleReady != null)
			clientBattleReady();
	}
	
	/// <summary>
	/// Runs only for a flagship-kind ship. Slot i shows the i-th ammo of the player and takes its
	/// uid as the button name, which useAmmo parses later. Slots past the ammo count hide their
	/// icon.
	/// </summary>
	private void refreshAmmos(Ship flagship)
	{
		if(flagship == null
		   || flagship.kind != Ship.KIND_FLAG)
			return;
		
		int ammoCount = 0;
		
		if(Player.player.AmmoList != null)
			ammoCount = Player.player.AmmoList.Count;
		
		for(int i = 0 ; i < ammosRoot.childCount; i++)
		{
			Transform poser = ammosRoot.GetChild(i);
			Transform child = poser.FindChild("icon");
			
			UISprite sprite = child.GetComponent<UISprite>();
			
			// EventDelegate.Add skips a callback the list already holds, so each battle start leaves
			// one useAmmo handler on the button.
			EventDelegate.Add(poser.GetComponent<UIButton>().onClick,useAmmo);
			
			if(i < ammoCount)
			{
				child.gameObject.SetActive(true);
				poser.name = Player.player.AmmoList[i].uid.ToString();
				sprite.spriteName = Player.player.AmmoList[i].buildIconPath;
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Keeps the screen awake while shown (hide restores the system setting). ScreenMode 0 starts
	/// the pre-battle wait. Otherwise BattleViewMode picks the ready layout (1) or the in-battle
	/// layout (2).
	/// </summary>
	public override void show ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(BattleScreen_Model.ScreenMode == 0)
		{
			checkBattleReady();
		}
		else if(model.BattleViewMode == 1)
		{
			battleReadyScreen();
		}
		else if(model.BattleViewMode == 2)
		{
			battleStartScreen();
		}
		
		model.refreshNeedEnergy();
		
		base.show ();
	}
	
	public void battleReadyScreen(){
		BattleScreen_Model.ScreenMode = 1;
		model.BattleViewMode = 1;

        model.editNotEnough = !Formation_Model.IsFleetFull();

		if(StatusBar_View.statusBar != null)
			StatusBar_View.statusBar.hide();
		DUIManager.switchTo(DUIManager.UiTag.Battle);
		formationRoot.SetActive(false);
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		TBOrbit.mainOrbit.Target = battleScene.transform; 
		TBOrbit.mainOrbit.IsLockCamera = true;
	}
	
	public void battleStartScreen(){
		BattleScreen_Model.ScreenMode = 1;
		model.BattleViewMode = 2;
		if(StatusBar_View.statusBar != null)
			StatusBar_View.statusBar.hide();
		DUIManager.switchTo(DUIManager.UiTag.Battle);
		formationRoot.SetActive(false);
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		TBOrbit.mainOrbit.Target = battleScene.transform; 
		
		TBOrbit.mainOrbit.IsLockCamera = true;
	}
	
	/// <summary>
	/// Pre-battle layout: shows the home and formation under the look-at camera pointed at the
	/// first ship, turns the orbit camera off, then starts the five-second wait for the server.
	/// </summary>
	public void checkBattleReady(){
		
		if(StatusBar_View.statusBar != null)
		{
			
			StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.BATTLE, false);
			StatusBar_View.statusBar.showBackButton(false);
		}
		
		DUIManager.switchTo(DUIManager.UiTag.Battle);
		
		if(model != null)
			BattleScreen_Model.ScreenMode = 0;
		
		playerHome.SetActive(true);
		formationRoot.SetActive(true);
		
		TBOrbit.mainOrbit.gameObject.SetActive(false);
		lookatCamera.SetTarget(getCameraTarget());
		lookatCamera.gameObject.SetActive(true);
		
		readyForBattle();
	}
	
	/// <summary>
	/// Returns the first ShipBehaviour found under the current formation, or the formation's own
	/// transform if there is none. If no formation exists, it logs an error and returns null.
	/// </summary>
	public Transform getCameraTarget()
	{
		Transform target = null;
		if(FormationRoot.current != null)
		{
			ShipBehaviour[] ships = FormationRoot.current.GetComponentsInChildren<ShipBehaviour>();
			if(ships != null && ships.Length > 0)
			{
				target = ships[0].transform;
			}
			
			if(target == null)
			{
				return FormationRoot.current.transform;
			}
		}
			else
			{
				UnityEngine.Debug.LogError("FormationRootn is null");
			}
		return target;
	}
	
	/// <summary>
	/// Puts the orbit adapter back on its preset far view and clears battleReady so a later
	/// SailFleet can start a new battle. Stopping the clock also stops every other coroutine on
	/// this view.
	/// </summary>
	public override void hide ()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		model.CanJumpStarShip = false;
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		
		
		
		TBOrbitAdapter orbitAdapter = battleScene.GetComponent<TBOrbitAdapter>();				
		orbitAdapter.usePersetView = true;
		orbitAdapter.initViewMode = ViewMode.FAR_MODE;
		
		battleReady = false;
		StatusBar_View.statusBar.showBackButton(true);
		stopBattleClock();
		
		DUIManager.switchTo(DUIManager.UiTag.None);
		base.hide ();
	}
	
	/// <summary>
	/// The pressed button's name holds an ammo uid set by refreshAmmos. The icon hides only when
	/// the model accepts the use.
	/// </summary>
	public void useAmmo(){
		if(UIButton.current == null)
		{
			return;
		}
		int index = int.Parse(UIButton.current.name);
		if(model.useAmmo(index)){
			UIButton.current.gameObject.FindChild("icon").SetActive(false);
		}else{
			
		}
	}
	
	/// <summary>
	/// During a live battle it asks the scene to quit. Otherwise it restores the main camera if
	/// still waiting on the server, ends the scene and returns to the screen that matches the
	/// battle mode. Slg also sends an unlock to the server first.
	/// </summary>
	public override void back ()
	{
		
		battleReady = false;

        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_IN_BATTLE)
        {
            BattleScene.quitBattle();
        }
        else
        {
            if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_REQ)
            {
                lookatCamera.gameObject.SetActive(false);
                _camera.gameObject.SetActive(true);
            }

            SkyBoxBehaviour.setSkybox(0);

            BattleScene.sceneState = BattleScene.BattleState.BATTLE_END;
            TDUIManager.switchTo(TDUIManager.UiTag.None);
            StatusBar_View.statusBar.show();

            battleScene.clearBattleScene();
            if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pve)
            {
                UIManager.switchTo(UiTag.StarMap);
            }
            else if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pvp)
            {
                UIManager.switchTo(UiTag.BattleMode);
            }
            else if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.slg)
            {
                BattleScene.sendUnlockTarget();
                UIManager.switchTo(UiTag.SLG);
            }
            else if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.revenge)
            {
                UIManager.switchTo(UiTag.GameSetting);
            }
            else if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.corpsFight)
            {
                UIManager.switchTo(UiTag.Corps);
            }
            else if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.exercise)
            {
                UIManager.switchTo(UiTag.ColonizeShip);
            }
            else
            {
                UIManager.switchTo(UiTag.BattleMode);
            }
        }
		
	}
	
	public void stopBattle()
	{
		model.BattleViewMode = 1;
	}
	
	/// <summary>
	/// Stores the chosen label and sets TacticType to its index in the popup's items. With repeated
	/// labels the last index wins, and with no match TacticType stays as it was.
	/// </summary>
	public void selectTactic()
	{
		model.TacticSelected = UIPopupList.current.value;
		
		string[] items = UIPopupList.current.items.ToArray();
		for(int i=0;i<items.Length;i++){
			if(items[i].Equals(UIPopupList.current.value)){
				BattleSceneBehaviour.TacticType = i;
			}
		}
	}
}
