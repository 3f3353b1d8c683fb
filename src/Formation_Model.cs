/*
 * Backs the formation screen with data-bound properties that the view reads, and keeps them in
 * step with the player's ships, the formation now shown (FormationBehaviour.current) and the
 * server's replies. The constructor subscribes to incoming network data. When a player exists, it
 * also subscribes to ship change events, fills one list button per ship and starts listening for
 * list selection. Moving to another formation first calls Done to save the current one, then swaps
 * FormationBehaviour.current and the camera target, and recomputes the icon and population
 * figures. Add and buy requests send pending edits through SaveTo first, and OnReciveData applies
 * the server's answers back to the player and the formation objects.
 */
using UnityEngine;
using System.Collections.Generic;
using TorleVan.UI;


public class Formation_Model : UIModel
{
	/// <summary>
	/// Invoked from OnSelectionChange with the chosen ship type after a list pick; it stays null
	/// until something subscribes.
	/// </summary>
	public delegate void FormationChooseShip(byte shipType);
	public static FormationChooseShip formationChooseShip;

	/// <summary>
	/// Indexed by SelectIndex in leftFormation and rightFormation, so setFormations must run before
	/// navigating or calling getFormationBehaviour.
	/// </summary>
	FormationBehaviour[] allFormations;
	private EZData.Property<int>         _privateIndexLabelProperty  = new EZData.Property<int>();
	
	private EZData.Property<int> _privateFormationEnergyCostProperty = new EZData.Property<int>();
	
	private EZData.Property<bool> _privateShipSelectedProperty = new EZData.Property<bool>();
	
	private EZData.Property<bool> _privateNeedBuildShipProperty = new EZData.Property<bool>();
	
	private EZData.Property<int> _privateBuildShipCostProperty = new EZData.Property<int>();
	
	private EZData.Property<int> _privateCanAddShipCountProperty = new EZData.Property<int>();
	
	private EZData.Property<string> _privateFleetNameProperty = new EZData.Property<string>();

    /// <summary>
    /// Holds one button per ship type; refreshAllButtons rebuilds it, shipButtonRefresh updates it
    /// per ship, and its selection drives OnSelectionChange.
    /// </summary>
    private EZData.Collection<ShipListButton> _privatebuttons = new EZData.Collection<ShipListButton>(true);
	/// <summary>
	/// Zero-based position in allFormations; IndexLabel shows it one-based.
	/// </summary>
	private int selectIndex;
	private Formation_View view;
	/// <summary>
	/// Static so that the static selectShip can read the icon of the button whose Toggle is on;
	/// OnSelectionChange turns the old one off before replacing it.
	/// </summary>
	private static ShipListButton lastSelected;
	/// <summary>
	/// These static properties are shared by every instance of the model.
	/// </summary>
	private static readonly EZData.Property<bool> _privateShowSelectShipProperty   = new EZData.Property<bool>() ;
	private static readonly EZData.Property<string> _privateUseShipIconProperty   = new EZData.Property<string>() ;
	private static readonly EZData.Property<int> _privateSelectShipTypeProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privatePopNumInfoProperty     = new EZData.Property<string>() ;
	
	private readonly EZData.Property<int>    _privateNeedShipCountProperty  = new EZData.Property<int>() ;
	
	private readonly EZData.Property<int>    _privateShipInCountProperty = new EZData.Property<int>();
	
	private readonly EZData.Property<int> _privateLayerIndexProperty = new EZData.Property<int>();
	
	private readonly EZData.Property<bool> _privateIsHangarFullProperty=new EZData.Property<bool>();
	
	private readonly EZData.Property<bool> _privateInShipBuildingProperty=new EZData.Property<bool>();
	
	/// <summary>
	/// The network handler is attached even without a player; when Player.player is null, the ship
	/// events, the initial button list and the selection handler are all skipped.
	/// </summary>
	public Formation_Model(Formation_View view) {
		this.view = view;
		
		TorleVan.Net.GameTcpClient.onReciveData += OnReciveData;
		
		if (Player.player == null) {
			
			return;
		}
		Player.player.shipsChange += refreshAllButtons;
		Player.player.shipChange += shipButtonRefresh;
		
		init();
		
		formationButtons.OnSelectionChange += OnSelectionChange;
	}

