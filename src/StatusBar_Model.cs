/*
 * Keeps the status bar's bound values in step with the player and the server. The constructor
 * hooks Player change events, the static TCP receive event and the build-finished event; each
 * handler copies the new value into an EZData property and recomputes the matching fill fraction.
 * show() pulls a full snapshot from Player.player, because the events only report later changes.
 * Purchases and the worker list request go out as ByteBuffer messages, and OnReciveData writes the
 * reply fields back into Player. Rank, wifi and player name properties are static, so static
 * helpers such as showRankTip can set them without an instance.
 */
using UnityEngine;

public class StatusBar_Model : TorleVan.UI.UIModel
{
	/// <summary>
	/// The owning view; HandleBuildOverEvent reads its centerBuilding and calls its
	/// startEnergyIncr.
	/// </summary>
	private StatusBar_View view;

	/// <summary>
	/// Latest experience fraction from HandleExpChange; it reaches the bound ExpPercent only when
	/// refreshExpBar runs, so the bar can lag the real value until then.
	/// </summary>
	public float expPercent;
	/// <summary>
	/// Static, so one set of rank tip values is shared by every instance and by the static
	/// showRankTip.
	/// </summary>
	private static readonly EZData.Property<bool> _privateRankChangeProperty = new EZData.Property<bool>();
	private static readonly EZData.Property<string> _privateRankTitleProperty = new EZData.Property<string>();
	private static readonly EZData.Property<int> _privateRankUpProperty = new EZData.Property<int>();
	private static readonly EZData.Property<string> _privateRankTipProperty = new EZData.Property<string>();
	private static readonly EZData.Property<string> _privateRankColorProperty = new EZData.Property<string>();
	private readonly EZData.Property<float> _privateEnergyIncrPercentProperty = new EZData.Property<float>();
	private static readonly EZData.Property<bool> _privateWifiStateProperty = new EZData.Property<bool>();
	private readonly EZData.Property<int> _privateStatusModeProperty = new EZData.Property<int>();
	private readonly EZData.Property<bool> _privateShowEnergyProperty = new EZData.Property<bool>();
	private readonly EZData.Property<bool> _privateactiveProperty = new EZData.Property<bool>();
	private readonly EZData.Property<int> _privateplayerMoneyProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateMetalProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateCrystalProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateMeritProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateEnergyProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateSCVCountProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privateSCVProperty = new EZData.Property<string>();
	private static readonly EZData.Property<string> _privatePlayerNameProperty = new EZData.Property<string>();
	private readonly EZData.Property<int> _privatePlayerLevelProperty = new EZData.Property<int>();
	private readonly EZData.Property<float> _privateExpPercentProperty = new EZData.Property<float>();
	private readonly EZData.Property<string> _privateHonorIconProperty = new EZData.Property<string>();
	private readonly EZData.Property<float> _privateHonorPercentProperty = new EZData.Property<float>();
	private readonly EZData.Property<string> _privateHonorValueProperty = new EZData.Property<string>();
	private readonly EZData.Property<bool> _privateShowBackButtonProperty = new EZData.Property<bool>();
	private readonly EZData.Property<float> _privateMetalPercentProperty = new EZData.Property<float>();
	private readonly EZData.Property<float> _privateCrystalPercentProperty = new EZData.Property<float>();
	private readonly EZData.Property<float> _privateEnergyPercentProperty = new EZData.Property<float>();
	/// <summary>
	/// Filled only by the 1245 branch of OnReciveData, which clears it first so each reply replaces
	/// the whole list.
	/// </summary>
	private readonly EZData.Collection<ScvBOX> _privateScvList = new EZData.Collection<ScvBOX>(false);
	private readonly EZData.Property<bool> _privateShowScvBOXProperty = new EZData.Property<bool>();
	private readonly EZData.Property<bool> _privateShowScvInfoProperty = new EZData.Property<bool>();
	/// <summary>
	/// Score needed for the next honor rank and the divisor in HandleScoreChange; it stays 200
	/// until HandleHonorLevelChange finds a rank record.
	/// </summary>
	private int nextLevelScore = 200;

