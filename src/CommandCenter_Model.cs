/*
 * Exposes the command center's crystal, metal and energy caps and its energy output as bindable
 * properties. refreshCap copies them from the player's command center building, both when the view
 * asks on show and whenever a building of type CenterBuilding finishes through the static
 * Building_Model event.
 */
using UnityEngine;

public class CommandCenter_Model : TorleVan.UI.UIModel
{//Command Center ui

    //Fields
    private readonly EZData.Property<int> _privateCrystalCapProperty = new EZData.Property<int>();
    private readonly EZData.Property<int> _privateMetalCapProperty = new EZData.Property<int>();
    private readonly EZData.Property<int> _privateEnergyCapProperty = new EZData.Property<int>();
    private readonly EZData.Property<int> _privateEnergyProProperty = new EZData.Property<int>();

    //Constructor
    public CommandCenter_Model(CommandCenter_View view)
    {
        this.view = view;

        //监听新建建筑事件
        Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(HandleBuildOverEvent);
    }

    //Properties
    public EZData.Property<int> CrystalCapProperty { get { return _privateCrystalCapProperty; } }          //The property to use in binding
    public int CrystalCap { get { return CrystalCapProperty.GetValue(); } set { CrystalCapProperty.SetValue(value); } }

    public EZData.Property<int> MetalCapProperty { get { return _privateMetalCapProperty; } }          //The property to use in binding
    public int MetalCap { get { return MetalCapProperty.GetValue(); } set { MetalCapProperty.SetValue(value); } }

    public EZData.Property<int> EnergyCapProperty { get { return _privateEnergyCapProperty; } }          //The property to use in binding
    public int EnergyCap { get { return EnergyCapProperty.GetValue(); } set { EnergyCapProperty.SetValue(value); } }

    public EZData.Property<int> EnergyProProperty { get { return _privateEnergyProProperty; } }          //The property to use in binding
    public int EnergyPro { get { return EnergyProProperty.GetValue(); } set { EnergyProProperty.SetValue(value); } }

    private CommandCenter_View view;

    /// <summary>
    /// Other finished buildings are ignored, since only the command center defines these caps.
    /// </summary>
    private void HandleBuildOverEvent(Building newBld)
    {
        if (newBld is CenterBuilding)
        {
            refreshCap();
        }
    }

    public void refreshCap()
    {
        // The direct cast requires the entry under BLD_COMMAND_CENTER to be a CenterBuilding; any
        // other type throws InvalidCastException.
        CenterBuilding center = (CenterBuilding)Player.player.Buildings[Building.BLD_COMMAND_CENTER];
        CrystalCap = center.crystalCap;
        MetalCap = center.metalCap;
        EnergyCap = center.energyCap;
        EnergyPro = center.proEnergy;
    }
}
