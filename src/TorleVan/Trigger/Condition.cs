/*
 * Base type for trigger conditions: loadCondition maps a Conditions tag to a fresh default
 * instance, and Trigger calls checkCondition on each, which subclasses override to test live game
 * state. A plain Condition always passes, and Clone makes a shallow copy.
 */
using System;

namespace TorleVan.Trigger
{
	[Serializable]
	public class Condition : ICloneable
	{
		// 比较的几种类型
		public enum ComparType{
			less, // 小于
			equal, // 等于
			greater, // 大于
		}

		public bool inEdit = false;
		
		public Condition()
		{
			
		}

		public virtual bool checkCondition(){
			return true;
		}

		public virtual Object Clone()
		{
			return MemberwiseClone ();
		}

		public static Condition loadCondition(Conditions conditionTag)
		{
			switch (conditionTag) {
			case Conditions.CurrentUIComparison:
				return new CurrentUIComparison();
			case Conditions.BuildingStateComparison:
				return new BuildingStateComparison();
			case Conditions.SelectedBuildingComparison:
				return new SelectedBuildingComparison();
			case Conditions.MissionStateComparison:
				return new MissionStateComparison();
			case Conditions.ShipCountComparison:
				return new ShipCountComparison();
			case Conditions.ShipBuildComparison:
				return new ShipBuildComparison();
			case Conditions.HomeDefendComparison:
				return new HomeDefendComparison();
			case Conditions.BattleStateComparison:
				return new BattleStateComparison();
			case Conditions.SelectFleetComparison:
				return new SelectFleetComparison();
			case Conditions.TurretCountComparison:
				return new TurretCountComparison();
			case Conditions.BuildingLevelComparison:
				return new BuildingLevelComparison();
			case Conditions.FormationCountComparison:
				return new FormationCountComparison();
			case Conditions.DefendUnitCountComparison:
				return new DefendUnitCountComparison();
			case Conditions.BattleModeComparison:
				return new BattleModeComparison();
			default:
				// Tags without a mapping yield null.
				return null;
			}
		}
	}
}
