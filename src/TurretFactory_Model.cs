/*
 * Model of the turret factory screen. buttons lists the turret types the player has (one Fort per
 * type, shown with the stage model); turretList the turrets held and not installed, which the
 * setup mode drags onto the colony ship's bases. Replies handled here (install and remove are
 * sent by TurretDragItem and TurretFactory_View and applied locally before the answer):
 *  1037 install / 1036 remove: bool ok, i32 stationUid, i32 turretUid, u8 baseIndex; when not ok
 *       str msg, and the local change is undone.
 *  1039 build over / 1043 upgrade over (answers to the timers' MODULE end notices): bool; ok:
 *       i16 fortSid, Fort.bytesRead (the finished turret, same uid); else str msg.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZData;
using TorleVan.Net;
using TorleVan.UI;

public class TurretFactory_Model : UIModel
{
	public delegate void SelectTurretEvent(bool inStore, Fort turret);
	/// <summary>
	/// Raised when a turret is picked: inStore true from the type list, false from the held list.
	/// </summary>
	public static SelectTurretEvent selectTurretEvent;

	private TurretFactory_View view;
	private List<Fort> storeTurrets = new List<Fort>();

	private static readonly Collection<TurretListButton> _privateTurretList = new Collection<TurretListButton>(false);
	public static Collection<TurretListButton> turretList { get { return _privateTurretList; } }
	public Collection<TurretListButton> turretListButtons { get { return _privateTurretList; } }

	private readonly Collection<TurretItem> _privatebuttons = new Collection<TurretItem>(false);
	public Collection<TurretItem> buttons { get { return _privatebuttons; } }

	private readonly Property<int> _privateStateProperty = new Property<int>();
	public Property<int> StateProperty { get { return _privateStateProperty; } }
	public int State { get { return StateProperty.GetValue(); } set { StateProperty.SetValue(value); } }

	private readonly Property<bool> _privateMaskStateProperty = new Property<bool>();
	public Property<bool> MaskStateProperty { get { return _privateMaskStateProperty; } }
	public bool MaskState { get { return MaskStateProperty.GetValue(); } set { MaskStateProperty.SetValue(value); } }

	private readonly Property<bool> _privateSetupVisibleProperty = new Property<bool>();
	public Property<bool> SetupVisibleProperty { get { return _privateSetupVisibleProperty; } }
	public bool SetupVisible { get { return SetupVisibleProperty.GetValue(); } set { SetupVisibleProperty.SetValue(value); } }

	private static readonly Property<string> _privatePopInfoProperty = new Property<string>();
	public static Property<string> PopInfoProperty { get { return _privatePopInfoProperty; } }
	public static string PopInfo { get { return PopInfoProperty.GetValue(); } set { PopInfoProperty.SetValue(value); } }

	private readonly Property<string> _privateTurretNameProperty = new Property<string>();
	public Property<string> TurretNameProperty { get { return _privateTurretNameProperty; } }
	public string TurretName { get { return TurretNameProperty.GetValue(); } set { TurretNameProperty.SetValue(value); } }

	private readonly Property<string> _privateTurretInfoProperty = new Property<string>();
	public Property<string> TurretInfoProperty { get { return _privateTurretInfoProperty; } }
	public string TurretInfo { get { return TurretInfoProperty.GetValue(); } set { TurretInfoProperty.SetValue(value); } }

	private readonly Property<int> _privateTurretLevelProperty = new Property<int>();
	public Property<int> TurretLevelProperty { get { return _privateTurretLevelProperty; } }
	public int TurretLevel { get { return TurretLevelProperty.GetValue(); } set { TurretLevelProperty.SetValue(value); } }

	private readonly Property<int> _privateNeedPopProperty = new Property<int>();
	public Property<int> NeedPopProperty { get { return _privateNeedPopProperty; } }
	public int NeedPop { get { return NeedPopProperty.GetValue(); } set { NeedPopProperty.SetValue(value); } }

	public TurretFactory_Model(TurretFactory_View view)
	{
		this.view = view;
		GameTcpClient.onReciveData += OnReciveData;
		Client.playerLoadedEvent += HandlePlayerLoaded;
		buttons.OnSelectionChange += selectStoreTurret;
		turretList.OnSelectionChange += selectListTurret;
		if (Player.player != null)
		{
			refreshAll();
		}
	}

	/// <summary>
	/// The player's turret factory; without one the building template gives the list limit.
	/// </summary>
	public AmmunitionBuilding turretFactory
	{
		get
		{
			if (Player.player != null)
			{
				foreach (Building building in Player.player.Buildings.Values)
				{
					if (building is AmmunitionBuilding)
					{
						return (AmmunitionBuilding)building;
					}
				}
			}
			foreach (Building building in SampleFactory.buildingSample)
			{
				if (building is AmmunitionBuilding)
				{
					return (AmmunitionBuilding)building;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The held turrets are listed again on each open; the type list keeps its selection.
	/// </summary>
	public override void show()
	{
		refreshTurretList();
	}

	void HandlePlayerLoaded(Player player)
	{
		refreshAll();
	}

	public void refreshAll()
	{
		buttons.Clear();
		storeTurrets.Clear();
		foreach (Fort fort in Player.player.Forts.Values)
		{
			storeTurrets.Add(fort);
			buttons.Add(new TurretItem(fort));
		}
		refreshTurretList();
	}

	private void refreshTurretList()
	{
		turretList.Clear();
		foreach (Fort turret in Player.player.FortList)
		{
			turretList.Add(new TurretListButton(turret));
		}
	}

	public static void refreshPopinfo(ColonizeStation station)
	{
		PopInfo = station.getTurretPop() + "/" + station.FortPopNum;
	}

	public void addTurret(Fort turret)
	{
		turretList.Add(new TurretListButton(turret));
	}

	/// <summary>
	/// Runs as a coroutine while the screen is shown: the timers of the held turrets, once a second.
	/// </summary>
	public IEnumerator refreshUpProgress()
	{
		while (true)
		{
			foreach (TurretListButton button in turretList.Items)
			{
				button.refreshProgress();
			}
			yield return new WaitForSeconds(1f);
		}
	}

	void selectStoreTurret()
	{
		if (buttons.SelectedIndex < 0 || buttons.SelectedIndex >= storeTurrets.Count)
		{
			return;
		}
		Fort fort = storeTurrets[buttons.SelectedIndex];
		showTurretInfo(fort);
		if (!string.IsNullOrEmpty(fort.path))
		{
			view.changeTurretModel(fort.path);
		}
		if (selectTurretEvent != null)
		{
			selectTurretEvent(true, fort);
		}
	}

	void selectListTurret()
	{
		TurretListButton button = turretList.SelectedItem;
		if (button == null)
		{
			return;
		}
		showTurretInfo(button.turret);
		if (selectTurretEvent != null)
		{
			selectTurretEvent(false, button.turret);
		}
	}

	void showTurretInfo(Fort fort)
	{
		TurretName = Localization.Get(fort.name);
		TurretInfo = Localization.Get(fort.tips);
		TurretLevel = fort.level;
		NeedPop = fort.needPop;
	}

	private Fort findTurret(int uid)
	{
		foreach (Fort turret in Player.player.FortList)
		{
			if (turret.uid == uid)
			{
				return turret;
			}
		}
		return null;
	}

	private void removeTurret(int uid)
	{
		Fort turret = findTurret(uid);
		if (turret != null)
		{
			Player.player.FortList.Remove(turret);
		}
		for (int i = 0; i < turretList.Count; i++)
		{
			if (turretList.GetItem(i).uid == uid)
			{
				turretList.Remove(i);
				return;
			}
		}
	}

	/// <summary>
	/// Puts the finished turret in place of the one with its uid, or adds it.
	/// </summary>
	private void putTurret(Fort turret)
	{
		Fort old = findTurret(turret.uid);
		if (old != null)
		{
			Player.player.FortList[Player.player.FortList.IndexOf(old)] = turret;
		}
		else
		{
			Player.player.FortList.Add(turret);
		}
		for (int i = 0; i < turretList.Count; i++)
		{
			if (turretList.GetItem(i).uid == turret.uid)
			{
				turretList.Remove(i);
				turretList.Insert(i, new TurretListButton(turret));
				return;
			}
		}
		addTurret(turret);
	}

	public void OnReciveData(short id, ByteBuffer data)
	{
		if (id == 1037 || id == 1036)
		{
			bool ok = data.readBool();
			int stationUid = data.readInt();
			int turretUid = data.readInt();
			byte index = data.readByte_();
			if (ok)
			{
				if (id == 1037)
				{
					removeTurret(turretUid);
				}
				return;
			}
			UIManager.popWarning(data.readUTF(false));
			ColonizeStation station = Player.player.getColonizeStationByUID(stationUid);
			if (station == null)
			{
				return;
			}
			if (id == 1037)
			{
				station.unInstallTurret(index);
				refreshTurretList();
			}
			else
			{
				Fort turret = findTurret(turretUid);
				if (turret != null && !station.forts.ContainsKey(index))
				{
					removeTurret(turretUid);
					station.installTurret(index, turret);
				}
			}
		}
		else if (id == 1039 || id == 1043)
		{
			if (!data.readBool())
			{
				UIManager.popWarning(data.readUTF(false));
				return;
			}
			short sid = data.readShort();
			Fort turret = SampleFactory.fortSample.getInstance(sid) as Fort;
			if (turret == null)
			{
				Debug.LogError("Fort sid erro=" + sid);
				return;
			}
			turret.bytesRead(data);
			if (id == 1039)
			{
				Player.player.TurretProduceEvents.Remove(turret.uid);
			}
			else
			{
				Player.player.TurretUpgradeEvents.Remove(turret.uid);
			}
			putTurret(turret);
			if (id == 1039 && Player.player.fortListAdd != null)
			{
				Player.player.fortListAdd(turret);
			}
		}
	}
}
