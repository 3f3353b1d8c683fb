/*
 * Trigger event that fires on every BattleScreen_View.clientBattleReady notification once init has
 * run.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenBattleReady : Event
{
	
	public WhenBattleReady()
	{

	}

	public override void init()
	{
		BattleScreen_View.clientBattleReady += HandleClientBattleReady;
	}

	private void HandleClientBattleReady ()
	{
		callEvent ();
	}
}