	public void setFormations(FormationBehaviour[] allFormations)
	{
		this.allFormations = allFormations;
	}
	
	/// <summary>
	/// Linear search by bindBldType in which the first match wins; returns null when no formation
	/// is bound to that building type.
	/// </summary>
	public FormationBehaviour getFormationBehaviour(byte formationBldType)
	{
		foreach (FormationBehaviour formation in allFormations) {
			if (formation.bindBldType == formationBldType) {
				
				return formation;
			}
		}
		return null;
	}

	public int SelectIndex {
		get{
			return selectIndex;
		}
		set{
			// Keeps the label one-based: index 0 shows 1 and index 2 shows 3.
			selectIndex = value;
			IndexLabel = selectIndex + 1;
		}
	}
	
	public EZData.Property<int> IndexLabelProperty {
		get
		{
			return this._privateIndexLabelProperty;
		}
	}
	
	public int IndexLabel
	{
		get
		{
			return this.IndexLabelProperty.GetValue();
		}
		set
		{
			this.IndexLabelProperty.SetValue(value);
		}
	}
	
	public EZData.Property<int> FormationEnergyCostProperty {
		get
		{
			return this._privateFormationEnergyCostProperty;
		}
	}
	
	public int FormationEnergyCost
	{
		get
		{
			return this.FormationEnergyCostProperty.GetValue();
		}
		set
		{
			this.FormationEnergyCostProperty.SetValue(value);
		}
	}
	
	public EZData.Property<bool> ShipSelectedProperty {
		get
		{
			return this._privateShipSelectedProperty;
		}
	}
	
	public bool ShipSelected
	{
		get
		{
			return this.ShipSelectedProperty.GetValue();
		}
		set
		{
			this.ShipSelectedProperty.SetValue(value);
		}
	}
	
	public static EZData.Property<bool> ShowSelectShipProperty {
		get
		{
			return _privateShowSelectShipProperty;
		}
	}
	
	public static bool ShowSelectShip
	{
		get
		{
			return ShowSelectShipProperty.GetValue();
		}
		set
		{
			ShowSelectShipProperty.SetValue(value);
		}
	}
	
	public EZData.Property<bool> NeedBuildShipProperty {
		get
		{
			return this._privateNeedBuildShipProperty;
		}
	}
	
	public bool NeedBuildShip
	{
		get
		{
			return NeedBuildShipProperty.GetValue();
		}
		set
		{
			NeedBuildShipProperty.SetValue(value);
		}
	}
	
	public EZData.Property<int> BuildShipCostProperty {
		get
		{
			return _privateBuildShipCostProperty;
		}
	}
	
	public int BuildShipCost
	{
		get
		{
			return BuildShipCostProperty.GetValue();
		}
		set
		{
			BuildShipCostProperty.SetValue(value);
		}
	}

	
	public static EZData.Property<string> UseShipIconProperty {
		get
		{
			return _privateUseShipIconProperty;
		}
	}
	
	public static string UseShipIcon
	{
		get
		{
			return UseShipIconProperty.GetValue();
		}
		set
		{
			UseShipIconProperty.SetValue(value);
		}
	}
	
	public EZData.Property<int> CanAddShipCountProperty {
		get
		{
			return _privateCanAddShipCountProperty;
		}
	}
	
	public int CanAddShipCount
	{
		get
		{
			return CanAddShipCountProperty.GetValue();
		}
		set
		{
			CanAddShipCountProperty.SetValue(value);
		}
	}
	
	public EZData.Property<string> FleetNameProperty {
		get
		{
			return _privateFleetNameProperty;
		}
	}
	
	public string FleetName
	{
		get
		{
			return FleetNameProperty.GetValue();
		}
		set
		{
			FleetNameProperty.SetValue(value);
		}
	}

	public EZData.Collection<ShipListButton> formationButtons {
		get { return _privatebuttons; }
	}

	public static EZData.Property<int> SelectShipTypeProperty {
		get
		{
			return _privateSelectShipTypeProperty;
		}
	}
	
