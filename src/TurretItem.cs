/*
 * Bindable context for one turret entry. The constructor copies the Fort's build icon path and
 * level into properties, and TurretIcon and Level read and write through them so bound UI follows
 * changes.
 */
using UnityEngine;
using EZData;

public class TurretItem : Context
{
	readonly Property<string> _privateTurretIconProperty = new Property<string>();
	readonly Property<int> _privateLevelProperty = new Property<int>();

	/// <summary>
	/// Values are copied once, so later changes to the Fort do not show here.
	/// </summary>
	public TurretItem(Fort turret)
	{
		TurretIcon = turret.buildIconPath;
		Level = turret.level;
	}

	public Property<string> TurretIconProperty
	{
		get { return _privateTurretIconProperty; }
	}

	public string TurretIcon
	{
		get { return TurretIconProperty.GetValue(); }
		set { TurretIconProperty.SetValue(value); }
	}

	public Property<int> LevelProperty
	{
		get { return _privateLevelProperty; }
	}

	public int Level
	{
		get { return LevelProperty.GetValue(); }
		set { LevelProperty.SetValue(value); }
	}
}
