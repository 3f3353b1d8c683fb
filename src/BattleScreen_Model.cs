/*
 * Backs the battle screen: it holds bindable EZData properties and collections that the view
 * displays, and it reacts to battle scene events, server replies and button actions. The
 * constructor subscribes to the TCP client, to the fleet collection's selection change and to
 * static events on BattleScene and BattleSceneBehaviour, so buff purchases, battle start and end,
 * and buff pickups arrive through those handlers and update the bound values. refreshNeedEnergy
 * sets the energy cost that StartBattle checks before it hands off to BattleScene according to
 * DynGalaxy_View.battleMode, and resetBattleTime primes the countdown that the refreshBattleClock
 * coroutine runs. During the battle, fleet buttons steer the orbit camera, and FlagShip switches
 * ScreenMode between the battle view and flying the flagship. Several fields and properties are
 * static, so every instance shares their values and they outlive any single instance.
 */
using UnityEngine;
using System.Collections;
using TorleVan.UI;
using TorleVan.Net;

public class BattleScreen_Model : UIModel
{
    /// <summary>
    /// Battle length in seconds: 3 * 60 + 30 gives 210, which is the starting value of the
    /// countdown kept in battleRemainTime.
    /// </summary>
    private const float BATTLE_TIME = 3 * 60 + 30;

    /// <summary>
    /// Values for ScreenMode and BattleViewMode; the first three are compared against ScreenMode in
    /// FlagShip's switch.
    /// </summary>
    public const int NONE = 0;
    public const int BATTLE_VIEW = 1;
    public const int STARSHIP_VIEW = 2;

    public const int BATTLE_READY = 1;
    public const int BATTLE_START = 2;

    /// <summary>
    /// Index of the selected fleet, where -1 means no fleet is selected; initFleets and selectFleet
    /// write it through SelectFleetIndex so that listeners are told about it.
    /// </summary>
    static int selectFleetIndex = -1;
    public delegate void SelectFleetEvent(int index);
    static public SelectFleetEvent selectFleetEvent;
    /// <summary>
    /// Fleet button that was clicked last, kept so that selectFleet can tell a second click on the
    /// same button from a click on a different one.
    /// </summary>
    static public FleetButton lastSelected;

    public BattleScreen_View view;
    /// <summary>
    /// Field that no shown member of this class reads or writes.
    /// </summary>
    public bool startBattleTiming = false;

    private ushort selectLevelSid;
    private int focusIndex;

    /// <summary>
    /// Every assignment raises selectFleetEvent, even when the new index is equal to the old one,
    /// so listeners must tolerate being called again with the same value.
    /// </summary>
    static public int SelectFleetIndex
    {
        set
        {
            selectFleetIndex = value;
            if (selectFleetEvent != null)
            {
                selectFleetEvent(selectFleetIndex);
            }
        }
        get
        {
            return selectFleetIndex;
        }
    }

	// Data Property: editNotEnough
	private readonly EZData.Property<bool> _privateeditNotEnoughProperty = new EZData.Property<bool>();
	/// <summary>
	/// Each data property follows one pattern: a readonly EZData.Property field, a getter that
	/// exposes it for binding, and a plain wrapper that calls GetValue and SetValue on it, so that
	/// code writing the wrapper updates whatever is bound to the property.
	/// </summary>
	public EZData.Property<bool> editNotEnoughProperty
	{
		get { return _privateeditNotEnoughProperty; }
	}
	public bool editNotEnough
	{
		get { return editNotEnoughProperty.GetValue(); }
		set { editNotEnoughProperty.SetValue(value); }
	}

	// Data Property: ShowStarShipTip
	static private readonly EZData.Property<bool> _privateShowStarShipTipProperty = new EZData.Property<bool>();
	/// <summary>
	/// Static, so its value is shared by every BattleScreen_Model; show sets it to true each time
	/// the screen opens.
	/// </summary>
	static public EZData.Property<bool> ShowStarShipTipProperty
	{
		get { return _privateShowStarShipTipProperty; }
	}
	static public bool ShowStarShipTip
	{
		get { return ShowStarShipTipProperty.GetValue(); }
		set { ShowStarShipTipProperty.SetValue(value); }
	}
	
	// Data Property: ShowMasterMode
	private readonly EZData.Property<bool> _privateShowMasterModeProperty = new EZData.Property<bool>();
	public EZData.Property<bool> ShowMasterModeProperty
	{
		get { return _privateShowMasterModeProperty; }
	}
	public bool ShowMasterMode
	{
		get { return ShowMasterModeProperty.GetValue(); }
		set { ShowMasterModeProperty.SetValue(value); }
	}

	//Data Property: NeedEnergy
	private readonly EZData.Property<int> _privateNeedEnergyProperty = new EZData.Property<int>();
	public EZData.Property<int> NeedEnergyProperty
	{
		get { return _privateNeedEnergyProperty; }
	}
	public int NeedEnergy
	{
		get { return NeedEnergyProperty.GetValue(); }
		set { NeedEnergyProperty.SetValue(value); }
	}

    //Data Property: EnergyTotal
    private readonly EZData.Property<int> _privateTotalEnergyProperty = new EZData.Property<int>();
    public EZData.Property<int> TotalEnergyProperty
    {
        get { return _privateTotalEnergyProperty; }
    }
    public int TotalEnergy
    {
        get { return TotalEnergyProperty.GetValue(); }
        set { TotalEnergyProperty.SetValue(value); }
    }

