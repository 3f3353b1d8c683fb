/*
 * Fills the result screen's bound fields from the static Report each time the screen shows, with
 * zeros and empty names when there is none. ShowReplay is static, so it can be set before this
 * model exists and keeps its value between visits; the view clears it when the screen is left.
 * Confirm leaves through the view's back, the same path as the back button.
 */
using EZData;
using TorleVan.UI;

/// <summary>
/// Model of the battle result screen (UiTag.BattleResult): the report of the battle just over,
/// set by BattleScreen_View before the screen opens, and ShowReplay, set when the battle's
/// recording can be shared.
/// </summary>
public class BattleEnd_Model : UIModel
{
	/// <summary>
	/// Read again at each show, so it must be set before the screen opens; a null Report shows as a
	/// loss with nothing gained.
	/// </summary>
	public static BattleReport Report;

	private BattleEnd_View view;

	public BattleEnd_Model(BattleEnd_View view)
	{
		this.view = view;
	}

	/// <summary>
	/// Static, unlike the other bound fields, so it can be set without an instance;
	/// BattleEnd_View.back sets it to false on leaving.
	/// </summary>
	private static readonly Property<bool> _privateShowReplayProperty = new Property<bool>();
	public static Property<bool> ShowReplayProperty { get { return _privateShowReplayProperty; } }
	public static bool ShowReplay { get { return ShowReplayProperty.GetValue(); } set { ShowReplayProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsWinProperty = new Property<bool>();
	public Property<bool> IsWinProperty { get { return _privateIsWinProperty; } }
	public bool IsWin { get { return IsWinProperty.GetValue(); } set { IsWinProperty.SetValue(value); } }

	private readonly Property<int> _privateStarProperty = new Property<int>();
	public Property<int> StarProperty { get { return _privateStarProperty; } }
	public int Star { get { return StarProperty.GetValue(); } set { StarProperty.SetValue(value); } }

	private readonly Property<string> _privateAttackerProperty = new Property<string>();
	public Property<string> AttackerProperty { get { return _privateAttackerProperty; } }
	public string Attacker { get { return AttackerProperty.GetValue(); } set { AttackerProperty.SetValue(value); } }

	private readonly Property<string> _privateDefenderProperty = new Property<string>();
	public Property<string> DefenderProperty { get { return _privateDefenderProperty; } }
	public string Defender { get { return DefenderProperty.GetValue(); } set { DefenderProperty.SetValue(value); } }

	private readonly Property<int> _privateMetalProperty = new Property<int>();
	public Property<int> MetalProperty { get { return _privateMetalProperty; } }
	public int Metal { get { return MetalProperty.GetValue(); } set { MetalProperty.SetValue(value); } }

	private readonly Property<int> _privateCrystalProperty = new Property<int>();
	public Property<int> CrystalProperty { get { return _privateCrystalProperty; } }
	public int Crystal { get { return CrystalProperty.GetValue(); } set { CrystalProperty.SetValue(value); } }

	private readonly Property<int> _privateScoreProperty = new Property<int>();
	public Property<int> ScoreProperty { get { return _privateScoreProperty; } }
	public int Score { get { return ScoreProperty.GetValue(); } set { ScoreProperty.SetValue(value); } }

	private readonly Property<int> _privateMeritProperty = new Property<int>();
	public Property<int> MeritProperty { get { return _privateMeritProperty; } }
	public int Merit { get { return MeritProperty.GetValue(); } set { MeritProperty.SetValue(value); } }

	private readonly Property<int> _privateContributeProperty = new Property<int>();
	public Property<int> ContributeProperty { get { return _privateContributeProperty; } }
	public int Contribute { get { return ContributeProperty.GetValue(); } set { ContributeProperty.SetValue(value); } }

	/// <summary>
	/// Resources count both the refinery loot and the honour bonus. A battle that ended without a
	/// report shows a loss with nothing gained.
	/// </summary>
	public override void show()
	{
		// Takes the static once, so every field below comes from the same report even if Report is
		// replaced meanwhile.
		BattleReport report = Report;
		IsWin = report != null && report.isWin;
		Star = report != null ? report.starLevel : 0;
		Attacker = report != null ? report.attackerName : string.Empty;
		Defender = report != null ? report.defenderName : string.Empty;
		// Sum of the two sources, e.g. a refinery gain of 500 metal and an honour bonus of 100
		// shows 600.
		Metal = report != null ? report.MetalRefineAdd + report.HonorMetalAdd : 0;
		Crystal = report != null ? report.CrystalRefineAdd + report.HonorCrystalAdd : 0;
		Score = report != null ? report.addScore : 0;
		Merit = report != null ? report.corpsMeritAdd : 0;
		Contribute = report != null ? report.contributeAdd : 0;
	}

	/// <summary>
	/// Goes through the view's back, which clears ShowReplay and leaves the battle through the
	/// battle screen.
	/// </summary>
	public void Confirm()
	{
		view.back();
	}
}
