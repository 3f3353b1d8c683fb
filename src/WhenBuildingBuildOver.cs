/*
 * A trigger event that fires when a building whose type equals buildingType finishes. init
 * subscribes it to Building_Model's build-over event.
 */
using UnityEngine;

[System.Serializable]
public class WhenBuildingBuildOver : TorleVan.Trigger.Event{
	
	public sbyte buildingType;

	public override void init ()
	{
		Building_Model.buidOverEvent += HandleBuildOverEvent;
	}

	private void HandleBuildOverEvent (Building newBld)
	{
		if (newBld.type == buildingType) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return string.Format ("When building["+buildingType+"] BuildOver");
	}
}
