/*
 * Trigger condition that holds when BattleScreen_Model.SelectFleetIndex equals fleetIndex, read
 * fresh on each check.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 当前选中的舰队
/// </summary>
[Serializable]
public class SelectFleetComparison : Condition
{
	public int fleetIndex;
	
	public SelectFleetComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		return (fleetIndex == BattleScreen_Model.SelectFleetIndex);
	}

}
