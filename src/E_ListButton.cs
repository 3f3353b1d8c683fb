/*
 * E_ListButton holds the bindable properties shared by entries in the upgrade screen's selection
 * lists: lock state, name, level text and icon. E_ShipButton adds a selection toggle and fills
 * those properties from a Ship in refresh. Evolve_Model builds the ship buttons, replaces their
 * ship and calls refresh when server data arrives, and E_AbilityButton.UpAbility reads IsLock of
 * the selected button.
 */
using System;
using EZData;
using TorleVan.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


public class E_ListButton : Context
{
    /// <summary>
    /// True means upgrades for this entry are blocked; E_AbilityButton.UpAbility warns instead of
    /// sending.
    /// </summary>
    private readonly Property<bool> _privateIsLockProperty = new Property<bool>();
    /**
     * 飞船是否解锁
     */
    [DataContext(DisplayName = "IsLocked", Editor = DataContextEditor.Basic)]
    public bool IsLock { get { return IsLockProperty.GetValue(); } set { IsLockProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<bool> IsLockProperty
    {
        get { return _privateIsLockProperty; }
    }
    private readonly Property<string> _privateNameProperty = new Property<string>();
    /// <summary>
    /// 名字
    /// </summary>
    [DataContext(DisplayName = "name_Label", Editor = DataContextEditor.Basic)]
    public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> NameProperty
    {
        get { return _privateNameProperty; }
    }
    private readonly Property<string> _privateLevelNameProperty = new Property<string>();
    /**
     * 显示等级
     */
    [DataContext(DisplayName = "Level_Text", Editor = DataContextEditor.Basic)]
    public string LevelName { get { return LevelNameProperty.GetValue(); } set { LevelNameProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> LevelNameProperty
    {
        get { return _privateLevelNameProperty; }
    }
    private readonly Property<string> _privateIconProperty = new Property<string>();
    /// <summary>
    /// 图标
    /// </summary>
    [DataContext(DisplayName = "headIconPath_tex", Editor = DataContextEditor.Basic)]
    public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> IconProperty
    {
        get { return _privateIconProperty; }
    }
}


public class E_ShipButton : E_ListButton
{
    /// <summary>
    /// Replaced by Evolve_Model with the server's updated Ship after an upgrade, followed by a call
    /// to refresh.
    /// </summary>
    public Ship ship;
    /// <summary>
    /// Marks the selected ship. Evolve_Model's selection handler clears the previous button's
    /// toggle before setting the new one, so at most one is true.
    /// </summary>
    private readonly Property<bool> _privateToggleProperty = new Property<bool>();
    /**
    * 开关
    */
    [DataContext(DisplayName = "IsToggle", Editor = DataContextEditor.Basic)]
    public bool Toggle { get { return ToggleProperty.GetValue(); } set { ToggleProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<bool> ToggleProperty
    {
        get { return _privateToggleProperty; }
    }
    public E_ShipButton(Ship ship)
    {
        this.ship = ship;
        refresh();
    }
    public void refresh()
    {
        // A ship is locked when there is no tech building, when the player does not own the ship
        // type, or when its needTechBuildingLevel is above the building's Level. For example, a
        // need of 4 with a building at level 3 locks even an owned ship.
        if (Player.player.Buildings.ContainsKey(Building.BLD_TECH))
        {
            TechBuilding bld = (TechBuilding)Player.player.Buildings[Building.BLD_TECH];
            IsLock = !Player.player.Ships.ContainsKey(ship.type) || ship.needTechBuildingLevel > bld.Level;
        }
        else
        {
            IsLock = true;
        }
        // The display fields are filled whether or not the ship is locked.
        Icon = ship.buildIconPath;
        Name = Localization.Get(ship.name);
        LevelName = ship.getLevelName();
    }
}
