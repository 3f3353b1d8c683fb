/*
 * Trigger condition comparing the player's ship count against value, for one ship type or, with
 * shipType 0, summed over all types.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 飞船数量
/// </summary>
[Serializable]
public class ShipCountComparison : Condition
{
	public ComparType type;
	public sbyte shipType;
	public int value = 0;
	
	public ShipCountComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		int count = 0;
		// No player or an unowned type leaves count at 0, which is still compared, so "equal 0"
		// holds.
		if (Player.player != null) {
			if(shipType == 0){
				foreach(Ship ship in Player.player.Ships.Values){
					count += ship.Count;
				}
			}else if(Player.player.Ships.ContainsKey((byte)shipType)){
				count = Player.player.Ships[(byte)shipType].Count;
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
			// Values outside the three enum members compare for equality.
			return (count == value);
		}

	}
	
	public override string ToString() {
		return "ship type[" + ((shipType == 0)? "any":shipType.ToString()) + "]" + type.ToString() + ":" + value;
	}

}
