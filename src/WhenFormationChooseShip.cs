/*
 * Fires when a ship type is chosen in the formation model.
 */
using UnityEngine;

[System.Serializable]
public class WhenFormationChooseShip : TorleVan.Trigger.Event {
	
	public sbyte shipType;

	public override void init ()
	{
		Formation_Model.formationChooseShip += HandleFormationChooseShip;
	}

	private void HandleFormationChooseShip (byte choodeShipType)
	{
		// A shipType of 0 matches any choice. Otherwise shipType is cast to byte before the
		// comparison.
		if (shipType == 0 || choodeShipType == (byte)shipType) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return "WhenFormationChooseShip["+(shipType==0?"any":shipType.ToString())+"]";
	}
}
