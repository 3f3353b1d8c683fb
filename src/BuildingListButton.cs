/*
 * Wraps one Building as a bindable side-bar entry. `init` copies the localized name, info text,
 * icon, level and build state into EZData properties. `refreshProgress` keeps the progress,
 * remaining-time and finish-cost values current while an upgrade event exists. `CompareTo` gives
 * the order used when the side bar sorts its buttons, and `finishNow` spends coins to complete the
 * running upgrade. Every other member reads the `building` field that `init` sets, so `init` must
 * run first, and the constructor calls it.
 */
using UnityEngine;
using EZData;
using System;

public class BuildingListButton : EZData.Context, System.IComparable<BuildingListButton>
{
    public Building building;
    /// <summary>
    /// Scene transform the camera moves to when this entry is selected. It is null for entries with
    /// no placed building, and then the side bar skips the camera moves.
    /// </summary>
    public Transform buildingLocation;
    public float pathPoint;
    public BuildingListButton(Building bld, Transform buildingBehaviour)
    {
        buildingLocation = buildingBehaviour;
        init(bld);

    }

    /// <summary>
    /// Orders by `sortIndex` ascending, then breaks ties by building type at location 1 and by
    /// `sid` at location 2. Only this entry's `buildLocation` picks the branch, and any other
    /// location returns 1. Example at location 1: `sortIndex` 2 against 1 returns 1, so the other
    /// entry sorts first; equal `sortIndex` with types 3 and 5 returns -1.
    /// </summary>
    public int CompareTo(BuildingListButton other)
    {
        if (building.buildLocation == 1)
        {
            if (building.sortIndex < other.building.sortIndex)
            {
                return -1;
            }
            else if (building.sortIndex == other.building.sortIndex)
            {
                if (bldType < other.bldType)
                {
                    return -1;
                }
                else if (bldType > other.bldType)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 1;
            }
        }
        else if (building.buildLocation == 2)
        {
            if (building.sortIndex < other.building.sortIndex)
            {
                return -1;
            }
            else if (building.sortIndex == other.building.sortIndex)
            {
                if (building.sid < other.building.sid)
                {
                    return -1;
                }
                else if (building.sid > other.building.sid)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 1;
            }
        }
        return 1;
    }

