/*
 * Trigger action telling the space station to send its colonize ship; the callback chain runs only
 * when a station exists.
 */
using TorleVan.Trigger;
using TorleVan.UI;

[System.Serializable]
public class SendColonizeShipHome : Action
{
	public SendColonizeShipHome()
	{

	}

	public override void action()
	{
		if (SpaceStationBehaviour.spaceStation != null) {
			SpaceStationBehaviour.spaceStation.sendColonizeShip();
			
			base.action();
		}	
	}
}