    //Data Property: CanJumpStarShip
    private readonly EZData.Property<bool> _privateIsStartGameProperty = new EZData.Property<bool>();
    public EZData.Property<bool> IsStartGameProperty
    {
        get { return _privateIsStartGameProperty; }
    }
    /// <summary>
    /// The CanJumpStarShip wrapper reads and writes IsStartGameProperty, so anything bound to
    /// IsStartGameProperty sees the value set through CanJumpStarShip.
    /// </summary>
    public bool CanJumpStarShip
    {
        get { return IsStartGameProperty.GetValue(); }
        set { IsStartGameProperty.SetValue(value); }
    }

    //Data Property: RunawayWarning
    private readonly EZData.Property<bool> _privateRunawayWarningProperty = new EZData.Property<bool>();
    public EZData.Property<bool> RunawayWarningProperty
    {
        get { return _privateRunawayWarningProperty; }
    }
    public bool RunawayWarning
    {
        get { return RunawayWarningProperty.GetValue(); }
        set { RunawayWarningProperty.SetValue(value); }
    }

    //Data Property: RunerWarning
    private readonly EZData.Property<string> _privateRunerWarningProperty = new EZData.Property<string>();
    public EZData.Property<string> RunerWarningProperty
    {
        get { return _privateRunerWarningProperty; }
    }
    public string RunerWarning
    {
        get { return RunerWarningProperty.GetValue(); }
        set { RunerWarningProperty.SetValue(value); }
    }

    //Data Property: CanUseStarShip
    private readonly EZData.Property<bool> _privateCanUseStarShipProperty = new EZData.Property<bool>();
    public EZData.Property<bool> CanUseStarShipProperty
    {
        get { return _privateCanUseStarShipProperty; }
    }
    /// <summary>
    /// Set by resetBattleTime from the battle mode and the player's flagship type.
    /// </summary>
    public bool CanUseStarShip
    {
        get { return CanUseStarShipProperty.GetValue(); }
        set { CanUseStarShipProperty.SetValue(value); }
    }

    //Data Property: ScanState
    private readonly EZData.Property<bool> _privateScanStateProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ScanStateProperty
    {
        get { return _privateScanStateProperty; }
    }
    public bool ScanState
    {
        get { return ScanStateProperty.GetValue(); }
        set { ScanStateProperty.SetValue(value); }
    }

	// Data Property: ScreenMode
	static private readonly EZData.Property<int> _privateScreenModeProperty = new EZData.Property<int>();
	/// <summary>
	/// Static, so the mode survives across instances; FlagShip, switchToViewMode, endBattle and
	/// HandleEndBattleEvent all write it.
	/// </summary>
	static public EZData.Property<int> ScreenModeProperty
	{
		get { return _privateScreenModeProperty; }
	}
	static public int ScreenMode
	{
		get { return ScreenModeProperty.GetValue(); }
		set { ScreenModeProperty.SetValue(value); }
	}

	// Data Property: BattleViewMode
	private readonly EZData.Property<int> _privateBattleViewModeProperty = new EZData.Property<int>();
	public EZData.Property<int> BattleViewModeProperty
	{
		get { return _privateBattleViewModeProperty; }
	}
	/// <summary>
	/// Set to STARSHIP_VIEW at the end of StartBattle once a battle has been started.
	/// </summary>
	public int BattleViewMode
	{
		get { return BattleViewModeProperty.GetValue(); }
		set { BattleViewModeProperty.SetValue(value); }
	}

	
	private readonly EZData.Property<int> _privateBattleModeProperty = new EZData.Property<int>();
	public EZData.Property<int> BattleModeProperty
	{
		get { return _privateBattleModeProperty; }
	}
	public int BattleMode
	{
		get { return BattleModeProperty.GetValue(); }
		set { BattleModeProperty.SetValue(value); }
	}

    //Data Property: Fleets
    private readonly EZData.Collection<FleetButton> _privateFleets = new EZData.Collection<FleetButton>(true);
    /// <summary>
    /// Rebuilt by initFleets from the attacker's formations, and the constructor hooks its
    /// selection change to selectFleet.
    /// </summary>
    public EZData.Collection<FleetButton> Fleets
	{
		get { return _privateFleets; }
	}

	// Data Property: IsLockTarget
	static private readonly EZData.Property<bool> _privateIsLockTargetProperty = new EZData.Property<bool>();
	static public EZData.Property<bool> IsLockTargetProperty
	{
		get { return _privateIsLockTargetProperty; }
	}
	static public bool IsLockTarget
	{
		get { return IsLockTargetProperty.GetValue(); }
		set { IsLockTargetProperty.SetValue(value); }
	}

	// Data Property: TacticSelected
	private readonly EZData.Property<string> _privateTacticSelectedProperty = new EZData.Property<string>();
	public EZData.Property<string> TacticSelectedProperty
	{
		get { return _privateTacticSelectedProperty; }
	}
	public string TacticSelected
	{
		get { return TacticSelectedProperty.GetValue(); }
		set { TacticSelectedProperty.SetValue(value); }
	}

    private readonly EZData.Property<string> _privateSelectTacticInfoProperty = new EZData.Property<string>();
    public EZData.Property<string> SelectTacticInfoProperty
    {
        get { return _privateSelectTacticInfoProperty; }
    }
    public string SelectTacticInfo
    {
        get { return SelectTacticInfoProperty.GetValue(); }
        set { SelectTacticInfoProperty.SetValue(value); }
    }

	// Data Property: DefendName
	private readonly EZData.Property<string> _privateDefendNameProperty = new EZData.Property<string>();
	public EZData.Property<string> DefendNameProperty
	{
		get { return _privateDefendNameProperty; }
	}
	public string DefendName
	{
		get { return DefendNameProperty.GetValue(); }
		set { DefendNameProperty.SetValue(value); }
	}

