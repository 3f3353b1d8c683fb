/*
 * Holds the data-bound values for one refine ship's upgrade panel and sends its upgrade requests.
 * The constructor reads the two maxima and calls refresh(), which copies the ship's current stats
 * and, when a next level exists, the next level's stats and cost into the bound properties. While
 * an upgrade runs, refreshUpProgress() is polled to update percent, remaining time and coin cost,
 * and it clears the ship's upEvent once the event reports over. Up() checks building level,
 * resources and SCV availability before sending the upgrade message. FinishNow() sends the finish
 * message for the same station, building type and ship.
 */
using UnityEngine;
using TorleVan.UI;
using TorleVan.Net;
using EZData;

public class RefineShipBox : EZData.Context
{
	public ViewPortCamera viewPort;
	public GameObject itemObject;
    public RefineShip ship;
	/// <summary>
	/// Each value shown in the panel is backed by its own EZData.Property; the public wrappers
	/// below read and write through GetValue and SetValue so bound views see every change.
	/// </summary>
	EZData.Property<int> _privateLevelProperty = new EZData.Property<int>();
	EZData.Property<int> _privateResProNowProperty = new EZData.Property<int>();
	EZData.Property<int> _privateResProAddProperty = new EZData.Property<int>();
	EZData.Property<float> _privateResNowPercentProperty = new EZData.Property<float>();
	EZData.Property<float> _privateResAddPercentProperty = new EZData.Property<float>();
	EZData.Property<int> _privateFixNowCountProperty = new EZData.Property<int>();
	EZData.Property<int> _privateFixAddCountProperty = new EZData.Property<int>();
	EZData.Property<float> _privateFixNowPercentProperty = new EZData.Property<float>();
	EZData.Property<float> _privateFixAddPercentProperty = new EZData.Property<float>();
	EZData.Property<int> _privateCostCountProperty = new EZData.Property<int>();
	EZData.Property<string> _privateTimeCostProperty = new EZData.Property<string>();
	EZData.Property<string> _privateResIconProperty = new EZData.Property<string>();
	EZData.Property<bool> _privateIsMaxProperty = new EZData.Property<bool>();
	EZData.Property<bool> _privateInUpgradeProperty = new EZData.Property<bool>();
	EZData.Property<float> _privateUpPercentProperty = new EZData.Property<float>();
	EZData.Property<string> _privateUpTimeProperty = new EZData.Property<string>();
	EZData.Property<int> _privateCoinCostProperty = new EZData.Property<int>();
	EZData.Property<int> _privateNeedLevelProperty = new EZData.Property<int>();
	EZData.Property<string> _privateLevelLimitProperty = new EZData.Property<string>();
	EZData.Property<bool> _privateIsLevelLimitProperty = new EZData.Property<bool>();
	EZData.Property<string> _privateResProLabelProperty = new EZData.Property<string>();
	/// <summary>
	/// Divisors for the percent bars; both are replaced in the constructor before refresh() first
	/// uses them.
	/// </summary>
	private float ResProMax = 2000;
	private float FixSpeedMax = 350;

    public RefineShipBox(RefineShip ship)
	{
		// The maxima must be set before refresh(), or the first percents would be computed against
		// the field defaults.
		ResProMax = RefineShip.getMaxProResource();
		FixSpeedMax = RefineShip.getMaxrepairValue();
		this.ship = ship;
		// With a null ship refresh() returns at once and every bound value keeps its type default.
		refresh();
	}

	public Property<int> LevelProperty { get { return _privateLevelProperty; } }
	public int Level {
		get{
			return LevelProperty.GetValue();
		}
		set{
			LevelProperty.SetValue(value);
		}
	}

	public Property<int> ResProNowProperty { get { return _privateResProNowProperty; } }
	public int ResProNow {
		get{
			return ResProNowProperty.GetValue();
		}
		set{
			ResProNowProperty.SetValue(value);
		}
	}

	public Property<int> ResProAddProperty { get { return _privateResProAddProperty; } }
	public int ResProAdd {
		get{
			return ResProAddProperty.GetValue();
		}
		set{
			ResProAddProperty.SetValue(value);
		}
	}

	public Property<float> ResNowPercentProperty { get { return _privateResNowPercentProperty; } }
	public float ResNowPercent {
		get{
			return ResNowPercentProperty.GetValue();
		}
		set{
			ResNowPercentProperty.SetValue(value);
		}
	}

	public Property<float> ResAddPercentProperty { get { return _privateResAddPercentProperty; } }
	public float ResAddPercent {
		get{
			return ResAddPercentProperty.GetValue();
		}
		set{
			ResAddPercentProperty.SetValue(value);
		}
	}

