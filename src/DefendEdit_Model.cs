/*
 * Backs the defence-formation editing screen: it keeps a shared list of unit buttons (buildings
 * sitting at a zero position, and ships with a positive count) that the view binds to, tracks the
 * current edit mode and its tip text, and shows used population against the station's capacity.
 * initButtons rebuilds the list, and shipsChange and incrShipCount patch it; selecting a button
 * switches to add mode and raises defendUnitSelected. Mode, tips, the button list and the
 * selection are static, so every instance shares them, and each new instance unhooks the previous
 * instance's handlers before subscribing its own. Scene actions go through
 * ColonizeShipBehaviour.current, which must be set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorleVan.UI;
using EZData;
using TorleVan.Net;

public class DefendEdit_Model : UIModel {

	/// <summary>
	/// Values stored in EditModeIndex; setting one of these also picks the matching tip text.
	/// </summary>
	public const int IDLE_MODE = 0;
	
	public const int ADD_MODE  = 1;
	
	public const int EDIT_MODE = 2;
	
	public const int MOVE_MODE = 3;

	private DefendEdit_View view;

	/// <summary>
	/// Per-instance flag; the view copies DefendEdit_View.inBuildMode into it on each show.
	/// </summary>
	private readonly Property<bool> _privateBuildModeProperty = new Property<bool>();
	
	//当前选中的编队按钮
	public static DefendUnitButton lastSelected;
	
	private static readonly Property<bool> _privateCanDelProperty = new Property<bool>();
	private static readonly Property<int> _privateEditModeIndexProperty = new Property<int>();
	
	private readonly Property<string> _privatePopNumInfoProperty = new Property<string> ();

	private static readonly Property<string> _privateTipsProperty = new Property<string>();

	/// <summary>
	/// Static, so DefendUnitButton.Decr and OnSelectionChange work on the same list the bound UI
	/// shows.
	/// </summary>
	private static readonly Collection<DefendUnitButton> _privatebuttons = new Collection<DefendUnitButton>(false);

	public delegate void DefendUnitSelected(DefendUnitButton unitButton);

	public static DefendUnitSelected defendUnitSelected   = null;

	/// <summary>
	/// Layer counter kept between 0 and 2; Layer and resetLayer keep it in step with the layer
	/// switched on the scene.
	/// </summary>
	int currentLayer = 0;

	/// <summary>
	/// The most recently built model, kept so the next constructor can unsubscribe its handlers and
	/// events do not also reach stale models.
	/// </summary>
	private static DefendEdit_Model instance;

	public DefendEdit_Model(DefendEdit_View view)
	{
		// With no player there is nothing to subscribe to, so the model is left without a view or
		// handlers.
		if(Player.player == null) { return; }
		this.view = view;
		
		// Starts outside build mode and in idle mode, which also sets the first tip.
		BuildMode = false;
		EditModeIndex = IDLE_MODE;
		// The previous model's handlers are removed before this model subscribes its own.
		if(instance != null)
		{
			GameTcpClient.onReciveData -= new GameTcpClient.OnReciveData(instance.OnReciveData);
			DefendEditBehaviour.popnumChange -= instance.refreshDefendPopnum;
			shipButtons.OnSelectionChange -= instance.OnSelectionChange;
			Player.player.colonizeStationListChange -= instance.colonizeStationListChange;
			Player.player.shipsChange -= instance.shipsChange;
		}
		instance = this;
		GameTcpClient.onReciveData += new GameTcpClient.OnReciveData(OnReciveData);
		
		DefendEditBehaviour.popnumChange += refreshDefendPopnum;
		shipButtons.OnSelectionChange += OnSelectionChange;
		Player.player.colonizeStationListChange += colonizeStationListChange;
		Player.player.shipsChange += shipsChange;
	}

	public static Property<bool> CanDelProperty
	{
		get { return _privateCanDelProperty; }
	}
	
	public static bool CanDel
	{
		get { return CanDelProperty.GetValue(); }
		set { CanDelProperty.SetValue(value); }
	}
	
	public static Property<int> EditModeIndexProperty
	{
		get { return _privateEditModeIndexProperty; }
	}
	
	public static int EditModeIndex
	{
		get { return EditModeIndexProperty.GetValue(); }
		// A value other than the four mode constants is stored but leaves the previous tip text in
		// place.
		set
		{ 
			EditModeIndexProperty.SetValue(value);
			
			if (value == IDLE_MODE) 
			{
				Tips = Localization.Get("DefendEdit_tip1");
			} 
			else if(value == ADD_MODE) 
			{
				Tips = Localization.Get("DefendEdit_tip2");
			} 
			else if(value == EDIT_MODE) 
			{
				Tips = Localization.Get("DefendEdit_tip3");
			} 
			else if(value == MOVE_MODE) 
			{
				Tips = Localization.Get("DefendEdit_tip4");
			}
		}
	}
	
	public static Property<string> TipsProperty
	{
		get { return _privateTipsProperty; }
	}

	public static string Tips
	{
		get { return TipsProperty.GetValue(); }
		set { TipsProperty.SetValue(value); }
	}

	public Property<bool> BuildModeProperty
	{
		get { return _privateBuildModeProperty; }
	}

	public bool BuildMode
	{
		get { return BuildModeProperty.GetValue(); }
		set { BuildModeProperty.SetValue(value); }
	}
	
	public static Collection<DefendUnitButton> shipButtons
	{
		get { return _privatebuttons; }
	}
	
	public Property<string> PopNumInfoProperty
	{
		get { return _privatePopNumInfoProperty; }
	}

	public string PopNumInfo 
	{
		get { return PopNumInfoProperty.GetValue(); }
		set { PopNumInfoProperty.SetValue(value); }
	}

	public override void show ()
	{
		// When mission 101 is in the player's missions, the first button is preselected; this
		// expects the list to hold at least one button.
		if(Player.player.Missions.ContainsKey(101))
		{
			shipButtons.SelectItem(0);
			shipButtons.SelectedItem = shipButtons.GetItem(0);
		}
		base.show ();
	}
	
	/// <summary>
	/// The view calls this from back only after checkValid has passed.
	/// </summary>
	public static void EditEnd()
	{
		ColonizeShipBehaviour.current.defendEdit.EditEnd();
	}

	private void shipsChange(Dictionary<byte, Ship> ships)
	{
		foreach (KeyValuePair<byte, Ship> kvp in ships) 
		{
			shipChange (kvp.Value);
		}
	}

	/// <summary>
	/// Buttons are matched by ship type. An existing button takes the new count and is removed once
	/// it reaches zero or below, clearing the selection if it pointed there; a ship with no button
	/// gets one only if its count is positive. E.g. a type going from 3 to 0 loses its button, and
	/// one going from 0 to 2 gains one.
	/// </summary>
	private void shipChange(Ship ship)
	{
		if (ship != null) 
		{
			DefendUnitButton button = getShipButton (ship);
			if(button != null)
			{
				button.init(ship);
				//移除战船队列
				if(button.Count <= 0)
				{
					_privatebuttons.Remove(button);
					if(lastSelected == button)
					{
						lastSelected = null;
					}
				}
			}
			else if(ship.Count > 0)
			{
				DefendUnitButton button1 = new DefendUnitButton();
				button1.init(ship);
				_privatebuttons.Add(button1);
			}
		}
	}

	/// <summary>
	/// 拖拽船只之后更新
	/// </summary>
	/// <param name="ship">Ship.</param>
	public void incrShipCount(Ship ship)
	{
		// init copies ship.Count into a new button, so the following line overrides it to 1 for
		// the single ship dragged back.
		DefendUnitButton button = getShipButton (ship);
		if(button != null)
		{
			button.Count ++;
		}
		else
		{
			DefendUnitButton button1 = new DefendUnitButton();
			button1.init(ship);
			button1.Count = 1;
			_privatebuttons.Add(button1);
		}
	}

	/// <summary>
	/// 殖民站更新时
	/// </summary>
	/// <param name="colonizeStationList">Colonize station list.</param>
	private void colonizeStationListChange(List<ColonizeStation> colonizeStationList)
	{
		// Any station list change rebuilds the whole button list; the list passed in is not read.
		initButtons ();
	}

	/// <summary>
	/// 刷新人口容量信息
	/// </summary>
	/// <param name="nowPop">Now pop.</param>
	public void refreshDefendPopnum(int nowPop)
	{
		if (ColonizeShipBehaviour.current == null) 
		{
			return ;
		}

		// E.g. 12 in use with a station capacity of 20 shows "12/20".
		PopNumInfo = nowPop + "/" + ColonizeShipBehaviour.current.colonizeStation.PopNum;
	}

	/// <summary>
	/// Linear search that skips building buttons and matches on ship type rather than on the
	/// instance, so one button stands for all ships of a type; returns null when nothing matches.
	/// </summary>
	public DefendUnitButton getShipButton(Ship ship)
	{
		foreach (DefendUnitButton button in _privatebuttons.Items) 
		{
			if(button.buttonClass != DefendUnitType.ship)
			{
				continue;
			}

			if (button.ship.type == ship.type) 
			{
				return button;
			}
		}
		return null;
	}

	public void initButtons()
	{
		if(Player.player == null)
		{
			return;
		}
		// Rebuild order is buildings first, then ships with a positive count, each in dictionary
		// enumeration order.
		_privatebuttons.Clear ();
		if(ColonizeShipBehaviour.current != null)
		{
			foreach (KeyValuePair<byte, Building> kvp in ColonizeShipBehaviour.current.colonizeStation.buildings) 
			{
				// Only buildings whose position is exactly Vector3.zero get a button.
				if(kvp.Value.position == Vector3.zero)
				{
					DefendUnitButton button = new DefendUnitButton();
					button.init(kvp.Value);
					_privatebuttons.Add(button);
				}
			}
		}

		foreach(KeyValuePair<byte, Ship> kvp in Player.player.Ships)
		{
			if(kvp.Value.Count > 0)
			{
				DefendUnitButton button = new DefendUnitButton();
				button.init(kvp.Value);
				_privatebuttons.Add(button);
			}
		}
	}
	
	/// <summary>
	/// Untoggles the previous selection before toggling the new one. A non-null selection enters
	/// add mode, shows the defence range and notifies defendUnitSelected, but only while a station
	/// scene is current.
	/// </summary>
	private void OnSelectionChange()
	{
		if (shipButtons.SelectedItem == null) 
		{ 
			if(lastSelected != null)
			{
				lastSelected.Toggle = false ; 

			}
			lastSelected = null;
			return ;
		}

		if (lastSelected != null) 
		{
			lastSelected.Toggle = false ; 
		}

		lastSelected = shipButtons.SelectedItem;
		
		if (lastSelected != null && ColonizeShipBehaviour.current != null)
		{
			EditModeIndex = ADD_MODE;
			lastSelected.Toggle = true;

			ColonizeShipBehaviour.current.defendRange.gameObject.SetActive(true);
			
			//通知线段建筑
			if(defendUnitSelected != null)
			{
				defendUnitSelected(lastSelected);
			}
		}
	}
	
	public static void refresh()
	{
		// Cancel resets to idle and hides the edit widget; the mode is then set from whether a
		// button is still selected, with the range shown only in add mode.
		Cancel ();
		if (lastSelected != null) 
		{
			EditModeIndex = ADD_MODE;
			ColonizeShipBehaviour.current.defendRange.gameObject.SetActive(true);
		}
		else
		{
			EditModeIndex = IDLE_MODE;
			ColonizeShipBehaviour.current.defendRange.gameObject.SetActive(false);
		}
	}
	
	public static void Cancel()
	{
		// 0 is IDLE_MODE, so this also shows the idle tip.
		EditModeIndex = 0;
		ColonizeShipBehaviour.current.defendEdit.gameObject.SetActive(false);
		DefendEditBehaviour.clearUnitMark ();
	}
	
	public void cancel()
	{
		// Instance entry point for the static Cancel.
		Cancel ();
	}
	
	public void Move()
	{
		// Shows the edit widget in move mode; Cancel hides it again.
		EditModeIndex = MOVE_MODE;
		ColonizeShipBehaviour.current.defendEdit.gameObject.SetActive(true);
	}
	
	public void Remove()
	{
		// The selected unit is removed on the scene first, then the screen returns to idle.
		ColonizeShipBehaviour.current.defendEdit.removeSelected ();
		Cancel ();
	}
	
	public void Clear()
	{
		ColonizeShipBehaviour.current.defendEdit.clearAll ();
	}

	public void resetLayer()
	{
		// The view calls this on each show, so every visit starts on layer 0.
		int layer = 0;
		currentLayer = layer;
		ColonizeShipBehaviour.current.switchLayer (layer);
	}
	
	public void Layer()
	{
		// Cycles through layers 0, 1, 2 and back to 0. resetLayer switches to 0 and resets
		// this counter.
		currentLayer ++;
		if(currentLayer > 2)
		{
			currentLayer = 0;
		}
		ColonizeShipBehaviour.current.switchLayer (currentLayer);
	}
	
	public void OnReciveData(short id,ByteBuffer data)
	{
		// Only message 1067 is handled. The payload starts with a success flag: on success only
		// the ship list follows; on failure an error string, then the station list, then the ship
		// list, and the reads must keep that order.
		if(id == 1067)
		{
			bool success = data.readBool();
			if(success)
			{
				Player.player.Ships = Player.player.bytesReadShips(data);
			}
			else
			{
				string erromsg = data.readUTF(false);
				UIManager.popWarning(erromsg);
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
				Player.player.Ships = Player.player.bytesReadShips(data);
			}
		}
	}
}