	public StatusBar_Model(StatusBar_View view)
	{
		// Subscribed on the static receive event, so this instance sees every incoming message and
		// OnReciveData filters them by id.
		TorleVan.Net.GameTcpClient.onReciveData += OnReciveData;
		this.view = view;
		StatusMode = 0;
		active = true;
		// Player events are hooked only when Player.player exists at construction; this class
		// hooks them nowhere else.
		if (Player.player != null)
		{
			Player.player.scvStateChange += new Player.ScvStateChange(HandleScvStateChange);
			Player.player.mineChange += mineChange;
			Player.player.crystalChange += crystalChange;
			Player.player.metalChange += new Player.MetalChange(metalChange);
			Player.player.corpsMeritChange += meritChange;
			Player.player.energyChange += new Player.EnergyChange(energyChange);
			Player.player.expChange += new Player.ExpChange(HandleExpChange);
			Player.player.levelChange += new Player.LevelChange(HandleLevelChange);
			Player.player.scoreChange += new Player.ScoreChange(HandleScoreChange);
			Player.player.honorLevelChange += new Player.HonorLevelChange(HandleHonorLevelChange);
		}
		Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(HandleBuildOverEvent);
	}

	public static EZData.Property<bool> RankChangeProperty
	{
		get
		{
			return _privateRankChangeProperty;
		}
	}

	public static bool RankChange
	{
		get
		{
			return RankChangeProperty.GetValue();
		}
		set
		{
			RankChangeProperty.SetValue(value);
		}
	}

	public static EZData.Property<string> RankTitleProperty
	{
		get
		{
			return _privateRankTitleProperty;
		}
	}

	public static string RankTitle
	{
		get
		{
			return RankTitleProperty.GetValue();
		}
		set
		{
			RankTitleProperty.SetValue(value);
		}
	}

	public static EZData.Property<int> RankUpProperty
	{
		get
		{
			return _privateRankUpProperty;
		}
	}

	public static int RankUp
	{
		get
		{
			return RankUpProperty.GetValue();
		}
		set
		{
			RankUpProperty.SetValue(value);
		}
	}

	public static EZData.Property<string> RankTipProperty
	{
		get
		{
			return _privateRankTipProperty;
		}
	}

	public static string RankTip
	{
		get
		{
			return RankTipProperty.GetValue();
		}
		set
		{
			RankTipProperty.SetValue(value);
		}
	}

	public static EZData.Property<string> RankColorProperty
	{
		get
		{
			return _privateRankColorProperty;
		}
	}

	public static string RankColor
	{
		get
		{
			return RankColorProperty.GetValue();
		}
		set
		{
			RankColorProperty.SetValue(value);
		}
	}

	public EZData.Property<float> EnergyIncrPercentProperty
	{
		get
		{
			return _privateEnergyIncrPercentProperty;
		}
	}

	public float EnergyIncrPercent
	{
		get
		{
			return EnergyIncrPercentProperty.GetValue();
		}
		set
		{
			EnergyIncrPercentProperty.SetValue(value);
		}
	}

	public static EZData.Property<bool> WifiStateProperty
	{
		get
		{
			return _privateWifiStateProperty;
		}
	}

	public static bool WifiState
	{
		get
		{
			return WifiStateProperty.GetValue();
		}
		set
		{
			WifiStateProperty.SetValue(value);
		}
	}

	public EZData.Property<int> StatusModeProperty
	{
		get
		{
			return _privateStatusModeProperty;
		}
	}

	public int StatusMode
	{
		get
		{
			return StatusModeProperty.GetValue();
		}
		set
		{
			StatusModeProperty.SetValue(value);
		}
	}

	public EZData.Property<bool> ShowEnergyProperty
	{
		get
		{
			return _privateShowEnergyProperty;
		}
	}

	public bool ShowEnergy
	{
		get
		{
			return ShowEnergyProperty.GetValue();
		}
		set
		{
			ShowEnergyProperty.SetValue(value);
		}
	}

	public EZData.Property<bool> activeProperty
	{
		get
		{
			return _privateactiveProperty;
		}
	}

	public bool active
	{
		get
		{
			return activeProperty.GetValue();
		}
		set
		{
			activeProperty.SetValue(value);
		}
	}

	public EZData.Property<int> playerMoneyProperty
	{
		get
		{
			return _privateplayerMoneyProperty;
		}
	}

	public int playerMoney
	{
		get
		{
			return playerMoneyProperty.GetValue();
		}
		set
		{
			playerMoneyProperty.SetValue(value);
		}
	}

	public EZData.Property<int> MetalProperty
	{
		get
		{
			return _privateMetalProperty;
		}
	}

