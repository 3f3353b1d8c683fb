/*
 * Backs the tech upgrade screen, which has three tabs: ships, colonize stations and turrets. It
 * builds the button lists from player data. It keeps the selected button of each tab and the one
 * pending upgrade button in static fields, which E_AbilityButton reads. AbilityList is rebuilt
 * from the selected item's abilities whenever the tab, the selection or the advance level changes.
 * Replies to upgrade requests arrive in OnReciveData, which updates player data, swaps in the new
 * object, refreshes buttons and totals, and clears the pending button. ClassIndex is static and is
 * 0 until a switch method runs.
 */
using System;
using System.Collections.Generic;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;
using EZData;



public class Evolve_Model : UIModel
{
    /// <summary>
    /// 船体对应的Tab下标
    /// </summary>
    public const int INDEX_SHIP = 1;
    /// <summary>
    /// 运输艇(殖民飞机)对应的Tab下标
    /// </summary>
    public const int INDEX_COLONIZE = 2;
    /// <summary>
    /// 炮塔对应的Tab下标
    /// </summary>
    public const int INDEX_TURRET = 3;
    /// <summary>
    /// Used to change the stage, switch which list is visible, and load the displayed models.
    /// </summary>
    private Evolve_View view;
    /// <summary>
    /// 当前选中的船体按钮
    /// </summary>
    static public E_ShipButton selectShip;
    /// <summary>
    /// These selections are static, so they are shared with E_AbilityButton.UpAbility and the
    /// response handler, which assumes the matching one is set.
    /// </summary>
    static public E_ColonizeButton selectColonize;
    static public E_TurretButton selectTurret;
    /// <summary>
    /// Non-null exactly while an upgrade request is waiting for a reply. It blocks further requests
    /// and receives the refreshed ability when the reply arrives.
    /// </summary>
    static public E_AbilityButton sendUpButton;

    [DataContext(DisplayName = "NowATRLevel_Label", Editor = DataContextEditor.Basic)]
    public string NowAtrLevel { get { return NowAtrLevelProperty.GetValue(); } set { NowAtrLevelProperty.SetValue(value); } }
    private readonly Property<string> _privateNowAtrLevelProperty = new Property<string>();
    [DataContext(Constant = true)]
    public Property<string> NowAtrLevelProperty
    {
        get { return _privateNowAtrLevelProperty; }
    }
    [DataContext(DisplayName = "NextATRLevel_Label", Editor = DataContextEditor.Basic)]
    public string NextAtrLevel { get { return NextAtrLevelProperty.GetValue(); } set { NextAtrLevelProperty.SetValue(value); } }
    private readonly Property<string> _privateNextAtrLevelProperty = new Property<string>();
    [DataContext(Constant = true)]
    public Property<string> NextAtrLevelProperty
    {
        get { return _privateNextAtrLevelProperty; }
    }


