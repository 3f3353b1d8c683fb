/*
 * Trigger condition comparing the player's fort count against count, counting all forts for
 * turretSid 0 or only forts with that sid.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 炮台数量
/// </summary>
[Serializable]
public class TurretCountComparison : Condition
{
	public short turretSid;
	public int count;
	public ComparType comparType;

	public TurretCountComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		int num = 0;
		if (turretSid == 0) {
			num = Player.player.FortList.Count;
		} else if (turretSid > 0) {
			foreach (Fort fort in Player.player.FortList) {
				if (fort.sid == turretSid)
					num++;
			}
		}
		switch (comparType) {
		case ComparType.less:
			return num < count;
		case ComparType.equal:
			return num == count;
		case ComparType.greater:
			return num > count;
		default:
			return num == count;
		}
	}
}