	public static int SelectShipType
	{
		get
		{
			return SelectShipTypeProperty.GetValue();
		}
		set
		{
			SelectShipTypeProperty.SetValue(value);
		}
	}
	
	
	
	
	
	public EZData.Property<string> PopNumInfoProperty {
		get
		{
			return _privatePopNumInfoProperty;
		}
	}
	
	
	public string PopNumInfo
	{
		get
		{
			return PopNumInfoProperty.GetValue();
		}
		set
		{
			PopNumInfoProperty.SetValue(value);
		}
	}
	
	
	
	public EZData.Property<int> NeedShipCountProperty  {
		get
		{
			return _privateNeedShipCountProperty ;
		}
	}
	
	
	public int NeedShipCount
	{
		get
		{
			return NeedShipCountProperty.GetValue();
		}
		set
		{
			NeedShipCountProperty.SetValue(value);
		}
	}
	
		
	public EZData.Property<int> ShipInCountProperty {
		get
		{
			return _privateShipInCountProperty;
		}
	}
	
	
	public int ShipInCount
	{
		get
		{
			return ShipInCountProperty.GetValue();
		}
		set
		{
			ShipInCountProperty.SetValue(value);
		}
	}
	
	
	public EZData.Property<int> LayerIndexProperty {
		get
		{
			return _privateLayerIndexProperty;
		}
	}
	
	
	public int LayerIndex
	{
		get
		{
			return LayerIndexProperty.GetValue();
		}
		set
		{
			LayerIndexProperty.SetValue(value);
			
			
			// Besides storing the value, the setter points the current formation's view at that
			// layer, so assigning LayerIndex to itself re-applies the layer.
			if (FormationBehaviour.current != null) {
				FormationBehaviour.current.lookAtSelectLeayer(value);
			}
			
		}
	}
	
	
	public EZData.Property<bool> IsHangarFullProperty {
		get
		{
			return _privateIsHangarFullProperty;
		}
	}
	
	
	public bool IsHangarFull
	{
		get
		{
			return IsHangarFullProperty.GetValue();
		}
		set
		{
			IsHangarFullProperty.SetValue(value);
		}
	}
	
	public EZData.Property<bool> InShipBuildingProperty {
		get
		{
			return _privateInShipBuildingProperty;
		}
	}
	
	
	public bool InShipBuilding
	{
		get
		{
			return InShipBuildingProperty.GetValue();
		}
		set
		{
			InShipBuildingProperty.SetValue(value);
		}
	}
	
	
	void init()
	{
		// Matches the default SelectIndex of 0.
		IndexLabel = 1;
		refreshAllButtons(Player.player.Ships);
		
	}
	
	
	/// <summary>
	/// Returns the first pipeline, in dictionary order, whose building level reaches
	/// shipNeedBldLevel and whose queue is shorter than MAX_BUILD_QUEUE; returns null when none
	/// qualifies.
	/// </summary>
	public ShipFactoryPipeline getFreeShipFactoryIndex(int shipNeedBldLevel)
	{
		
		foreach (KeyValuePair<byte, ShipFactoryPipeline> pair in Player.player.Pipelines)                                              {
			
			if (Player.player.Buildings[pair.Value.buildingType].Level >= shipNeedBldLevel
			    && pair.Value.buildbuttons.Count < ShipFactory_Model.MAX_BUILD_QUEUE){
				
				return pair.Value;
			}
			
			
		}
		return null;
	}
	