	// Data Property: CorpsName
	private readonly EZData.Property<string> _privateCorpsNameProperty = new EZData.Property<string>();
	public EZData.Property<string> CorpsNameProperty
	{
		get { return _privateCorpsNameProperty; }
	}
	public string CorpsName
	{
		get { return CorpsNameProperty.GetValue(); }
		set { CorpsNameProperty.SetValue(value); }
	}

	// Data Property: HP
	private readonly EZData.Property<float> _privateHPProperty = new EZData.Property<float>();
	public EZData.Property<float> HPProperty
	{
		get { return _privateHPProperty; }
	}
	/// <summary>
	/// Fraction of the flagship's life, computed in HpChange; for example, 750 of 1000 stores 0.75.
	/// </summary>
	public float HP
	{
		get { return HPProperty.GetValue(); }
		set { HPProperty.SetValue(value); }
	}

	// Data Property: MP
	private readonly EZData.Property<float> _privateMPProperty = new EZData.Property<float>();
	public EZData.Property<float> MPProperty
	{
		get { return _privateMPProperty; }
	}
	public float MP
	{
		get { return MPProperty.GetValue(); }
		set { MPProperty.SetValue(value); }
	}

	// Data Property: TimeLast
	private readonly EZData.Property<string> _privateTimeLastProperty = new EZData.Property<string>();
	public EZData.Property<string> TimeLastProperty
	{
		get { return _privateTimeLastProperty; }
	}
	/// <summary>
	/// Remaining battle time as the text returned by Player.getRemainTime, refreshed once per
	/// second by refreshBattleClock.
	/// </summary>
	public string TimeLast
	{
		get { return TimeLastProperty.GetValue(); }
		set { TimeLastProperty.SetValue(value); }
	}
    //Data Property: CrystalIncrPercent
    private readonly EZData.Property<int> _privateCrystalIncrPercentProperty = new EZData.Property<int>();
    public EZData.Property<int> CrystalIncrPercentProperty
    {
        get { return _privateCrystalIncrPercentProperty; }
    }
    /// <summary>
    /// Grows by 10 for each buff change of type 24 or above in HandleBattleBuffChange;
    /// refreshNeedEnergy and HandleEndBattleEvent reset it to 0.
    /// </summary>
    public int CrystalIncrPercent
    {
        get { return CrystalIncrPercentProperty.GetValue(); }
        set { CrystalIncrPercentProperty.SetValue(value); }
    }
    //Data Property: MetalIncrPercent
    private readonly EZData.Property<int> _privateMetalIncrPercentProperty = new EZData.Property<int>();
    public EZData.Property<int> MetalIncrPercentProperty
    {
        get { return _privateMetalIncrPercentProperty; }
    }
    /// <summary>
    /// Grows by 10 for each buff change below type 24; it is reset alongside CrystalIncrPercent.
    /// </summary>
    public int MetalIncrPercent
    {
        get { return MetalIncrPercentProperty.GetValue(); }
        set { MetalIncrPercentProperty.SetValue(value); }
    }
    
    //Data Propert: ResMetal
    private readonly EZData.Property<int> _privateResMetalProperty = new EZData.Property<int>();
    public EZData.Property<int> ResMetalProperty
    {
        get { return _privateResMetalProperty; }
    }
    public int ResMetal
    {
        get { return ResMetalProperty.GetValue(); }
        set { ResMetalProperty.SetValue(value); }
    }

	// Data Property: ResMerit
	private readonly EZData.Property<int> _privateResMeritProperty = new EZData.Property<int>();
	public EZData.Property<int> ResMeritProperty
	{
		get { return _privateResMeritProperty; }
	}
	public int ResMerit
	{
		get { return ResMeritProperty.GetValue(); }
		set { ResMeritProperty.SetValue(value); }
	}

	// Data Property: WinHonor
	private readonly EZData.Property<string> _privateWinHonorProperty = new EZData.Property<string>();
	public EZData.Property<string> WinHonorProperty
	{
		get { return _privateWinHonorProperty; }
	}
	public string WinHonor
	{
		get { return WinHonorProperty.GetValue(); }
		set { WinHonorProperty.SetValue(value); }
	}

	// Data Property: LoseHonor
	private readonly EZData.Property<string> _privateLoseHonorProperty = new EZData.Property<string>();
	public EZData.Property<string> LoseHonorProperty
	{
		get { return _privateLoseHonorProperty; }
	}
	public string LoseHonor
	{
		get { return LoseHonorProperty.GetValue(); }
		set { LoseHonorProperty.SetValue(value); }
	}

	// Data Property: ResCrystal
	private readonly EZData.Property<int> _privateResCrystalProperty = new EZData.Property<int>();
	public EZData.Property<int> ResCrystalProperty
	{
		get { return _privateResCrystalProperty; }
	}
	public int ResCrystal
	{
		get { return ResCrystalProperty.GetValue(); }
		set { ResCrystalProperty.SetValue(value); }
	}

	// Data Property: RankIcon
	private readonly EZData.Property<string> _privateRankIconProperty = new EZData.Property<string>();
	public EZData.Property<string> RankIconProperty
	{
		get { return _privateRankIconProperty; }
	}
	public string RankIcon
	{
		get { return RankIconProperty.GetValue(); }
		set { RankIconProperty.SetValue(value); }
	}

	// Data Property: Point
	private readonly EZData.Property<int> _privatePointProperty = new EZData.Property<int>();
	public EZData.Property<int> PointProperty
	{
		get { return _privatePointProperty; }
	}
	public int Point
	{
		get { return PointProperty.GetValue(); }
		set { PointProperty.SetValue(value); }
	}

