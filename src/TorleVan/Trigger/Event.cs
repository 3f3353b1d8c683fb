/*
 * Base type for trigger events: loadEvent maps an Events tag to a new instance, subclasses
 * override init to subscribe to a game event, and their handlers call callEvent, which forwards to
 * the Trigger handlers attached to triggedEvent. Each init call adds another subscription, so
 * calling it twice delivers each occurrence twice.
 */
using System;

namespace TorleVan.Trigger
{
	[Serializable]
	public class Event : ICloneable
	{
		public delegate void TriggedEvent();
		public bool inEdit = false;

		/// <summary>
		/// Not serialized, so after loading it is null until Trigger.init attaches the trigger's
		/// check.
		/// </summary>
		[NonSerialized]
		public TriggedEvent triggedEvent;
		
		public Event()
		{
			
		}

		// 根据EventTag来生成具体的对象
		public static Event loadEvent(Events eventTag)
		{
			switch (eventTag) {
			case Events.WhenEnterUI:
				return new WhenEnterUI();
			case Events.WhenSelectBuilding:
				return new WhenSelectBuilding();
			case Events.WhenBuildingStartBuild:
				return new WhenBuildingStartBuild();
			case Events.WhenMissionRefresh:
				return new WhenMissionRefresh();
			case Events.WhenBuildingBuildOver:
				return new WhenBuildingBuildOver();
			case Events.WhenShipCountChange:
				return new WhenShipCountChange();
			case Events.WhenTurretAdd:
				return new WhenTurretAdd();
			case Events.WhenBuildShip:
				return new WhenBuildShip();
			case Events.WhenSelectStar:
				return new WhenSelectStar();
			case Events.WhenFormationChooseShip:
				return new WhenFormationChooseShip();
			case Events.WhenDefendUnitSelected:
				return new WhenDefendUnitSelected();
			case Events.WhenFingerGestures:
				return new WhenFingerGestures();
			case Events.WhenWarGameOver:
				return new WhenWarGameOver();
			case Events.WhenBattleReady:
				return new WhenBattleReady();
			case Events.WhenBattleStart:
				return new WhenBattleStart();
			case Events.WhenSelectFleet:
				return new WhenSelectFleet();
			case Events.WhenSelectTurret:
				return new WhenSelectTurret();
			case Events.WhenInstallTurret:
				return new WhenInstallTurret();
			case Events.WhenDefendUnitDeploy:
				return new WhenDefendUnitDeploy();
			case Events.WhenBattleEnd:
				return new WhenBattleEnd();
			case Events.WhenAllFleetJump:
				return new WhenAllFleetJump();
			case Events.WhenSelectAmmo:
				return new WhenSelectAmmo();
			// Tags without a mapping yield null.
			default:
				return null;
			}
		}

		/// <summary>
		/// Prepare this instance for work.
		/// </summary>
		public virtual void init()
		{
		}

		public void callEvent()
		{
			// With no handler attached, an occurrence is dropped.
			if(triggedEvent != null){
				triggedEvent();
			}
		}

		public virtual Object Clone()
		{
			// Shallow copy: the clone shares the triggedEvent delegate, which Trigger.Clone then
			// detaches.
			return MemberwiseClone ();
		}
	}
}
