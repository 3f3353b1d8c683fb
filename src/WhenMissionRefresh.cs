/*
 * Fires on every mission change of the current player. Player.player must exist when init runs.
 */
using UnityEngine;

[System.Serializable]
public class WhenMissionRefresh: TorleVan.Trigger.Event {
	
	public override void init ()
	{
		Player.player.missionsChange += HandleMissionChange;
	}

	private void HandleMissionChange (System.Collections.Generic.Dictionary<short, Mission> missions)
	{
		callEvent ();
	}
}