	// Data Property: DistanceRuler
	private readonly EZData.Property<float> _privateDistanceRulerProperty = new EZData.Property<float>();
	public EZData.Property<float> DistanceRulerProperty
	{
		get { return _privateDistanceRulerProperty; }
	}
	public float DistanceRuler
	{
		get { return DistanceRulerProperty.GetValue(); }
		set { DistanceRulerProperty.SetValue(value); }
	}

	// Data Property: InCameraView
	private readonly EZData.Property<bool> _privateInCameraViewProperty = new EZData.Property<bool>();
	public EZData.Property<bool> InCameraViewProperty
	{
		get { return _privateInCameraViewProperty; }
	}
	/// <summary>
	/// Toggled by Focus, and cleared by selectFleet and hide, which return the camera to fleet
	/// control.
	/// </summary>
	public bool InCameraView
	{
		get { return InCameraViewProperty.GetValue(); }
		set { InCameraViewProperty.SetValue(value); }
	}
    //Data Property: ShowBattleBuff
    private readonly EZData.Property<bool> _privateShowBattleBuffProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ShowBattleBuffProperty
    {
        get { return _privateShowBattleBuffProperty; }
    }
    public bool ShowBattleBuff
    {
        get { return ShowBattleBuffProperty.GetValue(); }
        set { ShowBattleBuffProperty.SetValue(value); }
    }
    //Data Property: ShowBuffTable
	static private readonly EZData.Property<bool> _privateShowBuffTableProperty = new EZData.Property<bool>();
	static public EZData.Property<bool> ShowBuffTableProperty
	{
		get { return _privateShowBuffTableProperty; }
	}
	/// <summary>
	/// Static, shared across instances; showBuffList toggles it and HideBuffList closes it.
	/// </summary>
	static public bool ShowBuffTable
	{
		get { return ShowBuffTableProperty.GetValue(); }
		set { ShowBuffTableProperty.SetValue(value); }
	}

    //Data Property: BattleBuff_A
	private readonly EZData.Property<string> _privateBattleBuff_AProperty = new EZData.Property<string>();
	public EZData.Property<string> BattleBuff_AProperty
	{
		get { return _privateBattleBuff_AProperty; }
	}
	public string BattleBuff_A
	{
		get { return BattleBuff_AProperty.GetValue(); }
		set { BattleBuff_AProperty.SetValue(value); }
	}

    //Data Property: BattleBuff_B
	private readonly EZData.Property<string> _privateBattleBuff_BProperty = new EZData.Property<string>();
	public EZData.Property<string> BattleBuff_BProperty
	{
		get { return _privateBattleBuff_BProperty; }
	}
	public string BattleBuff_B
	{
		get { return BattleBuff_BProperty.GetValue(); }
		set { BattleBuff_BProperty.SetValue(value); }
	}

    private readonly EZData.Collection<BattleBuffItem> _privateBattleBuffList = new EZData.Collection<BattleBuffItem>(false);
    /// <summary>
    /// Filled once from SampleFactory.buffSample by refreshBattleBuffList; later resets only unlock
    /// the items.
    /// </summary>
    public EZData.Collection<BattleBuffItem> BattleBuffList
    {
        get { return _privateBattleBuffList; }
    }
    /// <summary>
    /// Static, so the open slot is shared across instances.
    /// </summary>
    public static byte BattleBuffIndex = 0;
    /// <summary>
    /// Starts true and is cleared the first time the buff table opens; nothing in this class sets
    /// it back, so view.reposBuffTable runs on the first opening only.
    /// </summary>
    private static bool repos = true;

    //Data Property: MyCorpsCoin
    private readonly EZData.Property<int> _privateMyCorpsCoinProperty = new EZData.Property<int>();
    public EZData.Property<int> MyCorpsCoinProperty
    {
        get { return _privateMyCorpsCoinProperty; }
    }
    public int MyCorpsCoin
    {
        get { return MyCorpsCoinProperty.GetValue(); }
        set { MyCorpsCoinProperty.SetValue(value); }
    }

	// Data Property: IsSupportedRec
	private readonly EZData.Property<bool> _privateIsSupportedRecProperty = new EZData.Property<bool>();
	public EZData.Property<bool> IsSupportedRecProperty
	{
		get { return _privateIsSupportedRecProperty; }
	}
	public bool IsSupportedRec
	{
		get { return IsSupportedRecProperty.GetValue(); }
		set { IsSupportedRecProperty.SetValue(value); }
	}

    //Data Property: IsRecord
	static private readonly EZData.Property<bool> _privateIsRecordProperty = new EZData.Property<bool>();
	static public EZData.Property<bool> IsRecordProperty
	{
		get { return _privateIsRecordProperty; }
	}
	/// <summary>
	/// Static record flag that RECAction flips.
	/// </summary>
	static public bool IsRecord
	{
		get { return IsRecordProperty.GetValue(); }
		set { IsRecordProperty.SetValue(value); }
	}

    //Data Property: ColonizeType
    private readonly EZData.Property<int> _privateColonizeTypeProperty = new EZData.Property<int>();
    public EZData.Property<int> ColonizeTypeProperty
    {
        get { return _privateColonizeTypeProperty; }
    }
    public int ColonizeType
    {
        get { return ColonizeTypeProperty.GetValue(); }
        set { ColonizeTypeProperty.SetValue(value); }
    }

    //Data Property: Colonize Level
    private readonly EZData.Property<int> _privateColonizeLevelProperty = new EZData.Property<int>();
    public EZData.Property<int> ColonizeLevelProperty
    {
        get { return _privateColonizeLevelProperty; }
    }
    public int ColonizeLevel
    {
        get { return ColonizeLevelProperty.GetValue(); }
        set { ColonizeLevelProperty.SetValue(value); }
    }

