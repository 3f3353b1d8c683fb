/*
 * Trigger action that starts the "wargame01" war game on the current colonize ship; its callback
 * chains only when a ship exists.
 */
using TorleVan.Trigger;
using TorleVan.UI;

[System.Serializable]
public class ColonizeShipWarGame : Action
{
	
	public ColonizeShipWarGame()
	{

	}
	
	public override void action()
	{
		if (ColonizeShipBehaviour.current != null) {
			ColonizeShipBehaviour.current.StartWarGame("wargame01");

			base.action();
		}
	}
}