	/// <summary>
	/// Checks, in order: a ship type is chosen and more ships are needed, the ship exists, at least
	/// one ship fits in the hangar, there is enough metal for the capped count, and a pipeline is
	/// free. It then sends one build request. Example: cap 100, current 70, needPop 10 gives maxnum
	/// 3, so a NeedShipCount of 5 builds 3.
	/// </summary>
	public void ProduceNeedShips()
	{
		// Requires FormationBehaviour.current to be set.
		if (FormationBehaviour.current.formation.useShipType == 0 || NeedShipCount <= 0) {
			
			return;
		}
		
		
		Ship shipCanBuild = Player.player.Ships[FormationBehaviour.current.formation.useShipType];
		
		if (shipCanBuild == null) {
			if(Localization.language=="AR")
				UIManager.popWarning(Localization.Get("unlock_ship_level"));
			else
				UIManager.popWarning(Localization.Get("unlock_ship_level"));
			
			return;
		}
		
		int popCap = Player.player.getMaxShipCap();
		
		
		int popCurrent = Player.player.getCurrentShipCap();
		
		
		
		// Ensures maxnum below is at least 1.
		if (popCap - popCurrent < shipCanBuild.needPop) {
			UIManager.popWarning("not_enough_cap");
			return;
		}
		
		int productshipnumber= NeedShipCount;
		
		int maxnum = (popCap - popCurrent) / shipCanBuild.needPop;
		
		if (productshipnumber > maxnum) {
			
			productshipnumber = maxnum;
		}
		
		int needMetal = productshipnumber * shipCanBuild.needMetal;
		
		if (Player.player.Metal < needMetal) {
			
			// Passes only the shortfall: 200 metal against a need of 350 asks for 150.
			StatusBar_Model.popCoinBuyRes(0,needMetal - Player.player.Metal);
			return;
		}
		
		ShipFactoryPipeline pipeline = getFreeShipFactoryIndex(shipCanBuild.needLevel);
		
		if (pipeline == null) {
			
			UIManager.popWarning("Shipyard_all_pipeline_full");
			return;
		}
		
		InShipBuilding = true;
		
		// The count is cast to a byte, so it must be within 0 to 255 to go out unchanged.
		ShipFactory_Model.sendBuildShips(pipeline.index, FormationBehaviour.current.formation.useShipType, (byte) productshipnumber);
	}
	
	public void TapBackGroud()
	{
		if (ShowSelectShip) {
			
			hideSelectShipBox();
		}
	}
	
	/// <summary>
	/// Rewrites the icon and SelectShipType only when the stored icon path differs, so repeated
	/// calls for the same ship leave them alone; a ship type of 0 clears both. It always ends by
	/// recomputing the population figures.
	/// </summary>
	public void refreshFormationView()
	{
		if (FormationBehaviour.current != null) {
			if (FormationBehaviour.current.formation.useShipType != 0) {
				
				if (!Player.player.Ships[FormationBehaviour.current.formation.useShipType].buildIconPath.Equals(UseShipIcon)) {
					UseShipIcon = Player.player.Ships[FormationBehaviour.current.formation.useShipType].buildIconPath;
					
					SelectShipType = FormationBehaviour.current.formation.useShipType;
				}
				
			} else {
				SelectShipType = 0;
				
				UseShipIcon = string.Empty;
			}
			
			
		}
		
		
		
		
		refreshPopnumInfo();
	}
	
	public void ShowSelectShipBox()
	{
		
		ShowSelectShip = true;
	}
	
	public static void hideSelectShipBox()
	{
		
		ShowSelectShip = false;
	}
	
	/// <summary>
	/// Static, so it updates the shared selection, tells the current formation and the server, and
	/// then copies the icon from lastSelected. lastSelected must therefore be set first, as
	/// OnSelectionChange does.
	/// </summary>
	public static void selectShip(byte shipType)
	{
		SelectShipType = shipType;
		
		Debug.Log("SelectShipType="+SelectShipType);
		
		FormationBehaviour.current.selectedShip(shipType);
		
		sendSelectShip(shipType);
		
		UseShipIcon = lastSelected.ShipIcon;
		
		hideSelectShipBox();
	}
	
	/// <summary>
	/// Sends message 3003 with sub-byte 6, the bound building type and the ship type;
	/// AddShipToFormation sends the same shape with the formation's current ship type.
	/// </summary>
	static void sendSelectShip(byte shipType)
	{
		
		TorleVan.Net.ByteBuffer outData = new TorleVan.Net.ByteBuffer();
        outData.writeShort(3003);
		
		outData.writeByte_(6);
		
		
		outData.writeByte_((byte) FormationBehaviour.current.bindBldType);
		
		outData.writeByte_(shipType);
		
		TorleVan.Net.GameTcpClient.Send(outData);
	}
	
