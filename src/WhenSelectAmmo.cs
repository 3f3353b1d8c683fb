/*
 * Trigger event that fires when the ammo factory model reports a selected ammo whose sid equals
 * ammoSid; 0 matches any ammo.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenSelectAmmo : Event
{
	// 弹药的类型
	public short ammoSid;
	
	public WhenSelectAmmo()
	{
	}
	
	public override void init()
	{
		AmmoFactory_Model.selectAmmoEvent += HandleSelectAmmoEvent;
	}

	public void HandleSelectAmmoEvent (short sid)
	{
		if (ammoSid == 0 || ammoSid == sid) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return "WhenSelectAmmo[" + ((ammoSid == 0)? "any" : ammoSid.ToString()) +"]";
	}
}
