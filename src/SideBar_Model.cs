/*
 * Drives the building side bar for either the player's station (location 1) or the colonize ship
 * (location 2). The constructor rebuilds static per-location building catalogues from
 * SampleFactory samples. It also subscribes to Building_Model start, cancel and finish events,
 * first removing the previous instance's handlers so only the newest model reacts.
 * `refreshSideWindow` rebuilds the sorted button list from built and buildable buildings; the
 * events then refresh matching buttons in place, and the view calls `refreshButtonProgress` each
 * frame. Selecting a button toggles it, focuses the camera through the view and sets the current
 * building that `Build` and `Enter` act on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EZData;
using TorleVan.UI;

public class SideBar_Model : UIModel {
    SideBar_View view;
    /// <summary>
    /// Button whose `Toggle` is on; it is switched off when another item is selected.
    /// </summary>
    BuildingListButton lastSelected;
    /// <summary>
    /// Catalogues shared by all instances and refilled by each constructor.
    /// </summary>
    public static List<Building> allStationBlds = new List<Building>();
    public static List<Building> allColonizeShipBlds = new List<Building>();
    /// <summary>
    /// 1 is the station and 2 the colonize ship. It is static, so the view and later instances read
    /// the same choice.
    /// </summary>
    private static int buildLocation = 1;
    public static int BuildLocation
    {
        get
        {
            return buildLocation;
        }
        set
        {
            buildLocation = value;
        }
    }
    /// <summary>
    /// Newest instance, used to unhook the previous instance's event handlers.
    /// </summary>
    private static SideBar_Model current;
    public SideBar_Model(SideBar_View view)
    {
        if (current != null)
        {
            Building_Model.buidStartEvent -= current.buidEvent;
            Building_Model.buildCancelEvent -= current.buildCancelEvent;
            Building_Model.buidOverEvent -= current.buidOverEvent;
        }
        current = this;
        this.view = view;
        init();
        // Handlers are attached only when a player exists at construction.
        if (Player.player != null)
        {
            Building_Model.buidStartEvent += buidEvent;
            Building_Model.buildCancelEvent += buildCancelEvent;
            Building_Model.buidOverEvent += buidOverEvent;
            BuildingList.OnSelectionChange += onSelectionChange;
        }
    }

    private readonly EZData.Property<int> _privateplayerMoneyProperty = new EZData.Property<int>();
    public EZData.Property<int> playerMoneyProperty { get { return this._privateplayerMoneyProperty; } }
    public int playerMoney { get { return this.playerMoneyProperty.GetValue(); } set { this.playerMoneyProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privateMetalProperty = new EZData.Property<int>();
    public EZData.Property<int> MetalProperty { get { return this._privateMetalProperty; } }
    public int Metal { get { return this.MetalProperty.GetValue(); } set { this.MetalProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privateCrystalProperty = new EZData.Property<int>();
    public EZData.Property<int> CrystalProperty { get { return this._privateCrystalProperty; } }
    public int Crystal { get { return this.CrystalProperty.GetValue(); } set { this.CrystalProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privatePranaProperty = new EZData.Property<int>();
    public EZData.Property<int> PranaProperty { get { return this._privatePranaProperty; } }
    public int Prana { get { return this.PranaProperty.GetValue(); } set { this.PranaProperty.SetValue(value); } }
    private readonly EZData.Collection<BuildingListButton> _privateBuildingList = new EZData.Collection<BuildingListButton>(false);
    public EZData.Collection<BuildingListButton> BuildingList { get { return this._privateBuildingList; } }
    private readonly EZData.Property<bool> _privateIsBuildedProperty = new EZData.Property<bool>();
    public EZData.Property<bool> IsBuildedProperty { get { return this._privateIsBuildedProperty; } }
    public bool IsBuilded { get { return this.IsBuildedProperty.GetValue(); } set { this.IsBuildedProperty.SetValue(value); } }
    private readonly EZData.Property<bool> _privateToggleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ToggleProperty { get { return this._privateToggleProperty; } }
    public bool Toggle { get { return this.ToggleProperty.GetValue(); } set { this.ToggleProperty.SetValue(value); } }

    /// <summary>
    /// Clears both catalogues before refilling, so repeated construction does not duplicate
    /// entries. Samples at other locations are ignored.
    /// </summary>
    private void init()
    {
        allStationBlds.Clear();
        allColonizeShipBlds.Clear();
        foreach (Building bld in SampleFactory.buildingSample)
        {
            if (bld.buildLocation == 1)
            {
                addBld(allStationBlds, bld);
            }
            else if (bld.buildLocation == 2)
            {
                addBld(allColonizeShipBlds, bld);
            }
        }
    }

    /// <summary>
    /// Keeps the first sample per type; a later sample with the same type is dropped.
    /// </summary>
    void addBld(List<Building> list, Building bld)
    {
        foreach (Building b in list)
        {
            if (b.type == bld.type)
            {
                return;
            }
        }
        list.Add(bld);
    }


    /// <summary>
    /// A null selection is ignored, which leaves the last button toggled on.
    /// </summary>
    void onSelectionChange()
    {
        if (BuildingList.SelectedItem != null)
        {
            if (lastSelected != null)
            {
                lastSelected.Toggle = false;
            }
            lastSelected = BuildingList.SelectedItem;
            lastSelected.Toggle = true;
            view.focusOn(BuildingList.SelectedItem);
        }

    }

    /// <summary>
    /// At location 1, shows the base info of the slot the orbit camera is aimed at, which `focusOn`
    /// sets. Location 2 has no action.
    /// </summary>
    public void Build()
    {
        if (BuildLocation == 1)
        {
            BuildingBaseBehaviour behaviour = TBOrbit.mainOrbit.Target.GetComponent<BuildingBaseBehaviour>();
            if (behaviour != null)
            {
                BuildingBaseBehaviour.currentBaseBehaviour = behaviour;
                BuildingBaseBehaviour.currentBaseBehaviour.showBaseInfo();
            }
        }
        else if (BuildLocation == 2)
        {
        }
    }

    /// <summary>
    /// Needs a current building. An unbuilt selection shows a warning instead of switching to the
    /// building screen.
    /// </summary>
    public void Enter()
    {
        if (Building_Model.CurrentBuilding != null)
        {
            if (lastSelected != null && lastSelected.BuildTag)
            {
                UIManager.popWarning("SideBar_no_bld");
                return;
            }
            UIManager.switchTo(UiTag.Building);
        }
    }

    /// <summary>
    /// Rebinds each matching button, then forces `InBuild` off and copies the finished level.
    /// Without this, `init` would leave `InBuild` on while an upgrade event is still attached.
    /// </summary>
    void buidOverEvent(Building bld)
    {
        for (int i = 0; i < BuildingList.Count; i++)
        {
            BuildingListButton btn = BuildingList.GetItem(i);
            if (btn.bldType == bld.type)
            {
                //局部刷新
                btn.init(bld);
                btn.InBuild = false;
                btn.Level = bld.Level;
            }
        }
    }


    /// <summary>
    /// Clears `InBuild` on buttons of this type. It removes the button when `bld` is null or the
    /// type no longer exists at the building's location.
    /// </summary>
    void buildCancelEvent(byte type, Building bld)
    {
        for (int i = 0; i < BuildingList.Count; i++)
        {
            BuildingListButton btn = BuildingList.GetItem(i);
            if (btn.bldType == type)
            {
                btn.InBuild = false;
                if (bld == null || (bld.buildLocation == 1 && !Player.player.Buildings.ContainsKey(type)) || (bld.buildLocation == 2 && !ColonizeShipBehaviour.current.colonizeStation.buildings.ContainsKey(type)))
                {
                    BuildingList.Remove(i);
                }
            }
        }
    }

    /// <summary>
    /// Rebinding through `init` sets `InBuild` from the new upgrade event, so progress tracking
    /// starts.
    /// </summary>
    void buidEvent(Building newBld)
    {
        for (int i = 0; i < BuildingList.Count; i++)
        {
            BuildingListButton btn = BuildingList.GetItem(i);
            if (btn.bldType == newBld.type)
            {
                //局部刷新
                btn.init(newBld);
            }
        }
    }

    /// <summary>
    /// Each button updates itself from its own upgrade event.
    /// </summary>
    public void refreshButtonProgress(float nowTime)
    {
        for (int i = 0; i < BuildingList.Count; i++)
        {
            BuildingListButton btn = BuildingList.GetItem(i);
            btn.refreshProgress(nowTime);
        }
    }

    /// <summary>
    /// Only location 1 searches; other locations return null. Returns the first base under the
    /// player's station whose `bindType` matches.
    /// </summary>
    private BuildingBaseBehaviour findBaseBehaviour(byte bldType)
    {
        BuildingBaseBehaviour[] bbs = null;
        if (buildLocation == 1)
        {
            bbs = SpaceStationBehaviour.playerStation.GetComponentsInChildren<BuildingBaseBehaviour>();
        }
        if (bbs != null)
        {
            foreach (BuildingBaseBehaviour bb in bbs)
            {
                if (bb.bindType == bldType)
                {
                    return bb;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first BuildingBehaviour of this type under the station or the colonize ship. It
    /// returns null for any other location or when nothing matches.
    /// </summary>
    private BuildingBehaviour findBuildingBehaviour(byte bldType)
    {
        BuildingBehaviour[] bbs = null;
        if (buildLocation == 1)
        {
            bbs = SpaceStationBehaviour.playerStation.GetComponentsInChildren<BuildingBehaviour>();
        }
        else if (buildLocation == 2)
        {
            bbs = ColonizeShipBehaviour.current.GetComponentsInChildren<BuildingBehaviour>();
        }

        if (bbs != null)
        {
            foreach (BuildingBehaviour bb in bbs)
            {
                if (bb.buildingType == bldType)
                {
                    return bb;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Does nothing without a player. Built buildings (level above 0) become buttons only when a
    /// matching scene object exists. Unbuilt ones are then added from the current location's
    /// catalogue.
    /// </summary>
    public void refreshSideWindow()
    {
        List<BuildingListButton> builds = new List<BuildingListButton>();
        if (Player.player != null)
        {

            if (buildLocation == 1)
            {
                //遍历所有的建筑
                foreach (KeyValuePair<byte, Building> bb in Player.player.Buildings)
                {

                    if (bb.Value.Level > 0)
                    {
                        //显示要显示的位置
                        BuildingBehaviour bh = findBuildingBehaviour(bb.Key);
                        if (bh == null)
                        {
                            continue;
                        }
                        BuildingListButton blb = new BuildingListButton(bb.Value, bh.transform);
                        builds.Add(blb);

                    }

                }
            }
            else if (buildLocation == 2)
            {

                foreach (KeyValuePair<byte, Building> kvp in ColonizeShipBehaviour.current.colonizeStation.buildings)
                {
                    if (kvp.Value.Level > 0)
                    {
                        //显示要显示的位置
                        BuildingBehaviour bh = findBuildingBehaviour(kvp.Key);
                        if (bh == null)
                        {
                            continue;
                        }
                        BuildingListButton blb = new BuildingListButton(kvp.Value, bh.transform);
                        builds.Add(blb);
                    }
                }
            }

            int commandLevel = 0;
            if (BuildLocation == 1)
            {
                //拿到所有已解锁不在玩家空间站的解锁建筑，之所以不用位置上的，是编辑器数据肯能没及时更新
                if (Player.player.Buildings.ContainsKey(Building.BLD_COMMAND_CENTER))
                {
                    commandLevel = Player.player.Buildings[Building.BLD_COMMAND_CENTER].Level;
                }
                foreach (Building baseBuild in allStationBlds)
                {
                    
                    // A type already in the player's table gets no unbuilt button, even at level
                    // 0. The button wraps the base slot's own building and transform, so `focusOn`
                    // can move the camera there.
                    if (!Player.player.Buildings.ContainsKey(baseBuild.type))
                    {
                        BuildingBaseBehaviour bbh = findBaseBehaviour(baseBuild.type);
                        if (bbh != null)
                        {
                            BuildingListButton blb = new BuildingListButton(bbh.building, bbh.transform);
                            builds.Add(blb);
                        }
                    }
                }

            }
            else if (BuildLocation == 2)
            {
                if (Player.player.Buildings.ContainsKey(Building.BLD_COMMAND_CENTER))
                {
                    commandLevel = Player.player.Buildings[Building.BLD_COMMAND_CENTER].Level;
                }
                // An unbuilt colonize-ship building appears only when the command center level
                // reaches its `needMainLevel`; for example, a need of 3 with level 2 hides it.
                foreach (Building b in allColonizeShipBlds)
                {
                    if (!ColonizeShipBehaviour.current.colonizeStation.checkBuild(b.type)
                        && b.needMainLevel <= commandLevel)
                    {
                        BuildingListButton btn = new BuildingListButton(b, null);
                        //null表示在殖民舰上隐藏建造按钮
                        btn.BuildTag = true;
                        builds.Add(btn);
                    }
                }
            }
            //排序
            builds.Sort();
            // The bound collection is cleared and refilled rather than updated item by item, so
            // every button object is new after a refresh.
            BuildingList.Clear();

            foreach (BuildingListButton btn in builds)
            {
                BuildingList.Add(btn);
            }
            BuildingList.Items.Sort();

        }
    }
}
