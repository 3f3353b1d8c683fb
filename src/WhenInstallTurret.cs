/*
 * Trigger event that fires when a colonize station installs a fort whose sid equals turretSid, or
 * any fort when turretSid is 0.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenInstallTurret : Event
{
	// 炮台的类型
	public short turretSid;
	
	public WhenInstallTurret()
	{

	}

	public override void init()
	{
		ColonizeStation.installTurretEvent += HandleInstallTurret;
	}

	private void HandleInstallTurret (ColonizeStation colonizeStation, int index, Fort newFort)
	{
		if (turretSid == 0 || newFort.sid == turretSid) {
			callEvent();
		}
	}
	
	public override string ToString ()
	{
		return "WhenInstallTurret[" + ((turretSid == 0)? "any" : turretSid.ToString()) +"]";
	}
}
