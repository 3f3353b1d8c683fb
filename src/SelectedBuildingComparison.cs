/*
 * Trigger condition testing the type of the currently selected building, for equality or, with
 * boolCompar false, inequality.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 当前选中的建筑物
/// </summary>
[Serializable]
public class SelectedBuildingComparison : Condition
{
	public sbyte buildingType;
	public bool boolCompar = true; // true表示 == 或者 false表示 !=
	
	public SelectedBuildingComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		// With nothing selected, buildingType 0 stands for no selection: "is 0" holds and "not 0"
		// fails, while any other type gives the opposite.
		if (Building_Model.CurrentBuilding == null) {
			return boolCompar? (buildingType == 0) : (buildingType != 0);
		}

		if (boolCompar) {
			return (Building_Model.CurrentBuilding.type == buildingType);
		} else {
			return (Building_Model.CurrentBuilding.type != buildingType);
		}
	}

	public override string ToString() {
		return string.Format("[SelectedBuildingComparison]type " + (boolCompar? "is":"not") + "[" + buildingType + "]");
	}

}
