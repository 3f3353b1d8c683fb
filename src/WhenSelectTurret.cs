/*
 * Trigger event for turret selections in the turret factory model: the store flag must equal
 * inStoreList, and the fort's sid must equal turretSid, with 0 matching any.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenSelectTurret : Event
{
	// 炮台的类型
	public short turretSid;

    public bool inStoreList;
	
	public WhenSelectTurret()
	{

	}

	public override void init()
	{
		TurretFactory_Model.selectTurretEvent += HandleSelectTurretEvent;
	}

    private void HandleSelectTurretEvent(bool inStore, Fort turret)
    {
        if(inStoreList == inStore){
            if (turretSid == 0 || turret.sid == turretSid) {
                callEvent();
            }
        }
	}

	public override string ToString ()
	{
		return "WhenSelectTurret[" + ((turretSid == 0)? "any" : turretSid.ToString()) +"]";
	}
}
