/*
 * Backs the ammo-factory screen. It mirrors the player's flagships, ammo types and produced ammo
 * into EZData properties and collections that the view binds to, and it sends produce, upgrade,
 * select and repair requests to the game server through GameTcpClient. The constructor subscribes
 * to Player change events, the client's player-loaded event and incoming network data, then fills
 * everything once. The sorted flagShipList and flagShipIndex together mark the ship currently
 * shown, and ship browsing, info, repair and upgrade all read that position. Server replies arrive
 * in OnReciveData, which updates Player state and re-runs the matching refresh methods.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TorleVan.Net;
using TorleVan.UI;
/// <summary>
/// Every bindable value below follows one pattern: a private EZData property or collection, exposed
/// both as the property object for binding and as a plain get/set wrapper. The static ones are
/// shared by all instances, which is why the static refreshAmmoInfo can fill them.
/// </summary>
public class AmmoFactory_Model : UIModel
{
    /// <summary>
    /// Signature of the static selectAmmoEvent; HandleSelectionChangeDelegate raises it with the
    /// sid of the newly selected ammo.
    /// </summary>
    public delegate void SelectAmmoEvent(short sid);
    /// <summary>
    /// Rebuilt from FlagshipBuilding.getAllStarShips by flagShipsChange and sorted with Array.Sort,
    /// so its order follows Ship's own comparison; refreshFlagship replaces entries in place by
    /// type.
    /// </summary>
    private Ship[] flagShipList;
    /// <summary>
    /// Position of the shown ship in flagShipList. PrevShip and NextShip wrap it around, and
    /// flagShipsChange moves it to the ship whose type is in use. If no type matches, it keeps its
    /// previous value.
    /// </summary>
    private int flagShipIndex;

    /// <summary>
    /// Assigned only in refreshStarShip, and only when the player owns a BLD_FLAGSHIP building.
    /// While it is null, ammosChange builds no buttons; ship browsing and Produce read its level
    /// and weaponAmount.
    /// </summary>
    private FlagshipBuilding factory;
	private static readonly EZData.Property<int> _privateAmmoLevelProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privateUseStarShipIconProperty = new EZData.Property<string>();
	private readonly EZData.Property<int> _privateShipDpsCountAddProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateArmorCountAddProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateShipSpeedAddProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateUpCostProperty = new EZData.Property<int>();
	private static readonly EZData.Property<int> _privateAmmoUpCostProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateShipDpsCountProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateArmorCountProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateShipSpeedProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privateDpsIconProperty = new EZData.Property<string>();
	private readonly EZData.Property<string> _privateArmorIconProperty = new EZData.Property<string>();
	private readonly EZData.Property<string> _privateFlagshipNameProperty = new EZData.Property<string>();
	private readonly EZData.Property<int> _privateFlagshipLevelProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateUnlockLevelProperty = new EZData.Property<int>();
	private readonly EZData.Collection<AmmoButton> _privatebuttons = new EZData.Collection<AmmoButton>(false);
	/// <summary>
	/// Static copy of Buildbuttons.SelectedIndex, written by selectAmmoButton; the cast to byte
	/// turns a selection of -1 into 255.
	/// </summary>
	public static byte AmmoListSelectedIndex;
	private readonly EZData.Collection<AmmoListButton> _privateBuildbuttons = new EZData.Collection<AmmoListButton>(false);
	private readonly EZData.Property<string> _privateTotalTimeProperty = new EZData.Property<string>();
	private readonly EZData.Property<bool> _privateInRepairProperty = new EZData.Property<bool>();
	private readonly EZData.Property<bool> _privateIsReadyProperty = new EZData.Property<bool>();
	private readonly EZData.Property<int> _privateRepairCostProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privateRepairTimeProperty = new EZData.Property<string>();
	private readonly EZData.Property<float> _privateRepairPercentProperty = new EZData.Property<float>();
	private readonly EZData.Property<int> _privateTotalRMBProperty = new EZData.Property<int>();
	private readonly EZData.Property<bool> _privateToggleProperty = new EZData.Property<bool>();
	private static readonly EZData.Property<int> _privateAmmoDmgProperty = new EZData.Property<int>();
	private static readonly EZData.Property<int> _privateAmmoDmgAddProperty = new EZData.Property<int>();
	private static readonly EZData.Property<string> _privateAmmoTimeProperty = new EZData.Property<string>();
	private static readonly EZData.Property<string> _privateAmmoNameProperty = new EZData.Property<string>();
	private static readonly EZData.Property<string> _privateAmmoInfoProperty = new EZData.Property<string>();
	private static readonly EZData.Property<string> _privateAmmoIconProperty = new EZData.Property<string>();
	private static readonly EZData.Property<bool> _privateShowAmmoInfoProperty = new EZData.Property<bool>();
	private readonly EZData.Property<bool> _privateShowFinishButtonProperty = new EZData.Property<bool>();
	private readonly EZData.Property<bool> _privateStarShipLockStateProperty = new EZData.Property<bool>();
	private AmmoFactory_View view;
	/// <summary>
	/// The ammo button whose Toggle is currently on. HandleSelectionChangeDelegate switches it off
	/// before switching on the new one, so at most one button shows as toggled.
	/// </summary>
	private AmmoButton lastSelect;
	public static SelectAmmoEvent selectAmmoEvent;
    /// <summary>
    /// Ammo position used while the info panel is open. PrevShip and NextShip move it, and
    /// ammosChange reselects it after rebuilding the buttons.
    /// </summary>
    private int ammoIndex = 0;
	/// <summary>
	/// Order matters here. factory is set only in refreshStarShip, so the first ammosChange call
	/// leaves buttons empty; the buttons fill on a later ammos change or on refreshAll.
	/// flagShipsChange must run before refreshStarShip, because refreshStarShip indexes
	/// flagShipList.
	/// </summary>
	public AmmoFactory_Model(AmmoFactory_View view) : base()
    {
        this.view = view;
		if (Player.player != null) {
			Player.player.ammosChange += new Player.AmmosChange (this.HandleAmmosChange);
			Player.player.ammoListChange += new Player.AmmoListChange (this.ammoListChange);
			Player.player.flagShipsChange += new Player.FlagShipsChange (this.HandleFlagShipsChange);
			this.ammosChange ();
			this.ammoListChange (Player.player.AmmoList);
			this.flagShipsChange ();
			this.refreshStarShip ();
			// Starts as true whenever any flagship type is in use (nonzero); refreshUseFlagship
			// then narrows it to whether the shown ship is the one in use.
			this.Toggle = (Player.player.UseFlagShipType != 0);
			Player.player.useFlagShipChange += new Player.UseFlagShipChange (this.refreshUseFlagship);
			this.refreshUseFlagship (Player.player.UseFlagShipType);
		}
		// Subscribed even when Player.player is still null, so a player that loads later fills the
		// screen through refreshAll.
		Client.playerLoadedEvent += new Client.PlayerLoaded(refreshAll);
        GameTcpClient.onReciveData += OnReciveData;
        // Picking an ammo type drives selection, info and production; picking a produced ammo only
        // records its index.
        buttons.OnSelectionChange += new EZData.SelectionChangeDelegate(this.HandleSelectionChangeDelegate);
        Buildbuttons.OnSelectionChange += new EZData.SelectionChangeDelegate(selectAmmoButton);
    }
	/// <summary>
	/// Swaps in newFlagShip for the entry with the same type. It does not re-sort the list or
	/// refresh the view. It does nothing if the list is null or no type matches. addTech calls it
	/// after a flagship upgrade.
	/// </summary>
	public void refreshFlagship(Ship newFlagShip)
	{
		if (flagShipList != null) {
			for (int i = 0; i < flagShipList.Length; i++) {
				if (flagShipList [i].type == newFlagShip.type) {
					flagShipList [i] = newFlagShip;
					return;
				}
			}
		}
	}
	/// <summary>
	/// Icon of the flagship in use; refreshUseFlagship sets it.
	/// </summary>
	public EZData.Property<string> UseStarShipIconProperty {
		get {
			return this._privateUseStarShipIconProperty;
		}
	}
	
	// Property
	public string UseStarShipIcon {
		get {
			return this.UseStarShipIconProperty.GetValue();
		}
		set {
			this.UseStarShipIconProperty.SetValue((string)value);
		}
	}
	
	// Static Property
	public static EZData.Property<int> AmmoLevelProperty {
		get {
			return _privateAmmoLevelProperty;
		}
	}
	public static int AmmoLevel {
		get {
			return AmmoLevelProperty.GetValue();
		}
		set {
			AmmoLevelProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> ShipDpsCountAddProperty {
		get {
			return this._privateShipDpsCountAddProperty;
		}
	}
	
	// Property
	public int ShipDpsCountAdd {
		get {
			return this.ShipDpsCountAddProperty.GetValue();
		}
		set {
			this.ShipDpsCountAddProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> ArmorCountAddProperty {
		get {
			return this._privateArmorCountAddProperty;
		}
	}
	
	// Property
	public int ArmorCountAdd {
		get {
			return this.ArmorCountAddProperty.GetValue();
		}
		set {
			this.ArmorCountAddProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> ShipSpeedAddProperty {
		get {
			return this._privateShipSpeedAddProperty;
		}
	}
	
	// Property
	public int ShipSpeedAdd {
		get {
			return this.ShipSpeedAddProperty.GetValue();
		}
		set {
			this.ShipSpeedAddProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> UpCostProperty {
		get {
			return this._privateUpCostProperty;
		}
	}
	
	// Property
	public int UpCost {
		get {
			return this.UpCostProperty.GetValue();
		}
		set {
			this.UpCostProperty.SetValue((int)value);
		}
	}
	
	// Static Property
	public static EZData.Property<int> AmmoUpCostProperty {
		get {
			return _privateAmmoUpCostProperty;
		}
	}
	public static int AmmoUpCost {
		get {
			return AmmoUpCostProperty.GetValue();
		}
		set {
			AmmoUpCostProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> ShipDpsCountProperty {
		get {
			return this._privateShipDpsCountProperty;
		}
	}
	
	// Property
	public int ShipDpsCount {
		get {
			return this.ShipDpsCountProperty.GetValue();
		}
		set {
			this.ShipDpsCountProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> ArmorCountProperty {
		get {
			return this._privateArmorCountProperty;
		}
	}
	
	// Property
	public int ArmorCount {
		get {
			return this.ArmorCountProperty.GetValue();
		}
		set {
			this.ArmorCountProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> ShipSpeedProperty {
		get {
			return this._privateShipSpeedProperty;
		}
	}
	
	// Property
	public int ShipSpeed {
		get {
			return this.ShipSpeedProperty.GetValue();
		}
		set {
			this.ShipSpeedProperty.SetValue((int)value);
		}
	}
	public EZData.Property<string> DpsIconProperty {
		get {
			return this._privateDpsIconProperty;
		}
	}
	
	// Property
	public string DpsIcon {
		get {
			return this.DpsIconProperty.GetValue();
		}
		set {
			this.DpsIconProperty.SetValue((string)value);
		}
	}
	public EZData.Property<string> ArmorIconProperty {
		get {
			return this._privateArmorIconProperty;
		}
	}
	
	// Property
	public string ArmorIcon {
		get {
			return this.ArmorIconProperty.GetValue();
		}
		set {
			this.ArmorIconProperty.SetValue((string)value);
		}
	}
	public EZData.Property<string> FlagshipNameProperty {
		get {
			return this._privateFlagshipNameProperty;
		}
	}
	
	// Property
	public string FlagshipName {
		get {
			return this.FlagshipNameProperty.GetValue();
		}
		set {
			this.FlagshipNameProperty.SetValue((string)value);
		}
	}
	public EZData.Property<int> FlagshipLevelProperty {
		get {
			return this._privateFlagshipLevelProperty;
		}
	}
	
	// Property
	public int FlagshipLevel {
		get {
			return this.FlagshipLevelProperty.GetValue();
		}
		set {
			this.FlagshipLevelProperty.SetValue((int)value);
		}
	}
	public EZData.Property<int> UnlockLevelProperty {
		get {
			return this._privateUnlockLevelProperty;
		}
	}
	
	// Property
	public int UnlockLevel {
		get {
			return this.UnlockLevelProperty.GetValue();
		}
		set {
			this.UnlockLevelProperty.SetValue((int)value);
		}
	}
	/// <summary>
	/// One button per ammo type from FlagshipBuilding.getAllAmmos, rebuilt by ammosChange; its
	/// selection drives HandleSelectionChangeDelegate.
	/// </summary>
	public EZData.Collection<AmmoButton> buttons {
		get {
			return this._privatebuttons;
		}
	}
	/// <summary>
	/// One button per entry in Player.player.AmmoList, meaning ammo already produced; rebuilt by
	/// ammoListChange and appended to by the production reply in OnReciveData.
	/// </summary>
	public EZData.Collection<AmmoListButton> Buildbuttons {
		get {
			return this._privateBuildbuttons;
		}
	}
	public EZData.Property<string> TotalTimeProperty {
		get {
			return this._privateTotalTimeProperty;
		}
	}
	
	// Property
	public string TotalTime {
		get {
			return this.TotalTimeProperty.GetValue();
		}
		set {
			this.TotalTimeProperty.SetValue((string)value);
		}
	}
	public EZData.Property<bool> InRepairProperty {
		get {
			return this._privateInRepairProperty;
		}
	}
	
	// Property
	public bool InRepair {
		get {
			return this.InRepairProperty.GetValue();
		}
		set {
			this.InRepairProperty.SetValue((bool)value);
		}
	}
	public EZData.Property<bool> IsReadyProperty {
		get {
			return this._privateIsReadyProperty;
		}
	}
	
	// Property
	public bool IsReady {
		get {
			return this.IsReadyProperty.GetValue();
		}
		set {
			this.IsReadyProperty.SetValue((bool)value);
		}
	}
	public EZData.Property<int> RepairCostProperty {
		get {
			return this._privateRepairCostProperty;
		}
	}
	
	// Property
	public int RepairCost {
		get {
			return this.RepairCostProperty.GetValue();
		}
		set {
			this.RepairCostProperty.SetValue((int)value);
		}
	}
	public EZData.Property<string> RepairTimeProperty {
		get {
			return this._privateRepairTimeProperty;
		}
	}
	
	// Property
	public string RepairTime {
		get {
			return this.RepairTimeProperty.GetValue();
		}
		set {
			this.RepairTimeProperty.SetValue((string)value);
		}
	}
	public EZData.Property<float> RepairPercentProperty {
		get {
			return this._privateRepairPercentProperty;
		}
	}
	
	// Property
	public float RepairPercent {
		get {
			return this.RepairPercentProperty.GetValue();
		}
		set {
			this.RepairPercentProperty.SetValue((float)value);
		}
	}
	public EZData.Property<int> TotalRMBProperty {
		get {
			return this._privateTotalRMBProperty;
		}
	}
	
	// Property
	public int TotalRMB {
		get {
			return this.TotalRMBProperty.GetValue();
		}
		set {
			this.TotalRMBProperty.SetValue((int)value);
		}
	}
	public EZData.Property<bool> ToggleProperty {
		get {
			return this._privateToggleProperty;
		}
	}
	
	// Property
	public bool Toggle {
		get {
			return this.ToggleProperty.GetValue();
		}
		set {
			this.ToggleProperty.SetValue((bool)value);
		}
	}
	
	// Static Property
	public static EZData.Property<int> AmmoDmgProperty {
		get {
			return _privateAmmoDmgProperty;
		}
	}
	public static int AmmoDmg {
		get {
			return AmmoDmgProperty.GetValue();
		}
		set {
			AmmoDmgProperty.SetValue((int)value);
		}
	}
	
	// Static Property
	public static EZData.Property<int> AmmoDmgAddProperty {
		get {
			return _privateAmmoDmgAddProperty;
		}
	}
	public static int AmmoDmgAdd {
		get {
			return AmmoDmgAddProperty.GetValue();
		}
		set {
			AmmoDmgAddProperty.SetValue((int)value);
		}
	}
	
	// Static Property
	public static EZData.Property<string> AmmoTimeProperty {
		get {
			return _privateAmmoTimeProperty;
		}
	}
	public static string AmmoTime {
		get {
			return AmmoTimeProperty.GetValue();
		}
		set {
			AmmoTimeProperty.SetValue((string)value);
		}
	}
	
	// Static Property
	public static EZData.Property<string> AmmoNameProperty {
		get {
			return _privateAmmoNameProperty;
		}
	}
	public static string AmmoName {
		get {
			return AmmoNameProperty.GetValue();
		}
		set {
			AmmoNameProperty.SetValue((string)value);
		}
	}
	
	// Static Property
	public static EZData.Property<string> AmmoInfoProperty {
		get {
			return _privateAmmoInfoProperty;
		}
	}
	public static string AmmoInfo {
		get {
			return AmmoInfoProperty.GetValue();
		}
		set {
			AmmoInfoProperty.SetValue((string)value);
		}
	}
	
	// Static Property
	public static EZData.Property<string> AmmoIconProperty {
		get {
			return _privateAmmoIconProperty;
		}
	}
	public static string AmmoIcon {
		get {
			return AmmoIconProperty.GetValue();
		}
		set {
			AmmoIconProperty.SetValue((string)value);
		}
	}
	
	// Static Property
	public static EZData.Property<bool> ShowAmmoInfoProperty {
		get {
			return _privateShowAmmoInfoProperty;
		}
	}
	public static bool ShowAmmoInfo {
		get {
			return ShowAmmoInfoProperty.GetValue();
		}
		set {
			ShowAmmoInfoProperty.SetValue((bool)value);
		}
	}
	public EZData.Property<bool> ShowFinishButtonProperty {
		get {
			return this._privateShowFinishButtonProperty;
		}
	}
	
	// Property
	public bool ShowFinishButton {
		get {
			return this.ShowFinishButtonProperty.GetValue();
		}
		set {
			this.ShowFinishButtonProperty.SetValue((bool)value);
		}
	}
	public EZData.Property<bool> StarShipLockStateProperty {
		get {
			return this._privateStarShipLockStateProperty;
		}
	}
	
	// Property
	public bool StarShipLockState {
		get {
			return this.StarShipLockStateProperty.GetValue();
		}
		set {
			this.StarShipLockStateProperty.SetValue((bool)value);
		}
	}
	/// <summary>
	/// Only records the selected index; nothing else in this class reacts to picking a produced
	/// ammo.
	/// </summary>
	void selectAmmoButton()
	
	{
		AmmoListSelectedIndex = (byte)Buildbuttons.SelectedIndex;
	}
	/// <summary>
	/// With the panel closed, selecting an ammo type produces it, and PrevShip/NextShip browse
	/// ships instead of ammo.
	/// </summary>
	public void CloseAmmoInfo()
	{
		ShowAmmoInfo = false;
	}
	/// <summary>
	/// This fills the static ammo-info panel. AmmoDmgAdd is the next level's weapon attack minus
	/// the current one, for example 120 - 100 = 20; with no tech or at max level (nextLevelSid 0)
	/// AmmoDmgAdd and AmmoUpCost are zero. The upgrade branch reads weapon.atk even when weapon was
	/// null above.
	/// </summary>
	public static void refreshAmmoInfo(Ammo ammo)
	{
		AmmoName = Localization.Get(ammo.name);
		AmmoLevel = ammo.level;
		AmmoIcon = ammo.buildIconPath;
		Weapon weapon = SampleFactory.weaponSample.get(ammo.weaponSid) as Weapon;
		if (weapon != null) {
			AmmoDmg = (int)weapon.atk;
		}
		else {
			UnityEngine.Debug.LogError("Ammo weapon sid erro=" + ammo.weaponSid);
		}
		// buildTime is turned into display text by Player.getRemainTime, the same helper the
		// repair countdown uses.
		AmmoTime = Player.getRemainTime(ammo.buildTime);
		AmmoInfo = Localization.Get(ammo.info);
		if (Player.player.AmmoTechs.ContainsKey(ammo.techType) && Player.player.AmmoTechs[ammo.techType].nextLevelSid != 0) {
			AmmoTech tech = Player.player.AmmoTechs[ammo.techType];
			if (tech.nextLevelSid != 0) {
				AmmoTech nextTech = SampleFactory.techSample.getInstance(tech.nextLevelSid) as AmmoTech;
				Ammo nextAmmo = SampleFactory.ammoSample.getInstance(nextTech.ammoSid) as Ammo;
				if (nextAmmo != null) {
					Weapon weapon1 = SampleFactory.weaponSample.get(nextAmmo.weaponSid) as Weapon;
					AmmoDmgAdd = (int)weapon1.atk - (int)weapon.atk;
				}
				else {
					UnityEngine.Debug.LogError("nextAmmo sid erro=" + nextTech.ammoSid);
				}
				// The upgrade cost comes from nextTech even when nextAmmo was not found; in that
				// case AmmoDmgAdd keeps whatever value it had before.
				AmmoUpCost = nextTech.levelUpMetal;
			}
		}
		else {
			AmmoDmgAdd = 0;
			AmmoUpCost = 0;
		}
	}
	/// <summary>
	/// The dictionary argument is ignored; flagShipsChange rebuilds the list from FlagshipBuilding
	/// instead.
	/// </summary>
	void HandleFlagShipsChange (System.Collections.Generic.Dictionary<byte, Ship> flagships)
	{
		this.flagShipsChange();
	}
	/// <summary>
	/// The argument is ignored here too; ammosChange rebuilds from FlagshipBuilding.getAllAmmos.
	/// </summary>
	void HandleAmmosChange (System.Collections.Generic.Dictionary<byte, Ammo> ammos)
	{
		this.ammosChange ();
	}
	/// <summary>
	/// Same refresh sequence as the constructor. Running it after a reload lets ammosChange see the
	/// factory assigned by the earlier refreshStarShip.
	/// </summary>
	public void refreshAll(Player player)
	{
		this.ammosChange ();
        this.ammoListChange(Player.player.AmmoList);
		this.flagShipsChange ();
		this.refreshStarShip ();
	}
	/// <summary>
	/// Reads ship.weapons[0], so the ship must carry at least one weapon. Speed is cast to int
	/// before it is scaled: ViewSpeed 1.5 gives 1 × 10 = 10.
	/// </summary>
	public void refreshFlagshipInfo(Ship ship)
	{
		Weapon weapon = ship.weapons [0];
		FlagshipName = Localization.Get (ship.name);
		FlagshipLevel = ship.level;

		DpsIcon = weapon.getWeaponIcon();
		ArmorIcon = ship.getArmorIcon();

		

		ShipDpsCount = ship.ViewDps;
		ArmorCount =(int) ship.ViewLife;
		ShipSpeed = (int)ship.ViewSpeed * 10;

		// The "Add" values are the difference between the next tech level's ship and this ship.
		// With no tech for this type, or with nextLevelSid 0 (the last level), all four are
		// zeroed.
		if (Player.player.FlagTechs.ContainsKey (ship.techType)) {
			FlagShipTech flagTech = Player.player.FlagTechs [ship.techType];
			if (flagTech != null && flagTech.nextLevelSid != 0) {
				FlagShipTech nextTech = SampleFactory.techSample.getInstance (flagTech.nextLevelSid) as FlagShipTech;
				Ship nextShip = SampleFactory.shipSample.getInstance (nextTech.shipSid) as Ship;
				
				ShipDpsCountAdd = nextShip.ViewDps - ship.ViewDps;
				ArmorCountAdd = (int)(nextShip.ViewLife - ship.ViewLife);
				// The difference is truncated before scaling: 2.3 - 1.5 = 0.8 gives 0 × 10 = 0.
				ShipSpeedAdd = (int)(nextShip.ViewSpeed - ship.ViewSpeed) * 10;
				UpCost = nextTech.levelUpMetal;
			} else {
				ArmorCountAdd = ShipDpsCountAdd = UpCost = ShipSpeedAdd = 0;
			}
		} else {
			ArmorCountAdd = ShipDpsCountAdd = UpCost = ShipSpeedAdd = 0;
		}
	}
	/// <summary>
	/// When the info panel is closed, selecting an ammo type sends a production request at once
	/// through Produce. When it is open, the selection only refreshes the static info panel.
	/// Produce returns early if nothing is selected.
	/// </summary>
	void HandleSelectionChangeDelegate ()
	{
		if (lastSelect != null) {
			lastSelect.Toggle = false;
		}
		lastSelect = buttons.SelectedItem;
		if (lastSelect != null) {
			lastSelect.Toggle = true;
			
			if (selectAmmoEvent != null) {
				selectAmmoEvent(lastSelect.ammo.sid);
			}
		}
		if (!ShowAmmoInfo) {
			Produce();
		}
		else if (lastSelect != null) {
			refreshAmmoInfo(lastSelect.ammo);
		}
	}
	/// <summary>
	/// Toggle is true only when the shown ship's type equals the type in use. A nonzero type shows
	/// the icon of the shown ship, and type 0 falls back to a fixed icon name. It returns early
	/// before flagShipList is built or when it is empty.
	/// </summary>
	void refreshUseFlagship (byte shiptype)
	{
		if (flagShipList == null || flagShipList.Length == 0) {
			return;
		}
		this.Toggle = (flagShipList [flagShipIndex].type == shiptype);
		if (shiptype != 0) {
			UseStarShipIcon = flagShipList[flagShipIndex].buildIconPath;
		}
		else {
			this.UseStarShipIcon = "Icon_flagship_01";
		}
		this.refreshStarshipIsReady ();
	}
	/// <summary>
	/// IsReady reflects the ship whose type is in use: true when it has no repair event or that
	/// event is over. Null entries are skipped, and if no ship matches, IsReady keeps its previous
	/// value.
	/// </summary>
	public void refreshStarshipIsReady()
	{
		if (flagShipList != null) {
			foreach (Ship ship  in flagShipList) {
				if(ship == null){
					continue;
				}
				if (ship.type == Player.player.UseFlagShipType) {
					this.IsReady = (ship.repairEvent == null || ship.repairEvent.isOver ());
				}
			}
		}
	}
	/// <summary>
	/// RepairCost is refreshed every second by the refreshUseFlagship coroutine, so this check uses
	/// that cost. The repair event is cleared locally before the request is sent. If the request
	/// fails, the reply branch that reads a warning, coins and the flagship list resets the ships
	/// from the server.
	/// </summary>
	public void FinishRepair()
	{
        if (Player.player.Coin < RepairCost)
        {
            UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
            return;
        }
		SoundKit.playSound ("button_finish");
		InRepair = false;
		flagShipList[flagShipIndex].repairEvent = null;
        ByteBuffer data = new ByteBuffer();
        // Payload is the module message id, a subcommand byte, then the shown ship's type.
        data.writeShort(MessageId.MODULE);//flagship
        data.writeByte_(23);
        data.writeByte_(flagShipList[flagShipIndex].type);
        GameTcpClient.Send(data);
	}
	/// <summary>
	/// Returns before touching anything when there is no player. UnlockLevel takes
	/// factory.weaponAmount, the same number Produce uses as the cap on produced ammo.
	/// </summary>
	public void refreshStarShip()
	{
		if (Player.player == null) {
			return;
		}
		if (Player.player.Buildings.ContainsKey(Building.BLD_FLAGSHIP)) {
			factory = (FlagshipBuilding)Player.player.Buildings[Building.BLD_FLAGSHIP];
			UnlockLevel = factory.weaponAmount;
		}

        refreshFlagshipInfo(flagShipList[flagShipIndex]);
	}
	/// <summary>
	/// Has two roles. With the info panel open, it steps the ammo selection back and stops at index
	/// 0 without wrapping. Otherwise it steps to the previous ship and wraps from 0 to Length - 1.
	/// </summary>
	public void PrevShip()
	{
		if (flagShipList == null) {
			return;
		}
		if (ShowAmmoInfo) {
			if (buttons.SelectedIndex > 0)
            {
                // Both SelectedIndex and SelectItem are set, and ammoIndex keeps the position so
                // ammosChange can restore it after a rebuild.
                ammoIndex = buttons.SelectedIndex = buttons.SelectedIndex - 1;
                buttons.SelectItem(ammoIndex);
                refreshAmmoInfo(buttons.SelectedItem.ammo);
			}
			return;
		}
		flagShipIndex --;
		if (flagShipIndex < 0) {
			flagShipIndex = flagShipList.Length -1;
		}
		// A ship counts as locked when its needLevel exceeds the factory's level; selectFlagship
		// then refuses it.
		StarShipLockState = flagShipList [flagShipIndex].needLevel > factory.level;
		Toggle = flagShipList [flagShipIndex].type == Player.player.UseFlagShipType;
		view.changeFlagShip(flagShipList [flagShipIndex]);
		refreshFlagshipInfo(flagShipList [flagShipIndex]);
	}
	
	/// <summary>
	/// Mirrors PrevShip. In ammo mode it stops at Count - 1. A selection of -1 is first set to 0
	/// and then incremented, so with 5 buttons it lands on index 1.
	/// </summary>
	public void NextShip()
	{
		if (flagShipList == null) {
			return;
		}
		if (ShowAmmoInfo) {
			if (buttons.SelectedIndex < buttons.Count-1)
            {
                if (buttons.SelectedIndex < 0) //跳到其他界面，回来的时候，数据被清成-1
                {
                    buttons.SelectedIndex = 0;
                }
                ammoIndex = buttons.SelectedIndex = buttons.SelectedIndex + 1;
                buttons.SelectItem(ammoIndex);
                refreshAmmoInfo(buttons.SelectedItem.ammo);
			}
			return;
		}
		// Wraps from the last ship back to 0.
		flagShipIndex ++;
		if (flagShipIndex >= flagShipList.Length) {
			flagShipIndex = 0;
		}
		StarShipLockState = flagShipList [flagShipIndex].needLevel > factory.level;
		Toggle = flagShipList [flagShipIndex].type == Player.player.UseFlagShipType;
		view.changeFlagShip(flagShipList [flagShipIndex]);
		refreshFlagshipInfo(flagShipList [flagShipIndex]);
	}
    /// <summary>
    /// Runs forever, ticking once per second. As a plain IEnumerator it does nothing until some
    /// MonoBehaviour passes it to StartCoroutine. InRepair is updated on every tick, but the time,
    /// percent and cost fields change only while the AmmoFactory tab is the current UI.
    /// </summary>
    public IEnumerator refreshUseFlagship()
    {
        while (true)
        {
            if (flagShipList != null && flagShipList.Length > 0)
            {
                Ship flagship = flagShipList[flagShipIndex];
                if (flagship != null)
                {
                    this.InRepair = flagship.repairEvent != null && !(flagship.repairEvent.isOver());
                    if (InRepair && UIManager.current.currentTag == UiTag.AmmoFactory)
                    {
                        RepairTime = Player.getRemainTime((int)flagship.repairEvent.remainTime);
                        RepairPercent = flagship.repairEvent.getPercent();
                        RepairCost = Player.getTimeCost (flagship.repairEvent.remainTime);
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
	/// <summary>
	/// Locked ships only raise a warning. For "AR" the level number comes before the localized
	/// text; other languages append it. Otherwise the player's in-use type is changed locally
	/// before the server is told.
	/// </summary>
	public void selectFlagship()
	{
		if (StarShipLockState) {
            if (Localization.language == "AR")
            {
                UIManager.popWarning(flagShipList[flagShipIndex].needLevel.ToString() + " " + Localization.Get("unlock_starship_level"));
            }
            else
            {
                UIManager.popWarning(Localization.Get("unlock_starship_level") + flagShipList[flagShipIndex].needLevel.ToString());
            }
			return;
		}
		Player.player.UseFlagShipType = flagShipList[flagShipIndex].type;
		Toggle = true;
        sendSelectFlagship(Player.player.UseFlagShipType);
	}
	/// <summary>
	/// Same message id Produce sends with subcommand 1; here the subcommand byte is followed by the
	/// chosen flagship type.
	/// </summary>
	void sendSelectFlagship(byte flagshipType)
	{
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3013);//flagship
        data.writeByte_(3);
        data.writeByte_(flagshipType);
        GameTcpClient.Send(data);
	}
	/// <summary>
	/// Copies the star ships into a new array, sorts it, then points flagShipIndex at the in-use
	/// type. Afterwards it updates the view, the ship info and IsReady in that order.
	/// </summary>
	void flagShipsChange()
	{
        List<Ship> starShips = FlagshipBuilding.getAllStarShips();
		flagShipList = new Ship[starShips.Count];
		int index = 0;
		foreach (Ship ship in starShips) {
			flagShipList[index] = ship;
			index ++;
		}
		Array.Sort(flagShipList);
		for(int i = 0; i < flagShipList.Length; i ++) {
			if (flagShipList[i].type == Player.player.UseFlagShipType) {
				flagShipIndex = i;
			}
		}
		view.changeFlagShip(flagShipList[flagShipIndex]);
		refreshFlagshipInfo(flagShipList[flagShipIndex]);
		refreshStarshipIsReady ();
	}
	/// <summary>
	/// Each button is locked when its ammo's needLevel exceeds the factory level, e.g. needLevel 5
	/// with factory level 3 gives IsLock true. The buttons are cleared and rebuilt, so with the
	/// panel open the selection is put back at ammoIndex.
	/// </summary>
	void ammosChange()
	{
        if (factory == null)
        {
            return;
        }
		_privatebuttons.Clear ();
		List<Ammo> ammoList = FlagshipBuilding.getAllAmmos();
		foreach (Ammo ammo in ammoList) {
			AmmoButton ammoButton = new AmmoButton(ammo);
			ammoButton.IsLock = ammo.needLevel > factory.level;
			_privatebuttons.Add(ammoButton);
		}
        if (ShowAmmoInfo)
        {
            buttons.SelectItem(ammoIndex);
            buttons.SelectedItem = buttons.GetItem(ammoIndex) as AmmoButton;
        }
	}
    /// <summary>
    /// Discards and recreates every produced-ammo button from the given list.
    /// </summary>
    void ammoListChange(List<Ammo> ammoList)
    {
        _privateBuildbuttons.Clear();
        foreach (Ammo ammoBase in ammoList)
        {
            AmmoListButton listButton = new AmmoListButton(ammoBase);
            _privateBuildbuttons.Add(listButton);
        }
    }
	/// <summary>
	/// Fills the info panel from the last selected ammo, or else from the first button. If there
	/// are no buttons it only rebuilds them, and the panel opens without new info in this call.
	/// </summary>
	public void showUpgradeAmmo()
	{
		if (lastSelect != null) {
			refreshAmmoInfo(lastSelect.ammo);
		}
		else if (buttons.Count > 0) {
			refreshAmmoInfo(buttons.GetItem(0).ammo);
		} else {
			ammosChange();
		}
		ShowAmmoInfo = true;
	}
	/// <summary>
	/// Upgrades the selected ammo type's tech. The reply carries a tech sid that addTech applies.
	/// </summary>
	public void UpgradeAmmo()
	{
        Debug.Log("UpgradeAmmo---->buttons.ammoIndex=" + ammoIndex);
        if (buttons.SelectedItem == null)
        {
            Debug.Log("--return--UpgradeAmmo---");
            return;
        }
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3008);
        data.writeByte_(2);
        data.writeByte_(buttons.SelectedItem.ammo.techType);
        GameTcpClient.Send(data);
	}
	/// <summary>
	/// Upgrades the tech of the shown ship; same message id as UpgradeAmmo, with a different
	/// subcommand byte.
	/// </summary>
	public void UpFlagShip()
	{
		UnityEngine.Debug.Log ("UpFlagShip ,flagShipIndex=" + flagShipIndex + ",type=" + flagShipList[flagShipIndex].techType);
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3008);
        data.writeByte_(3);
        data.writeByte_(flagShipList[flagShipIndex].techType);
        GameTcpClient.Send(data);
	}
	/// <summary>
	/// Checks run in this order: selection, lock, capacity, metal. With weaponAmount 4, an AmmoList
	/// count of 4 gives 5 &gt; 4 and a "full" warning, while a count of 3 passes. With Cost 500 and
	/// Metal 320, the coin-buy dialog is asked for the missing 180.
	/// </summary>
	public void Produce()
	{
		if (buttons.SelectedItem == null) {
			return;
		}
		if (buttons.SelectedItem.IsLock) {
            if (Localization.language == "AR")
            {
                UIManager.popWarning(buttons.SelectedItem.ammo.needLevel + " " + Localization.Get("unlock_ammo_level"));
            }
            else
            {
                UIManager.popWarning(Localization.Get("unlock_ammo_level") + buttons.SelectedItem.ammo.needLevel);
            }
			return;
		}
		byte ammoType = buttons.SelectedItem.ammoType;
        if (Player.player.AmmoList.Count + 1 > factory.weaponAmount)
        {
            UIManager.popWarning("flagship_ammo_full");
            return;
        }
        if (Player.player.Metal < buttons.SelectedItem.Cost)
        {
            StatusBar_Model.popCoinBuyRes(0, buttons.SelectedItem.Cost - Player.player.Metal);
            return;
        }
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3013);
        data.writeByte_(1);
        data.writeByte_(ammoType);
        GameTcpClient.Send(data);
	}
    /// <summary>
    /// Linear search by uid; returns null when no produced-ammo button matches.
    /// </summary>
    AmmoListButton findAmmoListButton(int uid)
    {
        foreach (AmmoListButton ammoButton in _privateBuildbuttons.Items)
        {
            if (ammoButton.uid == uid)
            {
                return ammoButton;
            }
        }
        return null;
    }
    /// <summary>
    /// Removes only the first button with this uid and does nothing if none matches.
    /// </summary>
    void removeAmmoButton(int uid)
    {
        for (int i = 0; i < _privateBuildbuttons.Count; i++)
        {
            if (_privateBuildbuttons.GetItem(i).uid == uid)
            {
                _privateBuildbuttons.Remove(i);
                return;
            }
        }
    }
    /// <summary>
    /// Receives every message from GameTcpClient and ignores ids not listed. Each branch must read
    /// fields in exactly the order the server wrote them; skipping a read shifts every field after
    /// it.
    /// </summary>
    public void OnReciveData(short id, ByteBuffer data)
    {
        if (id == 1056) // 创建子弹 ack
        {
            bool success = data.readBool();
            if (success)
            {
                byte ammoType = data.readByte_();
                // bytesRead then overwrites the clone's per-instance fields from the packet; the
                // player's metal follows the ammo data.
                Ammo ammo = Player.player.Ammos[ammoType].Clone() as Ammo;
                //创建时要经过子弹研发，所以这里的如果不引用Player.player.Ammos里面的ammo，就会造成伤害不对。
                ammo.bytesRead(data);
                Player.player.Metal = data.readInt();
                Player.player.AmmoList.Add(ammo);
                AmmoListButton listButton = new AmmoListButton(ammo);
                Buildbuttons.Add(listButton);
                // The round's production timer follows; when it ends the server is told (1058).
                new AmmoProduceEvent().bytesRead(data);
            }
            else
            {
                string message = data.readUTF(false);
                UIManager.popWarning(message);
            }
        }
        else if (id == 1057) // 移除子弹 ack
        {
            bool success = data.readBool();
            if (success)
            {
                Player.player.Metal = data.readInt();
                int uid = data.readInt();
                // Metal is read before the uid, matching the packet order.
                Player.player.decrAmmo(uid);
            }
            else
            {
                string message = data.readUTF(false);
                UIManager.popWarning(message);
                // On failure, the whole ammo list is replaced with the copy the server sends after
                // the message.
                Player.player.AmmoList = Player.player.bytesReadAmmoList(data);
            }
        }
        else if (id == 1058) // a round's production ended: its uid, or why not and the ammo list
        {
            if (data.readBool())
            {
                // The uid has to be consumed, but nothing else is done with it here.
                data.readInt();
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
                Player.player.AmmoList = Player.player.bytesReadAmmoList(data);
            }
        }
        else if (id == 1065)//飞船制造 ack
        {
            bool success = data.readBool();
            if (success)
            {
                Player.player.Coin = data.readInt();
            }
            else
            {
                string message = data.readUTF(false);
                UIManager.popWarning(message);
                Player.player.Coin = data.readInt();
                Player.player.FlagShips = Player.player.bytesReadFlagShip(data);
            }
            // IsReady is recomputed after both success and failure, since a failure replaces the
            // flagship data.
            refreshStarshipIsReady();
        }
        else if (id == 1079)///飞船修理 ack
        {
            bool success = data.readBool();
            if (!success)
            {
 				string message = data.readUTF(false);
                UIManager.popWarning(message);
                Player.player.Coin = data.readInt();
                Player.player.FlagShips = Player.player.bytesReadFlagShip(data);
            }
            // On success nothing is read past the flag; only IsReady is recomputed.
            refreshStarshipIsReady();
        }
        else if (id == 1064)//飞船升级技术 ack
        {
            bool success = data.readBool();
            if (success)
            {
                refreshStarshipIsReady();
            }
            else
            {
                string message = data.readUTF(false);
                UIManager.popWarning(message);
                Player.player.FlagShips = Player.player.bytesReadFlagShip(data);
            }
        }
        else if (id == 1080)
        {
            // A fresh ship instance from its sid is filled from the packet and stored under its
            // type. The change delegate is then raised by hand, so subscribers such as
            // HandleFlagShipsChange rebuild the sorted list.
            short flagShipSid = data.readShort();
            Ship flagShip = SampleFactory.shipSample.getInstance(flagShipSid) as Ship;
            if (flagShip != null)
            {
                flagShip.flagShipBytesRead(data);
                Player.player.FlagShips[flagShip.type] = flagShip;
                if (Player.player.flagShipsChange != null)
                {
                    Player.player.flagShipsChange(Player.player.FlagShips);
                }
                refreshStarshipIsReady();
            }
            else
            {
                UnityEngine.Debug.Log("read ship Erro Sid=" + flagShipSid);
            }
        }
        else if (id == 1222)//子弹升级技术 ack
        {
            bool success = data.readBool();
            if (success)
            {
                Player.player.Metal = data.readInt();
                byte ammoType = data.readByte_();
                short techSid = data.readShort();
                // addTech stores the new tech and ammo in Player first, so refreshAmmoInfo reads
                // the upgraded ammo and its next level.
                addTech(techSid);
                refreshAmmoInfo(Player.player.Ammos[ammoType]);
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == 1223)//飞船升级技术 ack
        {
            bool success = data.readBool();
            if (success)
            {
                Player.player.Metal = data.readInt();
                byte flagShipType = data.readByte_();
                short techSid = data.readShort();
                addTech(techSid);
                // The info panel is refreshed only when the upgraded ship is the one on screen.
                if (flagShipType == flagShipList[flagShipIndex].type)
                {
                    refreshFlagshipInfo(Player.player.FlagShips[flagShipType]);
                }
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
    }
    /// <summary>
    /// Replaces the ammo on the first button of the same ammoType and redraws that button; the
    /// other buttons are left alone.
    /// </summary>
    void refreshAmmo(Ammo ammo)
    {
        foreach (AmmoButton ammoButton in buttons.Items)
        {
            if (ammoButton.ammo.ammoType == ammo.ammoType)
            {
                ammoButton.ammo = ammo;
                ammoButton.refresh();
                return;
            }
        }
    }
    /// <summary>
    /// Dispatches on the tech's runtime type. An ammo tech replaces the player's tech and ammo for
    /// that type and updates its button. A flagship tech replaces the player's tech and ship and
    /// the matching flagShipList entry. Any other tech type is ignored.
    /// </summary>
    void addTech(short techSid)
    {
        Sample techBase = SampleFactory.techSample.getInstance(techSid);
        if (techBase is AmmoTech)
        {
            AmmoTech tech = (AmmoTech)techBase;
            UnityEngine.Debug.Log("add AmmoTechs.level=" + tech.level);
            Player.player.AmmoTechs[tech.type] = tech;
            Ammo ammoBase = SampleFactory.ammoSample.getInstance(tech.ammoSid) as Ammo;
            Player.player.Ammos[ammoBase.Type] = ammoBase;
            refreshAmmo(ammoBase);
        }
        else if (techBase is FlagShipTech)
        {
            FlagShipTech tech = (FlagShipTech)techBase;
            UnityEngine.Debug.Log("add flagTech.level=" + tech.level);
            Player.player.FlagTechs[tech.type] = tech;
            Ship shipBase = SampleFactory.shipSample.getInstance(tech.shipSid) as Ship;
            if (shipBase == null)
            {
                UnityEngine.Debug.LogError("flagship siderro flagTech.flagshipSid=" + tech.shipSid);
            }
            Player.player.FlagShips[shipBase.type] = shipBase;
            refreshFlagship(shipBase);
        }
    }
}