	public int Metal
	{
		get
		{
			return MetalProperty.GetValue();
		}
		set
		{
			MetalProperty.SetValue(value);
		}
	}

	public EZData.Property<int> CrystalProperty
	{
		get
		{
			return _privateCrystalProperty;
		}
	}

	public int Crystal
	{
		get
		{
			return CrystalProperty.GetValue();
		}
		set
		{
			CrystalProperty.SetValue(value);
		}
	}

	public EZData.Property<int> MeritProperty
	{
		get
		{
			return _privateMeritProperty;
		}
	}

	public int Merit
	{
		get
		{
			return MeritProperty.GetValue();
		}
		set
		{
			MeritProperty.SetValue(value);
		}
	}

	public EZData.Property<int> EnergyProperty
	{
		get
		{
			return _privateEnergyProperty;
		}
	}

	public int Energy
	{
		get
		{
			return EnergyProperty.GetValue();
		}
		set
		{
			EnergyProperty.SetValue(value);
		}
	}

	public EZData.Property<int> SCVCountProperty
	{
		get
		{
			return _privateSCVCountProperty;
		}
	}

	public int SCVCount
	{
		get
		{
			return SCVCountProperty.GetValue();
		}
		set
		{
			SCVCountProperty.SetValue(value);
		}
	}

	public EZData.Property<string> SCVProperty
	{
		get
		{
			return _privateSCVProperty;
		}
	}

	public string SCV
	{
		get
		{
			return SCVProperty.GetValue();
		}
		set
		{
			SCVProperty.SetValue(value);
		}
	}

	public static EZData.Property<string> PlayerNameProperty
	{
		get
		{
			return _privatePlayerNameProperty;
		}
	}

	public static string PlayerName
	{
		get
		{
			return PlayerNameProperty.GetValue();
		}
		set
		{
			PlayerNameProperty.SetValue(value);
		}
	}

	public EZData.Property<int> PlayerLevelProperty
	{
		get
		{
			return _privatePlayerLevelProperty;
		}
	}

	public int PlayerLevel
	{
		get
		{
			return PlayerLevelProperty.GetValue();
		}
		set
		{
			PlayerLevelProperty.SetValue(value);
		}
	}

	public EZData.Property<float> ExpPercentProperty
	{
		get
		{
			return _privateExpPercentProperty;
		}
	}

	public float ExpPercent
	{
		get
		{
			return ExpPercentProperty.GetValue();
		}
		set
		{
			ExpPercentProperty.SetValue(value);
		}
	}

	public EZData.Property<string> HonorIconProperty
	{
		get
		{
			return _privateHonorIconProperty;
		}
	}

	public string HonorIcon
	{
		get
		{
			return HonorIconProperty.GetValue();
		}
		set
		{
			HonorIconProperty.SetValue(value);
		}
	}

	public EZData.Property<float> HonorPercentProperty
	{
		get
		{
			return _privateHonorPercentProperty;
		}
	}

	public float HonorPercent
	{
		get
		{
			return HonorPercentProperty.GetValue();
		}
		set
		{
			HonorPercentProperty.SetValue(value);
		}
	}

	public EZData.Property<string> HonorValueProperty
	{
		get
		{
			return _privateHonorValueProperty;
		}
	}

	public string HonorValue
	{
		get
		{
			return HonorValueProperty.GetValue();
		}
		set
		{
			HonorValueProperty.SetValue(value);
		}
	}

	public EZData.Property<bool> ShowBackButtonProperty
	{
		get
		{
			return _privateShowBackButtonProperty;
		}
	}

	public bool ShowBackButton
	{
		get
		{
			return ShowBackButtonProperty.GetValue();
		}
		set
		{
			ShowBackButtonProperty.SetValue(value);
			// Setting it to false pushes the cached expPercent into ExpPercent, so the exp bar
			// catches up at that moment.
			if (!value)
			{
				refreshExpBar();
			}
		}
	}

	public EZData.Property<float> MetalPercentProperty
	{
		get
		{
			return _privateMetalPercentProperty;
		}
	}

	public float MetalPercent
	{
		get
		{
			return MetalPercentProperty.GetValue();
		}
		set
		{
			MetalPercentProperty.SetValue(value);
		}
	}

	public EZData.Property<float> CrystalPercentProperty
	{
		get
		{
			return _privateCrystalPercentProperty;
		}
	}

