/*
 * Trigger condition comparing the current formation's unit count against count; it fails when
 * there is no formation behaviour or formation.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// Formation count.
/// </summary>
[Serializable]
public class FormationCountComparison : Condition
{
	public int count;
	public ComparType comparType;
	
	public FormationCountComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		if (FormationBehaviour.current == null || FormationBehaviour.current.formation == null)
			return false;
		
		// For example count 3 with greater holds only once the formation reports 4 or more units.
		int goalNum = FormationBehaviour.current.formation.getUnitCount();
		switch (comparType) {
		case ComparType.less:
			return goalNum < count;
		case ComparType.equal:
			return goalNum == count;
		case ComparType.greater:
			return goalNum > count;
		default:
			return goalNum == count;
		}
	}
}
