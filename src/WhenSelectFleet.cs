/*
 * Trigger event that fires when the battle screen model selects a fleet; negative indices are
 * ignored.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenSelectFleet : Event
{
	
	public WhenSelectFleet()
	{

	}

	public override void init()
	{
		BattleScreen_Model.selectFleetEvent += HandleSelectFleetEvent;
	}

	private void HandleSelectFleetEvent (int index)
	{
		if (index >= 0) {
			callEvent();
		}
	}
	
}
