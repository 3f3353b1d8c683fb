/*
 * Trigger condition that works out a building's construction state from the player's building
 * table, then tests it for equality or inequality against bldState.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 建筑物的状态
/// </summary>
[Serializable]
public class BuildingStateComparison : Condition
{
	// 建筑的状态
	public enum state{
		noBuild,
		inBuild,
		buildOver
	}

	public sbyte buildingType;
	public state bldState;
	public bool boolCompar = true; // true表示 == 或者 false表示 !=
	
	public BuildingStateComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		if(Player.player == null)
			return false;

		// The type is absent from Buildings: noBuild. Present with a pending UpgradeEvent:
		// inBuild. Present with none: buildOver.
		state st = (Player.player.Buildings.ContainsKey((byte)buildingType))? ((Player.player.Buildings[(byte)buildingType].UpgradeEvent != null)? state.inBuild : state.buildOver) : state.noBuild;

		if (boolCompar) {
			return (bldState == st);
		} else {
			return (bldState != st);
		}
	}

	public override string ToString() {
		// Readable label, for example type 5 with boolCompar false gives
		// "[Building(5)State(not)inBuild]".
		return string.Format("[Building(" + buildingType + ")State(" + (boolCompar? "is":"not") + ")" + bldState.ToString() + "]");
	}
}
