/*
 * Trigger event that fires on every ColonizeShipBehaviour.warGameOverEvent once init has run.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenWarGameOver : Event
{
	
	public WhenWarGameOver()
	{

	}

	public override void init()
	{
		ColonizeShipBehaviour.warGameOverEvent += HandleWarGameOverEvent;
	}

	private void HandleWarGameOverEvent ()
	{
		callEvent ();
	}
}
