/*
 * Presents one turret type as a list entry that stays locked unless the player's tech building has
 * reached the turret's required level.
 */
using UnityEngine;

public class E_TurretButton : E_ListButton
{
	public Fort turret;
	public E_TurretButton(Fort turret)
	{
		// The player's own Fort for this type takes precedence over the passed one, so level data
		// comes from the player's copy.
		if (Player.player.Forts.ContainsKey(turret.type)) {
			this.turret = Player.player.Forts[turret.type];

		}
		//if not exsit in player , use default
		else {
			this.turret = turret;
			
		}
		refresh ();
	}

	[EZData.Property]
	public EZData.Property<bool> ToggleProperty
	{
		//must be exactly same with  method name
		get { return _privateToggleProperty; }
	}

	public bool Toggle
	{
		get { return ToggleProperty.GetValue(); }
		set { ToggleProperty.SetValue (value); }
	}

	private readonly EZData.Property<bool> _privateToggleProperty = new EZData.Property<bool>();



	public void refresh()
	{
		if (Player.player.Buildings.ContainsKey(Building.BLD_TECH))
		{
			TechBuilding techBuilding = (TechBuilding)Player.player.Buildings[Building.BLD_TECH];
			// Locked when the required level exceeds the tech level: needLevel 3 with tech level 2
			// locks, while 3 with 3 unlocks; without a tech building the entry is always locked.
			IsLock = turret.needLevel > techBuilding.Level;
		}
		else {
			IsLock = true;
		
		}
		this.Icon = turret.buildIconPath;
		Name = Localization.Get(turret.name);	
		LevelName = turret.getLevelName();
	}
	
	

}
