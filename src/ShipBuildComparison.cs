/*
 * Trigger condition comparing the total BuildCount queued for one ship type across all of the
 * player's factory pipelines against value.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 飞船建造数量
/// </summary>
[Serializable]
public class ShipBuildComparison : Condition
{
	public sbyte shipType;
	public ComparType type;
	public int value = 0;
	
	public ShipBuildComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		// Without a player the count stays 0 and is still compared, so "less than 1" holds.
		int count = 0;
		if (Player.player != null) {
			foreach(ShipFactoryPipeline pipeline in Player.player.Pipelines.Values){
				foreach(ShipBuildData data in pipeline.buildbuttons){
					// Type 0 has no "any" meaning here; it matches only entries of type 0.
					if(data.shipType == shipType){
						count += data.BuildCount;
					}
				}
			}
		}
		switch (type) {
		case ComparType.less:
			return (count < value);
		case ComparType.equal:
			return (count == value);
		case ComparType.greater:
			return (count > value);
		default:
			return (count == value);
		}

	}
	
	public override string ToString() {
		return "ship build type[" + shipType + "]" + type.ToString() + ":" + value;
	}

}
