/*
 * Shows and hides the star map screen and keeps the selected star's display text in static EZData
 * properties that the map widgets bind to. On show and hide, StarMap_View switches the map root,
 * the orbit camera, the status bar, the DUIManager tag and the music. Its model subscribes to
 * server packets and to the player's star refreshes. Selecting a star goes through the CurrentStar
 * setter, which swaps in the player's own copy, raises selectStarEvent and refreshes the text.
 * battle checks the fleet and the star before it requests a PvE battle.
 */
using UnityEngine;
using TorleVan.Net;
using TorleVan.UI;

public class StarMap_View : UIInterface {

	public GameObject starMapRoot;
	public GameObject stars;

	private StarMap_Model model;

	/// <summary>
	/// The model is built in Awake so that it exists before initContext binds it and before show
	/// runs.
	/// </summary>
	void Awake(){
		model = new StarMap_Model(this);
		initContext(model);
	}

	public override void show (){

		if( StatusBar_View.statusBar != null ){
			StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.MAIN,true);
			StatusBar_View.statusBar.show();
		}
		DUIManager.switchTo(DUIManager.UiTag.StarMap);
		// Passes resetMapView as the fade's callback, so the map camera is reset through the fade
		// and not in this method.
		TorleVan.Effect.CameraFade.StartAlphaFade(Color.black , true , 2 , 0, resetMapView, false);
		// The main orbit camera object stays disabled while the map is shown; hide enables it
		// again.
		TBOrbit.mainOrbit.gameObject.SetActive(false);
		starMapRoot.SetActive(true);
		BGMManager.switchBGM(BGMManager.BgmTag.starmapBGM);
		base.show();
	}

    private void resetMapView() {
		StarMapBehaviour.resetCamera();
    }

	/// <summary>
	/// Undoes each step of show and returns the music to the main BGM.
	/// </summary>
	public override void hide (){
		DUIManager.switchTo(DUIManager.UiTag.None);
		TBOrbit.mainOrbit.gameObject.SetActive(true);
		starMapRoot.SetActive(false);
		BGMManager.switchBGM(BGMManager.BgmTag.mainBGM);
		base.hide();

	}

	/// <summary>
	/// Back always goes to the BattleMode screen.
	/// </summary>
	public override void back (){
		UIManager.switchTo(UiTag.BattleMode);
	}

}



public class StarMap_Model : UIModel{

	private StarMap_View view;

	public delegate void SelectStarEvent(FieldStar star);

	/// <summary>
	/// Static hook raised by the CurrentStar setter with the resolved star, before the info text is
	/// refreshed.
	/// </summary>
	public static SelectStarEvent selectStarEvent;

	/// <summary>
	/// Subscribes to raw network data and to the player's star refreshes; both handlers work on the
	/// static star state.
	/// </summary>
	public StarMap_Model(StarMap_View view){
		this.view = view;
		GameTcpClient.onReciveData += HandleOnReciveData;
		Player.player.fieldStarRefresh += HandleFieldStarRefresh;
	}


	#region 恒星数据
	//show star
	private static readonly EZData.Property<bool> _privateShowStarInfoProperty = new EZData.Property<bool>();
	public static EZData.Property<bool> ShowStarInfoProperty
	{
		get { return _privateShowStarInfoProperty; }
	}
	
	public static bool ShowStarInfo
	{
		get { return ShowStarInfoProperty.GetValue(); }
		set { ShowStarInfoProperty.SetValue(value); }
	}
	
	//显示资源
	private static readonly EZData.Property<string> _privateCrystalCountProperty = new EZData.Property<string>();
	public static EZData.Property<string> CrystalCountProperty
	{
		get { return _privateCrystalCountProperty; }
	}
	
	public static string CrystalCount
	{
		get { return CrystalCountProperty.GetValue(); }
		set { CrystalCountProperty.SetValue(value); }
	}
	
	private static readonly EZData.Property<string> _privateMetalCountProperty = new EZData.Property<string>();
	public static EZData.Property<string> MetalCountProperty
	{
		get { return _privateMetalCountProperty; }
	}
	
	public static string MetalCount
	{
		get { return MetalCountProperty.GetValue(); }
		set { MetalCountProperty.SetValue(value); }
	}
	
	//显示信息
	private static readonly EZData.Property<string> _privateStarNameProperty = new EZData.Property<string>();
	public static EZData.Property<string> StarNameProperty
	{
		get { return _privateStarNameProperty; }
	}
	