	public Property<int> FixNowCountProperty { get { return _privateFixNowCountProperty; } }
	public int FixNowCount {
		get{
			return FixNowCountProperty.GetValue();
		}
		set{
			FixNowCountProperty.SetValue(value);
		}
	}

	public Property<int> FixAddCountProperty { get { return _privateFixAddCountProperty; } }
	public int FixAddCount {
		get{
			return FixAddCountProperty.GetValue();
		}
		set{
			FixAddCountProperty.SetValue(value);
		}
	}

	public Property<float> FixNowPercentProperty { get { return _privateFixNowPercentProperty; } }
	public float FixNowPercent {
		get{
			return FixNowPercentProperty.GetValue();
		}
		set{
			FixNowPercentProperty.SetValue(value);
		}
	}

	public Property<float> FixAddPercentProperty { get { return _privateFixAddPercentProperty; } }
	public float FixAddPercent {
		get{
			return FixAddPercentProperty.GetValue();
		}
		set{
			FixAddPercentProperty.SetValue(value);
		}
	}

	public Property<int> CostCountProperty { get { return _privateCostCountProperty; } }
	public int CostCount {
		get{
			return CostCountProperty.GetValue();
		}
		set{
			CostCountProperty.SetValue(value);
		}
	}

	public Property<string> TimeCostProperty { get { return _privateTimeCostProperty; } }
	public string TimeCost {
		get{
			return TimeCostProperty.GetValue();
		}
		set{
			TimeCostProperty.SetValue(value);
		}
	}

	public Property<string> ResIconProperty { get { return _privateResIconProperty; } }
	public string ResIcon {
		get{
			return ResIconProperty.GetValue();
		}
		set{
			ResIconProperty.SetValue(value);
		}
	}

	public Property<bool> IsMaxProperty { get { return _privateIsMaxProperty; } }
	public bool IsMax {
		get{
			return IsMaxProperty.GetValue();
		}
		set{
			IsMaxProperty.SetValue(value);
		}
	}

	public Property<bool> InUpgradeProperty { get { return _privateInUpgradeProperty; } }
	public bool InUpgrade {
		get{
			return InUpgradeProperty.GetValue();
		}
		set{
			InUpgradeProperty.SetValue(value);
		}
	}

	public Property<float> UpPercentProperty { get { return _privateUpPercentProperty; } }
	public float UpPercent {
		get{
			return UpPercentProperty.GetValue();
		}
		set{
			UpPercentProperty.SetValue(value);
		}
	}

	public Property<string> UpTimeProperty { get { return _privateUpTimeProperty; } }
	public string UpTime {
		get{
			return UpTimeProperty.GetValue();
		}
		set{
			UpTimeProperty.SetValue(value);
		}
	}

	public Property<int> CoinCostProperty { get { return _privateCoinCostProperty; } }
	public int CoinCost {
		get{
			return CoinCostProperty.GetValue();
		}
		set{
			CoinCostProperty.SetValue(value);
		}
	}

	public Property<int> NeedLevelProperty { get { return _privateNeedLevelProperty; } }
	public int NeedLevel {
		get{
			return NeedLevelProperty.GetValue();
		}
		set{
			NeedLevelProperty.SetValue(value);
		}
	}

	public Property<string> LevelLimitProperty { get { return _privateLevelLimitProperty; } }
	public string LevelLimit {
		get{
			return LevelLimitProperty.GetValue();
		}
		set{
			LevelLimitProperty.SetValue(value);
		}
	}

	public Property<bool> IsLevelLimitProperty { get { return _privateIsLevelLimitProperty; } }
	public bool IsLevelLimit {
		get{
			return IsLevelLimitProperty.GetValue();
		}
		set{
			IsLevelLimitProperty.SetValue(value);
		}
	}

	public Property<string> ResProLabelProperty { get { return _privateResProLabelProperty; } }
	public string ResProLabel {
		get{
			return ResProLabelProperty.GetValue();
		}
		set{
			ResProLabelProperty.SetValue(value);
		}
	}

	/// <summary>
	/// Meant to be polled while an upgrade runs. Once the event reports it is over, it is dropped
	/// so later refresh() calls see no upgrade; the timer still runs its end action.
	/// </summary>
	public void refreshUpProgress()
	{
		// Does nothing when no upgrade is pending.
		if (ship.upEvent != null) {
			if (!ship.upEvent.isOver ()) {
				// Percent, remaining seconds and coin cost all come from the same event, so they
				// stay in step on each poll.
				UpPercent = ship.upEvent.getPercent ();
				UpTime = Player.getRemainTime ((int)ship.upEvent.RemainTime);
				CoinCost = Player.getTimeCost (ship.upEvent.RemainTime);
			} else {
				//升级完成
				InUpgrade = false;
				// Clearing upEvent makes the next refresh() set InUpgrade false and fill in the
				// next-level comparison.
				ship.upEvent = null;
			}
		} 
	}

