/*
 * Trigger condition that holds when the player's mission with id missionSid is in missionState.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 任务的状态
/// </summary>
[Serializable]
public class MissionStateComparison : Condition
{
	public short missionSid;
	public Mission.MissionState missionState;

	public MissionStateComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		// A missing player or an unknown mission id fails for every missionState.
		if(Player.player == null || !Player.player.Missions.ContainsKey(missionSid))
			return false;

		return (Player.player.Missions[missionSid].State == missionState);
	}

	public override string ToString() {
		return string.Format("[Mission" + (missionSid) + "]" + missionState.ToString());
	}

}