    /// <summary>
    /// Static, so the last chosen tab carries over between shows. refreshAbilityList switches on
    /// literals 1, 2 and 3, which match the INDEX constants.
    /// </summary>
    static private readonly Property<int> _privateClassIndexProperty = new Property<int>();
    /// <summary>
    /// 当前Tat对应的下标
    /// </summary>
    [DataContext(DisplayName = "ClassIndex", Editor = DataContextEditor.Basic)]
    static public int ClassIndex { get { return ClassIndexProperty.GetValue(); } set { ClassIndexProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    static public Property<int> ClassIndexProperty
    {
        get { return _privateClassIndexProperty; }
    }
    /// <summary>
    /// 当前科技数据集合
    /// </summary>
    [DataContext(DisplayName = "AbilityList", Editor = DataContextEditor.Basic)]
    public Collection<E_AbilityButton> AbilityList { get { return _privateAbilityList; } }
    private readonly Collection<E_AbilityButton> _privateAbilityList = new Collection<E_AbilityButton>(false);


    /// <summary>
    /// 船体按钮集合
    /// </summary>
    [DataContext(DisplayName = "ShipList", Editor = DataContextEditor.Basic)]
    public Collection<E_ShipButton> ShipList { get { return _privateShipList; } }
    private readonly Collection<E_ShipButton> _privateShipList = new Collection<E_ShipButton>(false);
    /// <summary>
    /// 运输艇（殖民飞机）按钮集合
    /// </summary>
    [DataContext(DisplayName = "ColonizeList", Editor = DataContextEditor.Basic)]
    public Collection<E_ColonizeButton> ColonizeList { get { return _privateColonizeList; } }
    private readonly Collection<E_ColonizeButton> _privateColonizeList = new Collection<E_ColonizeButton>(false);
    /// <summary>
    /// 炮塔按钮集合
    /// </summary>
    [DataContext(DisplayName = "TurretList", Editor = DataContextEditor.Basic)]
    public Collection<E_TurretButton> TurretList { get { return _privateTurretList; } }
    private readonly Collection<E_TurretButton> _privateTurretList = new Collection<E_TurretButton>(false);


    private readonly Property<int> _privatePlayerCCoinProperty = new Property<int>();
    /// <summary>
    /// 玩家C币
    /// </summary>
    [DataContext(DisplayName = "Ccoin", Editor = DataContextEditor.Basic)]
    public int PlayerCCoin { get { return PlayerCCoinProperty.GetValue(); } set { PlayerCCoinProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<int> PlayerCCoinProperty
    {
        get { return _privatePlayerCCoinProperty; }
    }
    private readonly Property<string> _privateTotalPointsProperty = new Property<string>();
    [DataContext(DisplayName = "highly_unlocked", Editor = DataContextEditor.Basic)]
    public string TotalPoints { get { return TotalPointsProperty.GetValue(); } set { TotalPointsProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> TotalPointsProperty
    {
        get { return _privateTotalPointsProperty; }
    }
    /// <summary>
    /// The lists are filled before the handlers are attached, so building them fires no selection
    /// handler. Building completion, merit changes, selections, server data and station list
    /// changes are then routed to this model.
    /// </summary>
    public Evolve_Model(Evolve_View view)
    {
        this.view = view;
        refreshButtonList();
        Building_Model.buidOverEvent += HandleBuildOverEvent;
        Player.player.corpsMeritChange += corpsMeritChange;
        ShipList.OnSelectionChange += OnShipListChange;
        ColonizeList.OnSelectionChange += OnColonizeListChange;
        TurretList.OnSelectionChange += OnTurretListChange;
        GameTcpClient.onReciveData += OnReciveData;
        Player.player.colonizeStationListChange += HandleColonizeStationListChange;
    }

    void HandleColonizeStationListChange(List<ColonizeStation> colonizeStationList)
    {
        refreshButtonList();
    }

    /// <summary>
    /// Only tech and factory buildings trigger a rebuild; the ship list comes from FactoryBuilding
    /// and ship locks depend on the tech building level.
    /// </summary>
    void HandleBuildOverEvent(Building newBld)
    {
        if (newBld != null && ((newBld is TechBuilding) || (newBld is FactoryBuilding)))
        {
            refreshButtonList();
            refreshAbilityList();
        }
    }

    /// <summary>
    /// Refreshes every button and pushes the current merit into PlayerCCoin, because
    /// corpsMeritChange otherwise runs only when merit changes.
    /// </summary>
    public override void show()
    {
        refreshAllButtons();
        corpsMeritChange(Player.player.CorpsMerit);
        base.show();
    }
    /// <summary>
    /// 刷新总分
    /// </summary>
    /// <param name="nowLevel"></param>
     public void refreshTotalPoints(int nowLevel)
    {
        // nowLevel is clamped to 0..4 to index evolveLevel, and the levels of every ability in
        // AbilityList are summed. For example, levels 2, 3 and 1 against a target of 10 give
        // "6/10"; once the total reaches the target only "6" is shown. The sum reads AbilityList,
        // so this must run after that list is rebuilt.
        int TotalLevel = GameContents.evolveLevel[Mathf.Clamp(nowLevel,0,4)];
        int total = 0;
        foreach(E_AbilityButton etem in AbilityList.Items)
        {
            total += etem.ab.level;
        }
        if (total < TotalLevel)
        {
            TotalPoints = total.ToString()+"/"+TotalLevel.ToString();
        }
        else
        {
            TotalPoints = total.ToString();
        }
    }
    /// <summary>
    /// 收到玩家功勋值变化
    /// </summary>
    /// <param name="value"></param>
    private void corpsMeritChange(int value)
    {
        PlayerCCoin = value;
    }
    /// <summary>
    /// 跳转到商店页面购买C币
    /// </summary>
    public void BuyCCoin()
    {
        // The store opens on the tab with index 2.
        Store_Model.CurrentIndex = 2;
        UIManager.switchTo(UiTag.Store);
    }
    /// <summary>
    /// 刷新所有按钮
    /// </summary>
    public void refreshAllButtons()
    {
        // Null entries are skipped. Each button re-reads its own object and the building state.
        foreach (var item in ShipList.Items)
        {
            if (item != null)
                item.refresh();
        }
        foreach (var item in TurretList.Items)
        {
            if (item != null)
                item.refresh();
        }
        foreach (var item in ColonizeList.Items)
        {
            if (item != null)
                item.refresh();
        }
    }
    /// <summary>
    /// 刷新运输艇按钮
    /// </summary>
    /// <param name="colonizer"></param>
    private void refreshColonizeButton(ColonizeStation colonizer)
    {
        // Replaces the object in every colonize button whose type matches and refreshes it. A null
        // argument does nothing.
        if (colonizer != null)
        {
            foreach (var item in ColonizeList.Items)
            {
                if (item.colonize.type == colonizer.type)
                {
                    item.colonize = colonizer;
                    item.refresh();
                }
            }
        }
    }
    /// <summary>
    /// 刷新炮塔按钮
    /// </summary>
    /// <param name="fort"></param>
    private void refreshTurretButton(Fort fort)
    {
        if(fort!=null)
        {
            foreach(E_TurretButton item in TurretList.Items)
            {
                if(item.turret.type==fort.type)
                {
                    item.turret = fort;
                    item.refresh();
                }
            }
        }
    }
    /// <summary>
    /// 刷新船体按钮
    /// </summary>
    /// <param name="ship"></param>
    private void refreshShipButton(Ship ship)
    {
        if(ship!=null)
        {
            foreach(E_ShipButton item in ShipList.Items)
            {
                if(item.ship.type == ship.type)
                {
                    item.ship = ship;
                    item.refresh();
                }
            }
        }
    }
    /// <summary>
    /// 服务器协议监听
    /// </summary>
    /// <param name="id"></param>
    /// <param name="data"></param>
    public void OnReciveData(short id,ByteBuffer data)
    {
        // Each reply starts with a success bool, and the fields must be read in the order the
        // server wrote them. A ship success carries merit, ship type byte, ability type int and a
        // short, then the ship body.
        if(id==1200)
        {
            if(data.readBool())
            {
                Player.player.CorpsMerit = data.readInt();
                byte type = data.readByte_();
                int abilityType = data.readInt();
                short advanceType = data.readShort();
                // The short picks the prototype instance from SampleFactory, and bytesRead fills
                // it from the rest of the buffer.
                Ship ship = SampleFactory.shipSample.getInstance(advanceType )as Ship;
                ship.bytesRead(data);
                selectShip.ship = ship;
                // The ability list is rebuilt only if the advance level rose or the ship is new to
                // the player, because only then can abilities unlock. The stored ship is then
                // replaced and shipChange raised.
                if (Player.player.Ships.ContainsKey(type))
                {
                    if (ship.advanceLevel > Player.player.Ships[type].advanceLevel)
                    {
                        refreshAbilityList();
                    }
                    Player.player.Ships[type] = ship;
                    if (Player.player.shipChange != null)
                    {
                        Player.player.shipChange(ship);
                    }
                }
                else
                {
                    Player.player.Ships.Add(type, ship);
                    refreshAbilityList();
                    if (Player.player.shipChange != null)
                    {
                        Player.player.shipChange(ship);
                    }
                }
                // The pending button takes the new object's ability of the same type, so it shows
                // post-upgrade values.
                if (sendUpButton != null)
                {
                    sendUpButton.ab = Player.player.Ships[type].getAbility(abilityType);
                    sendUpButton.refresh();
                }
                refreshShipButton(ship);
                refreshTotalPoints(ship.advanceLevel);
            }
            else
            {
                // On failure the merit value still comes before the message, so it is read first
                // to reach the string.
                Player.player.CorpsMerit = data.readInt();
                TorleVan.UI.UIManager.popWarning(data.readUTF(false));
            }
            // The pending state is cleared on both success and failure, which allows the next
            // request.
            if (sendUpButton != null)
                sendUpButton.IsSend = false;
            sendUpButton = null;
        }
        else if (id == 1201)
        {
            if(data.readBool())
            {
                // Turret replies use the same layout as ship replies. fortsChange is raised only
                // when the turret is new to the player.
                Player.player.CorpsMerit = data.readInt();
       
                byte type = data.readByte_();
                int  abilityType = data.readInt();
                short advanceType=data.readShort();
                Fort fort = SampleFactory.fortSample.getInstance(advanceType) as Fort;
                fort.bytesRead(data);
                selectTurret.turret = fort;
                if(Player.player.Forts.ContainsKey(type))
                {
                    if(fort.advanceLevel > Player.player.Forts[type].advanceLevel)
                    {
                        refreshAbilityList();
                    }
                    Player.player.Forts[type] =fort;
                }
                else
                {
                    Player.player.Forts.Add(type,fort);
                    refreshAbilityList();
                    if (Player.player.fortsChange != null)
                    {
                        Player.player.fortsChange(Player.player.Forts);
                    }
                }
                if(sendUpButton!=null)
                {
                    sendUpButton.ab = Player.player.Forts[type].getAbility(abilityType);
                    sendUpButton.refresh();
                }
                refreshTurretButton(fort);
                refreshTotalPoints(fort.advanceLevel);
            }
            else
            {
                // Unlike the ship failure, no merit value is read here; only the message follows
                // the bool.
                TorleVan.UI.UIManager.popWarning(data.readUTF(false));
            }
            if (sendUpButton != null)
                sendUpButton.IsSend = false;
            sendUpButton = null;
        }
        else if(id == 1202)
        {
            if(data.readBool())
            {
                Debug.Log("----TECH_REFIT_COLONIZE_RSP----");
                Player.player.CorpsMerit = data.readInt();
                int stationUid = data.readInt();
                int abilityType = data.readInt();
                // The station is updated in place, found by uid. Its advance level is saved before
                // bytesRead overwrites it, so the two can be compared. The short is read and
                // discarded to keep the buffer position aligned.
                ColonizeStation colonizeStation = Player.player.getColonizeStationByUID(stationUid);
                int oldAdvanceLevel = colonizeStation.advanceLevel;
                data.readShort();
                colonizeStation.bytesRead(data);
                selectColonize.colonize = colonizeStation;
                if(colonizeStation.advanceLevel>oldAdvanceLevel)
                {
                    refreshAbilityList();
                }
                if (sendUpButton != null)
                {
                    sendUpButton.ab = colonizeStation.getAbility(abilityType);
                    sendUpButton.refresh();
                }
                refreshColonizeButton(colonizeStation);
                refreshTotalPoints(colonizeStation.advanceLevel);
            }
            else
            {
                TorleVan.UI.UIManager.popWarning(data.readUTF(false));
            }
            if (sendUpButton != null)
                sendUpButton.IsSend = false;
            sendUpButton = null;
        }
    }
    /// <summary>
    /// 根据主类型  获取参数按钮
    /// </summary>
    /// <param name="abilityType"></param>
    /// <returns></returns>
    private E_AbilityButton getAbilityButton(int abilityType)
    {
        // Returns the first button whose ability type matches, or null if none matches.
        foreach(E_AbilityButton item in AbilityList.Items)
        {
            if(item.ab.type == abilityType)
            {
                return item;
            }
        }
        return null;
    }
    //--------------------切换管理--------------------------
    private void OnShipListChange()
    {
        // Selecting nothing or re-selecting the current item does nothing. Otherwise the old
        // toggle is cleared, the new one set, and the abilities and totals rebuilt.
        if (ShipList == null) return;
        if (ShipList.SelectedItem == null) return;
        if (ShipList.SelectedItem == selectShip)
            return;

        if (selectShip != null)selectShip.Toggle = false;
        selectShip = ShipList.SelectedItem;
        selectShip.Toggle = true;
        refreshAbilityList();
        refreshTotalPoints(selectShip.ship.AdvanceLevel);
    }
    private void OnColonizeListChange()
    {
        if (ColonizeList == null) return;
        if (ColonizeList.SelectedItem == null) return;
        if (ColonizeList.SelectedItem == selectColonize)
            return;

        if (selectColonize != null)
            selectColonize.ColonizeToggle = false;
        selectColonize = ColonizeList.SelectedItem;
        selectColonize.ColonizeToggle = true;
        refreshAbilityList();
        refreshTotalPoints(selectColonize.colonize.AdvanceLevel);
    }
    private void OnTurretListChange()
    {
        if (TurretList == null) return;
        if (TurretList.SelectedItem == null) return;
        if (TurretList.SelectedItem == selectTurret)
            return;
        if (selectTurret != null) selectTurret.Toggle = false;
        selectTurret = TurretList.SelectedItem;
        selectTurret.Toggle = true;
        refreshAbilityList();
        refreshTotalPoints(selectTurret.turret.AdvanceLevel);
    }

    /// <summary>
    /// Each list is cleared and rebuilt. Ships come from FactoryBuilding and colonize entries from
    /// the player's station list. Turrets are listed only if an ammunition building exists, and
    /// only those with needLevel at or below its level, so needLevel 3 with a level-2 building is
    /// left out.
    /// </summary>
    private void refreshButtonList()
    {
        ShipList.Clear();
        List<Ship> ls = FactoryBuilding.getAllBattleShips();
        foreach (Ship item in ls)
        {
            E_ShipButton buti = new E_ShipButton(item);
            ShipList.Add(buti);
        }
        ColonizeList.Clear();
        foreach(ColonizeStation item in Player.player.ColonizeStationList)
        {
            E_ColonizeButton buti = new E_ColonizeButton(item);
            buti.ColonizeToggle = false;
            ColonizeList.Add(buti);         
        }
        TurretList.Clear();
        if (Player.player.Buildings.ContainsKey(Building.AMMUNITION))
        {
            AmmunitionBuilding ammu = (AmmunitionBuilding)Player.player.Buildings[Building.AMMUNITION];
            List<Fort> ls1 = ammu.getAllBuildTurrets();
            foreach (Fort item in ls1)
            {
                if (item.needLevel <= ammu.level)
                {
                    E_TurretButton buti = new E_TurretButton(item);
                    buti.Toggle = false;
                    TurretList.Add(buti);
                }
            }
        }
    }
    /**
        *  船体科技 
        */
    public void switchShipTech()
    {
        // ClassIndex must be set before refreshAbilityList, which switches on it. If nothing is
        // selected yet, the first ship is chosen.
        ClassIndex = INDEX_SHIP;
        view.stage.changeStatge(ClassIndex);
        view.stage.setFlyEffects(true);
        if(selectShip==null)
        {
            selectShip = ShipList.GetItem(0);
            selectShip.Toggle = true;
        }
        // List indices differ from the tab constants: 0 is ships, 1 is turrets and 2 is colonize.
        view.switchList(0); 
        refreshAbilityList();
        refreshTotalPoints(selectShip.ship.AdvanceLevel);
    }
    /**
     * 运输艇科技
     */
    public void switchColonizeTech()
    {
        ClassIndex = INDEX_COLONIZE;
        view.stage.changeStatge(ClassIndex);
        view.stage.setFlyEffects(false);
        if (selectColonize == null)
        {
            selectColonize = ColonizeList.GetItem(0);
            selectColonize.ColonizeToggle = true;
        }
        view.switchList(2); 
        refreshAbilityList();
        refreshTotalPoints(selectColonize.colonize.AdvanceLevel);
    }
    /**
     * 炮台科技
     */
    public void switchTurretTech()
    {
        ClassIndex = INDEX_TURRET;
        view.stage.changeStatge(ClassIndex);
        view.stage.setFlyEffects(false);
        if(selectTurret == null)
        {
            selectTurret = TurretList.GetItem(0);
            // The turret list can be empty when there is no ammunition building, hence the null
            // checks here only.
            if (selectTurret != null) selectTurret.Toggle = true;
        }
        view.switchList(1);
        refreshAbilityList();
        if (selectTurret != null) refreshTotalPoints(selectTurret.turret.AdvanceLevel);
    }
    /// <summary>
    /// 刷新科技等级
    /// </summary>
    /// <param name="leftLevel"></param>
    /// <param name="rightLevel"></param>
    private void refreshLevelName(int leftLevel,int rightLevel)
    {
        // Both levels are clamped to 0..5 before forming the key. At advance level 5 the next
        // level 6 clamps to 5, so both labels show the same name.
        this.NowAtrLevel = Localization.Get("advanced_name_0"+Mathf.Clamp(leftLevel,0,5));
        this.NextAtrLevel = Localization.Get("advanced_name_0" + Mathf.Clamp(rightLevel, 0, 5));
    }
    /// <summary>
    /// 参数按钮
    /// </summary>
    private void refreshAbilityList()
    {
        // Clears the list, then makes one button per ability of the selected item, unlocked when
        // needAdvanceLevel is at or below the item's advanceLevel. It also loads the current model
        // plus a preview whose suffix is advance+1 clamped to 1..5. For example, level 2 gives
        // path + "_03" and level 5 gives "_05".
        AbilityList.Clear();
        List<E_AbilityButton> listAll = new List<E_AbilityButton>();
        int? nowLevel = null;
        switch (ClassIndex)
        {
            case 1://飞机
                if(selectShip != null)
                {
                    foreach(Ability item in selectShip.ship.abilitys.Values)
                    {
                        E_AbilityButton buti1 = new E_AbilityButton(item);
                        buti1.IsUnlock = buti1.ab.needAdvanceLevel <= selectShip.ship.advanceLevel;
                        listAll.Add(buti1);
                    }
                    nowLevel = selectShip.ship.advanceLevel;
                    refreshLevelName(selectShip.ship.advanceLevel, selectShip.ship.advanceLevel+1);
                    view.refreshModel(INDEX_SHIP,selectShip.ship.getPath(),selectShip.ship.path+ "_0"+Mathf.Clamp(selectShip.ship.advanceLevel+1,1,5).ToString());
                }
                break;
            case 2://运输艇
                if (selectColonize != null)
                {
                    foreach (Ability item in selectColonize.colonize.abilitys.Values)
                    {
                        E_AbilityButton buti1 = new E_AbilityButton(item);
                        buti1.IsUnlock = buti1.ab.needAdvanceLevel <= selectColonize.colonize.advanceLevel;
                        listAll.Add(buti1);
                    }
                    nowLevel = selectColonize.colonize.advanceLevel;
                    refreshLevelName(selectColonize.colonize.advanceLevel, selectColonize.colonize.advanceLevel + 1);
                    view.refreshModel(INDEX_COLONIZE, selectColonize.colonize.getPath(), selectColonize.colonize.path + "_0"+Mathf.Clamp(selectColonize.colonize.advanceLevel + 1, 1, 5).ToString());
                }
                break;
            case 3://炮塔
                if(selectTurret!=null)
                {
                    foreach(Ability item in selectTurret.turret.abilitys.Values)
                    {
                        E_AbilityButton buti1 = new E_AbilityButton(item);
                        buti1.IsUnlock = buti1.ab.needAdvanceLevel <= selectTurret.turret.advanceLevel;
                        listAll.Add(buti1);
                    }
                    nowLevel = selectTurret.turret.advanceLevel;
                    refreshLevelName(selectTurret.turret.advanceLevel, selectTurret.turret.advanceLevel + 1);
                    view.refreshModel(INDEX_TURRET, selectTurret.turret.getPath(), selectTurret.turret.path + "_0" + Mathf.Clamp(selectTurret.turret.advanceLevel + 1, 1, 5).ToString());
                }
                break;
        }
        // Sorted with E_AbilityButton.CompareTo, so the order is by required advance level.
        listAll.Sort();
        foreach (E_AbilityButton item in listAll)
        {
            AbilityList.Add(item);
        }
        // nowLevel stays null when there is no selection or ClassIndex is not 1 to 3; the totals
        // are then left untouched.
        if (nowLevel.HasValue) refreshTotalPoints(nowLevel.Value);
    }
}