	public void AddShipToFormation()
	{
		// Edits not saved yet go first, so the server fills the layout on screen.
		SaveTo();
		TorleVan.Net.ByteBuffer outData = new TorleVan.Net.ByteBuffer();
        outData.writeShort(3003);
		
		outData.writeByte_(6);
		
		
		outData.writeByte_((byte) FormationBehaviour.current.bindBldType);
		outData.writeByte_(FormationBehaviour.current.formation.useShipType);
		TorleVan.Net.GameTcpClient.Send(outData);
	}
	
	/// <summary>
	/// Same message id with sub-byte 7 and only the building type, sent after the pending edits.
	/// </summary>
	public void BuyShipNow()
	{
		SaveTo();
		TorleVan.Net.ByteBuffer outData = new TorleVan.Net.ByteBuffer();
        outData.writeShort(3003);
		
		outData.writeByte_(7);
		
		
		outData.writeByte_((byte) FormationBehaviour.current.bindBldType);
		TorleVan.Net.GameTcpClient.Send(outData);
	}
	
	void clearPopnumInfo()
	{
		
	}
	
	/// <summary>
	/// True as soon as any pipeline reports this ship type in its queue.
	/// </summary>
	public bool isShipInBuild(byte shipType)
	{
		foreach (KeyValuePair<byte, ShipFactoryPipeline> pair in Player.player.Pipelines) {
			if (pair.Value.isInBuild(shipType)) {
				
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when there are no formations, and false at the first formation with a non-null
	/// formation that holds fewer units than its cap; formations with a null formation are skipped.
	/// The cap is popNum / needPop clamped to 0..27, and a ship type missing from Ships gives cap
	/// 0, which counts as full. Example: popNum 120 and needPop 5 give cap 24, so 20 units returns
	/// false.
	/// </summary>
	public static bool IsFleetFull()
	{
		if (FormationRoot.formations == null || FormationRoot.formations.Length <= 0) {
			
			return true;
		}
		FormationBehaviour formation=null;
		PortalBuilding building  = null;
		
		bool isfull = true;
		for (int i = 0; i < FormationRoot.formations.Length; i++) {
			if (FormationRoot.formations[i].formation == null) {
				continue;
			}
			formation = FormationRoot.formations[i];
			building = (PortalBuilding) Player.player.Buildings[(byte) formation.bindBldType];
			
			int maxcount = 0;
			
			if (Player.player.Ships.ContainsKey(formation.formation.useShipType)) {
				int needpop = Player.player.Ships[formation.formation.useShipType].needPop;
				
				maxcount = Mathf.Clamp(building.popNum / needpop, 0, 27);
			}
			
			
			
			isfull = maxcount <= 0 ? true : formation.formation.getUnitCount() >= maxcount;
			
			if (!isfull) {
				
				return isfull;
			}
		}
		return isfull;
	}
	
	/// <summary>
	/// Leaves every property unchanged when there is no player, no current formation, no formation
	/// data or no matching building.
	/// </summary>
	public void refreshPopnumInfo()
	{
		if (Player.player == null || FormationBehaviour.current == null || FormationBehaviour.current.formation == null) {
			
			return;
		}
		if (!Player.player.Buildings.ContainsKey((byte) FormationBehaviour.current.bindBldType)) {
			
			return;
		}
		
		
		ShipSelected = (FormationBehaviour.current.formation.useShipType != 0);
		
		// Reset so that it stays 0 unless the build branch below sets it.
		NeedShipCount = 0;
		
		
		int unitCount=FormationBehaviour.current.formation.getUnitCount();
		
		
		
		int needPopTotal =FormationBehaviour.current.formation.getTotalUnitsPop();
		
		PortalBuilding building = (PortalBuilding) Player.player.Buildings[(byte) FormationBehaviour.current.bindBldType];
		
		
		int needpop = 0;
		
		int maxUnitCount = 0;
		
		if (Player.player.Ships.ContainsKey(FormationBehaviour.current.formation.useShipType)) {
			
			needpop = Player.player.Ships[FormationBehaviour.current.formation.useShipType].needPop;
			
			// Uses the same cap rule as IsFleetFull: popNum / needPop, kept within 0..27.
			maxUnitCount=Mathf.Clamp(building.popNum / needpop, 0, 27);
		}
		
		int maxPopInFormation = building.popNum;
		
		
		// A cap of 0 also counts as needing ships.
		NeedBuildShip = maxUnitCount <= 0 ? true : unitCount < maxUnitCount;
		
		ShipInCount = unitCount;

		// Shows used versus available population, such as "45/120", wrapped in NGUI colour markup
		// when more ships are needed.
		PopNumInfo = needPopTotal + "/" + maxPopInFormation;
		
		if (NeedBuildShip) {
			PopNumInfo = "[BCBCBC]" + PopNumInfo + "[-]";
		}
		
		// Fifty per unit: 12 units cost 600.
		FormationEnergyCost = unitCount * 50;
		
		if (NeedBuildShip && Player.player.Ships.ContainsKey(FormationBehaviour.current.formation.useShipType)) {
			
			
			
			Ship shipCanBuild = Player.player.Ships[FormationBehaviour.current.formation.useShipType];
			
			int shipCountBuilded = shipCanBuild.Count;
			
			// Built ships limited to the open slots: cap 24, 20 units and 10 built give 4, and 0
			// built gives 0.
			CanAddShipCount = Mathf.Clamp(shipCountBuilded, 0, maxUnitCount - unitCount);
			
			
			// Only when no built ship can be added does it work out how many to build.
			if (CanAddShipCount == 0) {
				
				
				
				InShipBuilding = isShipInBuild(FormationBehaviour.current.formation.useShipType);
				
				
				int maxNeedCount= maxUnitCount - unitCount;
				
				
				// Free hangar population divided by one ship's population, rounded down.
				int shipCanBuildCountInHangar = (Player.player.getMaxShipCap() - Player.player.getCurrentShipCap()) / shipCanBuild.needPop;
				
				if (shipCanBuildCountInHangar == 0) {
					
					IsHangarFull = true;
				} else {
					
					IsHangarFull = false;
				}
				
				
				
				// The smaller of open slots and hangar room: need 4 and room 3 give 3. With no
				// room, NeedShipCount falls back to the full need, while the cost below is for 0
				// ships.
				int maxBuildCount = maxNeedCount < shipCanBuildCountInHangar
					? maxNeedCount
					: shipCanBuildCountInHangar;
				
				if (maxBuildCount > 0) {
					
					NeedShipCount = maxBuildCount;
				} else {
					NeedShipCount = maxNeedCount;
				}
				
				
				
				// Converts the total build time of maxBuildCount ships into a cost through
				// Player.getTimeCost.
				BuildShipCost = Player.getTimeCost(maxBuildCount * shipCanBuild.BuildTime);
			}
			
		}else {
			CanAddShipCount = 0;
			
		}
		
	}


	/// <summary>
	/// Adds a button for a ship type not yet listed, and otherwise updates only its count.
	/// </summary>
	void shipButtonRefresh(Ship ship)
	{
		ShipListButton btn = find(ship.type);
		
		if (btn == null) {
			
			ShipListButton formationbutton = new ShipListButton(ship);

			_privatebuttons.Add(formationbutton);
		} else {
			
			btn.shipCount = ship.Count;

		}
	}

	/// <summary>
	/// A null dictionary leaves the list as it is; otherwise the list is rebuilt in dictionary
	/// order with new button objects.
	/// </summary>
	public void refreshAllButtons(Dictionary<byte, Ship> ships)
	{
		if (ships == null) {
			return;
		}

		_privatebuttons.Clear();

		
		foreach (var pair in ships) {
			ShipListButton formationbutton = new ShipListButton(pair.Value);

			_privatebuttons.Add(formationbutton);
		}
		
		
	}

	/// <summary>
	/// Ignored unless the formation screen is the current UI and both a current formation and a
	/// selected item exist. It moves the toggle from the previous button to the new one, then calls
	/// selectShip and notifies formationChooseShip.
	/// </summary>
	private void OnSelectionChange()
	{
		if (UIManager.current.currentTag != UiTag.Formation) {
			return;
		}

		
		if (FormationBehaviour.current == null || formationButtons.SelectedItem == null)
			return;


		if (lastSelected != null)
		{
			lastSelected.Toggle = false;
		}

		lastSelected = formationButtons.SelectedItem;

		lastSelected.Toggle = true;


		SelectShipType = formationButtons.SelectedItem.ShipType;
		
		selectShip((byte) SelectShipType);
		
		if (formationChooseShip != null) {
			formationChooseShip((byte) SelectShipType);
		}
	}
	
	/// <summary>
	/// Returns the first non-null button with that ship type, or null.
	/// </summary>
	public ShipListButton find(int shipType)
	{
		
		foreach(ShipListButton fleetbutton in formationButtons.Items)
		{
			if (fleetbutton == null) {
				continue;
			}
			if (shipType == fleetbutton.ShipType) {
				return fleetbutton;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Does nothing at index 0, and refuses a neighbour with a null formation before changing
	/// anything. Done saves the formation being left before current is swapped, and the camera lock
	/// is released while the orbit target moves.
	/// </summary>
	public void leftFormation()
	{
		if (SelectIndex - 1 < 0) {
			
			return;
		}
		if (allFormations[SelectIndex - 1].formation == null) {
			UIManager.popWarning("unlock_this_formation");
			return;
		}
		Done();
		
		
		
		SoundKit.playSound(FormationBehaviour.current.transform.position, "switch_p");
		
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		
		SelectIndex--;
		
		TBOrbit.mainOrbit.Target = allFormations[SelectIndex].transform;
		
		FormationBehaviour.current = allFormations[SelectIndex];
		
		if (FormationBehaviour.current.formation != null) {
			SelectShipType = FormationBehaviour.current.formation.useShipType;
		} else {
			SelectShipType = 0;
		}
		
		
		
		FleetName = FormationBehaviour.current.getForamtionName();
		
		if (string.IsNullOrEmpty(FleetName)) {
			// Falls back to a numbered name using the one-based index, so index 2 ends in ":3".
			FleetName = Localization.Get("BattleGroup") + ":" + (SelectIndex + 1);
		}
		
		
		// Re-runs the LayerIndex setter so the newly current formation is shown at the same layer.
		LayerIndex = LayerIndex;
		
		
		
		
		refreshFormationView();
		
		refreshPopnumInfo();

		TBOrbit.mainOrbit.IsLockCamera = true;
	}
	
	/// <summary>
	/// Mirror of leftFormation; it stops at the last index.
	/// </summary>
	public void rightFormation()
	{
		if (SelectIndex + 1 >= allFormations.Length) {
			
			return;
		}
		
		if (allFormations[SelectIndex + 1].formation == null) {
			UIManager.popWarning("unlock_this_formation");
			return;
		}

		Done();
		
		SoundKit.playSound(FormationBehaviour.current.transform.position, "switch_n");
		
		TBOrbit.mainOrbit.IsLockCamera = false;
		
		
		SelectIndex++;
		
		TBOrbit.mainOrbit.Target = allFormations[SelectIndex].transform;
		
		FormationBehaviour.current = allFormations[SelectIndex];
		
		
		
		if (FormationBehaviour.current.formation != null) {
			SelectShipType = FormationBehaviour.current.formation.useShipType;
		} else {
			SelectShipType = 0;
		}
		
		FleetName = FormationBehaviour.current.getForamtionName();
		
		if (string.IsNullOrEmpty(FleetName)) {
			FleetName = Localization.Get("BattleGroup") + ":" + (SelectIndex + 1);
		}
		
		
		LayerIndex = LayerIndex;
		
		
		refreshFormationView();
		
		refreshPopnumInfo();

		TBOrbit.mainOrbit.IsLockCamera = true;
	}
	
	public void clearAll()
	{
		
		// Changes only the local formation; the server sees it on the next SaveTo or Done.
		FormationBehaviour.current.clearAll();
		refreshPopnumInfo();
	}
	
	/// <summary>
	/// FORMATION_DONE_REQ: the current formation's layout and name, as Formation.bytesWrite writes
	/// them; the server answers 1006.
	/// </summary>
	public void SaveTo()
	{
		if (FormationBehaviour.current == null || FormationBehaviour.current.formation == null) {
			return;
		}
		TorleVan.Net.ByteBuffer outData = new TorleVan.Net.ByteBuffer();
		outData.writeShort(3003);
		outData.writeByte_(2);
		FormationBehaviour.current.formation.bytesWrite(outData);
		TorleVan.Net.GameTcpClient.Send(outData);
	}
	
	public void removeUnit()
	{
		FormationBehaviour.current.removeSelected();
		refreshPopnumInfo();
	}
	
	//layer
	public void downLayer()
	{
		
		// Cycles 2, 1, 0 and back to 2, and each step refocuses the view through the setter.
		if (LayerIndex <= 0)
		{
			LayerIndex = 2;
		}
		else
		{
			LayerIndex--;
		}
	}
	
	/// <summary>
	/// Receives every incoming message and acts only on four ids. For 1006 and 1038, a true leading
	/// bool ends handling; otherwise a message text and the player data follow, and the current
	/// formation is refreshed.
	/// </summary>
	public void OnReciveData(short id, TorleVan.Net.ByteBuffer data)
	{
        if (id == 1006)
        {
            bool flag = data.readBool();
            if (flag)
            {
                return;
            }

            string msg = data.readUTF(false);
            Player.player.bytesRead(data);
            FormationBehaviour.current.refresh();

            refreshFormationView();
            UIManager.popWarning(msg);
        }
        else if (id == 1143)
        {
            // The read order must match the server: formation id, formation data, then two ship
            // entries whose short count follows only when the type byte is non-zero. The matching
            // FormationBehaviour then rebuilds its fleet; a false bool carries only a warning
            // text.
            if (data.readBool())
            {
                Formation changedFormation = Player.player.getFormation(data.readByte_());

                changedFormation.bytesRead(data);

                byte removeShipType = data.readByte_();
                if (removeShipType != 0)
                {
                    Player.player.setShip(removeShipType, data.readShort());
                }
                byte changedShipType = data.readByte_();

                if (changedShipType != 0)
                {
                    Player.player.setShip(changedShipType, data.readShort());

                    SoundKit.playSound(FormationBehaviour.current.transform.position, "switch_stargate");
                }

                FormationBehaviour fmt = getFormationBehaviour(changedFormation.bindBldType);

                fmt.initFleet(changedFormation);

                SoundKit.playSound(fmt.transform.position, "switch_stargate");

                refreshFormationView();
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }

        }
        else if (id == 1144)
        {
            if (data.readBool())
            {
                // Metal and coin come before the formation id in this message.
                Player.player.Metal = data.readInt();
                Player.player.Coin = data.readInt();

                Formation changedFormation = Player.player.getFormation(data.readByte_());

                changedFormation.bytesRead(data);

                FormationBehaviour fmt = getFormationBehaviour(changedFormation.bindBldType);

                fmt.initFleet(changedFormation);

                refreshFormationView();
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }

        }
        else if (id == 1038)
        {
            bool flag = data.readBool();
            if (flag)
            {
                return;
            }

            string msg = data.readUTF(false);
            Player.player.bytesRead(data);
            FormationBehaviour.current.refresh();

            UIManager.popWarning(msg);
        }

	}

	/// <summary>
	/// Compares a freshly computed code of the layout with the one stored on the behaviour.
	/// </summary>
	public bool checkFormationChanged()
	{
		return FormationBehaviour.current.getFormationUnicode()!=FormationBehaviour.current.formationUnicode;
	}
	
	/// <summary>
	/// Name is saved before done() so the finished formation carries the edited fleet name, and the
	/// edits go to the server.
	/// </summary>
	public void Done()
	{
		if (FormationBehaviour.current == null) {
			return ;
		}
		FormationBehaviour.current.saveFormationName(FleetName);
		SaveTo();
		
		// Runs after the save request has been sent.
		FormationBehaviour.current.done();
	}

}