	public static string StarName
	{
		get { return StarNameProperty.GetValue(); }
		set { StarNameProperty.SetValue(value); }
	}
	
	private static readonly EZData.Property<string> _privateInfoProperty = new EZData.Property<string>();
	public static EZData.Property<string> InfoProperty
	{
		get { return _privateInfoProperty; }
	}
	
	public static string Info
	{
		get { return InfoProperty.GetValue(); }
		set { InfoProperty.SetValue(value); }
    }
    #endregion
    /// <summary>
    /// Static, so every model and view shares one selected star.
    /// </summary>
    private static FieldStar currentStar;
    public static FieldStar CurrentStar {
        get { return currentStar; }
        // If the player has an entry for this sid, that object replaces the given one, so
        // listeners and the info panel see the player's own state of the star.
        set { 
            currentStar = value;
            if (Player.player.fieldStars.ContainsKey(currentStar.sid)) {
                currentStar = Player.player.fieldStars[currentStar.sid];
            }
            if (selectStarEvent != null) {
                selectStarEvent(currentStar);
            }
            refreshCurrentStarInfo();
        }
    }

	/// <summary>
	/// A star shows its one-off rewards when reoccupy is set, when it has no refresh event, or when
	/// that event is over. Otherwise it shows production per hour, for example proCrystal 120 gives
	/// "120/h". With no star selected, the texts keep their old values and only ShowStarInfo
	/// becomes false.
	/// </summary>
	public static void refreshCurrentStarInfo(){
        if (currentStar != null) {
            StarName = Localization.Get(currentStar.name);
            Info = Localization.Get(currentStar.info);
            if (currentStar.reoccupy || currentStar.refreshEvent == null || (currentStar.refreshEvent != null && currentStar.refreshEvent.isOver())) {
                CrystalCount = currentStar.crystalReward.ToString();
                MetalCount = currentStar.metalReward.ToString();
            }else {
                CrystalCount = currentStar.proCrystal.ToString() + "/h";
                MetalCount = currentStar.proMetal.ToString() + "/h";
            }
        }
		ShowStarInfo = currentStar!=null;
	}

    /// <summary>
    /// Only a refresh of the star already selected matters. Assigning it to CurrentStar runs the
    /// lookup, the event and the text refresh again.
    /// </summary>
    void HandleFieldStarRefresh(FieldStar fstar) {
        if (currentStar != null && fstar != null && fstar.sid == currentStar.sid) {
            CurrentStar = fstar;
        }
    }

    /// <summary>
    /// A GC_FIELD_STAR_REFRESH packet starts with the star sid. The sample instance for that sid
    /// then reads the rest of the payload before it is passed to Player.refreshFieldStars. Other
    /// message ids are ignored.
    /// </summary>
    void HandleOnReciveData(short id, ByteBuffer data) {
        if (id == MessageID.GC_FIELD_STAR_REFRESH) {
            short sid = data.readShort();
            FieldStar star = SampleFactory.fieldStarSample.getInstance(sid) as FieldStar;
            star.bytesRead(data);
            Player.player.refreshFieldStars(star);
            refreshCurrentStarInfo();
        }
    }

    /// <summary>
    /// The checks run in this order: a star is selected, the battle fleet has at least one
    /// formation and one ship, the star has no running refresh event, and canAttack passes. Each
    /// failure shows a warning and stops. On success it sends the PvE request and switches the UI
    /// to the battle screen.
    /// </summary>
    public void battle() {
        if (CurrentStar == null) {
            return;
        }
        Fleet fleet = Player.player.getBattleFleet();
        Debug.Log("fleet.formations ?" + (fleet.formations == null) + ",Length?=" + (fleet.formations == null ? 0 : fleet.formations.Length) + ",getFleetsShipCount=" + fleet.getFleetsShipCount());
        if (fleet.formations==null|| fleet.formations.Length==0 || fleet.getFleetsShipCount() == 0) {
            UIManager.popWarning("BattleMode_noFleet");
            return;
        }
        if (CurrentStar.refreshEvent != null && !CurrentStar.refreshEvent.isOver()) {
            UIManager.popWarning("no_attack_field_star2");
            return;
        }
        if (CurrentStar.canAttack()) {
            BattleScene.pveRequest(CurrentStar.sid);
            DUIManager.switchTo(DUIManager.UiTag.None);
			UIManager.switchTo(UiTag.Battle);
        } else {
            UIManager.popWarning(Localization.Get("no_attack_field_star"));
        }
	}
	
}
