/*
 * Trigger event that fires when the defend model selects a unit whose class matches unitType and
 * whose building or ship type matches sampleType; none and 0 mean any.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenDefendUnitSelected : Event
{
	public DefendUnitType unitType = DefendUnitType.none;
	public sbyte sampleType;
	
	public WhenDefendUnitSelected()
	{
		
	}
	
	public override void init()
	{
		DefendEdit_Model.defendUnitSelected += HandleDefendUnitSelected;
	}
	
	private void HandleDefendUnitSelected (DefendUnitButton unitButton)
	{
		// A null selection never fires.
		if (unitButton == null)
			return;

		if (unitType == DefendUnitType.none || unitButton.buttonClass == unitType) {
			if(sampleType == 0)
				callEvent();

			// For example unitType ship with sampleType 2 fires only for a ship button whose
			// ship.type is 2.
			if(unitButton.buttonClass == DefendUnitType.building){
				if(unitButton.building.type == sampleType)
					callEvent();
			}else if(unitButton.buttonClass == DefendUnitType.ship){
				if(unitButton.ship.type == sampleType)
					callEvent();
			}
		}
	}
	
	public override string ToString ()
	{
		return "WhenDefendUnit[" + ((unitType == DefendUnitType.none)? "any" : unitType.ToString()) +"](" + ((sampleType == 0)? "any" : sampleType.ToString()) + ")Selected";
	}
}
