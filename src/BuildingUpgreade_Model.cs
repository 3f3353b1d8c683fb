/*
 * Fills the building upgrade panel from Building_Model.CurrentBuilding. refresh sets the name, the
 * description and, for a command center, the required player level. It also sets the next level's
 * time and experience, found by nextLevelSid, then rebuilds the stat list from getInfo and the
 * unlock icon list from a comma-separated string. The resource type and cost are static fields set
 * by refreshLevelUpCost, so every instance shares them and no instance is needed to set them. The
 * cost text is wrapped in a color tag when the player cannot afford it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorleVan.UI;
using EZData;

public class BuildingUpgreade_Model : UIModel
{
    BuildingUpgreade_View view;

    Property<int> _privateNeedPlayerLevelProperty = new Property<int>();

    public int NeedPlayerLevel
    {
        get { return NeedPlayerLevelProperty.GetValue(); }
        set { NeedPlayerLevelProperty.SetValue(value); }
    }
    public Property<int> NeedPlayerLevelProperty
    {
        get { return _privateNeedPlayerLevelProperty; }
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

    /// <summary>
    /// Static, so one value is shared by all instances and by refreshLevelUpCost.
    /// </summary>
    static Property<string> _privateResTypeProperty = new Property<string>();

    public static string ResType
    {
        get { return ResTypeProperty.GetValue(); }
        set { ResTypeProperty.SetValue(value); }
    }
    public static Property<string> ResTypeProperty
    {
        get { return _privateResTypeProperty; }
    }

    static Property<string> _privateResCostProperty = new Property<string>();

    public static string ResCost
    {
        get { return ResCostProperty.GetValue(); }
        set { ResCostProperty.SetValue(value); }
    }
    public static Property<string> ResCostProperty
    {
        get { return _privateResCostProperty; }
    }
    Property<string> _privateTimeCostProperty = new Property<string>();

    public string TimeCost
    {
        get { return TimeCostProperty.GetValue(); }
        set { TimeCostProperty.SetValue(value); }
    }
    public Property<string> TimeCostProperty
    {
        get { return _privateTimeCostProperty; }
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

    Property<int> _privateUpInfoProperty = new Property<int>();

    public int UpInfo
    {
        get { return UpInfoProperty.GetValue(); }
        set { UpInfoProperty.SetValue(value); }
    }

    public Property<int> UpInfoProperty
    {
        get { return _privateUpInfoProperty; }
    }

    /// <summary>
    /// Both collections are bound lists that refresh clears and refills on each call.
    /// </summary>
    Collection<BuildingProperty> _privatePropertys = new Collection<BuildingProperty>(false);

    public Collection<BuildingProperty> Propertys
    {
        get { return _privatePropertys; }
    }

    Collection<UnlockButton> _privateUnlockIcons = new Collection<UnlockButton>(false);

    public Collection<UnlockButton> UnlockIcons
    {
        get { return _privateUnlockIcons; }
    }

    public BuildingUpgreade_Model(BuildingUpgreade_View view)
    {
        this.view = view;
    }

    /// <summary>
    /// If both crystal and metal costs are positive, the metal block runs last and its icon and
    /// cost are what remain; if neither is positive, both values keep what they held before.
    /// </summary>
    public static void refreshLevelUpCost(Building nextBuild)
    {
        if (nextBuild.levelUpCrystal > 0)
        {
            ResType = "Icon_resources_04";
            string cost = nextBuild.levelUpCrystal.ToString();
            // E.g. a cost of 500 with 400 crystal becomes "[EE2C2C]500[-]"; with 500 or more
            // crystal it stays "500".
            if (Player.player.Crystal < nextBuild.levelUpCrystal)
                cost = "[EE2C2C]" + cost + "[-]";
            else
                cost = nextBuild.levelUpCrystal.ToString();
            ResCost = cost;
        }
        if (nextBuild.levelUpMetal > 0)
        {
            ResType = "Icon_resources_03";
            string cost = nextBuild.levelUpMetal.ToString();
            if (Player.player.Metal < nextBuild.levelUpMetal)
                cost = "[EE2C2C]" + cost + "[-]";
            else
                cost = nextBuild.levelUpMetal.ToString();
            ResCost = cost;
        }
    }

    public void refresh()
    {
        if (Building_Model.CurrentBuilding == null)
        {
            return;
        }

        if (Building_Model.CurrentBuilding.type == Building.BLD_COMMAND_CENTER)
        {
            // When nextLevelSid is 0, NeedPlayerLevel keeps whatever value it had before.
            if (Building_Model.CurrentBuilding.nextLevelSid != 0)
            {
                CenterBuilding nextBuild = SampleFactory.buildingSample.get(Building_Model.CurrentBuilding.nextLevelSid) as CenterBuilding;
                NeedPlayerLevel = nextBuild.needPlayLevel;
            }
        }
        else
        {
            // Only command centers show a required player level; every other type resets it to 0.
            NeedPlayerLevel = 0;
        }
        // UpInfo carries the building type code for binding.
        UpInfo = Building_Model.CurrentBuilding.type;
        BuildingName = Localization.Get(Building_Model.CurrentBuilding.name);
        BuildingInfo = Localization.Get(Building_Model.CurrentBuilding.bldInfo);

        // When no next-level sample is found, NextEXP is reset to 0 but TimeCost keeps its
        // previous text.
        Building bld = SampleFactory.buildingSample.get(Building_Model.CurrentBuilding.nextLevelSid) as Building;
        if (bld != null)
        {
            TimeCost = Player.getRemainTime(bld.LevelUpTime);
            NextEXP = bld.exp;
        }
        else
        {
            NextEXP = 0;
        }
        refreshPropertys(Building_Model.CurrentBuilding);
        refreshUnlockList(Building_Model.CurrentBuilding);
    }

    /// <summary>
    /// Rebuilds the list from scratch with one BuildingProperty per getInfo entry, in order; a null
    /// list leaves it empty.
    /// </summary>
    void refreshPropertys(Building bld)
    {
        if (bld == null)
        {
            return;
        }
        _privatePropertys.Clear();
        List<BuildingInfo> infoList = bld.getInfo();

        if (infoList != null)
        {
            BuildingProperty property = null;
            for (int i = 0; i < infoList.Count; i++)
            {
                property = new BuildingProperty(infoList.Get(i));
                if (property != null)
                {
                    _privatePropertys.Add(property);
                }
            }
        }
    }

    /// <summary>
    /// Clears first, so a null building or an empty icon string leaves no icons. E.g. "a,b" yields
    /// two buttons, and a trailing comma adds one with an empty icon name.
    /// </summary>
    void refreshUnlockList(Building bld)
    {
        _privateUnlockIcons.Clear();
        if (bld == null || string.IsNullOrEmpty(bld.unLockIcons))
        {
            return;
        }
        UnlockButton btn;
        string[] icons = bld.unLockIcons.Split(',');
        if (icons != null)
        {
            foreach (string icon in icons)
            {
                btn = new UnlockButton(icon);
                Debug.Log("bld[" + bld.sid + "]icon=" + icon);
                _privateUnlockIcons.Add(btn);
            }
        }
    }

    /// <summary>
    /// Only clears the TDUIManager panel; unlike the info model it does not call back on the view.
    /// </summary>
    public void Onclick()
    {
        TDUIManager.switchTo(TDUIManager.UiTag.None);
    }
}
