/*
 * Trigger event that fires when the defend editor deploys a unit whose class matches unitType and
 * whose type matches sampleType, where none and 0 each mean any.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenDefendUnitDeploy : Event
{
	public DefendUnitType unitType = DefendUnitType.none;
	public sbyte sampleType;
	
	public WhenDefendUnitDeploy()
	{
		
	}
	
	public override void init()
	{
		DefendEditBehaviour.defendUnitDeployed += HandleDefendUnitDeployed;
	}
	
	private void HandleDefendUnitDeployed (DefendUnitButton unitButton)
	{
		if (unitType == DefendUnitType.none || unitButton.buttonClass == unitType) {
			if(sampleType == 0)
				callEvent();

			// A nonzero sampleType is compared with the building's type or the ship's type,
			// depending on the unit's class.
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
		return "WhenDefendUnitDeploy[" + ((unitType == DefendUnitType.none)? "any" : unitType.ToString()) +"](" + ((sampleType == 0)? "any" : sampleType.ToString()) + ")deployed";
	}
}