	public float CrystalPercent
	{
		get
		{
			return CrystalPercentProperty.GetValue();
		}
		set
		{
			CrystalPercentProperty.SetValue(value);
		}
	}

	public EZData.Property<float> EnergyPercentProperty
	{
		get
		{
			return _privateEnergyPercentProperty;
		}
	}

	public float EnergyPercent
	{
		get
		{
			return EnergyPercentProperty.GetValue();
		}
		set
		{
			EnergyPercentProperty.SetValue(value);
		}
	}

	public EZData.Collection<ScvBOX> ScvList
	{
		get
		{
			return _privateScvList;
		}
	}

	public EZData.Property<bool> ShowScvBOXProperty
	{
		get
		{
			return _privateShowScvBOXProperty;
		}
	}

	public bool ShowScvBOX
	{
		get
		{
			return ShowScvBOXProperty.GetValue();
		}
		set
		{
			ShowScvBOXProperty.SetValue(value);
		}
	}

	public EZData.Property<bool> ShowScvInfoProperty
	{
		get
		{
			return _privateShowScvInfoProperty;
		}
	}

	public bool ShowScvInfo
	{
		get
		{
			return ShowScvInfoProperty.GetValue();
		}
		set
		{
			ShowScvInfoProperty.SetValue(value);
		}
	}

	/// <summary>
	/// Compares coins with GameContents.getResCost of the combined crystal and metal amount, the
	/// same price that popCoinBuyRes shows and checks.
	/// </summary>
	public static bool checkCanBuyRes(int needCrstal, int needMetal)
	{
		int resCost = GameContents.getResCost(needCrstal + needMetal);
		return Player.player.Coin >= resCost;
	}

