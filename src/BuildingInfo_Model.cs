/*
 * Backs the building info panel from Building_Model.CurrentBuilding, filling the name and
 * description, plus the level-up cost, icon and time when that building type is not yet present at
 * its location. refresh recomputes these values. It runs again on build start, finish and cancel
 * events for the same building type, and on any crystal or metal change. refreshBldClock runs as a
 * coroutine and checks once per second whether an upgrade is running. It tracks the upgrade's
 * remaining time and progress and keeps the cost hidden while the upgrade runs.
 */
using System.Collections;
using UnityEngine;
using TorleVan.UI;
using EZData;
public class BuildingInfo_Model : UIModel
{
    BuildingInfo_View view;

    /// <summary>
    /// Subscribes at construction to the static Building_Model build events and the player's
    /// crystal and metal change events; each handler ends in refresh.
    /// </summary>
    public BuildingInfo_Model(BuildingInfo_View view)
    {
        this.view = view;
        Building_Model.buidStartEvent += HandleBuildStartEvent;
        Building_Model.buidOverEvent += buidOverEvent;
        Building_Model.buildCancelEvent += buildCancelEvent;
        ShowBuildCost = false;

        Player.player.crystalChange += playerResChange;
        Player.player.metalChange += playerResChange;
    }

    Property<int> _privateNextEXPProperty = new Property<int>();

    public int NextEXP
    {
        get { return NextEXPProperty.GetValue(); }
        set { NextEXPProperty.SetValue(value); }
    }

    public Property<int> NextEXPProperty
    {
        get { return _privateNextEXPProperty; }
    }

    Property<string> _privateBuildingInfoProperty = new Property<string>();

    public string BuildingInfo
    {
        get { return BuildingInfoProperty.GetValue(); }
        set { BuildingInfoProperty.SetValue(value); }
    }

    public Property<string> BuildingInfoProperty
    {
        get { return _privateBuildingInfoProperty; }
    }

    Property<string> _privateBuildingNameProperty = new Property<string>();

    public string BuildingName
    {
        get { return BuildingNameProperty.GetValue(); }
        set { BuildingNameProperty.SetValue(value); }
    }

    public Property<string> BuildingNameProperty
    {
        get { return _privateBuildingNameProperty; }
    }

    Property<string> _privateTimeRemainProperty = new Property<string>();

    public string TimeRemain
    {
        get { return TimeRemainProperty.GetValue(); }
        set { TimeRemainProperty.SetValue(value); }
    }

    public Property<string> TimeRemainProperty
    {
        get { return _privateTimeRemainProperty; }
    }

    Property<float> _privateBuildPerentProperty = new Property<float>();

    public float BuildPerent
    {
        get { return BuildPerentProperty.GetValue(); }
        set { BuildPerentProperty.SetValue(value); }
    }

    public Property<float> BuildPerentProperty
    {
        get { return _privateBuildPerentProperty; }
    }

    Property<bool> _privateShowBuildCostProperty = new Property<bool>();

    public bool ShowBuildCost
    {
        get { return ShowBuildCostProperty.GetValue(); }
        // Stores the value only while no upgrade runs: setting true while InUpgrade is true stores
        // false, so the cost block cannot be shown through this setter during an upgrade.
        set { ShowBuildCostProperty.SetValue(value && !InUpgrade); }
    }

    public Property<bool> ShowBuildCostProperty
    {
        get { return _privateShowBuildCostProperty; }
    }

    Property<bool> _privateInUpgradeProperty = new Property<bool>();

    public bool InUpgrade
    {
        get { return InUpgradeProperty.GetValue(); }
        set { InUpgradeProperty.SetValue(value); }
    }

    public Property<bool> InUpgradeProperty
    {
        get { return _privateInUpgradeProperty; }
    }

    Property<string> _privateCostIconProperty = new Property<string>();

    public string CostIcon
    {
        get { return CostIconProperty.GetValue(); }
        set { CostIconProperty.SetValue(value); }
    }

    public Property<string> CostIconProperty
    {
        get { return _privateCostIconProperty; }
    }

    Property<int> _privateBuildCostProperty = new Property<int>();

    public int BuildCost
    {
        get { return BuildCostProperty.GetValue(); }
        set { BuildCostProperty.SetValue(value); }
    }

    public Property<int> BuildCostProperty
    {
        get { return _privateBuildCostProperty; }
    }