    /// <summary>
    /// Returns true only when at least one fleet button exists and none of them has a FleetCount
    /// above zero; an empty list returns false. For example, counts 0 and 0 give true, while counts
    /// 0 and 3 give false.
    /// </summary>
    public bool checkSendOver()
    {
        if (Fleets.Count == 0)
        {
            return false;
        }
        foreach (FleetButton fb in Fleets.Items)
        {
            if (fb.FleetCount > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The view is stored before resetBuffList runs, and the event handlers attached here call back
    /// into the view, so the view must not be null.
    /// </summary>
    public BattleScreen_Model(BattleScreen_View view)
    {
        this.view = view;
        resetBuffList();
        //
        GameTcpClient.onReciveData += new GameTcpClient.OnReciveData(OnReciveData);
        Fleets.OnSelectionChange += new EZData.SelectionChangeDelegate(selectFleet);
        BattleScene.battleStartEvent += new BattleScene.StartBattleEvent(battleStartEvent);
        BattleScene.endBattleEvent += new BattleScene.EndBattleEvent(HandleEndBattleEvent);
        BattleSceneBehaviour.battleBuffChange += new BattleSceneBehaviour.BattleBuffChange(HandleBattleBuffChange);
    }

    /// <summary>
    /// Restores the buff state for a new battle: the buff button is shown only when the player has
    /// corps merit above zero, the table is closed, and both slots go back to the same default
    /// icon.
    /// </summary>
    public void resetBuffList()
    {
        ShowBattleBuff = Player.player.CorpsMerit > 0;
        ShowBuffTable = false;
        this.BattleBuff_A = "Icon_buff_01";
        this.BattleBuff_B = "Icon_buff_01";
        this.MyCorpsCoin = Player.player.CorpsMerit;

        refreshBattleBuffList();
    }

    /// <summary>
    /// On the first call the list is empty and is built from the buff samples; every later call
    /// keeps the same items and only clears their IsLock flag, so the list is never rebuilt or
    /// duplicated.
    /// </summary>
    private void refreshBattleBuffList()
    {
        if (_privateBattleBuffList.Count == 0)
        {
            foreach (Buff buff in SampleFactory.buffSample)
            {
                _privateBattleBuffList.Add(new BattleBuffItem(buff));
            }
        }
        else
        {
            foreach (BattleBuffItem bbi in _privateBattleBuffList.Items)
            {
                bbi.IsLock = false;
            }
        }
    }

    /// <summary>
    /// Linear search by sid; it returns null when no item matches, and OnReciveData checks for that
    /// before using the item.
    /// </summary>
    public BattleBuffItem getBattleBuff(short sid)
    {
        foreach (BattleBuffItem bbi in _privateBattleBuffList.Items)
        {
            if (bbi.buff.sid == sid)
            {
                return bbi;
            }
        }

        return null;
    }

    /// <summary>
    /// Toggles the table, and closing it clears BattleBuffIndex so that a later server reply fills
    /// no slot. Because BattleBuffA and BattleBuffB set the index before they call this toggle, a
    /// click on B while the table is open after A sets the index to 2 and then closes the table,
    /// which leaves the index at 0.
    /// </summary>
    public void showBuffList()
    {
        ShowBuffTable = !ShowBuffTable;
        if (!ShowBuffTable)
        {
            BattleBuffIndex = 0;
        }
        if (ShowBuffTable && repos)
        {
            view.reposBuffTable();
            repos = false;
        }
    }

    /// <summary>
    /// Closes the table unconditionally, unlike showBuffList, which toggles it.
    /// </summary>
    public void HideBuffList()
    {
        ShowBuffTable = false;
        BattleBuffIndex = 0;
    }

    /// <summary>
    /// Marks slot A as the one the table is choosing for, then opens or closes the table.
    /// </summary>
    public void BattleBuffA()
    {
        BattleBuffIndex = 1;
        showBuffList();
    }

    public void BattleBuffB()
    {
        BattleBuffIndex = 2;
        showBuffList();
    }

	
	public void EditFleet()
    {
        view.editFleet ();
	}

	/// <summary>
	/// Ships are counted first, so a battle fleet with no ships stops here whatever the mode. Each
	/// mode then has its own check: pvp, revenge and pve compare Energy with NeedEnergy, so
	/// refreshNeedEnergy should run first; slg needs SlgEnergy above zero; corps fights and
	/// exercises need no energy.
	/// </summary>
	public void StartBattle()
    {
        if (Player.player.getBattleFleet().getFleetsShipCount() == 0)
        {
            UIManager.popWarning("no_battle_fleets");
            return;
        }

		if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.corpsFight ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.exercise)
		{
			BattleScene.corpsFightBattle();
		}
		else if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pvp ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.revenge)
		{
            if (Player.player.Energy < NeedEnergy)
            {
                // The #COIN# placeholder in the localized text is replaced with the cost of
                // refilling energy, and the dialog action offers the purchase through
                // StoreItemData.buyEnergy.
                string str = Localization.Get("not_enough_battleEnergy");
                str = str.Replace("#COIN#", Player.player.EnergyFullCost().ToString());
                UIManager.popDialog(str, null, new Dialog_View.DialogAction(StoreItemData.buyEnergy));

                return;
            }

			BattleScene.pvpStartBattle();
		}
		else if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pve)
		{
            if (Player.player.Energy < NeedEnergy)
            {
                string str = Localization.Get("not_enough_battleEnergy");
                str = str.Replace("#COIN#", Player.player.EnergyFullCost().ToString());
                UIManager.popDialog(str, null, new Dialog_View.DialogAction(StoreItemData.buyEnergy));
                
                return;
            }

			BattleScene.pveStartBattle(StarBehaviour.currentSid);
		}
		else if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.slg)
		{
            if (Player.player.SlgEnergy <= 0)
            {
                UIManager.popWarning("not_enough_slgEnergy");
                return;
            }

			// Uses the user name of the corps member selected on the slg map as the opponent.
			BattleScene.slgStartBattle(SlgMapBehaviour.SelectCorpsMember.corpsData.userName);
		}
        
