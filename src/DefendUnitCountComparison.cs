/*
 * Trigger condition comparing how many units of one ship type are deployed in the current colonize
 * ship's defend editor against count.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// Deployed defend unit count.
/// </summary>
[Serializable]
public class DefendUnitCountComparison : Condition
{
	public sbyte shipType;
	public int count;
	public ComparType comparType;
	
	public DefendUnitCountComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		if (ColonizeShipBehaviour.current == null)
			return false;

		// The sbyte type is cast to byte for the lookup; without a colonize ship every comparison
		// is false.
		int goalNum = ColonizeShipBehaviour.current.defendEdit.getDeployShipCount((byte)shipType);
		switch (comparType) {
		case ComparType.less:
			return goalNum < count;
		case ComparType.equal:
			return goalNum == count;
		case ComparType.greater:
			return goalNum > count;
		// Values outside the three enum members compare for equality.
		default:
			return goalNum == count;
		}
	}
}
