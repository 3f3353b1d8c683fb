/*
 * Trigger event that fires when BattleScene raises battleStartEvent, except while
 * BattleSceneBehaviour.inReplayMode is set; the attacker fleet is ignored.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenBattleStart : Event
{
	
	public WhenBattleStart()
	{

	}

	public override void init()
	{
		BattleScene.battleStartEvent += HandleStartBattleEvent;
	}

	private void HandleStartBattleEvent (Fleet attacker)
	{
		if (!BattleSceneBehaviour.inReplayMode) {
			callEvent ();
		}
	}
}
