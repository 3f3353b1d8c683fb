/*
 * Backs the colonize-ship edit screen with EZData bindable properties and collections that the
 * view reads, and turns its button handlers into server requests. The constructor subscribes to
 * the game client's receive event and to the player's station-list change. OnReciveData applies
 * each server reply to Player.player, then refreshes the list buttons, the ship shown through the
 * view, and the bound stats. Most work is keyed to ColonizeShipBehaviour.current, the ship on
 * screen, and to selectColonize, the chosen list entry. SkinButton wraps one skin entry and sends
 * its own buy and apply requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorleVan.Net;
using TorleVan.UI;
using EZData;

public class ShipEdit_Model : UIModel
{
    /// <summary>
    /// The view passed to the constructor; used to rebuild the ship model and behaviour after
    /// selection changes and server replies.
    /// </summary>
    ShipEdit_View view;

    /// <summary>
    /// Skin entry that last held the list selection, kept so its purchase popup can be hidden when
    /// another entry is picked and so a successful purchase reply can apply it.
    /// </summary>
    public SkinButton lastSelectedSkin;

	//*******************************************
//*	属性
//*******************************************
  
    private static readonly EZData.Property<bool> _privatePlanetModeProperty = new EZData.Property<bool>();
    /// <summary>
    /// PlanetMode, ShowSkinList and SelectSkin are static, so their bindings hold one value for
    /// every instance and static code such as refreshUseSkin can set them.
    /// </summary>
    public static EZData.Property<bool> PlanetModeProperty { get { return _privatePlanetModeProperty; } }
    public static bool PlanetMode {
		get { return PlanetModeProperty.GetValue(); }
		set { PlanetModeProperty.SetValue(value); }
	}

	/// <summary>
	/// MetalOutput and CrystalOutput are sums over the shown ship's refine buildings, rebuilt from
	/// zero by refreshOutPut.
	/// </summary>
	private readonly EZData.Property<Int32> _privateMetalOutputProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> MetalOutputProperty { get { return _privateMetalOutputProperty; } }
	public Int32 MetalOutput {
		get { return MetalOutputProperty.GetValue(); }
		set { MetalOutputProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<Int32> _privateCrystalOutputProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> CrystalOutputProperty { get { return _privateCrystalOutputProperty; } }
	public Int32 CrystalOutput {
		get { return CrystalOutputProperty.GetValue(); }
		set { CrystalOutputProperty.SetValue(value); }
	}
	
	/// <summary>
	/// True while the upgrade confirmation step is open. Upgrade sets it, and backCheck and a
	/// confirmed RealUpgrade clear it. show resets it so the screen never reopens mid-confirmation.
	/// </summary>
	private readonly EZData.Property<Boolean> _privateIsReadyUpProperty = new EZData.Property<Boolean>();
	public EZData.Property<Boolean> IsReadyUpProperty { get { return _privateIsReadyUpProperty; } }
	public Boolean IsReadyUp {
		get { return IsReadyUpProperty.GetValue(); }
		set { IsReadyUpProperty.SetValue(value); }
	}
	private readonly EZData.Property<String> _privateColonizeShipNameProperty = new EZData.Property<String>();
	public EZData.Property<String> ColonizeShipNameProperty { get { return _privateColonizeShipNameProperty; } }
	public String ColonizeShipName {
		get { return ColonizeShipNameProperty.GetValue(); }
		set { ColonizeShipNameProperty.SetValue(value); }
	}
	
	/// <summary>
	/// Holds the text "LV-" followed by the level, e.g. "LV-3", set in refreshColonizeshipInfo.
	/// </summary>
	private readonly EZData.Property<String> _privateShipLevelProperty = new EZData.Property<String>();
	public EZData.Property<String> ShipLevelProperty { get { return _privateShipLevelProperty; } }
	public String ShipLevel {
		get { return ShipLevelProperty.GetValue(); }
		set { ShipLevelProperty.SetValue(value); }
	}
	
	/// <summary>
	/// True when the level sample for the shown ship has a nonzero nextLevelSid.
	/// </summary>
	private readonly EZData.Property<Boolean> _privateCanUpgradeProperty = new EZData.Property<Boolean>();
	public EZData.Property<Boolean> CanUpgradeProperty { get { return _privateCanUpgradeProperty; } }
	public Boolean CanUpgrade {
		get { return CanUpgradeProperty.GetValue(); }
		set { CanUpgradeProperty.SetValue(value); }
	}
	
	/// <summary>
	/// Written from three places: refreshUpgradeInfo and the once-a-second loop in
	/// refreshUpgradeState from the station's colonizeUpgradeEvent, and the server replies. The last
	/// writer wins until the next tick.
	/// </summary>
	private readonly EZData.Property<Boolean> _privateInUpgradeProperty = new EZData.Property<Boolean>();
	public EZData.Property<Boolean> InUpgradeProperty { get { return _privateInUpgradeProperty; } }
	public Boolean InUpgrade {
		get { return InUpgradeProperty.GetValue(); }
		set { InUpgradeProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<Int32> _privateShipLifeProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> ShipLifeProperty { get { return _privateShipLifeProperty; } }
	public Int32 ShipLife {
		get { return ShipLifeProperty.GetValue(); }
		set { ShipLifeProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<Int32> _privateShipBaseCountProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> ShipBaseCountProperty { get { return _privateShipBaseCountProperty; } }
	public Int32 ShipBaseCount {
		get { return ShipBaseCountProperty.GetValue(); }
		set { ShipBaseCountProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<Int32> _privateShipPopProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> ShipPopProperty { get { return _privateShipPopProperty; } }
	public Int32 ShipPop {
		get { return ShipPopProperty.GetValue(); }
		set { ShipPopProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<Int32> _privateShipEnergyProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> ShipEnergyProperty { get { return _privateShipEnergyProperty; } }
	public Int32 ShipEnergy {
		get { return ShipEnergyProperty.GetValue(); }
		set { ShipEnergyProperty.SetValue(value); }
	}
	private readonly EZData.Collection<TurretItem> _privateInstallTurrets = new EZData.Collection<TurretItem>(false);
	public EZData.Collection<TurretItem> InstallTurrets { get { return _privateInstallTurrets; } }
	
	private readonly EZData.Collection<TurretBaseBox> _privateUnlockBases = new EZData.Collection<TurretBaseBox>(false);
	public EZData.Collection<TurretBaseBox> UnlockBases { get { return _privateUnlockBases; } }
	
	/// <summary>
	/// While a next level exists, addHp, addBase, addPop and addEnergy hold the gain as "+N",
	/// clamped so a lower next value reads "+0". At the top level they hold the current absolute
	/// values instead, with no plus sign.
	/// </summary>
	private readonly EZData.Property<String> _privateaddHpProperty = new EZData.Property<String>();
	public EZData.Property<String> addHpProperty { get { return _privateaddHpProperty; } }
	public String addHp {
		get { return addHpProperty.GetValue(); }
		set { addHpProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<String> _privateaddBaseProperty = new EZData.Property<String>();
	public EZData.Property<String> addBaseProperty { get { return _privateaddBaseProperty; } }
	public String addBase {
		get { return addBaseProperty.GetValue(); }
		set { addBaseProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<String> _privateaddPopProperty = new EZData.Property<String>();
	public EZData.Property<String> addPopProperty { get { return _privateaddPopProperty; } }
	public String addPop {
		get { return addPopProperty.GetValue(); }
		set { addPopProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<String> _privateaddEnergyProperty = new EZData.Property<String>();
	public EZData.Property<String> addEnergyProperty { get { return _privateaddEnergyProperty; } }
	public String addEnergy {
		get { return addEnergyProperty.GetValue(); }
		set { addEnergyProperty.SetValue(value); }
	}
	
	/// <summary>
	/// CrystalCost and TimeCost are the next level's crystal price and formatted build time. They
	/// are set only while no upgrade is running.
	/// </summary>
	private readonly EZData.Property<String> _privateCrystalCostProperty = new EZData.Property<String>();
	public EZData.Property<String> CrystalCostProperty { get { return _privateCrystalCostProperty; } }
	public String CrystalCost {
		get { return CrystalCostProperty.GetValue(); }
		set { CrystalCostProperty.SetValue(value); }
	}
	

	private readonly EZData.Property<String> _privateTimeCostProperty = new EZData.Property<String>();
	public EZData.Property<String> TimeCostProperty { get { return _privateTimeCostProperty; } }
	public String TimeCost {
		get { return TimeCostProperty.GetValue(); }
		set { TimeCostProperty.SetValue(value); }
	}
	
	/// <summary>
	/// Coin price to finish the running upgrade now, recomputed every second from the remaining
	/// time. UpFinish shows it and FinishNow compares it with the player's coins.
	/// </summary>
	private readonly EZData.Property<Int32> _privateCoinCostProperty = new EZData.Property<Int32>();
	public EZData.Property<Int32> CoinCostProperty { get { return _privateCoinCostProperty; } }
	public Int32 CoinCost {
		get { return CoinCostProperty.GetValue(); }
		set { CoinCostProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<String> _privateTimeRemainProperty = new EZData.Property<String>();
	public EZData.Property<String> TimeRemainProperty { get { return _privateTimeRemainProperty; } }
	public String TimeRemain {
		get { return TimeRemainProperty.GetValue(); }
		set { TimeRemainProperty.SetValue(value); }
	}
	
	/// <summary>
	/// UpgradePercent and TimeRemain are refreshed only by the coroutine, and only while an upgrade
	/// is running.
	/// </summary>
	private readonly EZData.Property<float> _privateUpgradePercentProperty = new EZData.Property<float>();
	public EZData.Property<float> UpgradePercentProperty { get { return _privateUpgradePercentProperty; } }
	public float UpgradePercent {
		get { return UpgradePercentProperty.GetValue(); }
		set { UpgradePercentProperty.SetValue(value); }
	}
	
	private readonly EZData.Property<String> _privatePercentLabelProperty = new EZData.Property<String>();
	public EZData.Property<String> PercentLabelProperty { get { return _privatePercentLabelProperty; } }
	public String PercentLabel {
		get { return PercentLabelProperty.GetValue(); }
		set { PercentLabelProperty.SetValue(value); }
	}
	
	/// <summary>
	/// One button per station in Player.player.ColonizeStationList, rebuilt whole by
	/// refreshColonizeList.
	/// </summary>
	private readonly EZData.Collection<E_ColonizeButton> _privateColonizeList = new EZData.Collection<E_ColonizeButton>(true);
	public EZData.Collection<E_ColonizeButton> ColonizeList { get { return _privateColonizeList; } }
    /// <summary>
    /// Static current selection. ColonizeList_OnSelectionChange compares it by reference to ignore
    /// a reselect of the same button, and refreshColonizeButtonList updates its station in place.
    /// </summary>
    public static E_ColonizeButton selectColonize;

    /// <summary>
    /// Skins of the shown ship's type only, filtered from the skins cache by refreshSkins.
    /// </summary>
    private readonly EZData.Collection<SkinButton> _privateSkinList = new EZData.Collection<SkinButton>(false);
    public EZData.Collection<SkinButton> SkinList { get { return _privateSkinList; } }

    private static readonly EZData.Property<bool> _privateShowSkinListProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> ShowSkinListProperty { get { return _privateShowSkinListProperty; } }
    public static bool ShowSkinList
    {
        get { return ShowSkinListProperty.GetValue(); }
        set { ShowSkinListProperty.SetValue(value); }
    }

    /// <summary>
    /// Icon name of the skin in use, set by refreshSkins and refreshUseSkin.
    /// </summary>
    private static readonly EZData.Property<string> _privateSelectSkinProperty = new EZData.Property<string>();
    public static EZData.Property<string> SelectSkinProperty { get { return _privateSelectSkinProperty; } }
    public static string SelectSkin
    {
        get { return SelectSkinProperty.GetValue(); }
        set { SelectSkinProperty.SetValue(value); }
    }
    //*******************************************
    //*	UI事件,供View调用
    //*******************************************

    public ShipEdit_Model(ShipEdit_View view)
    {
        // The selection handler is hooked only after refreshColonizeList has run, so the initial
        // selection of item 0 does not go through the handler. Without a player, neither the list
        // nor its handler is set up.
        this.view = view;
        SkinList.OnSelectionChange += SkinList_OnSelectionChange;
        GameTcpClient.onReciveData += OnReciveData;
        if (Player.player != null)
        {
            Player.player.colonizeStationListChange += colonizeStationListChange;
            refreshColonizeList();
            ColonizeList.OnSelectionChange += ColonizeList_OnSelectionChange;
        }
    }

	/// <summary>
	/// Clears any confirmation state left from the last visit before showing.
	/// </summary>
	public override void show()
	{
		IsReadyUp = false;
		base.show();
	}
	
	public override void hide()
	{
        // Closes the skin panel so the next show starts without it.
        ShowSkinList = false;
		base.hide();
	}

    /// <summary>
    /// Swaps the new station object into every button with the same uid, and into selectColonize,
    /// so the buttons point at the latest data after a reply replaces the station.
    /// </summary>
    void refreshColonizeButtonList(ColonizeStation cs)
    {
        foreach (E_ColonizeButton btn in ColonizeList.Items)
        {
            if (btn.colonize.uid == cs.uid)
            {
                btn.colonize = cs;
            }
        }
        if(selectColonize.colonize.uid == cs.uid)
        {
            selectColonize.colonize = cs;
        }
    }

    /// <summary>
    /// Ignored while the battle scene is in war-game state; otherwise switches to the defense
    /// editor.
    /// </summary>
    public void defenseFleets()
	{
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
            return;
		UIManager.switchTo(UiTag.DefendEdit);
	}
	public void Factory()
	{
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
            return;
        // Must be set before the switch so the factory screen opens in setup mode.
        TurretFactory_View.SetupMode = true;
		UIManager.switchTo(UiTag.TurretFactory);
	}
	/// <summary>
	/// Only RefineBuilding counts: refineType 1 adds to crystal and every other type adds to metal.
	/// For refineries giving 30 (type 1) and 50 (type 0), CrystalOutput is 30 and MetalOutput is
	/// 50. With no current ship, the old totals stay.
	/// </summary>
	public void refreshOutPut()
	{
		if(ColonizeShipBehaviour.current!=null)
		{
			CrystalOutput = 0;
			MetalOutput = 0;
			foreach(Building colonizeB in ColonizeShipBehaviour.current.colonizeStation.buildings.Values)
			{
				if(colonizeB is RefineBuilding)
				{
					RefineBuilding rb = (RefineBuilding)colonizeB;
					if(rb.refineType == 1)
					{
                        CrystalOutput += rb.getPro ();
					}else{
						MetalOutput += rb.getPro ();
                    }
				}
			}
		}
	}
	/// <summary>
	/// Closes the skin panel and calls resetSkin on the shown ship, after the previews that skin
	/// selection triggers.
	/// </summary>
	public void Back()
	{
        ShowSkinList = false;
        ColonizeShipBehaviour.current.resetSkin();
	}

    /// <summary>
    /// Hides the previous entry's popup. For the new entry, it opens the buy popup if the skin is
    /// still for sale, or applies it at once through setSkin, which also tells the server. In both
    /// cases the ship previews the skin. A cleared selection leaves lastSelectedSkin null.
    /// </summary>
    void SkinList_OnSelectionChange()
    {
        if (lastSelectedSkin != null)
            lastSelectedSkin.ShowPop = false;
        lastSelectedSkin = SkinList.SelectedItem;
        if (lastSelectedSkin != null)
        {
            if (lastSelectedSkin.InSale)
                lastSelectedSkin.ShowPop = true;
            else
                lastSelectedSkin.setSkin();
            ColonizeShipBehaviour.current.refreshSkin(lastSelectedSkin.skin);
        }
    }

    /// <summary>
    /// Cache of every skin on offer: the default skins plus those the server lists for sale.
    /// refreshSkins filters it into SkinList.
    /// </summary>
    private List<SkinButton> skins = new List<SkinButton>();

    /// <summary>
    /// Asks for the sale list. The reply without a status bool in OnReciveData passes it to
    /// initSkins.
    /// </summary>
    public void getSaleSkins()
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3018);
        data.writeByte_(17);
        GameTcpClient.Send(data);
    }

    /// <summary>
    /// Rebuilds the cache from scratch: first every default sample, then one entry per sid the
    /// server sent, in the server's order. SkinList is untouched, so the panel shows new entries
    /// only after refreshSkins.
    /// </summary>
    public void initSkins(short[] sales)
    {
        skins.Clear();
        foreach (Sample sample in SampleFactory.colonizeSkinSample)
        {
            ColonizeSkin cs = (ColonizeSkin)sample;
            if (cs.isDefault)
            {
                SkinButton sb = new SkinButton(cs);
                skins.Add(sb);
            }
        }
        foreach (short sid in sales)
        {
            ColonizeSkin cs = (ColonizeSkin)SampleFactory.colonizeSkinSample.getInstance(sid);
            skins.Add(new SkinButton(cs));
        }
    }

    /// <summary>
    /// Marks the matching entry as owned and closes its popup. Only the first match changes, and
    /// ShowSkinList is set only when a match exists.
    /// </summary>
    public void unlockSkin(short sid)
    {
        foreach( SkinButton sb in SkinList.Items)
        {
            if (sb.skin.sid == sid)
            {
                sb.ShowPop = false;
                sb.InSale = false;
                ShowSkinList = true;
                break;
            }
        }
    }

    /// <summary>
    /// Drops the previous selection first, so no popup stays open on an entry being removed. Each
    /// cached skin of the shown ship's type is re-added with InSale recomputed from SkinOwned, so
    /// ownership is rechecked on every call.
    /// </summary>
    public void refreshSkins()
    {
        if (lastSelectedSkin != null)
        {
            lastSelectedSkin.ShowPop = false;
            lastSelectedSkin = null;
        }

        _privateSkinList.Clear();
        if (skins.Count > 0)
        {
            foreach (SkinButton sb in skins)
            {
                if (ColonizeShipBehaviour.current != null && ColonizeShipBehaviour.current.colonizeStation.type == sb.skin.colonizeType)
                {
                    if (Player.player.SkinOwned.ContainsKey(sb.skin.sid))
                        sb.InSale = false;
                    else
                        sb.InSale = true;
                    SkinList.Add(sb);
                }
            }
        }

        if (ColonizeShipBehaviour.current != null)
        {
            // The selected icon is the station's skinSid when it is nonzero and owned; otherwise
            // it is the icon for defaultSkinSid.
            if (ColonizeShipBehaviour.current.colonizeStation.skinSid != 0 &&
                Player.player.SkinOwned.ContainsKey(ColonizeShipBehaviour.current.colonizeStation.skinSid))
                SelectSkin = Player.player.SkinOwned[ColonizeShipBehaviour.current.colonizeStation.skinSid].icon;
            else
                SelectSkin = Player.player.SkinOwned[ColonizeShipBehaviour.current.colonizeStation.defaultSkinSid].icon;
            ColonizeShipBehaviour.current.resetSkin();
        }
    }

    /// <summary>
    /// Static so SkinButton.setSkin can call it. It always updates the selected icon, but repaints
    /// the model only when the skin's colonizeType matches the shown ship.
    /// </summary>
    public static void refreshUseSkin(ColonizeSkin cs)
    {
        SelectSkin = cs.icon;
        if (ColonizeShipBehaviour.current != null && cs.colonizeType == ColonizeShipBehaviour.current.colonizeStation.type)
            ColonizeShipBehaviour.current.refreshSkin(cs);
    }

    /// <summary>
    /// Opens the skin panel and refills it from the cache.
    /// </summary>
    public void ShowSkins()
    {
        ShowSkinList = true;
        if (ShowSkinList)
            refreshSkins(); 
    }

    /// <summary>
    /// Acts only while ShipEdit is the current screen and the selection is a different button. It
    /// moves the toggle from the old button to the new one and refreshes the view's ship model. It
    /// then refreshes the info panel and skin list, which both read ColonizeShipBehaviour.current
    /// rather than selectColonize.
    /// </summary>
    void ColonizeList_OnSelectionChange()
    {
        if (UIManager.current.currentTag != UiTag.ShipEdit)
        {
            return;
        }
        if (ColonizeList == null || ColonizeList.SelectedItem == null || ColonizeList.SelectedItem == selectColonize)
        {
            return;
        }
        if (selectColonize != null)
            selectColonize.ColonizeToggle = false;
        selectColonize = ColonizeList.SelectedItem;
        selectColonize.ColonizeToggle = true;

        view.refreshShipModel(selectColonize.colonize);
        refreshColonizeshipInfo();
        refreshSkins();
    }

	/// <summary>
	/// Rebuilds every button with its toggle off, then makes the first item both the list selection
	/// and selectColonize with its toggle on. Each rebuild, including each station-list change,
	/// therefore resets the choice to the first station.
	/// </summary>
	void refreshColonizeList()
	{
		if(Player.player!=null)
		{
			ColonizeList.Clear();
			foreach(ColonizeStation colonizeStation in Player.player.ColonizeStationList)
			{
				E_ColonizeButton eb = new E_ColonizeButton(colonizeStation);
                eb.ColonizeToggle = false;
				ColonizeList.Add(eb);
			}
            ColonizeList.SelectItem(0);
            E_ColonizeButton defaultToggle = ColonizeList.GetItem(0);
            ColonizeList.SelectedItem = defaultToggle;
            selectColonize = defaultToggle;
            selectColonize.ColonizeToggle = true;
		}

    }

	/// <summary>
	/// Every message from the game client passes through here. Each branch matches its id and reads
	/// the buffer in the exact order the server wrote it, so a field must be read even when it is
	/// not used. Replies other than the sale list start with a success bool. On failure most
	/// branches read a warning string and then replace the whole station list from the same buffer.
	/// </summary>
	void OnReciveData(Int16 id,ByteBuffer data)
	{
		// COLONIZESHIP_UPGRADE_RSP
		if(id == 1075)
		{
			// Success carries the metal and crystal totals, the ship uid, then the upgrade event.
			// InUpgrade is set only when the reply concerns the ship on screen.
			if(data.readBool())
			{
				Player.player.sendSCV();//减少建造车数量
				Player.player.Metal = data.readInt();
				Player.player.Crystal = data.readInt();
				int colonizeUID = data.readInt();
				ColonizeStation colonizeS = Player.player.getColonizeStationByUID(colonizeUID);
                ColonizeShipUpgradeEvent ce = new ColonizeShipUpgradeEvent();
				ce.bytesRead(data);
                //载入升级事件
				colonizeS.colonizeUpgradeEvent = ce;
				UnityEngine.Debug.Log("-----》殖民舰升级成功 UID："+colonizeUID);
                view.refreshColonizeBehaviour(colonizeS);
                refreshColonizeButtonList(colonizeS);
				if(colonizeUID == ColonizeShipBehaviour.current.colonizeStation.uid)
				{
					InUpgrade = true ;
				}
				
			}else{
				UIManager.popWarning(data.readUTF(false));
				// On failure, the server's copy of the station list overwrites the local one.
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		}
		if(id == 1077)
		{
			// On success, a new station object is built from the sample for the returned sid and
			// filled from the buffer. It then replaces the old one by uid through remove and add.
			// The shown ship is reinitialised only when the uids match.
			if(data.readBool())
			{
				Player.player.backSCV();
                short sid = (short)data.readShort();
                ColonizeStation cs = (ColonizeStation)SampleFactory.colonizeStation.getInstance(sid);
				cs.bytesRead(data);

				Player.player.removeColonizeStation(cs.uid);
				Player.player.addColonizeStation(cs);
                refreshColonizeButtonList(cs);

                if (ColonizeShipBehaviour.current != null && cs.uid == ColonizeShipBehaviour.current.colonizeStation.uid)
                {
                    InUpgrade = false;
                    ColonizeShipBehaviour.current.init(cs);
                    view.refreshColonizeBehaviour(cs);
                    refreshColonizeshipInfo();
                }

            }
            else{
				UIManager.popWarning(data.readUTF(false));
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		}
		if(id == 1076)
		{
			// This branch reads the coin balance before the station. Its failure path also reads a
			// coin balance between the warning and the station list.
			if(data.readBool())
			{
                Player.player.backSCV();
				Player.player.Coin = data.readInt();
                short sid = data.readShort();

                ColonizeStation newColonize =
					(ColonizeStation)SampleFactory.colonizeStation.getInstance(sid);
                newColonize.bytesRead(data);

                Player.player.removeColonizeStation(newColonize.uid);
                Player.player.addColonizeStation(newColonize);
                refreshColonizeButtonList(newColonize);

				UnityEngine.Debug.Log("收到殖民舰升级完成【"+newColonize.uid+"】当前选择的UID:"+ColonizeShipBehaviour.current.colonizeStation.uid+"\n upgradeEvent="+newColonize.upgradeEvent);
                if (newColonize.uid == ColonizeShipBehaviour.current.colonizeStation.uid)
                {
                    InUpgrade = false;
                    ColonizeShipBehaviour.current.init(newColonize);
                    view.refreshColonizeBehaviour(newColonize);
                    refreshColonizeshipInfo();
                }
            }
            else{
				UIManager.popWarning(data.readUTF(false));
				Player.player.Coin = data.readInt();
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		}
		if(id == 1078)
		{
			// Success stops and clears the station's colonizeUpgradeEvent. The next coroutine tick
			// then finds no event and sets InUpgrade false for that ship when it is on screen.
			if(data.readBool())
			{
                Player.player.backSCV();//减少建造车数量
				int colonizeUID = data.readInt();
				ColonizeStation colonizeS = Player.player.getColonizeStationByUID(colonizeUID);
				TimeEventManager.removeTimeEvent(colonizeS.colonizeUpgradeEvent);
				colonizeS.colonizeUpgradeEvent = null;
				Player.player.Metal =  data.readInt();
		        Player.player.Crystal = data.readInt();
			}
			else {
				UIManager.popWarning(data.readUTF(false));
				Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
			}
		}

        if(id == 1228)
        {
            // Records the bought skin in SkinOwned, where Dictionary.Add throws if the sid is
            // already present. It then updates the button through unlockSkin and applies the skin
            // through lastSelectedSkin when that entry is still the bought skin.
            if (data.readBool())
            {
                Player.player.Coin = data.readInt();
                short cms = data.readShort();
                Player.player.SkinOwned.Add(cms, SampleFactory.colonizeSkinSample.getInstance(cms) as ColonizeSkin);
                unlockSkin(cms);
                if (lastSelectedSkin != null && lastSelectedSkin.skin.sid == cms)
                    lastSelectedSkin.setSkin();
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        if(id == 1227)
        {
            // Writes the returned skin sid to the station found by uid and also to the shown
            // ship's station. An unknown uid only shows a warning, and the sid is left unread.
            if(data.readBool())
            {
                int uid = data.readInt();
                ColonizeStation tColonizeSkin = Player.player.getColonizeStationByUID(uid);
                if(tColonizeSkin != null)
                {
                    tColonizeSkin.skinSid = data.readShort();
                    UnityEngine.Debug.Log("Protocol.SKIN_SET_RSP Colonizer.skinSid=" + tColonizeSkin.skinSid);
                    ColonizeShipBehaviour.current.colonizeStation.skinSid = tColonizeSkin.skinSid;
                }
                else
                {
                    UIManager.popWarning("COLONIZESHIP UID ERRO:" + uid);
                }
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        if (id == 1229)
        {
            // This reply has no status bool: a count byte, then that many shorts. A byte counter
            // suffices because the count itself is a byte, at most 255.
            byte salecount = data.readByte_();
            short[] sales = new short[salecount];
            for (byte i = 0; i < salecount; ++i)
            {
                sales[i] = data.readShort();
            }
            initSkins(sales);
        }

	}
	
	/// <summary>
	/// Rebuilds the buttons, then refreshes the info panel only if the new list still holds the
	/// shown ship's uid.
	/// </summary>
	void colonizeStationListChange(List<ColonizeStation> colonizeStationList)
	{
		refreshColonizeList();
		if(ColonizeShipBehaviour.current != null)
		{
			foreach(ColonizeStation cs in colonizeStationList)
			{
				if(cs.uid == ColonizeShipBehaviour.current.colonizeStation.uid)
				{
					refreshColonizeshipInfo();
					break;
				}
			}
		}
	}
    //刷新升级进度环、升级倒计时、升级所需能量
	public IEnumerator refreshUpgradeState()
	{
		// A missing ship only delays the first check by one frame; the loop below rechecks on
		// every tick.
		if(ColonizeShipBehaviour.current==null)
		{
			yield return null;
		}
		// Ticks once a second with no exit of its own, so it runs until whoever started it stops
		// it. Each tick rederives InUpgrade from the station's event. While an upgrade runs, it
		// also updates the percent, the remaining-time text and the coin cost, so CoinCost falls
		// as time passes.
		while(true)
		{
            yield return new UnityEngine.WaitForSeconds(1);
			if(ColonizeShipBehaviour.current!=null)
            {
                ColonizeShipUpgradeEvent upEvent = ColonizeShipBehaviour.current.colonizeStation.colonizeUpgradeEvent;
				InUpgrade = upEvent!=null && !upEvent.isOver();
                if (InUpgrade)
                {
                    UpgradePercent = upEvent.getPercent();
                    TimeRemain = Player.getRemainTime((int)upEvent.RemainTime);
                    CoinCost = Player.getTimeCost(upEvent.RemainTime);
                }
			}

		}
    }
    /// <summary>
    /// Refreshes the output totals and the upgrade preview, then copies the name, level, life
    /// truncated to an int, the base count as the length of unlockAmmList, and the population
    /// figures from the shown station, and lists its installed turrets and which of the ship's
    /// bases are locked.
    /// </summary>
    public void refreshColonizeshipInfo()
    {
        if(ColonizeShipBehaviour.current==null)
        {
            return;
        }
        refreshOutPut();
        refreshUpgradeInfo();
        ColonizeStation cs = ColonizeShipBehaviour.current.colonizeStation;
        ColonizeShipName = cs.name;
        ShipLevel = "LV-"+cs.Level;
        ShipLife = (int)cs.life;
        ShipBaseCount = cs.unlockAmmList.Length;
        ShipPop = cs.PopNum ;
        ShipEnergy = cs.FortPopNum ;
        InstallTurrets.Clear();
        foreach (Fort fort in cs.forts.Values)
            InstallTurrets.Add(new TurretItem(fort));
        UnlockBases.Clear();
        foreach (TurretBaseBehaviour tb in ColonizeShipBehaviour.current.bases)
            UnlockBases.Add(new TurretBaseBox(!cs.checkTurretUnlock(tb.Index)));
    }
    void refreshUpgradeInfo()
    {
        if(ColonizeShipBehaviour.current == null)
        {
            return;
        }
        // Reads the level sample for the station's sid, not the live station. initUnlockList is
        // called before unlockAmmList lengths are compared, and the next-level sample gets the
        // same treatment.
        ColonizeStation curCS = (SampleFactory.colonizeStation.get(ColonizeShipBehaviour.current.colonizeStation.sid)) as ColonizeStation;
        curCS.initUnlockList();
        CanUpgrade = curCS.nextLevelSid != 0;
        if(CanUpgrade)
        {
            InUpgrade = ColonizeShipBehaviour.current.colonizeStation.colonizeUpgradeEvent != null;
            if(!InUpgrade)
            {
                ColonizeStation nextCS = (SampleFactory.colonizeStation.get(curCS.nextLevelSid)) as ColonizeStation;
                nextCS.initUnlockList();
                // For example, life going from 1200 to 1500 gives "+300"; a drop to 1100 gives
                // "+0" after the clamp.
                addHp = "+" + UnityEngine.Mathf.Clamp((nextCS.life - curCS.life), 0, int.MaxValue);
                addBase = "+" + UnityEngine.Mathf.Clamp((nextCS.unlockAmmList.Length - curCS.unlockAmmList.Length),0,int.MaxValue);
                addPop = "+" + UnityEngine.Mathf.Clamp((nextCS.popNum - curCS.popNum), 0, int.MaxValue);
                addEnergy = "+" + UnityEngine.Mathf.Clamp((nextCS.fortPopNum - curCS.fortPopNum), 0, int.MaxValue);

                CrystalCost = nextCS.levelUpCrystal.ToString();
                TimeCost = Player.getRemainTime(nextCS.LevelUpTime);
            }
        }
        else
        {
            // At the top level, the same fields show the current values without a plus sign.
            curCS.initUnlockList();
            addHp = curCS.life.ToString();
            addBase = curCS.unlockAmmList.Length.ToString();
            addPop = curCS.PopNum.ToString();
            addEnergy = curCS.FortPopNum.ToString();
        }
	}
	/// <summary>
	/// Only opens the confirmation step; RealUpgrade sends the request.
	/// </summary>
	public void Upgrade()
	{
		IsReadyUp = true;

	}
	public void backCheck()
	{
        IsReadyUp = false;
	}
	/// <summary>
	/// The checks run in order: war-game state, command center level against needMainLevel,
	/// crystal, then a free builder. The first failing check shows its prompt and stops. A player
	/// short of crystal is offered exactly the shortfall: 500 needed with 320 held offers 180.
	/// </summary>
	public void RealUpgrade()
	{
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
            return;
        ColonizeStation nextCS = (SampleFactory.colonizeStation.get(ColonizeShipBehaviour.current.colonizeStation.nextLevelSid)) as ColonizeStation;

        if(Player.player.Buildings[Building.BLD_COMMAND_CENTER].Level < nextCS.needMainLevel)
        {
            // For Arabic the number goes before the localized text; other languages append it.
            if (Localization.language == "AR") {
                UIManager.popWarning(nextCS.needMainLevel + " " + Localization.Get("need_commandCenter_level"));
            } else {
                UIManager.popWarning(Localization.Get("need_commandCenter_level") + nextCS.needMainLevel);
            }
            return;
        }
        if (Player.player.Crystal < nextCS.levelUpCrystal)
		{
            StatusBar_Model.popCoinBuyRes(nextCS.levelUpCrystal - Player.player.Crystal ,0);
			return;
		}

		if(!Player.player.haveSCV())
		{
			UIManager.popWarning("not_enough_SCV",StatusBar_View.showBuyScv);
			return;
		}

        // The confirmation closes only when every check has passed.
        IsReadyUp = false;
        sendUp(ColonizeShipBehaviour.current.colonizeStation.uid);

	}
	public void CancelUp()
	{
		// sendCancel runs only if the player confirms the dialog.
		UIManager.popDialog("cancel_bld_warning",null,sendCancel);
	}
	public void UpFinish()
	{
		// The %u% placeholder in the localized text is replaced by the current CoinCost.
		string s = Localization.Get("finishColonizeShip");
		s= s.Replace("%u%",CoinCost.ToString());
		UIManager.popDialog(s,null,FinishNow);
	}
	/// <summary>
	/// Compares coins against the CoinCost last computed by the coroutine. On success it removes
	/// the local timer event and clears colonizeUpgradeEvent before sending, so the local countdown
	/// stops without waiting for the reply.
	/// </summary>
	public void FinishNow()
	{
		if(Player.player.Coin < CoinCost)
		{
			UIManager.popDialog("not_enough_ucoin",null,StatusBar_Model.toStore);
			return;
		}
        TimeEventManager.removeTimeEvent(ColonizeShipBehaviour.current.colonizeStation.colonizeUpgradeEvent);
        ColonizeShipBehaviour.current.colonizeStation.colonizeUpgradeEvent = null;
		sendFinish(ColonizeShipBehaviour.current.colonizeStation.uid);
	
	}

    /// <summary>
    /// Each request is written as a short, then a byte, then the payload, in this order. The
    /// replies come back through OnReciveData.
    /// </summary>
    void sendUp(int shipUid)
	{
		UnityEngine.Debug.Log("发送殖民舰升级请求：UID="+shipUid);
        ByteBuffer data = new ByteBuffer();
		data.writeShort(3012);
		data.writeByte_(8);
		data.writeInt(shipUid);
		GameTcpClient.Send(data);

    }
	/// <summary>
	/// Uses the shown ship's uid at the moment the dialog is confirmed.
	/// </summary>
	void sendCancel()
	{
        ByteBuffer data = new ByteBuffer();
		data.writeShort(MessageId.MODULE);
		data.writeByte_(22);
		data.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
		GameTcpClient.Send(data);
	}

    void sendFinish(int shipUid)
	{
		UnityEngine.Debug.Log("发送殖民舰立刻完成升级请求：UID="+shipUid);
        ByteBuffer data = new ByteBuffer();
		data.writeShort(MessageId.MODULE);
		data.writeByte_(20);
		data.writeInt(shipUid);
		GameTcpClient.Send(data);
	}

    //****************************************
    //*   END
    //***************************************
}

/// <summary>
/// Bindable list entry for one skin. The icon, localized name and coin price are set once from the
/// sample in the constructor, and the popup starts hidden.
/// </summary>
public class SkinButton : Context
{
    public ColonizeSkin skin;

    public SkinButton(ColonizeSkin ck)
    {
        this.skin = ck;
        Icon = ck.icon;
        Name = Localization.Get(ck.name);
        CoinCost = ck.costValue;
        ShowPop = false;
    }

    private readonly EZData.Property<bool> _privateVisibleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> VisibleProperty { get { return _privateVisibleProperty; } }
    public bool Visible
    {
        get { return VisibleProperty.GetValue(); }
        set { VisibleProperty.SetValue(value); }
    }

    /// <summary>
    /// True when the skin is not in SkinOwned. refreshSkins sets it and unlockSkin clears it after
    /// a purchase.
    /// </summary>
    private readonly EZData.Property<bool> _privateInSaleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> InSaleProperty { get { return _privateInSaleProperty; } }
    public bool InSale
    {
        get { return InSaleProperty.GetValue(); }
        set { InSaleProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateIconProperty = new EZData.Property<string>();
    public EZData.Property<string> IconProperty { get { return _privateIconProperty; } }
    public string Icon
    {
        get { return IconProperty.GetValue(); }
        set { IconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
    public EZData.Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name
    {
        get { return NameProperty.GetValue(); }
        set { NameProperty.SetValue(value); }
    }

    private readonly EZData.Property<int> _privateCoinCostProperty = new EZData.Property<int>();
    public EZData.Property<int> CoinCostProperty { get { return _privateCoinCostProperty; } }
    public int CoinCost
    {
        get { return CoinCostProperty.GetValue(); }
        set { CoinCostProperty.SetValue(value); }
    }

    /// <summary>
    /// Controls the purchase popup. Selection opens it for skins still for sale, and selecting
    /// another entry or completing the purchase hides it.
    /// </summary>
    private readonly EZData.Property<bool> _privateShowPopProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ShowPopProperty { get { return _privateShowPopProperty; } }
    public bool ShowPop
    {
        get { return ShowPopProperty.GetValue(); }
        set { ShowPopProperty.SetValue(value); }
    }

    /// <summary>
    /// The coin check happens locally. The server reply then updates Coin and ownership in
    /// ShipEdit_Model.OnReciveData.
    /// </summary>
    public void buySkin()
    {
        if (Player.player.Coin < CoinCost)
        {
            UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
            return;
        }
        sendBuySkin();
    }

    void sendBuySkin()
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3018);
        data.writeByte_(16);
        data.writeShort(skin.sid);
        GameTcpClient.Send(data);
    }

    /// <summary>
    /// Updates the local icon and model first, then tells the server which skin to use. It always
    /// targets ColonizeShipBehaviour.current's uid, whatever station the button was built for.
    /// </summary>
    public void setSkin()
    {
        ShipEdit_Model.refreshUseSkin(skin);
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3012);
        data.writeByte_(21);//设置id
        data.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
        data.writeShort(skin.sid);
        GameTcpClient.Send(data);
    }
}
