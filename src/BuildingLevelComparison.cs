/*
 * Trigger condition comparing the player's level for one building type against level, using less,
 * equal or greater.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 建筑物等级
/// </summary>
[Serializable]
public class BuildingLevelComparison : Condition
{
	public sbyte buildingType;
	public int level;
	public ComparType comparType;
	
	public BuildingLevelComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		// A missing player or building fails for every comparison, so "less than 1" is false for
		// an unbuilt building.
		if(Player.player == null || !Player.player.Buildings.ContainsKey((byte)buildingType))
			return false;
		
		int lev = Player.player.Buildings[(byte)buildingType].Level;
		switch (comparType) {
		case ComparType.less:
			return lev < level;
		case ComparType.equal:
			return lev == level;
		case ComparType.greater:
			return lev > level;
		// Values outside the three enum members compare for equality.
		default:
			return lev == level;
		}
	}
}
