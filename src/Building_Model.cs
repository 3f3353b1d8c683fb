/*
 * Drives the building screen: it keeps the selected building in static state shared with other
 * screens, turns player actions (upgrade, finish now, cancel, enter) into server messages, and
 * applies the server's replies in OnReciveData to the player's buildings, resources, colony
 * stations, fleets and ammunition. A building's buildLocation picks the route: 1 works on
 * Player.player.Buildings, and 2 works on the station of ColonizeShipBehaviour.current and adds
 * that station's uid to each message. UpNow is a small button state that Upgrade, refreshUpButton
 * and the replies move between 1, 2 and 3. CanUpgrade and MineCost are bound properties the view
 * reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Building_Model : TorleVan.UI.UIModel {

	public delegate void BuildStartEvent(Building newBld);
	/// <summary>
	/// Raised after a start reply (1013 or 1084) has stored the new building and made it current.
	/// </summary>
	public static BuildStartEvent buidStartEvent;

	public delegate void BuildOverEvent(Building newBld); 
	/// <summary>
	/// Invoked without a null check in the completion replies (1016, 1017, 1086, 1087), so it needs
	/// a subscriber before those replies arrive.
	/// </summary>
	public static BuildOverEvent buidOverEvent;

	public delegate void BuildCancelEvent(byte bldType, Building bld);
	/// <summary>
	/// Gets the building type and the building left after cancelling, or null when reply 1022
	/// carries sid 0 and the type was removed.
	/// </summary>
	public static BuildCancelEvent buildCancelEvent;

	public delegate void BuildSelectEvent(Building selectedBuilding);
	/// <summary>
	/// Fired by the CurrentBuilding setter, and only for non-null values.
	/// </summary>
	public static BuildSelectEvent buildSelectEvent;

	/// <summary>
	/// Static, so every Building_Model instance, the static send methods and other screens all see
	/// the same selection.
	/// </summary>
	private static Building currentBuilding;

	private Building_View view;

	/// <summary>
	/// Static bound properties, so one value is shared by every instance and by the static methods
	/// that change it.
	/// </summary>
	private readonly static EZData.Property<bool> _privateCanUpgradeProperty = new EZData.Property<bool>();
	private readonly static EZData.Property<int> _privateUpNowProperty = new EZData.Property<int>();
	
	
	/// <summary>
	/// UpNow starts at 1, and the closing refreshUpButton moves it to 3 when the already selected
	/// building has an upgrade running. Resource listeners are attached only if a player already
	/// exists.
	/// </summary>
	public Building_Model (Building_View view){
		this.view = view;
		Building_Model.UpNow = 1;
		TorleVan.Net.GameTcpClient.onReciveData += OnReciveData;
		if (Player.player != null) {
			Player.player.crystalChange += OnPlayResChange;
			Player.player.metalChange += OnPlayResChange;
		}
		refreshUpButton();
	}


	public static Building CurrentBuilding {
		get { return Building_Model.currentBuilding;}
		set { 
			Building_Model.currentBuilding = value; 
			// Order matters: listeners see the new building first, then UpNow and CanUpgrade are
			// recomputed. Setting null skips the event and leaves CanUpgrade unchanged, but
			// refreshUpButton still runs.
			if (Building_Model.currentBuilding != null && buildSelectEvent != null) {
				buildSelectEvent(Building_Model.currentBuilding);
			}
			Building_Model.refreshUpButton();
			if (Building_Model.currentBuilding != null) {
				// True while a next level exists or an upgrade is running. For example,
				// nextLevelSid 0 with no UpgradeEvent gives false.
				Building_Model.CanUpgrade = Building_Model.currentBuilding.nextLevelSid != 0 || Building_Model.currentBuilding.UpgradeEvent != null;
			}
		}
	}

	public static EZData.Property<bool> CanUpgradeProperty {
		get { return _privateCanUpgradeProperty; }
	}
	
	public static bool CanUpgrade {
		get { 
			return CanUpgradeProperty.GetValue(); 
		}
		set { 
			CanUpgradeProperty.SetValue(value); 
		}
	}

	public static EZData.Property<int> UpNowProperty {
		get { return _privateUpNowProperty; }
	}

	public static int UpNow {
		get { 
			return UpNowProperty.GetValue(); 
		}
		set { 
			UpNowProperty.SetValue(value); 
		}
	}

	/// <summary>
	/// Per instance, unlike UpNow and CanUpgrade; FinishNow compares the player's Coin against it.
	/// </summary>
	private readonly EZData.Property<int> _privateMineCostProperty = new EZData.Property<int> ();

	public EZData.Property<int> MineCostProperty {
		get { return _privateMineCostProperty; }
	}
	
	public int MineCost {
		get { 
			return MineCostProperty.GetValue(); 
		}
		set { 
			MineCostProperty.SetValue(value);
		}
	}

	/// <summary>
	/// Meant to run as a coroutine. Once a second it converts the remaining upgrade time into a
	/// coin cost through Player.getTimeCost. It shows 0 when nothing is running, and it keeps the
	/// last value while no building is selected.
	/// </summary>
	public IEnumerator refreshTimeCost ()
	{
		while (true) {
			if (Building_Model.currentBuilding != null) {
				if (Building_Model.currentBuilding.upgradeEvent != null) {
					MineCost = Player.getTimeCost (Building_Model.currentBuilding.upgradeEvent.remainTime);
				}else {
					MineCost = 0;
				}
			}
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Keeps UpNow consistent with the selected building. For example: 1 becomes 3 if an upgrade is
	/// running; 2 becomes 3 if one is running, otherwise 1; 3 becomes 1 once the event is gone. Any
	/// other value resets to 1. With no selection, 1 and 3 stay as they are.
	/// </summary>
	public static void refreshUpButton ()
	{
		switch (UpNow){
			case 1:
				if(Building_Model.CurrentBuilding != null && Building_Model.CurrentBuilding.UpgradeEvent != null){
					Building_Model.UpNow = 3;
				}
				break;
			case 2:
				if(Building_Model.CurrentBuilding != null && Building_Model.CurrentBuilding.UpgradeEvent != null){
					Building_Model.UpNow = 3;
				}else{
					Building_Model.UpNow = 1;
				}
				break;
			case 3:
				if(Building_Model.CurrentBuilding != null && Building_Model.CurrentBuilding.UpgradeEvent == null){
					Building_Model.UpNow = 1;
				}
				break;
			default :
				Building_Model.UpNow = 1;
				break;
		}
	}
	
	private void OnPlayResChange (int count)
	{
		// Ignores resource changes unless the building screen is open and the selected building
		// has a next level. In that case the level-up cost of the next-level sample is refreshed.
		if (TorleVan.UI.UIManager.current.currentTag != TorleVan.UI.UiTag.Building) {
			return;
		}
		if (CurrentBuilding == null) {
			return;
		}
		if (CurrentBuilding.nextLevelSid != 0){
			Building nextLevelBuilding = SampleFactory.buildingSample.get(CurrentBuilding.nextLevelSid) as Building;
			if (nextLevelBuilding != null){
				BuildingUpgreade_Model.refreshLevelUpCost (nextLevelBuilding);
			}
		}
	}
	
	private static void sendUpgrade (Building bld)
	{
		// Location 1 sends the building type alone. Location 2 sends the colony station uid before
		// the type. Any other location sends nothing.
		if (bld.buildLocation == 1) {
			TorleVan.Net.ByteBuffer bb = new TorleVan.Net.ByteBuffer ();
			bb.writeShort (3002);
			bb.writeByte_ (3); //升级建筑
			bb.writeByte_ (bld.type); //建筑类型
			TorleVan.Net.GameTcpClient.Send (bb);
		} else if (bld.buildLocation == 2) {
			TorleVan.Net.ByteBuffer bb = new TorleVan.Net.ByteBuffer ();
			bb.writeShort (3012);
			bb.writeByte_ (10);
			bb.writeInt (ColonizeShipBehaviour.current.colonizeStation.uid);
			bb.writeByte_ (Building_Model.CurrentBuilding.type); //建筑类型
			TorleVan.Net.GameTcpClient.Send (bb);
		}
	}
	
	public static void sendFinishNow (Building building)
	{
		// Both locations use message 3009; the sub-code byte and the extra station uid separate
		// home and colony requests.
		if (building.buildLocation == 1) {
			TorleVan.Net.ByteBuffer bb = new TorleVan.Net.ByteBuffer ();
			bb.writeShort (TorleVan.Net.MessageId.MODULE);
			bb.writeByte_ (4); //立即完成建造/升级
			bb.writeByte_ (building.type);
			TorleVan.Net.GameTcpClient.Send (bb);
		} else if (building.buildLocation == 2) {
			TorleVan.Net.ByteBuffer bb = new TorleVan.Net.ByteBuffer ();
			bb.writeShort (TorleVan.Net.MessageId.MODULE);
			bb.writeByte_ (26);
			bb.writeInt (ColonizeShipBehaviour.current.colonizeStation.uid);
			bb.writeByte_ (building.type);
			TorleVan.Net.GameTcpClient.Send (bb);
		}
	}

	public static void sendCancelUpgrade (Building bld)
	{
		// Mirrors sendFinishNow with the cancel sub-codes 9 and 25.
		if (bld.buildLocation == 1) {
			TorleVan.Net.ByteBuffer bb = new TorleVan.Net.ByteBuffer ();
			bb.writeShort (TorleVan.Net.MessageId.MODULE);
			bb.writeByte_ (9); //取消建筑
			bb.writeByte_ (bld.type); //目标建筑
			TorleVan.Net.GameTcpClient.Send (bb);
		}else if (bld.buildLocation == 2) {
			TorleVan.Net.ByteBuffer bb = new TorleVan.Net.ByteBuffer ();
			bb.writeShort (TorleVan.Net.MessageId.MODULE);
			bb.writeByte_ (25); //取消建筑
			bb.writeInt (ColonizeShipBehaviour.current.colonizeStation.uid);
			bb.writeByte_ (Building_Model.CurrentBuilding.type); //目标建筑
			TorleVan.Net.GameTcpClient.Send (bb);
		}
	}
	
	/// <summary>
	/// Dispatches every server message by id. Each branch reads its fields one after another from
	/// the same buffer, so the reads must stay in the exact order the server writes them. A missing
	/// or extra read shifts every later value.
	/// </summary>
	public void OnReciveData (short id, TorleVan.Net.ByteBuffer data)
	{
		if (id == 1013) {
			bool result = data.readBool ();
			if (result) {
				
				Player.player.sendSCV();
				
				Player.player.Metal = data.readInt ();
				Player.player.Crystal = data.readInt ();
				
				// The short is a sample id: getInstance creates a fresh Building of that sample,
				// and bytesRead fills its live state from the rest of the buffer.
				short bldSid = data.readShort ();
				Building building = SampleFactory.buildingSample.getInstance (bldSid) as Building;
				building.bytesRead (data);
				Building_Model.CurrentBuilding = building;
				// Replaces or adds by type, so the map holds one building per type.
				if (Player.player.Buildings.ContainsKey (Building_Model.currentBuilding.type)) {
					Player.player.Buildings [Building_Model.currentBuilding.type] = Building_Model.currentBuilding;
				}else {
					Player.player.Buildings.Add (Building_Model.currentBuilding.type, Building_Model.currentBuilding);
				}

				if (buidStartEvent != null) {
					buidStartEvent (Building_Model.CurrentBuilding);
				}
				refreshUpButton();
			} else {
				string info = data.readUTF (false);
				TorleVan.UI.UIManager.popWarning (info);
			}
		} else if (id == 1016) {
			// Home build completion. The finished building becomes current only when its type
			// matches the selection, so a build finishing in the background does not change what
			// is selected. UpNow 3 drops back to 1.
			bool result = data.readBool ();
			if (result) {

                Player.player.backSCV();

				short bldSid = data.readShort ();
				Building building = SampleFactory.buildingSample.getInstance (bldSid) as Building;
				building.bytesRead (data);
				if (Building_Model.CurrentBuilding != null && building.type == Building_Model.CurrentBuilding.type) {
					Building_Model.CurrentBuilding = building;
					if (Building_Model.UpNow == 3) {
						Building_Model.UpNow = 1;
					}
				}
				Player.player.Buildings[building.type] = building;
				buidOverEvent (building);

			} else {
				// On failure the server sends the full building list, and it replaces the local
				// map.
				Player.player.Buildings = Player.player.bytesReadBuildings (data);
			}
		} else if (id == 1022) {
			bool result = data.readBool ();
			if (result) {

                Player.player.backSCV();

				Player.player.Metal = data.readInt ();
				Player.player.Crystal = data.readInt ();

				byte type = data.readByte_ ();
				short bldSid = data.readShort ();
				// With sid 0 no building of this type remains: the entry is removed and listeners
				// get null. Otherwise the returned building becomes current and replaces the
				// entry.
				if (bldSid == 0) {
					Player.player.Buildings.Remove (type);
					if (buildCancelEvent != null) {
						buildCancelEvent (type, null);
					}
				} else {
					Building_Model.CurrentBuilding = SampleFactory.buildingSample.getInstance (bldSid) as Building;
					if (Building_Model.CurrentBuilding != null) {
						Building_Model.CurrentBuilding.bytesRead (data);
						Player.player.Buildings [Building_Model.CurrentBuilding.type] = Building_Model.CurrentBuilding;
						if (buildCancelEvent != null) {
							buildCancelEvent (type, Building_Model.CurrentBuilding);
						}
					}
				}
				
			}
		} else if (id == 1017) {
			// Finish-now reply for home buildings. It is handled like 1016, but it also updates
			// Coin, and when UIState is set it reopens the matching panel through Info.
			bool result = data.readBool ();
			if (result) {

                Player.player.backSCV();

				Player.player.Coin = data.readInt ();
				short bldSid = data.readShort ();
				Building building = SampleFactory.buildingSample.getInstance (bldSid) as Building;
				building.bytesRead (data);
				if (Building_Model.CurrentBuilding != null && building.type == Building_Model.CurrentBuilding.type) {
					Building_Model.CurrentBuilding = building;
					if (Building_Model.UpNow == 3) {
						Building_Model.UpNow = 1;
					}
				}
				Player.player.Buildings[building.type] = building;
				buidOverEvent (building);
				if (UIState){
					Info ();
				}
				
			} else {
				// On failure the fields come in this order: warning text, coin, then the full
				// building list.
				string info = data.readUTF (false);
				TorleVan.UI.UIManager.popWarning (info);
				Player.player.Coin = data.readInt ();
				Player.player.Buildings = Player.player.bytesReadBuildings (data);
			}
		} else if (id == 1083) {
			//外置建造站升级 错误
			string info = data.readUTF (false);
			// Failed colony upgrade: the warning text is followed by the full colony station list,
			// which replaces the local one.
			TorleVan.UI.UIManager.popWarning(info);
			Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
		} else if (id == 1084) {
			//外置建造站升级 请求
			bool result = data.readBool();
			// Colony counterpart of 1013. The station uid comes before the resources, and
			// replaceBuilding stores the building in that station instead of
			// Player.player.Buildings.
			if (result){

                Player.player.sendSCV();

				int uid = data.readInt();
				Player.player.Metal = data.readInt();
				Player.player.Crystal = data.readInt();
				short bldSid = data.readShort ();
				Building building = SampleFactory.buildingSample.getInstance (bldSid) as Building;
				building.bytesRead (data);
				Building_Model.CurrentBuilding = building;
				ColonizeStation colonizeStation = Player.player.getColonizeStationByUID(uid);
				colonizeStation.replaceBuilding(building);
				if (buidStartEvent != null) {
					buidStartEvent (Building_Model.CurrentBuilding);
				}
				refreshUpButton();
			} else {
				string info = data.readUTF (false);
				TorleVan.UI.UIManager.popWarning (info);
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		} else if (id == 1085) {
			//外置建造站升级 取消
			bool result = data.readBool ();
			if (result) {

                Player.player.backSCV();

				// In this reply the resources come before uid and sid, the reverse of 1084, where
				// uid comes first.
				Player.player.Metal = data.readInt ();
				Player.player.Crystal = data.readInt ();
				
				int uid = data.readInt();
				short bldSid = data.readShort();
				UnityEngine.Debug.Log("refine  uid=" + uid + ",bldSid=" + bldSid);
				ColonizeStation colonizeStation = Player.player.getColonizeStationByUID(uid);
				Building building = SampleFactory.buildingSample.getInstance (bldSid) as Building;
				// A null instance skips the update, but uid and sid have already been read.
				if (building != null) {
					building.bytesRead (data);
					Building_Model.CurrentBuilding = building;
					colonizeStation.buildings[building.type] = building;
					if (buildCancelEvent != null) {
						buildCancelEvent (building.type, building);
					}
				} 
			} else {
				// The failure branch still carries resources, then the station list.
				Player.player.Metal = data.readInt ();
				Player.player.Crystal = data.readInt ();
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		} else if (id == 1086) {
			// Colony build completion, read as RefineBuilding. As in 1016, the selection changes
			// only when the types match.
			bool result = data.readBool ();
			if (result) {

                Player.player.backSCV();

				int uid = data.readInt();
				short bldSid = data.readShort ();
				RefineBuilding building = SampleFactory.buildingSample.getInstance (bldSid) as RefineBuilding;
				building.bytesRead (data);
				if (Building_Model.CurrentBuilding != null && building.type == Building_Model.CurrentBuilding.type) {
					Building_Model.CurrentBuilding = building;
					if (Building_Model.UpNow == 3) {
						Building_Model.UpNow = 1;
					}
				}
				ColonizeStation colonizeStation = Player.player.getColonizeStationByUID(uid);
				colonizeStation.replaceBuilding(building);
				buidOverEvent (building);

			} else {
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		} else if (id == 1087) {

			// Colony finish-now reply: the uid comes first, then coin, then the building.
			bool result = data.readBool ();
			if (result) {

                Player.player.backSCV();

				int uid = data.readInt();
				Player.player.Coin = data.readInt ();
				short bldSid = data.readShort ();
				RefineBuilding building = SampleFactory.buildingSample.getInstance (bldSid) as RefineBuilding;
				building.bytesRead (data);
				if (Building_Model.CurrentBuilding != null && building.type == Building_Model.CurrentBuilding.type) {
					Building_Model.CurrentBuilding = building;
					if (Building_Model.UpNow == 3) {
						Building_Model.UpNow = 1;
					}
				}
				ColonizeStation colonizeStation = Player.player.getColonizeStationByUID(uid);
				colonizeStation.replaceBuilding(building);
				buidOverEvent (building);
				if (UIState){
					Info ();
				}
				
			} else {
				string info = data.readUTF (false);
				TorleVan.UI.UIManager.popWarning (info);
				Player.player.Coin = data.readInt ();
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		} else if (id == 1230) {
			//活动换肤 建造飞船皮肤变更
			Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			// The skin list follows the station list in the same buffer.
			Player.player.SkinOwned = Player.player.bytesReadSkinOwned(data);
		} else if (id == 1032) {
			// Adds one pipeline read from the buffer rather than replacing a list.
			ShipFactoryPipeline instance = new ShipFactoryPipeline();
			instance.bytesRead(data);
			Player.player.incrPipeline(instance);
		} else if (id == 1047) {
			Player.player.ShipTechs = Player.player.bytesReadShipTechs(data);
			Player.player.Ships = Player.player.bytesReadShips(data);
		} else if (id == 1048) {
			Player.player.Fleets = Player.player.bytesReadFleets(data);
		} else if (id == 1050) {
			// Applies these fleets to the station shown by ColonizeShipBehaviour.current, not to
			// one looked up by uid; with no colony ship shown there is none to apply them to.
			if (ColonizeShipBehaviour.current != null)
				ColonizeShipBehaviour.current.colonizeStation.bytesReadFleets(data);
		} else if (id == 1062) {
			// Six fields in fixed order; UseFlagShipType is a single byte between the flag ship
			// list and the flag techs.
			Player.player.AmmoTechs = Player.player.bytesReadAmmoTechs(data);
			Player.player.Ammos = Player.player.bytesReadAmmos (data);
			Player.player.AmmoList = Player.player.bytesReadAmmoList (data);
			Player.player.FlagShips = Player.player.bytesReadFlagShip(data);
			Player.player.UseFlagShipType = data.readByte_();
			Player.player.FlagTechs = Player.player.bytesReadFlagTechs(data);
		} else if (id == 1088) {
			Player.player.ScvCount = data.readByte_();
			Player.player.ScvMaxCount = data.readByte_();
		}
	}

	public void Info ()
	{
		// UpNow 2 opens the upgrade panel, and 1 and 3 open the info panel. So after Upgrade sends
		// a request and sets UpNow to 3, the info panel opens.
		if (Building_Model.UpNow == 2) {
			TDUIManager.switchTo (TDUIManager.UiTag.BuildingUpgrade);
		} else {
			TDUIManager.switchTo (TDUIManager.UiTag.BuildingInfo);
		}
	}
	
	public void FinishNow ()
	{
		// For example, with MineCost 30 and Coin 20 the store dialog opens and nothing is sent.
		if (Player.player.Coin < MineCost) {
			TorleVan.UI.UIManager.popDialog ("not_enough_ucoin", null, StatusBar_Model.toStore);
			return;
		}
		// The timer and UpgradeEvent are cleared locally before the request goes out. Reply 1017
		// or 1087 then supplies the finished building.
		TimeEventManager.removeTimeEvent(Building_Model.CurrentBuilding.UpgradeEvent);
		Building_Model.CurrentBuilding.UpgradeEvent = null;
		SoundKit.playSound ("button_finish");
		Building_Model.sendFinishNow (Building_Model.CurrentBuilding);
	}
	
	public void CancelUpgrade ()
	{
		// Cancelling only happens through DoCancel, after the player confirms the dialog.
		TorleVan.UI.UIManager.popDialog ("cancel_bld_warning", null, DoCancel);
	}

	private void DoCancel ()
	{
		// Colony buildings are looked up in the current colony station's map, home buildings in
		// the player's map.
		Dictionary<byte, Building> buildingMap = Player.player.Buildings;
		if (CurrentBuilding != null && CurrentBuilding.buildLocation == 2) {
			buildingMap = ColonizeShipBehaviour.current.colonizeStation.buildings;
		}
		TimeEventManager.removeTimeEvent(Building_Model.CurrentBuilding.UpgradeEvent);
		// isBorn marks a building still under construction. Such a building is dropped from the
		// map, another building of the same type is selected through findFirstBuilding, and the
		// screen returns to the home or colony view.
		if (CurrentBuilding != null && CurrentBuilding.UpgradeEvent.isBorn) {
			buildingMap.Remove(CurrentBuilding.type);
			Building_Model.CurrentBuilding = Building.findFirstBuilding(CurrentBuilding.type);
			if (CurrentBuilding.buildLocation == 1){
				TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
			} else if (CurrentBuilding.buildLocation == 2){
				TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.ColonizeShip);
			}
		}else {
			// For an upgrade, the copy stored in the map becomes current again, and UpNow 3
			// returns to 1.
			Building_Model.CurrentBuilding = buildingMap[Building_Model.CurrentBuilding.type];
			if (Building_Model.UpNow == 3) {
				Building_Model.UpNow = 1;
			}
		}
		// The cancel request carries the type of the building now current, after the reselection
		// above.
		if (Building_Model.CurrentBuilding != null) {
			Building_Model.CurrentBuilding.UpgradeEvent = null;
			Building_Model.sendCancelUpgrade (Building_Model.CurrentBuilding);
		}

	}
	
	/// <summary>
	/// Two presses make one upgrade. At UpNow 1 the upgrade panel opens and, if a next level
	/// exists, the cost is refreshed and UpNow becomes 2. At UpNow 2, once checkBuild passes, the
	/// request is sent and UpNow becomes 3. At UpNow 3 nothing happens.
	/// </summary>
	public void Upgrade ()
	{
		if (Building_Model.CurrentBuilding == null) {
			return;
		}

		if (Building_Model.CurrentBuilding.inWorking()){
			TorleVan.UI.UIManager.popWarning("building_in_working");
			return;
		}

		if (UpNow == 1) {
				TDUIManager.switchTo (TDUIManager.UiTag.BuildingUpgrade);
				if (Building_Model.CurrentBuilding.nextLevelSid != 0) {
					Building nextLevelBuilding = SampleFactory.buildingSample.get (Building_Model.CurrentBuilding.nextLevelSid) as Building;
					if (nextLevelBuilding != null) {
						BuildingUpgreade_Model.refreshLevelUpCost (nextLevelBuilding);
					}
					Building_Model.UpNow = 2;
				}
		} else if (UpNow == 2) {
			Building nextLevelBuilding = SampleFactory.buildingSample.get (Building_Model.CurrentBuilding.nextLevelSid) as Building;
			// A next-level sid with no sample resets the button to its first state.
			if (nextLevelBuilding == null){
				UpNow = 1;
				return;
			}
			if (nextLevelBuilding.checkBuild ()) {
				SoundKit.playSound ("button_bld_build");
				Building_Model.sendUpgrade (Building_Model.CurrentBuilding);
				Building_Model.UpNow = 3;
				Info ();
			}
		} 
	}
	
	public void Enter ()
	{
		if (Building_Model.CurrentBuilding.UpgradeEvent != null) {
			// A running event blocks entry for every type except PortalBuilding. A portal can be
			// entered during an upgrade, but not while it is still being built (isBorn).
			if (!Building_Model.CurrentBuilding.GetType ().Equals (typeof(PortalBuilding))) {
				TorleVan.UI.UIManager.popWarning ("building_in_upgrade");
				return;
			} else if (Building_Model.CurrentBuilding.UpgradeEvent.isBorn) {
				TorleVan.UI.UIManager.popWarning ("building_in_upgrade");
				return;
			}
		}
		
		// GetType().Equals matches the exact runtime class, so a subclass of these types opens no
		// screen.
		if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(CenterBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.CommandCenter);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(HangarBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.hangar);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(TechBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.Tech);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(PortalBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.Formation);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(RefineBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.RefineBuilding);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(FactoryBuilding))) {
			// The shipyard view has to know which factory to show before its screen is switched
			// in.
			view.shipyadView.switchShipyad(Building_Model.CurrentBuilding);
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.Shipyard);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(FlagshipBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.AmmoFactory);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(StoreBuilding))) {
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.Storage);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(AmmunitionBuilding))) {
			// Entering from a building turns setup mode off before the turret screen opens.
			TurretFactory_View.SetupMode = false;
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.TurretFactory);
		} else if (Building_Model.CurrentBuilding.GetType ().Equals (typeof(ColonizeStationBuilding))) {
			// Entering from the station building turns planet mode off before the ship editor
			// opens.
			ShipEdit_Model.PlanetMode = false;
			TorleVan.UI.UIManager.switchTo (TorleVan.UI.UiTag.ShipEdit);
		}
	}
}
