/*
 * Trigger event that fires on every BattleScene.endBattleEvent once init has run; the battle
 * report is ignored.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenBattleEnd : Event
{
	
	public WhenBattleEnd()
	{

	}
	
	public override void init()
	{
		BattleScene.endBattleEvent += HandleEndBattleEvent;
	}

	private void HandleEndBattleEvent (BattleReport report)
	{
		callEvent ();
	}
}