	/// <summary>
	/// Always pops a dialog with the price in place of #cost#. With enough coins its confirm action
	/// buys; otherwise confirming opens the store. Caps are checked when the player confirms, not
	/// when the dialog opens, so resources gained in between count.
	/// </summary>
	public static void popCoinBuyRes(int needCrystal, int needMetal)
	{
		int resCost = GameContents.getResCost(needCrystal + needMetal);
		string text = Localization.Get("Statusbar_coinBuyRes");
		text = text.Replace("#cost#", resCost.ToString());
		if (Player.player.Coin >= resCost)
		{
			TorleVan.UI.UIManager.popDialog(text, null, delegate
			{
				// Refuses if the bought amount would push crystal or metal past its cap, e.g.
				// crystal 900 plus 200 against a cap of 1000 warns and sends nothing.
				if (Player.player.Crystal + needCrystal > Player.player.getCrystalCap())
				{
					TorleVan.UI.UIManager.popWarning("CrystalFull_over", false);
					return;
				}
				if (Player.player.Metal + needMetal > Player.player.getMetalCap())
				{
					TorleVan.UI.UIManager.popWarning("MetalFull_over", false);
					return;
				}
				// Field order must match what the receiver reads: a short, a byte, then crystal
				// and metal as ints. Nothing on Player changes here; the 1193 branch of
				// OnReciveData is where coins, crystal and metal are written from a message.
				TorleVan.Net.ByteBuffer _buffer = new TorleVan.Net.ByteBuffer();
				_buffer.writeShort(3018);
				_buffer.writeByte_(14);
				_buffer.writeInt(needCrystal);
				_buffer.writeInt(needMetal);
				TorleVan.Net.GameTcpClient.Send(_buffer);
			});
		}
		else
		{
			TorleVan.UI.UIManager.popDialog(text, null, delegate
			{
				TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Store);
			});
		}
	}

	/// <summary>
	/// rankTag 0 picks the Rank_yourRank title and any other value the RankTip_Label title; the tag
	/// is also kept in RankUp for the bindings. A negative number gets the first color string and
	/// zero or more the second, e.g. -3 gives #FFFFFF and the tip text "-3".
	/// </summary>
	public static void showRankTip(int rankTag, int number)
	{
		RankTitle = ((rankTag == 0) ? Localization.Get("Rank_yourRank") : Localization.Get("RankTip_Label"));
		RankChange = true;
		StatusBar_View.statusBar.RankTipTween.Play(true);
		RankUp = rankTag;
		RankColor = ((number < 0) ? "#FFFFFF" : "#99EE12");
		RankTip = number.ToString();
	}

	/// <summary>
	/// Opens the rank screen; only if a rank tip is pending does it clear the tip and play the tip
	/// tween, otherwise the tween is left alone.
	/// </summary>
	public void ShowRank()
	{
		TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Rank);
		if (RankChange)
		{
			RankChange = false;
			StatusBar_View.statusBar.RankTipTween.Play(true);
		}
	}

	/// <summary>
	/// Unlike ShowRank, this clears the tip and plays the tween even when no tip is pending.
	/// </summary>
	public void HideRankTip()
	{
		RankChange = false;
		StatusBar_View.statusBar.RankTipTween.Play(true);
	}

	/// <summary>
	/// On a missed lookup the icon and the divisor keep their old values. On a hit it rescores
	/// against the new needScore, so the bar never shows a fraction of the old threshold.
	/// </summary>
	private void HandleHonorLevelChange(short honorSid)
	{
		MilitaryRank militaryRank = (MilitaryRank)SampleFactory.miltaryRank.get(honorSid);
		if (militaryRank != null)
		{
			HonorIcon = militaryRank.rankIcon;
			nextLevelScore = militaryRank.needScore;
			HandleScoreChange(Player.player.score);
		}
	}

	/// <summary>
	/// Example: score 150 with nextLevelScore 200 gives HonorPercent 0.75 and HonorValue "150/200";
	/// a score above the threshold gives a fraction above 1.
	/// </summary>
	private void HandleScoreChange(int score)
	{
		HonorPercent = score / (float)nextLevelScore;
		HonorValue = score + "/" + nextLevelScore;
	}

	/// <summary>
	/// The first check holds only while the view has no center building yet: it fills energy to cap
	/// and starts the view's energy increase. Any center building then becomes the one the energy
	/// increase reads, refreshes the resource fractions and refills energy; a store building only
	/// refreshes the resource fractions.
	/// </summary>
	private void HandleBuildOverEvent(Building newBld)
	{
		if (newBld is CenterBuilding && view.centerBuilding == null)
		{
			Player.player.Energy = Player.player.getEnergyCap();
			view.startEnergyIncr();
		}
		if (newBld is CenterBuilding)
		{
			view.centerBuilding = (CenterBuilding)newBld;
			refreshResPercent();
			Player.player.Energy = Player.player.getEnergyCap();
			refreshEnergyPercent();
		}
		if (newBld is StoreBuilding)
		{
			refreshResPercent();
		}
	}

	/// <summary>
	/// Fraction of cap for each resource, e.g. metal 500 against a cap of 2000 gives 0.25. A cap of
	/// zero or less yields 0 instead of a division.
	/// </summary>
	private void refreshResPercent()
	{
		float metalCap = Player.player.getMetalCap();
		if (metalCap > 0f)
		{
			MetalPercent = Player.player.Metal / metalCap;
		}
		else
		{
			MetalPercent = 0f;
		}
		float crystalCap = Player.player.getCrystalCap();
		if (crystalCap > 0f)
		{
			CrystalPercent = Player.player.Crystal / crystalCap;
		}
		else
		{
			CrystalPercent = 0f;
		}
	}

	private void refreshEnergyPercent()
	{
		// During a battle nothing is updated, so Energy and EnergyPercent keep their earlier
		// values until a later call made outside battle.
		if (BattleScene.InBattle)
		{
			return;
		}
		Energy = Player.player.Energy;
		float energyCap = Player.player.getEnergyCap();
		if (energyCap > 0f)
		{
			EnergyPercent = Player.player.Energy / energyCap;
		}
		else
		{
			EnergyPercent = 0f;
		}
	}

	private void HandleLevelChange(int level)
	{
		PlayerLevel = level;
	}

	/// <summary>
	/// Only caches the fraction, e.g. exp 30 of maxExp 120 gives 0.25; refreshExpBar must run to
	/// show it.
	/// </summary>
	private void HandleExpChange(int exp, int maxExp)
	{
		expPercent = (float)exp / maxExp;
	}

	/// <summary>
	/// Copies the cached expPercent into the bound property; show() and ShowBackButton set to false
	/// both call this.
	/// </summary>
	public void refreshExpBar()
	{
		ExpPercent = expPercent;
	}

	/// <summary>
	/// Example: 2 used of 3 gives SCV "2/3" and SCVCount 3; ShowScvInfo is true only while useCount
	/// is below maxCount.
	/// </summary>
	private void HandleScvStateChange(int useCount, int maxCount)
	{
		SCV = useCount + "/" + maxCount;
		SCVCount = maxCount;
		ShowScvInfo = useCount < maxCount;
	}

	/// <summary>
	/// Sends only the request; ScvList is filled by the 1245 branch of OnReciveData.
	/// </summary>
	private void requestScvList()
	{
		Debug.Log("---requestScvList---");
		TorleVan.Net.ByteBuffer _buffer = new TorleVan.Net.ByteBuffer();
		_buffer.writeShort(3015);
		_buffer.writeByte_(10);
		TorleVan.Net.GameTcpClient.Send(_buffer);
	}

	/// <summary>
	/// The box opens at once, still holding the previous list until a 1245 message refills ScvList;
	/// the view's refresh is started here and stopped in hideScvList.
	/// </summary>
	public void openScvList()
	{
		requestScvList();
		ShowScvBOX = true;
		StatusBar_View.statusBar.scvListTween.Play(true);
		StatusBar_View.statusBar.startRefreshScvList();
	}

	public void hideScvList()
	{
		ShowScvBOX = false;
		StatusBar_View.statusBar.scvListTween.Play(false);
		StatusBar_View.statusBar.stopRefreshScvList();
	}

	/// <summary>
	/// Every message id arrives here and ids other than these four return without reading. Fields
	/// must be read in exactly the order they were written, or every later read shifts.
	/// </summary>
	public void OnReciveData(short id, TorleVan.Net.ByteBuffer data)
	{
		if (id == 1049)
		{
			Player.player.LevelSid = data.readShort();
			Player.player.Exp = data.readInt();
		}
		else if (id == 1061)
		{
			// Success and failure carry the same trailing fields; failure is preceded by a warning
			// text, which is shown before they are read.
			if (data.readBool())
			{
				Player.player.ScvMaxCount = data.readByte_();
				Player.player.ScvCount = data.readByte_();
				Player.player.Coin = data.readInt();
			}
			else
			{
				TorleVan.UI.UIManager.popWarning(data.readUTF(false), false);
				Player.player.ScvMaxCount = data.readByte_();
				Player.player.ScvCount = data.readByte_();
				Player.player.Coin = data.readInt();
			}
		}
		else if (id == 1193)
		{
			if (data.readBool())
			{
				Player.player.Coin = data.readInt();
				Player.player.Crystal = data.readInt();
				Player.player.Metal = data.readInt();
			}
			else
			{
				// On failure only Coin follows the warning; crystal and metal are not read.
				TorleVan.UI.UIManager.popWarning(data.readUTF(false), false);
				Player.player.Coin = data.readInt();
			}
		}
		else
		{
			if (id != 1245)
			{
				return;
			}
			// Cleared first so the reply replaces the list; the count is one byte, so a reply
			// holds at most 255 entries.
			ScvList.Clear();
			byte b = data.readByte_();
			Debug.Log("------刷新机器人状态列表----n=" + b);
			for (byte b2 = 0; b2 < b; b2 = (byte)(b2 + 1))
			{
				ScvList.Add(ScvBOX.bytesReadScvBox(data));
			}
		}
	}

	/// <summary>
	/// Pulls the full current state, since the hooked events only report later changes. The level
	/// and exp bar are set only when GameContents has a record for LevelSid; honor is set before
	/// score so the score fraction uses the current threshold.
	/// </summary>
	public override void show()
	{
		active = true;
		if (Player.player != null)
		{
			playerMoney = Player.player.Coin;
			Metal = Player.player.Metal;
			Crystal = Player.player.Crystal;
			Merit = Player.player.CorpsMerit;
			PlayerName = Player.player.roleName;
			PlayerLevel playerLevel = GameContents.getPlayerLevel(Player.player.LevelSid);
			if (playerLevel != null)
			{
				PlayerLevel = playerLevel.level;
				HandleExpChange(Player.player.Exp, playerLevel.needExp);
				refreshExpBar();
			}
			refreshResPercent();
			refreshEnergyPercent();
			HandleHonorLevelChange(Player.player.HonorSid);
			HandleScoreChange(Player.player.Score);
			HandleScvStateChange(Player.player.ScvCount, Player.player.ScvMaxCount);
		}
	}

	public override void hide()
	{
		active = false;
	}

	/// <summary>
	/// Hooked to Player.mineChange; it writes only playerMoney and has no fraction to refresh.
	/// </summary>
	private void mineChange(int count)
	{
		playerMoney = count;
	}

	/// <summary>
	/// Metal and crystal changes both recompute both fractions, because refreshResPercent handles
	/// metal and crystal together.
	/// </summary>
	private void metalChange(int count)
	{
		Metal = count;
		refreshResPercent();
	}

	private void energyChange(int count)
	{
		Energy = count;
		refreshEnergyPercent();
	}

	private void crystalChange(int count)
	{
		Crystal = count;
		refreshResPercent();
	}

	private void meritChange(int count)
	{
		Merit = count;
	}

	/// <summary>
	/// Forwards to back() on the current screen's UIInterface and does nothing when no screen is
	/// current.
	/// </summary>
	public void back()
	{
		if (TorleVan.UI.UIManager.current.currentUI != null)
		{
			TorleVan.UI.UIManager.current.currentUI.GetComponent<TorleVan.UI.UIInterface>().back();
		}
	}

	/// <summary>
	/// CurrentIndex is set before switchTo so the store opens at that index; openStore always
	/// switches, while openRes and openEnergy do nothing when the store is already showing.
	/// </summary>
	public void openStore()
	{
		Store_Model.CurrentIndex = 1;
		TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Store);
	}

	public void openRes()
	{
		if (TorleVan.UI.UIManager.current.currentTag == TorleVan.UI.UiTag.Store)
		{
			return;
		}
		Store_Model.CurrentIndex = 3;
		TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Store);
	}

	public void openEnergy()
	{
		if (TorleVan.UI.UIManager.current.currentTag == TorleVan.UI.UiTag.Store)
		{
			return;
		}
		Store_Model.CurrentIndex = 3;
		TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Store);
	}

	/// <summary>
	/// Price of the next worker from GameContents.scvCost. Example: ScvMaxCount 2 gives index 2, or
	/// 1 if isAlreadyBuyScv; an index past the end of the table returns -1 instead of reading out
	/// of range.
	/// </summary>
	public static int getScvCost()
	{
		var scvMaxCount = Player.player.ScvMaxCount + 1;
		var index = scvMaxCount - 1;
		if (Player.player.isAlreadyBuyScv)
		{
			index -= 1;
		}
		if (index > GameContents.scvCost.Length - 1)
		{
			return -1;
		}
		return GameContents.scvCost[index];
	}

	/// <summary>
	/// Stops at 5 workers and, past the end of the price table, opens the store at index 4 instead
	/// of a dialog. Otherwise the dialog names the new count, e.g. ScvMaxCount 2 shows 3, and shows
	/// the price in bracket color tags; with too few coins confirming goes to the store, otherwise
	/// to buyScv.
	/// </summary>
	public void addScv()
	{
		if (Player.player.ScvMaxCount >= 5)
		{
			TorleVan.UI.UIManager.popWarning("scv_full", false);
			return;
		}
		var scvMaxCount = Player.player.ScvMaxCount + 1;
		var index = scvMaxCount - 1;
		if (Player.player.isAlreadyBuyScv)
		{
			index -= 1;
		}
		if (index > GameContents.scvCost.Length - 1)
		{
			Store_Model.CurrentIndex = 4;
			TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Store);
			return;
		}
		int scvCost = GameContents.scvCost[index];
		string text = Localization.Get("order_info");
		text = text.Replace("$buyCount$", scvMaxCount + "");
		if (Player.player.Coin < scvCost)
		{
			text = text.Replace("$cost$", "[EE2C2C]" + scvCost + "[-]");
			text = text + "\n\n[EE2C2C]" + Localization.Get("not_enough_ucoin") + "[-]";
			TorleVan.UI.UIManager.popDialog(text, null, toStore);
			return;
		}
		text = text.Replace("$cost$", "[80FE3B]" + scvCost + "[-]");
		TorleVan.UI.UIManager.popDialog(text, null, buyScv);
	}

	public static void toStore()
	{
		TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Store);
	}

	/// <summary>
	/// Sends the buy request only; in this class ScvMaxCount, ScvCount and Coin are written from a
	/// message only in the 1061 branch of OnReciveData.
	/// </summary>
	private void buyScv()
	{
		SoundKit.playSound("scv_add");
		TorleVan.Net.ByteBuffer _buffer = new TorleVan.Net.ByteBuffer();
		_buffer.writeShort(3018);
		_buffer.writeByte_(8);
		TorleVan.Net.GameTcpClient.Send(_buffer);
	}
}