        // Any path that did not return early ends here, including a battle mode that matches none
        // of the branches above.
        BattleViewMode = STARSHIP_VIEW;
	}

	public void RECAction()
    {
        IsRecord = !IsRecord;
	}

    /// <summary>
    /// Shared by resetBattleTime and refreshBattleClock; a reset while the clock coroutine is
    /// running makes that coroutine count down again from 210.
    /// </summary>
    private float battleRemainTime = BATTLE_TIME;
	
	/// <summary>
	/// Also decides whether the flagship may be used: it is disabled in corps fight, exercise, pvp,
	/// slg and revenge battles or when UseFlagShipType is 0, and enabled only in the other modes
	/// with a flagship type set.
	/// </summary>
	public void resetBattleTime()
    {
		battleRemainTime = BATTLE_TIME;
		TimeLast = Player.getRemainTime ((int)battleRemainTime);

		if(DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.corpsFight ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.exercise ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.pvp ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.slg ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.revenge ||
			Player.player.UseFlagShipType == 0)
		{
			CanUseStarShip = false;
		}
		else
		{
			CanUseStarShip = true;
		}
	}

	/// <summary>
	/// Coroutine that lowers the time by one second per tick and shows it. From 210 the first tick
	/// shows 209, and the loop ends after 210 ticks, at which point the battle is quit only if the
	/// scene is still in the BATTLE_IN_BATTLE state.
	/// </summary>
	public IEnumerator refreshBattleClock()
    {
		while (battleRemainTime > 0) 
		{
			battleRemainTime --;
			TimeLast = Player.getRemainTime ((int)battleRemainTime);

			yield return new WaitForSeconds (1f);
		}

		if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_IN_BATTLE)
        {
			BattleScene.quitBattle();
		}
	}
	
	/// <summary>
	/// Refreshes the tip flag and the corps coin before the base class shows the screen.
	/// </summary>
	public override void show ()
    {
        ShowStarShipTip = true;
        MyCorpsCoin = Player.player.CorpsMerit;

		base.show ();
	}

	/// <summary>
	/// Leaves camera focus mode and deselects every fleet button before the base class hides the
	/// screen.
	/// </summary>
	public override void hide ()
    {
		InCameraView = false;
		Fleets.SelectItem(-1);
		
		base.hide ();
	}

    /// <summary>
    /// Handles only message 1128 and ignores every other id. The fields are read in the order they
    /// were written: a bool flag, then on success a short buff sid and an int merit, and on failure
    /// a UTF message and an int merit. The merit updates Player.player.CorpsMerit in both cases,
    /// but MyCorpsCoin only on success.
    /// </summary>
    public void OnReciveData(short id, ByteBuffer data)
    {
        if (id == 1128)
        {
            if (data.readBool())
            {
                short bbSid = data.readShort();
                int merit = data.readInt();
                Player.player.CorpsMerit = merit;
                this.MyCorpsCoin = merit;

                BattleBuffItem bbi = getBattleBuff(bbSid);
                if (bbi != null)
                {
                    // BattleBuffIndex records which slot opened the table: 1 for A, 2 for B, 0
                    // when the table is closed. A reply that arrives after the table was closed
                    // fills no slot.
                    if (BattleBuffIndex == 1)
                    {
                        this.BattleBuff_A = bbi.Icon;
                    }
                    else if (BattleBuffIndex == 2)
                    {
                        this.BattleBuff_B = bbi.Icon;
                    }
                }
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
                Player.player.CorpsMerit = data.readInt();
            }
		}
	}
	
	//*************************///BattleScene
    public void refreshNeedEnergy()
    {
        // Costs 10 energy per fleet the player has, so 3 fleets need 30; corps fights and
        // exercises then override the cost to 0.
        NeedEnergy = Player.player.Fleets.Count * 10;
        TotalEnergy = Player.player.Energy;

		if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.corpsFight ||
			DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.exercise) 
		{
			NeedEnergy = 0;
		}

        CrystalIncrPercent = 0;
        MetalIncrPercent = 0;
    }

    /// <summary>
    /// When the battle scene reports the end of a battle, the screen mode, the refine percentages
    /// and the buff slots are reset, and the report itself is not read.
    /// </summary>
    private void HandleEndBattleEvent(BattleReport report)
    {
        ScreenMode = NONE;
        CrystalIncrPercent = 0;
        MetalIncrPercent = 0;
        resetBuffList();
    }

    private static bool isShowDefendInfo = false;
    /// <summary>
    /// Static; the setter pushes the new value to the colonize ship's unit info when that ship
    /// exists, and otherwise only stores the value.
    /// </summary>
    public static bool IsShowDefendInfo
    {
        get { return isShowDefendInfo; }
        set 
        { 
            isShowDefendInfo = value;
            if (BattleSceneBehaviour.ColonizeShip != null)
            {
                BattleSceneBehaviour.ColonizeShip.showUnitInfo(isShowDefendInfo);
            }
        }
    }

    public void SwitchShowDefendInfo()
    {
        IsShowDefendInfo = !isShowDefendInfo;
    }

    /// <summary>
    /// Types from 24 upward add 10 to crystal and lower types add 10 to metal, so buff changes of
    /// type 30, 30 and 5 leave crystal at 20 and metal at 10; each change also plays the view's
    /// refine tween.
    /// </summary>
    private void HandleBattleBuffChange(int type)
    {
        if (type >= 24)
        {
            CrystalIncrPercent += 10;
        }
        else
        {
            MetalIncrPercent += 10;
        }
        view.playRefineTween();
    }

    private void battleStartEvent(Fleet attacker)
    {
        view.startBattleClock();
    }
	
	/// <summary>
	/// A null attacker leaves the current buttons untouched. Otherwise the selection is reset
	/// first, which raises selectFleetEvent with -1, and then a button is added only for each
	/// formation that is not null and has units; master mode is shown when those formations hold at
	/// least one unit in total.
	/// </summary>
	public void initFleets(Fleet attacker)
    {
        if (attacker == null)
        {
            return;
        }

        SelectFleetIndex = -1;
        Fleets.Clear();

        FleetButton fb;
        int count = 0;
        foreach (Formation f in attacker.formations)
		{
			if(f != null && f.getUnitCount() > 0)
			{
				fb = new FleetButton(f);
                Fleets.Add(fb);

                count += f.getUnitCount();
			}
        }

        ShowMasterMode = count > 0;
    }

	/// <summary>
	/// Updates every button whose fleet index matches, not just the first one, and passes count ==
	/// 0 to setState.
	/// </summary>
	public void refreshFleetCount(int fleetIndex, int count)
    {
		foreach (FleetButton fb in Fleets.Items)
        {
			if(fb != null && fb.fleet.index == fleetIndex)
			{
                fb.FleetCount = count;
                fb.setState(count == 0);
            }
        }
	}

	/// <summary>
	/// Stops after the first match, because removing an item while indexing would shift the items
	/// that follow it.
	/// </summary>
	public void removeFleetButton(int fleetIndex)
    {
        for (int i = 0; i < Fleets.Count; i ++)
		{
			FleetButton fb = Fleets.GetItem(i);
            if (fb.fleet.index == fleetIndex)
			{
                Fleets.Remove(fb);

				break;
			}
        }
	}

	public void Sail()
    {
		
	}

	/// <summary>
	/// Clears the screen mode before the view goes back.
	/// </summary>
	public void endBattle()
    {
        ScreenMode = NONE;
        view.back();
	}

    /// <summary>
    /// Handles the collection's selection change. A second click on the same button flips its
    /// master mode; a click on another button untoggles the previous one and remembers the new one;
    /// clearing the selection untoggles the last button and sets the index to -1. After the first
    /// branch, lastSelected is always the selected item, which the FleetCount check relies on.
    /// </summary>
    private void selectFleet()
    {
        if (Fleets.SelectedItem != null)
        {
            if (lastSelected != null)
            {
                if (Fleets.SelectedItem == lastSelected)
                {
                    lastSelected.IsMasterMode = !lastSelected.IsMasterMode;
                }
                else
                {
                    lastSelected.SelectedToggle = false;
                    lastSelected = Fleets.SelectedItem;
                }
            }
            else
            {
                lastSelected = Fleets.SelectedItem;
            }

            SoundKit.playSound("voice_man");

            InCameraView = false;
            // Locks the camera to fleet control and raises selectFleetEvent with the fleet's
            // index.
            TBOrbit.mainOrbit.IsLockCamera = true;
            Fleets.SelectedItem.SelectedToggle = true;
            SelectFleetIndex = Fleets.SelectedItem.fleet.index;

            if (lastSelected.FleetCount > 0)
            {
                // Both branches apply the same distance and pitch; only the target is reassigned,
                // and only when it differs. Setting minPitch and maxPitch equal to the ideal pitch
                // pins the camera at that angle.
                if (TBOrbit.mainOrbit.Target != BattleSceneBehaviour.current.transform)
                {
                    TBOrbit.mainOrbit.Target = BattleSceneBehaviour.current.transform;
                    TBOrbit.mainOrbit.IdealDistance = BattleSceneBehaviour.JUMP_DISTANCE;
                    TBOrbit.mainOrbit.IdealPitch = TBOrbit.mainOrbit.minPitch = TBOrbit.mainOrbit.maxPitch = BattleSceneBehaviour.JUMP_PITCH;
                    BattleSceneBehaviour.ViewModel = false;
                }
                else
                {
                    TBOrbit.mainOrbit.IdealDistance = BattleSceneBehaviour.JUMP_DISTANCE;
                    TBOrbit.mainOrbit.IdealPitch = TBOrbit.mainOrbit.minPitch = TBOrbit.mainOrbit.maxPitch = BattleSceneBehaviour.JUMP_PITCH;
                    BattleSceneBehaviour.ViewModel = false;
                }
            }
        }
        else
        {
            if (lastSelected != null)
            {
                lastSelected.SelectedToggle = false;
                lastSelected = null;
            }
            SelectFleetIndex = -1;
        }
    }

	
	/// <summary>
	/// Stores the ratio of current to total; when all is zero, float division yields infinity or
	/// NaN instead of throwing.
	/// </summary>
	public void HpChange(float now, float all)
    {
        HP = now / all;
	}
	
	public void MpChange(float now, float all)
    {
        MP = now / all;
	}
	
	/// <summary>
	/// Seeds HP and MP from the ship before any change events arrive; a null ship leaves both
	/// values as they were.
	/// </summary>
	private void refreshFlagShipStatus(Ship flagShip)
    {
		if (flagShip == null)
			return;

		HpChange (flagShip.CurrentLife, flagShip.life);
		MpChange (flagShip.CurrentEnergy, flagShip.energy);
	}

    /// <summary>
    /// Toggling on aims the camera at the attacker, and toggling off puts the orbit target back on
    /// the current battle scene object.
    /// </summary>
    public void Focus()
    {
        InCameraView = !InCameraView;

        if (InCameraView)
        {
            BattleSceneBehaviour.lookatAttacker();
        }
        else
        {
            TBOrbit.mainOrbit.Target = BattleSceneBehaviour.current.transform;
        }   
	}

    /// <summary>
    /// Runs as the callback of the fade that FlagShip starts. The jump happens at the orbit
    /// camera's position, and the next lines read BattleSceneBehaviour.FlagShip, which was null on
    /// this path, so they rely on FlagShipJump having created it. The HP, MP and death handlers are
    /// attached after the status is seeded.
    /// </summary>
    private void StarShipStartJump()
    {
        view.battleScene.FlagShipJump(TBOrbit.mainOrbit.transform.position);
        refreshFlagShipStatus(BattleSceneBehaviour.FlagShip.ship);
        BattleSceneBehaviour.FlagShip.ship.hpChangeEvent += new Ship.HpChangeEvent(HpChange);
        BattleSceneBehaviour.FlagShip.ship.mpChangeEvent += new Ship.MpChangeEvent(MpChange);
        BattleSceneBehaviour.FlagShip.ship.shipDieEvent += new Ship.ShipDieEvent(flagShipDie);
        view.checkRunaway();
    }

    public void OpenStarShipView()
    {
        ScreenMode = STARSHIP_VIEW;
    }
	
	/// <summary>
	/// Acts only in BATTLE_VIEW or STARSHIP_VIEW, so calls made while ScreenMode is NONE, such as
	/// during a jump, do nothing.
	/// </summary>
	public void FlagShip()
    {
        switch (ScreenMode)
        {
            case BATTLE_VIEW:
                if (BattleSceneBehaviour.FlagShip == null)
                {
                    if (view.battleScene.checkCanJumpFlagShip())
                    {
                        // Sets the mode to NONE during the jump so that repeated presses are
                        // ignored; the fade calls StarShipStartJump and, six seconds later,
                        // OpenStarShipView switches the screen to the flagship view.
                        ScreenMode = NONE;
                        TorleVan.Effect.CameraFade.StartAlphaFade(Color.black, false, 1.5f, 0, StarShipStartJump, false);
                        TimeEventManager.DelyAction(6f, OpenStarShipView);
                    }
                }
                else
                {
                    if (!BattleSceneBehaviour.FlagShip.ship.isDie())
                    {
                        refreshFlagShipStatus(BattleSceneBehaviour.FlagShip.ship);
                        ScreenMode = STARSHIP_VIEW;
                        // Flying the flagship hands the camera from the orbit controller to the
                        // follow camera; the STARSHIP_VIEW case below reverses these steps.
                        TBOrbit.mainOrbit.enabled = false;
                        SU_CameraFollow.mainCameraFollow.enabled = true;
                        BattleSceneBehaviour.FlagShip.InFlyMode = true;
                        SoundKit.playSound(BattleSceneBehaviour.FlagShip.transform.position, "effect_flagship_in");
                    }
                    else
                    {
                        UIManager.popWarning("flagship_destroyed");
                        return;
                    }   
                }
                break;

            case STARSHIP_VIEW:
                ScreenMode = BATTLE_VIEW;
                TBOrbit.mainOrbit.enabled = true;
                SU_CameraFollow.mainCameraFollow.enabled = false;
                BattleSceneBehaviour.FlagShip.InFlyMode = false;
                SoundKit.playSound("effect_flagship_out");
                break;
        }
    }

    /// <summary>
    /// Fades to black and, once the fade finishes, switches back to the battle view through
    /// switchToViewMode, whatever ship is passed in.
    /// </summary>
    public void flagShipDie(Ship ship)
    {
        TorleVan.Effect.CameraFade.StartAlphaFade(Color.black, false, 1.5f, 0, switchToViewMode, false);
    }

    /// <summary>
    /// Restores the orbit camera and then fades back in from black.
    /// </summary>
    private void switchToViewMode()
    {
        ScreenMode = BATTLE_VIEW;
        TBOrbit.mainOrbit.enabled = true;
        SU_CameraFollow.mainCameraFollow.enabled = false;
        TorleVan.Effect.CameraFade.StartAlphaFade(Color.black, true, 1.5f, 0, false);
    }
	
	/// <summary>
	/// Returns false without side effects when the flagship is missing or dead, has no target, or
	/// the player has no ammo with that uid. Otherwise the ammo is decremented locally, a message
	/// with 3006, the byte 10 and the uid is sent, and the flagship fires the ammo's weapon sid.
	/// </summary>
	public bool useAmmo(int uid)
    {
        if (BattleSceneBehaviour.FlagShip == null || BattleSceneBehaviour.FlagShip.ship.isDie())
            return false;

        if (BattleSceneBehaviour.FlagShip.target == null)
            return false;

		Ammo ammo = Player.player.getAmmo (uid);
		if (ammo == null)
			return false;

		Player.player.decrAmmo (uid);
		
        ByteBuffer bb = new ByteBuffer();
		bb.writeShort (3006);
		bb.writeByte_ (10);
        bb.writeInt(uid);
        GameTcpClient.Send(bb);
		BattleSceneBehaviour.FlagShip.useAmmo(ammo.weaponSid);
		
        return true;
    }
}
