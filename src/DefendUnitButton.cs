/*
 * Bindable data for one entry in the defence-edit list: either a ship type with its count and
 * population cost, or a single building with a count of 1. init fills the bound name, icon and
 * count and sets buttonClass. Decr takes one away and drops the entry from the shared
 * DefendEdit_Model list when nothing is left, clearing the shared selection if it pointed here.
 */
using UnityEngine;
using EZData;

/// <summary>
/// 战舰按钮数据类
/// </summary>
/// 
public enum DefendUnitType
{
	building,
	ship,
	none,
};

public class DefendUnitButton : Context
{
	private readonly Property<bool> _privateToggleProperty = new Property<bool>();
	
	/// <summary>
	/// Defaults to building, the enum's first value, until an init call sets it; getShipButton only
	/// looks at ship entries.
	/// </summary>
	public DefendUnitType buttonClass;
	
	public Ship ship;

	public Building building;
	
	public Property<bool> ToggleProperty
	{
		get { return _privateToggleProperty; }
	}
	
	public bool Toggle
	{
		get { return ToggleProperty.GetValue(); }
		set { ToggleProperty.SetValue(value); }
	}
	
	private readonly Property<string> _privateIconProperty = new Property<string>();
	
	public Property<string> IconProperty
	{
		get { return _privateIconProperty; }
	}

	public string Icon
	{
		get { return IconProperty.GetValue(); }
		set { IconProperty.SetValue(value); }
	}
	
	private readonly Property<string> _privateNameProperty = new Property<string>();
	
	public Property<string> NameProperty
	{
		get { return _privateNameProperty; }
	}
	
	public string Name
	{
		get { return NameProperty.GetValue(); }
		set { NameProperty.SetValue(value); }
	}
	
	private readonly Property<int> _privateCountProperty = new Property<int>();
	
	public Property<int> CountProperty
	{
		get { return _privateCountProperty; }
	}
	
	public int Count
	{
		get { return CountProperty.GetValue(); }
		set { CountProperty.SetValue(value); }
	}

	private readonly Property<string> _privateEnergyCostProperty = new Property<string>();
	
	public Property<string> EnergyCostProperty
	{
		get { return _privateEnergyCostProperty; }
	}

	public string EnergyCost
	{
		get { return EnergyCostProperty.GetValue(); }
		set { EnergyCostProperty.SetValue(value); }
	}
	public void init(Ship ship)
	{
		buttonClass = DefendUnitType.ship;
		this.ship = ship;
		Name = Localization.Get(ship.name);
		Icon = ship.buildIconPath;
		Count = ship.Count;
		// Population cost is shown as text; init(Building) never sets EnergyCost or ship.
		EnergyCost = ship.needPop.ToString();
	}

	public void init(Building refine)
	{
		building  = refine;
		buttonClass = DefendUnitType.building;
		Name = Localization.Get(refine.name);
		Icon = refine.buildIcon;
		Count = 1;
	}

	/// <summary>
	/// A ship entry loses one and is removed at zero or below, so 1 becomes 0 and goes; a building
	/// entry is removed at once.
	/// </summary>
	public void Decr()
	{
		if(buttonClass == DefendUnitType.ship)
		{
			Count -- ;
			if(Count <= 0)
			{
				DefendEdit_Model.shipButtons.Remove(this);
				if(DefendEdit_Model.lastSelected == this)
				{
					DefendEdit_Model.lastSelected = null;
				}
			}
		}
		if(buttonClass == DefendUnitType.building)
		{
			DefendEdit_Model.shipButtons.Remove(this);
			if(DefendEdit_Model.lastSelected == this)
			{
				DefendEdit_Model.lastSelected = null;
			}
		}
	}
	
	public override string ToString ()
	{
		return string.Format ("[DefendUnitButton: ToggleProperty={0}, Toggle={1}, IconProperty={2}, Icon={3}, NameProperty={4}, Name={5}, CountProperty={6}, Count={7}]", ToggleProperty, Toggle, IconProperty, Icon, NameProperty, Name, CountProperty, Count);
	}
}