    /// <summary>
    /// Building type, the key the side bar uses to match build events to buttons.
    /// </summary>
    public byte bldType
    {
        get { return building.type; }
    }
    /// <summary>
    /// Each value below lives in an EZData.Property that the UI binds to. The plain accessors read
    /// and write through that property, not through a field.
    /// </summary>
    private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
    public EZData.Property<string> NameProperty { get { return this._privateNameProperty; } }
    public string Name { get { return this.NameProperty.GetValue(); } set { this.NameProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privateLevelProperty = new EZData.Property<int>();
    public EZData.Property<int> LevelProperty { get { return this._privateLevelProperty; } }
    public int Level { get { return this.LevelProperty.GetValue(); } set { this.LevelProperty.SetValue(value); } }
    private readonly EZData.Property<bool> _privateBuildTagProperty = new EZData.Property<bool>();
    public EZData.Property<bool> BuildTagProperty { get { return this._privateBuildTagProperty; } }
    public bool BuildTag { get { return this.BuildTagProperty.GetValue(); } set { this.BuildTagProperty.SetValue(value); } }
    private readonly EZData.Property<bool> _privateInBuildProperty = new EZData.Property<bool>();
    public EZData.Property<bool> InBuildProperty { get { return this._privateInBuildProperty; } }
    public bool InBuild { get { return this.InBuildProperty.GetValue(); } set { this.InBuildProperty.SetValue(value); } }
    private readonly EZData.Property<float> _privateBuildPercentProperty = new EZData.Property<float>();
    public EZData.Property<float> BuildPercentProperty { get { return this._privateBuildPercentProperty; } }
    public float BuildPercent { get { return this.BuildPercentProperty.GetValue(); } set { this.BuildPercentProperty.SetValue(value); } }
    private readonly EZData.Property<string> _privateBuildingIconProperty = new EZData.Property<string>();
    public EZData.Property<string> BuildingIconProperty { get { return this._privateBuildingIconProperty; } }
    public string BuildingIcon { get { return this.BuildingIconProperty.GetValue(); } set { this.BuildingIconProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privateBuildCostProperty = new EZData.Property<int>();
    public EZData.Property<int> BuildCostProperty { get { return this._privateBuildCostProperty; } }
    public int BuildCost { get { return this.BuildCostProperty.GetValue(); } set { this.BuildCostProperty.SetValue(value); } }
    private readonly EZData.Property<string> _privateNeedTimeProperty = new EZData.Property<string>();
    public EZData.Property<string> NeedTimeProperty { get { return this._privateNeedTimeProperty; } }
    public string NeedTime { get { return this.NeedTimeProperty.GetValue(); } set { this.NeedTimeProperty.SetValue(value); } }
    private readonly EZData.Property<bool> _privateToggleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ToggleProperty { get { return this._privateToggleProperty; } }
    public bool Toggle { get { return this.ToggleProperty.GetValue(); } set { this.ToggleProperty.SetValue(value); } }
    private readonly EZData.Property<string> _privateBuildInfoProperty = new EZData.Property<string>();
    public EZData.Property<string> BuildInfoProperty { get { return this._privateBuildInfoProperty; } }
    public string BuildInfo { get { return this.BuildInfoProperty.GetValue(); } set { this.BuildInfoProperty.SetValue(value); } }

    /// <summary>
    /// Does nothing without an upgrade event or once `InBuild` is false. Otherwise it copies the
    /// event's percentage, then clears `InBuild` when the event is over. The remaining-time text
    /// and finish cost are updated only while the event still runs, so their last values stay as
    /// they were after completion.
    /// </summary>
    public void refreshProgress(float nowTime)
    {
        if (building.UpgradeEvent == null)
            return;
        if (InBuild)
        {
            BuildPercent = building.UpgradeEvent.getPercent();
            InBuild = !building.UpgradeEvent.isOver();
            if (InBuild)
            {
                NeedTime = Player.getRemainTime((int)building.UpgradeEvent.remainTime);
                BuildCost = Player.getTimeCost(building.UpgradeEvent.remainTime);
            }
           
        }
    }


    /// <summary>
    /// With fewer coins than `BuildCost`, it opens the not-enough dialog with
    /// StatusBar_Model.toStore as its callback and stops. Otherwise the local timer is removed and
    /// detached before the finish request is sent, so `refreshProgress` stops reading this event at
    /// once.
    /// </summary>
    public void finishNow()
    {

        if (Player.player.Coin < BuildCost)
        {
            TorleVan.UI.UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
            return;
        }
        TimeEventManager.removeTimeEvent(building.UpgradeEvent);
        building.UpgradeEvent = null;
        Building_Model.sendFinishNow(building);
    }


    /// <summary>
    /// Rebinds the entry to `bld`; the side bar calls this again on build events to refresh a
    /// button in place.
    /// </summary>
    public void init(Building bld)
    {
        building = bld;
        Name = Localization.Get(bld.name);
        BuildInfo = Localization.Get(bld.bldInfo + "_1");
        // `Level` is copied only when the building type exists at its location: the player's
        // station for 1, the colonize station for 2. Otherwise `Level` keeps its previous value,
        // which is 0 on a new entry.
        if (bld.buildLocation == 1)
        {
            if (Player.player.Buildings.ContainsKey(bld.type))
            {
                Level = bld.level;
            }
        }else if(bld.buildLocation == 2){

            if (ColonizeShipBehaviour.current.colonizeStation.buildings.ContainsKey(bld.type))
            {
                Level = bld.level;
            }
        }
        // `BuildTag` marks an unbuilt entry (level 0 or below). SideBar_Model.Enter refuses to
        // open such an entry.
        BuildTag = (building.Level <= 0);
        BuildingIcon = bld.buildIcon;
        // `InBuild` starts true exactly when an upgrade event is attached, which is what lets
        // `refreshProgress` begin tracking it.
        InBuild = (building.UpgradeEvent != null);
    }
}
