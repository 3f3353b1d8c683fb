/*
 * Wraps one BattleReport as a bindable row for the report list. The constructor copies the
 * report's fields into observable properties, CompareTo defers to the report's own ordering, and
 * Replay and Revenge send requests keyed by the report's uid. Replay shares a static in-flight
 * flag with every other banner.
 */
using System;
using EZData;
using TorleVan.Net;
using TorleVan.UI;

/// <summary>
/// One battle report in the settings screen's report list, sorted like the reports. Replay asks
/// for the battle record (3005/2, i32 report uid; reply 1099 starts the replay); Revenge attacks
/// the player who attacked (3006/17, i32 report uid) and opens the battle screen like a pvp
/// request.
/// </summary>
public class ReportBanner : Context, IComparable<ReportBanner>
{
	/// <summary>
	/// Kept for its uid in both requests and for sorting. The properties are filled from it only in
	/// the constructor.
	/// </summary>
	public BattleReport report;

	public ReportBanner(BattleReport report)
	{
		this.report = report;
		Title = report.attackerName + " VS " + report.defenderName;
		IsAttack = report.isAttack;
		IsWin = report.isWin;
		Star = report.starLevel;
		Score = report.addScore;
		CanRevenge = report.canRevenge;
		// A leftTime of zero or less shows the "just now" text. Otherwise the elapsed time is
		// formatted by Player.getRemainTime and followed by the "ago" text.
		if (report.leftTime <= 0)
		{
			Time = Localization.Get("MainScreen_justNow");
		}
		else
		{
			Time = Player.getRemainTime(report.leftTime) + " " + Localization.Get("MainScreen_ago");
		}
	}

	public int CompareTo(ReportBanner other)
	{
		// A null other throws a NullReferenceException here, because other.report is read without
		// a check.
		return report.CompareTo(other.report);
	}

	/// <summary>
	/// The list's bindings attach to the XxxProperty members, and the plain accessors read and
	/// write the same Property, so a set through either is seen by both.
	/// </summary>
	private readonly Property<string> _privateTitleProperty = new Property<string>();
	public Property<string> TitleProperty { get { return _privateTitleProperty; } }
	public string Title { get { return TitleProperty.GetValue(); } set { TitleProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsAttackProperty = new Property<bool>();
	public Property<bool> IsAttackProperty { get { return _privateIsAttackProperty; } }
	public bool IsAttack { get { return IsAttackProperty.GetValue(); } set { IsAttackProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsWinProperty = new Property<bool>();
	public Property<bool> IsWinProperty { get { return _privateIsWinProperty; } }
	public bool IsWin { get { return IsWinProperty.GetValue(); } set { IsWinProperty.SetValue(value); } }

	private readonly Property<int> _privateStarProperty = new Property<int>();
	public Property<int> StarProperty { get { return _privateStarProperty; } }
	public int Star { get { return StarProperty.GetValue(); } set { StarProperty.SetValue(value); } }

	private readonly Property<int> _privateScoreProperty = new Property<int>();
	public Property<int> ScoreProperty { get { return _privateScoreProperty; } }
	public int Score { get { return ScoreProperty.GetValue(); } set { ScoreProperty.SetValue(value); } }

	private readonly Property<string> _privateTimeProperty = new Property<string>();
	public Property<string> TimeProperty { get { return _privateTimeProperty; } }
	public string Time { get { return TimeProperty.GetValue(); } set { TimeProperty.SetValue(value); } }

	private readonly Property<bool> _privateCanRevengeProperty = new Property<bool>();
	public Property<bool> CanRevengeProperty { get { return _privateCanRevengeProperty; } }
	public bool CanRevenge { get { return CanRevengeProperty.GetValue(); } set { CanRevengeProperty.SetValue(value); } }

	/// <summary>
	/// One replay request at a time; reply 1099 clears the flag.
	/// </summary>
	public void Replay()
	{
		// GameSetting_Model.sendReplay is static, so while one replay is pending, a tap on any
		// banner is ignored.
		if (GameSetting_Model.sendReplay)
		{
			return;
		}
		GameSetting_Model.sendReplay = true;
		ByteBuffer buffer = new ByteBuffer();
		buffer.writeShort(3005);
		buffer.writeByte_(2);
		buffer.writeInt(report.uid);
		GameTcpClient.Send(buffer);
	}

	public void Revenge()
	{
		if (!CanRevenge)
		{
			return;
		}
		// The battle state and battle mode are set around the send. The panel manager is then
		// cleared to None before the Battle screen is shown.
		BattleScene.sceneState = BattleScene.BattleState.BATTLE_REQ;
		ByteBuffer buffer = new ByteBuffer();
		buffer.writeShort(3006);
		buffer.writeByte_(17);
		buffer.writeInt(report.uid);
		GameTcpClient.Send(buffer);
		DynGalaxy_View.battleMode = DynGalaxy_View.BattleMode.revenge;
		DUIManager.switchTo(DUIManager.UiTag.None);
		UIManager.switchTo(UiTag.Battle);
	}
}