    Property<string> _privateBuildTimeCostProperty = new Property<string>();

    public string BuildTimeCost
    {
        get { return BuildTimeCostProperty.GetValue(); }
        set { BuildTimeCostProperty.SetValue(value); }
    }

    public Property<string> BuildTimeCostProperty
    {
        get { return _privateBuildTimeCostProperty; }
    }

    public void refresh()
    {
        if (Building_Model.CurrentBuilding == null)
        {
            return;
        }

        // E.g. a level 3 building reads as its localized name followed by " Level:3".
        BuildingName = Localization.Get(Building_Model.CurrentBuilding.name) + " Level:" + Building_Model.CurrentBuilding.Level;
        BuildingInfo = Localization.Get(Building_Model.CurrentBuilding.bldInfo);
        // Cost is shown only when this building type is missing from the buildings at its
        // location: the player's own for location 1, the current colonize ship's station for
        // location 2. For any other location, or location 2 with no current ship, ShowBuildCost
        // keeps its previous value.
        if (Building_Model.CurrentBuilding.buildLocation == 1)
            ShowBuildCost = !Player.player.Buildings.ContainsKey(Building_Model.CurrentBuilding.type) && !InUpgrade;
        else if (Building_Model.CurrentBuilding.buildLocation == 2 && ColonizeShipBehaviour.current != null)
            ShowBuildCost = !ColonizeShipBehaviour.current.colonizeStation.buildings.ContainsKey(Building_Model.CurrentBuilding.type) && !InUpgrade;
        if (ShowBuildCost)
        {
            BuildCost = Building_Model.CurrentBuilding.levelUpCrystal;
            NextEXP = Building_Model.CurrentBuilding.exp;
            // Crystal cost wins when positive; otherwise the metal cost and its icon are used, so
            // a building with both costs at zero shows 0 with the metal icon.
            if (BuildCost > 0)
            {
                CostIcon = "Icon_resources_04";
            }
            else
            {
                BuildCost = Building_Model.CurrentBuilding.levelUpMetal;
                CostIcon = "Icon_resources_03";
            }
            BuildTimeCost = Player.getRemainTime(Building_Model.CurrentBuilding.LevelUpTime);
        }
    }

    /// <summary>
    /// The changed amount is ignored; any crystal or metal change just reruns refresh.
    /// </summary>
    void playerResChange(int res)
    {
        refresh();
    }

    /// <summary>
    /// Build events for other building types are ignored; only a match on CurrentBuilding's type
    /// triggers refresh.
    /// </summary>
    void HandleBuildStartEvent(Building newBld)
    {
        if (Building_Model.CurrentBuilding != null && newBld.type == Building_Model.CurrentBuilding.type)
        {
            refresh();
        }
    }

    void buidOverEvent(Building newBld)
    {
        if (Building_Model.CurrentBuilding != null && newBld.type == Building_Model.CurrentBuilding.type)
        {
            refresh();
        }
    }

    void buildCancelEvent(byte type, Building newBld)
    {
        if (Building_Model.CurrentBuilding != null && type == Building_Model.CurrentBuilding.type)
        {
            refresh();
        }
    }

    /// <summary>
    /// Clears the TDUIManager panel before asking the view to navigate back.
    /// </summary>
    public void Onclick()
    {
        TDUIManager.switchTo(TDUIManager.UiTag.None);
        view.back();
    }

    /// <summary>
    /// Endless loop meant to run as a coroutine; the view starts it on show and stops it on hide,
    /// and each pass waits one second.
    /// </summary>
    public IEnumerator refreshBldClock()
    {
        while (true)
        {
            if (Building_Model.CurrentBuilding != null)
            {
                // Recomputed on every tick from whether an upgrade event exists, so it turns false
                // again once upgradeEvent is cleared; the cost block comes back only through a
                // later refresh, such as the one from the build-over event.
                InUpgrade = (Building_Model.CurrentBuilding.upgradeEvent != null);
                if (InUpgrade)
                {
                    TimeRemain = Player.getRemainTime((int)Building_Model.CurrentBuilding.upgradeEvent.remainTime);
                    BuildPerent = Building_Model.CurrentBuilding.upgradeEvent.getPercent();
                    // Hides the cost if it was shown before the upgrade started.
                    if (ShowBuildCost)
                    {
                        ShowBuildCost = false;
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