	public void refresh()
	{
		if (ship == null)
			return;

		Level = ship.level;
		ResProNow = ship.proResource;
		FixNowCount = ship.repairValue;
		// A nextSid of 0 marks the top level; there is then no next sample to compare against.
		IsMax = ship.nextSid == 0;
		InUpgrade = (ship.upEvent != null);
		if (!IsMax) {
			RefineShip nextShip = SampleFactory.refineShipSample.getInstance (ship.nextSid) as RefineShip;
			// Locked when the refine building's level is below the next ship's needLevel, e.g.
			// building level 4 against needLevel 5 gives true.
			IsLevelLimit = RefineBuilding_Model.bld.Level < nextShip.needLevel;
			if (IsLevelLimit) {
				// LevelLimit is only written when locked, so otherwise it keeps whatever text it
				// last held.
				LevelLimit = Localization.Get ("unlock_refine_level") + nextShip.needLevel.ToString ();
			}
			NeedLevel = nextShip.needLevel;
			// During an upgrade the comparison values are left as they were.
			if (!InUpgrade) {
				// Bars are fractions of the maxima: a proResource of 500 against a maximum of 2000
				// gives 0.25.
				ResNowPercent = ship.proResource / ResProMax;
				FixNowPercent = ship.repairValue / FixSpeedMax;
				ResAddPercent = nextShip.proResource / ResProMax;
				FixAddPercent = nextShip.repairValue / FixSpeedMax;
				// Deltas are next minus current, e.g. 800 next and 500 now shows an add of 300.
				ResProAdd = nextShip.proResource - ship.proResource;
				FixAddCount = nextShip.repairValue - ship.repairValue;
				CostCount = nextShip.needResource;
				TimeCost = Player.getRemainTime (nextShip.BuildTime);
				// refineType 1 selects the first icon and label; any other value selects the
				// second.
				ResIcon = (Building_Model.CurrentBuilding as RefineBuilding).refineType == 1 ? "Icon_shop_resources_01" : "Icon_shop_resources_04";
				ResProLabel = (Building_Model.CurrentBuilding as RefineBuilding).refineType == 1 ? Localization.Get ("RefineBuilding_cpro") : Localization.Get ("RefineBuilding_mpro");
			}
		} else
		{
			// At the top level both bars are shown full.
			ResNowPercent = 1;
			FixNowPercent = 1;
		}

	}

	public void Up()
	{
		// Relies on NeedLevel from a prior refresh(); nothing happens while the building is below
		// it.
		if (RefineBuilding_Model.bld.Level < NeedLevel)
			return;
		// refineType 1 spends Metal, any other value spends Crystal.
		int res = RefineBuilding_Model.bld.refineType == 1 ? Player.player.Metal : Player.player.Crystal;
		if ( res < CostCount)
		{
			// On a shortfall the coin purchase prompt gets the missing amount, e.g. 300 held
			// against a cost of 500 passes 200, in the second slot for refineType 1 and in the
			// first slot otherwise.
			if (RefineBuilding_Model.bld.refineType == 1) {
				StatusBar_Model.popCoinBuyRes (0, CostCount - res);
			} else {
				StatusBar_Model.popCoinBuyRes (CostCount - res, 0);
			}
		}
		else  
		{
			if ( ! Player.player.haveSCV())
			{
				// Without a free SCV the warning's action opens the SCV purchase.
				UIManager.popWarning("not_enough_SCV" , new Banner_View.WarningAction(StatusBar_View.showBuyScv));
			}
			else
			{
				// The SCV is sent before the request goes out; the message carries fixed header
				// values, the current station uid, the current building type and this ship's uid.
				Player.player.sendSCV();
				ByteBuffer mBuffer = new ByteBuffer();
				mBuffer.writeShort(3012);
				mBuffer.writeByte_(15);
				mBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
				mBuffer.writeByte_(Building_Model.CurrentBuilding.type);
				mBuffer.writeInt(ship.uid);
				GameTcpClient.Send(mBuffer);
			}
		}
	}

	public void FinishNow()
	{
		// Same body layout as the upgrade request, but under MessageId.MODULE with a different
		// code byte; no resource or SCV check is made here.
		ByteBuffer mBuffer = new ByteBuffer();
		mBuffer.writeShort(MessageId.MODULE);
		mBuffer.writeByte_(29);
		mBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
		mBuffer.writeByte_(Building_Model.CurrentBuilding.type);
		mBuffer.writeInt(ship.uid);
		GameTcpClient.Send(mBuffer);
	}

}
