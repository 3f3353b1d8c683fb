/*
 * Fires when Building_Model reports a selected building.
 */
using UnityEngine;
using TorleVan.UI;

[System.Serializable]
public class WhenSelectBuilding : TorleVan.Trigger.Event
{
	public int buildingType;

	public override void init ()
	{
		Building_Model.buildSelectEvent += HandleBuildSelectEvent;
	}

	private void HandleBuildSelectEvent (Building selectedBuilding)
	{
		// A buildingType of 0 fires for any selection. Other values are cast to sbyte before
		// comparison, so only values from 1 to 127 match unchanged.
		if (buildingType == 0) {
			callEvent();
		}else if (selectedBuilding.type == (sbyte)buildingType) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return string.Format ("[WhenSelectBuilding("+(buildingType==0?"any":buildingType.ToString())+")]");
	}
}
