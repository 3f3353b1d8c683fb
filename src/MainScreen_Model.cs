/*
 * Holds the bindable state behind the main screen and keeps it in step with the server: chat
 * channels, system notices, login and month-card gifts, alert badges and a list of tap-to-dismiss
 * messages. The constructor subscribes OnReciveData to GameTcpClient.onReciveData, so each
 * incoming packet is dispatched by its numeric id and decoded into the Property and Collection
 * fields this class exposes. Outgoing chat goes the other way: InputMsg holds the text and
 * ChatSend builds a ByteBuffer for the channel chosen by ChatIndex. Several members are static and
 * shared with other screens (alerts, InputMsg, CanSend, ChatCost, Messages), and several handlers
 * also write into Slg_Model, SlgEnd_Model and Player.player. Each handler must read the buffer
 * fields in exactly the order the packet carries them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EZData;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;

public class MainScreen_Model : UIModel
{
	/// <summary>
	/// Screen view this model drives directly, used for the chat tween and for the award-time and
	/// gift-box refresh calls.
	/// </summary>
	private MainScreen_View view;

	/// <summary>
	/// Created by the first 1187 packet; it keeps the refreshAwardTime loop running until it
	/// reports isOver.
	/// </summary>
	private AwardSevenday awardEvent;

	/// <summary>
	/// True until the first global send attempt, so the cost confirmation dialog appears only once
	/// per model instance.
	/// </summary>
	private bool isFirstGlobalChat = true;

	/// <summary>
	/// Set to true by a successful 1189 claim.
	/// </summary>
	private bool isGetToday;

	private readonly Property<string> _privateSafeTimeProperty = new Property<string>();

	private readonly Property<bool> _privateInSafeModeProperty = new Property<bool>();

	private readonly Property<int> _privateChatIndexProperty = new Property<int>();

	private readonly Property<int> _privateGiftIndexProperty = new Property<int>();

	private readonly Property<bool> _privateShowCorpsChannelProperty = new Property<bool>();

	private readonly Property<bool> _privateShowChatProperty = new Property<bool>();

	private readonly Property<bool> _privateShowRollMsgProperty = new Property<bool>();

	private readonly Property<string> _privateLastMsgProperty = new Property<string>();

	private readonly Property<bool> _privateShowChatButtonProperty = new Property<bool>();

	private readonly Collection<ChatMsg> _privateChatList = new Collection<ChatMsg>(false);

	private readonly Collection<ChatMsg> _privateGlobalChatList = new Collection<ChatMsg>(false);

	private readonly Collection<ChatMsg> _privateLanguageChatList = new Collection<ChatMsg>(false);

	private readonly Property<string> _privateSystemNoticeProperty = new Property<string>();

	private readonly Property<bool> _privateShowSysNoticeProperty = new Property<bool>();

	private readonly Property<bool> _privateIsSaleSCVProperty = new Property<bool>();

	private readonly Collection<LoginGift> _privateGiftList = new Collection<LoginGift>(false);

	private readonly Collection<MonthCardGift> _privateMonthCardList = new Collection<MonthCardGift>(false);

	private readonly Property<bool> _privateShowGiftIconProperty = new Property<bool>();

	private readonly Property<string> _privateMeritCountProperty = new Property<string>();

	private readonly Property<bool> _privateShowLoginGiftProperty = new Property<bool>();

	private readonly Property<string> _privateDayLabelProperty = new Property<string>();

	private readonly Property<int> _privateDayIndexProperty = new Property<int>();

	private readonly Property<string> _privateAwardTimeProperty = new Property<string>();

	/// <summary>
	/// The static properties below are shared by every instance and keep their values when a new
	/// model is constructed; only Messages is cleared by the constructor.
	/// </summary>
	private static readonly Property<bool> _privateMissionAlertProperty = new Property<bool>();

	private static readonly Property<bool> _privateCommanderAlertProperty = new Property<bool>();

	private static readonly Property<string> _privateInputMsgProperty = new Property<string>();

	private static readonly Property<bool> _privateCanSendProperty = new Property<bool>();

	private static readonly Property<int> _privateChatCostProperty = new Property<int>();

	private static readonly Property<string> _privateSCVPriceProperty = new Property<string>();

	private static readonly Property<bool> _privateShowSlgGiftIconProperty = new Property<bool>();

	private static readonly Collection<MessageData> _privateMessages = new Collection<MessageData>(false);

	public Property<string> SafeTimeProperty
	{
		get
		{
			return this._privateSafeTimeProperty;
		}
	}

	public string SafeTime
	{
		get
		{
			return this.SafeTimeProperty.GetValue();
		}
		set
		{
			this.SafeTimeProperty.SetValue(value);
		}
	}

	public Property<bool> InSafeModeProperty
	{
		get
		{
			return this._privateInSafeModeProperty;
		}
	}

	public bool InSafeMode
	{
		get
		{
			return this.InSafeModeProperty.GetValue();
		}
		set
		{
			this.InSafeModeProperty.SetValue(value);
		}
	}

	public Property<int> ChatIndexProperty
	{
		get
		{
			return this._privateChatIndexProperty;
		}
	}

	public int ChatIndex
	{
		get
		{
			return this.ChatIndexProperty.GetValue();
		}
		set
		{
			this.ChatIndexProperty.SetValue(value);
		}
	}

	public Property<int> GiftIndexProperty
	{
		get
		{
			return this._privateGiftIndexProperty;
		}
	}

	public int GiftIndex
	{
		get
		{
			return this.GiftIndexProperty.GetValue();
		}
		set
		{
			this.GiftIndexProperty.SetValue(value);
		}
	}

	public static Property<bool> MissionAlertProperty
	{
		get
		{
			return MainScreen_Model._privateMissionAlertProperty;
		}
	}

	public static bool MissionAlert
	{
		get
		{
			return MainScreen_Model.MissionAlertProperty.GetValue();
		}
		set
		{
			MainScreen_Model.MissionAlertProperty.SetValue(value);
		}
	}

	public static Property<bool> CommanderAlertProperty
	{
		get
		{
			return MainScreen_Model._privateCommanderAlertProperty;
		}
	}

	public static bool CommanderAlert
	{
		get
		{
			return MainScreen_Model.CommanderAlertProperty.GetValue();
		}
		set
		{
			MainScreen_Model.CommanderAlertProperty.SetValue(value);
		}
	}

	public Property<bool> ShowCorpsChannelProperty
	{
		get
		{
			return this._privateShowCorpsChannelProperty;
		}
	}

	public bool ShowCorpsChannel
	{
		get
		{
			return this.ShowCorpsChannelProperty.GetValue();
		}
		set
		{
			this.ShowCorpsChannelProperty.SetValue(value);
		}
	}

	public Property<bool> ShowChatProperty
	{
		get
		{
			return this._privateShowChatProperty;
		}
	}

	public bool ShowChat
	{
		get
		{
			return this.ShowChatProperty.GetValue();
		}
		set
		{
			this.ShowChatProperty.SetValue(value);
		}
	}

	public static Property<string> InputMsgProperty
	{
		get
		{
			return MainScreen_Model._privateInputMsgProperty;
		}
	}

	public static string InputMsg
	{
		get
		{
			return MainScreen_Model.InputMsgProperty.GetValue();
		}
		set
		{
			MainScreen_Model.InputMsgProperty.SetValue(value);
			// CanSend mirrors InputMsg: any non-empty text enables sending, while null or empty
			// disables it. Clearing InputMsg after a send therefore also disables the send button.
			if (string.IsNullOrEmpty(value))
			{
				MainScreen_Model.CanSend = false;
			}
			else
			{
				MainScreen_Model.CanSend = true;
			}
		}
	}

	public Property<bool> ShowRollMsgProperty
	{
		get
		{
			return this._privateShowRollMsgProperty;
		}
	}

	public bool ShowRollMsg
	{
		get
		{
			return this.ShowRollMsgProperty.GetValue();
		}
		set
		{
			this.ShowRollMsgProperty.SetValue(value);
		}
	}

	public Property<string> LastMsgProperty
	{
		get
		{
			return this._privateLastMsgProperty;
		}
	}

	public string LastMsg
	{
		get
		{
			return this.LastMsgProperty.GetValue();
		}
		set
		{
			this.LastMsgProperty.SetValue(value);
			// Every new message re-raises ShowRollMsg, even when it is already true.
			this.ShowRollMsg = true;
		}
	}

	public Property<bool> ShowChatButtonProperty
	{
		get
		{
			return this._privateShowChatButtonProperty;
		}
	}

	public bool ShowChatButton
	{
		get
		{
			return this.ShowChatButtonProperty.GetValue();
		}
		set
		{
			this.ShowChatButtonProperty.SetValue(value);
		}
	}

	public static Property<bool> CanSendProperty
	{
		get
		{
			return MainScreen_Model._privateCanSendProperty;
		}
	}

	public static bool CanSend
	{
		get
		{
			return MainScreen_Model.CanSendProperty.GetValue();
		}
		set
		{
			MainScreen_Model.CanSendProperty.SetValue(value);
		}
	}

	public Collection<ChatMsg> ChatList
	{
		get
		{
			return this._privateChatList;
		}
	}

	public Collection<ChatMsg> GlobalChatList
	{
		get
		{
			return this._privateGlobalChatList;
		}
	}

	public Collection<ChatMsg> LanguageChatList
	{
		get
		{
			return this._privateLanguageChatList;
		}
	}

	public static Property<int> ChatCostProperty
	{
		get
		{
			return MainScreen_Model._privateChatCostProperty;
		}
	}

	public static int ChatCost
	{
		get
		{
			return MainScreen_Model.ChatCostProperty.GetValue();
		}
		set
		{
			MainScreen_Model.ChatCostProperty.SetValue(value);
		}
	}

	public Property<string> SystemNoticeProperty
	{
		get
		{
			return this._privateSystemNoticeProperty;
		}
	}

	public string SystemNotice
	{
		get
		{
			return this.SystemNoticeProperty.GetValue();
		}
		set
		{
			this.SystemNoticeProperty.SetValue(value);
		}
	}

	public Property<bool> ShowSysNoticeProperty
	{
		get
		{
			return this._privateShowSysNoticeProperty;
		}
	}

	public bool ShowSysNotice
	{
		get
		{
			return this.ShowSysNoticeProperty.GetValue();
		}
		set
		{
			this.ShowSysNoticeProperty.SetValue(value);
		}
	}

	public static Property<string> SCVPriceProperty
	{
		get
		{
			return MainScreen_Model._privateSCVPriceProperty;
		}
	}

	public static string SCVPrice
	{
		get
		{
			return MainScreen_Model.SCVPriceProperty.GetValue();
		}
		set
		{
			MainScreen_Model.SCVPriceProperty.SetValue(value);
		}
	}

	public Property<bool> IsSaleSCVProperty
	{
		get
		{
			return this._privateIsSaleSCVProperty;
		}
	}

	public bool IsSaleSCV
	{
		get
		{
			return this.IsSaleSCVProperty.GetValue();
		}
		set
		{
			this.IsSaleSCVProperty.SetValue(value);
		}
	}

	public Collection<LoginGift> GiftList
	{
		get
		{
			return this._privateGiftList;
		}
	}

	public Collection<MonthCardGift> MonthCardList
	{
		get
		{
			return this._privateMonthCardList;
		}
	}

	public Property<bool> ShowGiftIconProperty
	{
		get
		{
			return this._privateShowGiftIconProperty;
		}
	}

	public bool ShowGiftIcon
	{
		get
		{
			return this.ShowGiftIconProperty.GetValue();
		}
		set
		{
			this.ShowGiftIconProperty.SetValue(value);
		}
	}

	public static Property<bool> ShowSlgGiftIconProperty
	{
		get
		{
			return MainScreen_Model._privateShowSlgGiftIconProperty;
		}
	}

	public static bool ShowSlgGiftIcon
	{
		get
		{
			return MainScreen_Model.ShowSlgGiftIconProperty.GetValue();
		}
		set
		{
			MainScreen_Model.ShowSlgGiftIconProperty.SetValue(value);
		}
	}

	public Property<string> MeritCountProperty
	{
		get
		{
			return this._privateMeritCountProperty;
		}
	}

	public string MeritCount
	{
		get
		{
			return this.MeritCountProperty.GetValue();
		}
		set
		{
			this.MeritCountProperty.SetValue(value);
		}
	}

	public Property<bool> ShowLoginGiftProperty
	{
		get
		{
			return this._privateShowLoginGiftProperty;
		}
	}

	public bool ShowLoginGift
	{
		get
		{
			return this.ShowLoginGiftProperty.GetValue();
		}
		set
		{
			this.ShowLoginGiftProperty.SetValue(value);
		}
	}

	public Property<string> DayLabelProperty
	{
		get
		{
			return this._privateDayLabelProperty;
		}
	}

	public string DayLabel
	{
		get
		{
			return this.DayLabelProperty.GetValue();
		}
		set
		{
			this.DayLabelProperty.SetValue(value);
		}
	}

	public Property<int> DayIndexProperty
	{
		get
		{
			return this._privateDayIndexProperty;
		}
	}

	public int DayIndex
	{
		get
		{
			return this.DayIndexProperty.GetValue();
		}
		set
		{
			this.DayIndexProperty.SetValue(value);
		}
	}

	public Property<string> AwardTimeProperty
	{
		get
		{
			return this._privateAwardTimeProperty;
		}
	}

	public string AwardTime
	{
		get
		{
			return this.AwardTimeProperty.GetValue();
		}
		set
		{
			this.AwardTimeProperty.SetValue(value);
		}
	}

	public static Collection<MessageData> Messages
	{
		get
		{
			return MainScreen_Model._privateMessages;
		}
	}

	/// <summary>
	/// Wires the model to the network and player events and sets the initial chat and SCV-sale
	/// flags. IsSaleSCV is true only for a player at level 3 or higher who has not already bought
	/// the SCV. If Player.player is null, both that flag and the corps-change subscription are
	/// skipped. Clearing the static Messages list means that constructing a new model discards
	/// entries queued under the previous one.
	/// </summary>
	public MainScreen_Model(MainScreen_View view)
	{
		this.view = view;
		GameTcpClient.onReciveData += this.OnReciveData;
		this.ShowChatButton = true;
		MainScreen_Model.ChatCost = GameContents.chatCost;
		if (Player.player != null)
		{
			this.IsSaleSCV = (Player.player.Level >= 3 && !Player.player.isAlreadyBuyScv);
			Player.player.corpsIdChange += this.HandleCorpsIdChange;
		}
		MainScreen_Model._privateMessages.Clear();
	}

	public IEnumerator refreshAwardTime()
	{
		// Debug trace of the current tab and of whether the award event is still running.
		Debug.Log("GiftIndex=" + this.GiftIndex + ">" + (this.awardEvent != null && !this.awardEvent.isOver()));
		// Coroutine that ticks once a second until awardEvent is missing or over. If awardEvent is
		// null at the start, it ends at once. AwardTime is only rewritten while the day tab
		// (GiftIndex 1) is selected.
		while (this.awardEvent != null && !this.awardEvent.isOver())
		{
			if (this.GiftIndex == 1)
			{
				Debug.Log("----set awardTime---");
				this.AwardTime = Player.getRemainTime((int)this.awardEvent.RemainTime);
			}
			yield return new WaitForSeconds(1f);
		}
		yield break;
	}

	/// <summary>
	/// Rebuilds GiftList from SampleFactory.dailyAward, one LoginGift per entry in the same order.
	/// Position i therefore holds day i+1, which is the convention refreshLoginGift and the 1189
	/// handler rely on.
	/// </summary>
	public void initLoginGift()
	{
		this.GiftList.Clear();
		foreach (DailyAward item in SampleFactory.dailyAward)
		{
			this.GiftList.Add(new LoginGift(item));
		}
	}

	/// <summary>
	/// Rebuilds MonthCardList from the goods samples. Only goods with a productId are kept,
	/// selected by three type/subType pairs. It also makes sure GiftList exists, because it may be
	/// called before any login-gift packet has arrived.
	/// </summary>
	public void initMonthCard()
	{
		this.MonthCardList.Clear();
		foreach (Goods goods in SampleFactory.goodsSample)
		{
			if (goods.type == 1 && goods.subType == 14)
			{
				if (!string.IsNullOrEmpty(goods.productId))
				{
					this.MonthCardList.Add(new MonthCardGift(goods, false));
				}
			}
			else if (goods.type == 1 && goods.subType == 15)
			{
				// Goods of subType 15 also need Player.player.checkDayGifyBuy to accept their
				// directSid, which short.Parse expects to be numeric.
				if (!string.IsNullOrEmpty(goods.productId) && Player.player.checkDayGifyBuy(short.Parse(goods.directSid)))
				{
					this.MonthCardList.Add(new MonthCardGift(goods, false));
				}
			}
			else if (goods.type == 3 && goods.subType == 11 && !Player.player.isAlreadyBuyScv && !string.IsNullOrEmpty(goods.productId))
			{
				this.MonthCardList.Add(new MonthCardGift(goods, true));
			}
		}
		if (this.GiftList.Count == 0)
		{
			this.initLoginGift();
		}
	}

	/// <summary>
	/// Sets the day label and the claim state of every login gift from the 1-based day count. For
	/// example, count 3 gives num 2: slots 0 and 1 are marked claimed, slot 2 is claimable if state
	/// is true and unclaimed, and later slots are locked. A count of 0 gives num -1, which locks
	/// every slot.
	/// </summary>
	public void refreshLoginGift(byte count, bool state = true)
	{
		this.DayIndex = count;
		// The localized template carries a "#day#" placeholder that is replaced with the day
		// count.
		string text = Localization.Get("MainScreen_days", true);
		this.DayLabel = text.Replace("#day#", count.ToString());
		int num = count - 1;
		for (int i = 0; i < this.GiftList.Count; i++)
		{
			if (i < num)
			{
				this.GiftList.GetItem(i).CanGet = true;
				this.GiftList.GetItem(i).IsGet = true;
			}
			else if (i == num)
			{
				this.GiftList.GetItem(i).CanGet = state;
				this.GiftList.GetItem(i).IsGet = false;
			}
			else
			{
				this.GiftList.GetItem(i).CanGet = false;
				this.GiftList.GetItem(i).IsGet = false;
			}
		}
	}

	/// <summary>
	/// Refreshes the month-card entries whose goods.directSid parses to sid. A sid of 0 refreshes
	/// every entry. Entries with a null directSid match only in the sid 0 case, and a non-null
	/// directSid must be numeric for int.Parse.
	/// </summary>
	public void refreshMonthCardGift(int sid)
	{
		for (int i = 0; i < this.MonthCardList.Count; i++)
		{
			string directSid = this.MonthCardList.GetItem(i).goods.directSid;
			if (sid == 0 || (directSid != null && sid == int.Parse(directSid)))
			{
				this.MonthCardList.GetItem(i).refush();
			}
		}
	}

	public void hideSystemNotice()
	{
		this.ShowSysNotice = false;
	}

	/// <summary>
	/// Opens the store and jumps straight to store page 3.
	/// </summary>
	public void BuyOneSCV()
	{
		UIManager.switchTo(UiTag.Store);
		Store_View.current.switchStoreTo(3);
	}

	private void hide()
	{
		this.IsSaleSCV = false;
	}

	/// <summary>
	/// ShowChatButton is always the inverse of ShowChat after these two methods run, and
	/// HandleCorpsIdChange relies on that to tell whether the chat panel is open.
	/// </summary>
	public void CloseChat()
	{
		this.ShowChat = false;
		this.view.ChatTween.Play(true);
		this.ShowChatButton = true;
	}

	public void OpenChat()
	{
		// The corps tab is offered only when the player currently has a non-empty CorpsId.
		this.ShowCorpsChannel = !string.IsNullOrEmpty(Player.player.CorpsId);
		this.ShowChat = true;
		this.view.ChatTween.Play(true);
		this.ShowChatButton = false;
	}

	/// <summary>
	/// ChatIndex selects the channel ChatSend uses: 0 is global, 1 is corps, and 2 is local
	/// (language).
	/// </summary>
	public void SwitchToGlobal()
	{
		this.ChatIndex = 0;
	}

	public void SwitchToCorps()
	{
		this.ChatIndex = 1;
	}

	public void SwitchToLocal()
	{
		this.ChatIndex = 2;
	}

	/// <summary>
	/// GiftIndex 0 is the purchase tab and 1 is the daily tab; refreshAwardTime only updates the
	/// countdown on tab 1.
	/// </summary>
	public void SwitchToBuy()
	{
		this.GiftIndex = 0;
	}

	public void SwitchToDay()
	{
		this.GiftIndex = 1;
	}

	/// <summary>
	/// Confirmed global send. The first-chat flag is cleared before the coin check, so a failed
	/// attempt still skips the dialog next time. The ChatCost coins are deducted locally before the
	/// packet is sent. When coins are short, a dialog that leads to the store is shown instead.
	/// </summary>
	private void sendGlobalChat()
	{
		this.isFirstGlobalChat = false;
		if (Player.player.Coin < MainScreen_Model.ChatCost)
		{
			UIManager.popDialog("not_enough_ucoin", null, new Dialog_View.DialogAction(StatusBar_Model.toStore));
			return;
		}
		Player.player.Coin -= MainScreen_Model.ChatCost;
		ByteBuffer byteBuffer = new ByteBuffer();
		// Packet layout: the short id 3019, channel byte 1, then the UTF text; the local channel
		// reuses id 3019 with byte 2.
		byteBuffer.writeShort(3019);
		byteBuffer.writeByte_(1);
		byteBuffer.writeUTF(MainScreen_Model.InputMsg);
		GameTcpClient.Send(byteBuffer);
		MainScreen_Model.InputMsg = string.Empty;
	}

	/// <summary>
	/// Sends InputMsg on the current channel; nothing happens when the input is empty. The global
	/// path returns early, either to a confirmation dialog whose action is sendGlobalChat or
	/// straight to sendGlobalChat, which clears the input itself. The corps and local paths send at
	/// once and clear the input at the end.
	/// </summary>
	public void ChatSend()
	{
		if (!string.IsNullOrEmpty(MainScreen_Model.InputMsg))
		{
			if (this.ChatIndex == 0)
			{
				if (this.isFirstGlobalChat)
				{
					string text = Localization.Get("MainScreen_global_chat", true);
					// The cost is wrapped in NGUI colour tags before being substituted for
					// "#COST#" in the localized prompt.
					text = text.Replace("#COST#", "[00FF00]" + MainScreen_Model.ChatCost.ToString() + "[-]");
					UIManager.popDialog(text, null, new Dialog_View.DialogAction(this.sendGlobalChat));
					return;
				}
				this.sendGlobalChat();
				return;
			}
			else if (this.ChatIndex == 1)
			{
				// Corps messages use their own packet id, 3021, with channel byte 4.
				ByteBuffer byteBuffer = new ByteBuffer();
				byteBuffer.writeShort(3021);
				byteBuffer.writeByte_(4);
				byteBuffer.writeUTF(MainScreen_Model.InputMsg);
				GameTcpClient.Send(byteBuffer);
			}
			else if (this.ChatIndex == 2)
			{
				ByteBuffer byteBuffer2 = new ByteBuffer();
				byteBuffer2.writeShort(3019);
				byteBuffer2.writeByte_(2);
				byteBuffer2.writeUTF(MainScreen_Model.InputMsg);
				GameTcpClient.Send(byteBuffer2);
			}
			MainScreen_Model.InputMsg = string.Empty;
		}
	}

	/// <summary>
	/// Sets MissionAlert if any mission whose type is not 3 has a value exactly equal to its
	/// needValue. An empty mission table, or only type 3 missions, leaves the alert false.
	/// </summary>
	public static void refreshMissionAlertState()
	{
		foreach (Mission mission in Player.player.Missions.Values)
		{
			if (mission.type != 3)
			{
				if (mission.value == mission.needValue)
				{
					MainScreen_Model.MissionAlert = true;
					return;
				}
			}
		}
		MainScreen_Model.MissionAlert = false;
	}

	/// <summary>
	/// Clears the collect flag and then sets it again if any RefineBuilding in the DEFEND_HOME
	/// station reports needCollect. The collect-state view is refreshed once for each such
	/// building.
	/// </summary>
	public static void refreshCollectTag()
	{
		DynMainScene_Model.NeedCollect = false;
		ColonizeStation colonizeStationByState = Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME);
		using (Dictionary<byte, Building>.ValueCollection.Enumerator enumerator = colonizeStationByState.buildings.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Building current = enumerator.Current;
				if (current is RefineBuilding)
				{
					if (((RefineBuilding)current).needCollect())
					{
						DynMainScene_Model.NeedCollect = true;
						ColonizeShip_View.current.refreshCollectState();
					}
				}
			}
		}
	}

	/// <summary>
	/// The commander badge lights when either new mail or a new achievement is flagged.
	/// </summary>
	public static void refreshComanderAlert()
	{
		MainScreen_Model.CommanderAlert = (GameSetting_Model.MailNew || GameSetting_Model.AchieveNew);
	}

	/// <summary>
	/// Clears the corps chat only while the chat panel is open, that is, while ShowChatButton is
	/// false.
	/// </summary>
	private void HandleCorpsIdChange(string corpsId)
	{
		if (!this.ShowChatButton)
		{
			this.ChatList.Clear();
		}
	}

	/// <summary>
	/// Opens the login-gift panel, hides the gift icon and asks the view to start refreshing the
	/// award time; HideGiftPanel reverses all three.
	/// </summary>
	public void ShowLoginGiftPanel()
	{
		Debug.Log("-------ShowLoginGiftPanel------");
		this.ShowLoginGift = true;
		this.ShowGiftIcon = false;
		this.view.startRefreshAwardTime();
	}

	/// <summary>
	/// If the store state has not been loaded yet, store prices are reset before switching to the
	/// SLG_END screen.
	/// </summary>
	public void ShowSlgGiftPanel()
	{
		MainScreen_Model.ShowSlgGiftIcon = false;
		if (!StoreManager.loadStoreState)
		{
			Store_View.resetLoadPrice();
		}
		UIManager.switchTo(UiTag.SLG_END);
	}

	public void HideGiftPanel()
	{
		this.ShowLoginGift = false;
		this.ShowGiftIcon = true;
		this.view.endRefreshAwardTime();
	}

	/// <summary>
	/// New messages go to index 0, so the list shows the newest first.
	/// </summary>
	public static void addMessage(string icon, string msg, MessageData.OnTapCallBack callBack = null)
	{
		MainScreen_Model._privateMessages.Insert(0, new MessageData(icon, msg, callBack));
	}

	public static void delMessage(MessageData data)
	{
		if (data != null)
		{
			MainScreen_Model.Messages.Remove(data);
		}
	}

	/// <summary>
	/// Dispatches each server packet by id. Every handler decodes its own payload, and ids not
	/// listed here are ignored. All chat handlers cap each list at 31: when the count is above 30
	/// one entry is removed before the new one is added. The main lists keep the newest at the
	/// head, while the Slg_Model lists keep it at the tail.
	/// </summary>
	public void OnReciveData(short id, ByteBuffer data)
	{
		if (id != 1151)
		{
			if (id != 1125)
			{
				if (id != 1187)
				{
					if (id != 1189)
					{
						if (id != 1152)
						{
							if (id != 1055)
							{
								if (id != 1119)
								{
									if (id != 1146)
									{
										if (id != 2059)
										{
											if (id != 1098)
											{
												if (id != 2060)
												{
													if (id != 1120)
													{
														if (id != 1211)
														{
															if (id == 2055)
															{
																// 2055 is a month-card claim result. On success it
																// reads the card sid, zeroes that card's days, and
																// updates coins and corps merit before refreshing
																// the matching card entry. On failure it reads a
																// warning text and shows it.
																bool flag = data.readBool();
																if (flag)
																{
																	short num = data.readShort();
																	MonthCard monthCard = Player.player.getMonthCard(num);
																	monthCard.days = 0;
																	Player.player.Coin = data.readInt();
																	Player.player.CorpsMerit = data.readInt();
																	SoundKit.playSound("ucoin_add");
																	this.refreshMonthCardGift(num);
																}
																else
																{
																	UIManager.popWarning(data.readUTF(false));
																}
															}
														}
														else
														{
															// 1211 is an SLG result. The winner block (master
															// name, star, icon index into Corps.CorpsIcons and
															// colour) is present only when the win flag is true.
															// Merit, contribution, time and the two floats
															// follow in every case. The screen jumps to SLG_END
															// only if the SLG screen is currently shown;
															// otherwise the gift icon is left on.
															SlgEnd_Model.IsWin = data.readBool();
															SlgEnd_Model.CorpsName = Player.player.corps.corpsName;
															Debug.Log(string.Concat(new object[]
															{
																"CorpsName[",
																SlgEnd_Model.CorpsName,
																"] SlgEnd_Model.IsWin=",
																SlgEnd_Model.IsWin
															}));
															if (SlgEnd_Model.IsWin)
															{
																SlgEnd_Model.MasterName = data.readUTF(false);
																SlgEnd_Model.CorpsStar = data.readShort();
																SlgEnd_Model.CorpsIcon = Corps.CorpsIcons[data.readByte_()];
																SlgEnd_Model.CorpsColor = NGUIMath.DecimalToHex32(data.readInt());
															}
															SlgEnd_Model.AddMerit = data.readInt();
															SlgEnd_Model.Contribution = data.readInt();
															SlgEnd_Model.Time = Player.getRemainTime(data.readInt());
															SlgEnd_Model.ColonizeKill = data.readFloat();
															SlgEnd_Model.PlanetConquer = data.readFloat();
															this.MeritCount = "+" + SlgEnd_Model.AddMerit.ToString();
															MainScreen_Model.ShowSlgGiftIcon = true;
															if (UIManager.current.currentTag == UiTag.SLG)
															{
																UIManager.switchTo(UiTag.SLG_END);
															}
														}
													}
													else
													{
														// 1120 is a single corps chat message, which carries
														// a title sid instead of a level and is stored as
														// kind 1.
														SoundKit.playSound("newMsg");
														string userId = data.readUTF(false);
														string roleName = data.readUTF(false);
														short titleSid = data.readShort();
														int secondsAgo = data.readInt();
														string text = data.readUTF(false);
														ChatMsg chatMsg = new ChatMsg(1, titleSid, userId, roleName, secondsAgo, text);
														if (this._privateChatList.Count > 30)
														{
															this._privateChatList.Remove(this._privateChatList.Count - 1);
														}
														this._privateChatList.Insert(0, chatMsg);
														this.LastMsg = text;
														SlgChatMsg slgChatMsg = new SlgChatMsg(titleSid, userId, roleName, secondsAgo, text);
														if (Slg_Model.CorpsChatList.Count > 30)
														{
															Slg_Model.CorpsChatList.Remove(0);
														}
														Slg_Model.CorpsChatList.Add(slgChatMsg);
													}
												}
												else
												{
													// 2060 is a single language-channel message. The
													// corps icon byte and colour int follow only when
													// corpsId is not blank, so the reads must stay
													// conditional to keep later packets aligned.
													SoundKit.playSound("newMsg");
													string userId = data.readUTF(false);
													string roleName = data.readUTF(false);
													short level = data.readShort();
													int secondsAgo = data.readInt();
													string text = data.readUTF(false);
													string corpsId = data.readUTF(false);
													ChatMsg chatMsg = new ChatMsg(0, level, userId, roleName, secondsAgo, text);
													if (this._privateLanguageChatList.Count > 30)
													{
														this._privateLanguageChatList.Remove(this._privateLanguageChatList.Count - 1);
													}
													this._privateLanguageChatList.Insert(0, chatMsg);
													this.LastMsg = text;
													SlgChatMsg slgChatMsg = new SlgChatMsg(corpsId, userId, roleName, secondsAgo, text);
													if (!string.IsNullOrEmpty(corpsId.Trim()))
													{
														byte corpsIconIndex = data.readByte_();
														int color = data.readInt();
														slgChatMsg.refreshCorpsIcon(corpsIconIndex, color);
													}
													if (Slg_Model.LanguageChatList.Count > 30)
													{
														Slg_Model.LanguageChatList.Remove(0);
													}
													Slg_Model.LanguageChatList.Add(slgChatMsg);
												}
											}
											else
											{
												// 1098 is a single global message, with the same
												// layout and capping rules as 2060.
												SoundKit.playSound("newMsg");
												string userId = data.readUTF(false);
												string roleName = data.readUTF(false);
												short level = data.readShort();
												int secondsAgo = data.readInt();
												string text = data.readUTF(false);
												string corpsId = data.readUTF(false);
												ChatMsg chatMsg = new ChatMsg(0, level, userId, roleName, secondsAgo, text);
												if (this._privateGlobalChatList.Count > 30)
												{
													this._privateGlobalChatList.Remove(this._privateGlobalChatList.Count - 1);
												}
												this._privateGlobalChatList.Insert(0, chatMsg);
												this.LastMsg = text;
												SlgChatMsg slgChatMsg = new SlgChatMsg(corpsId, userId, roleName, secondsAgo, text);
												if (!string.IsNullOrEmpty(corpsId.Trim()))
												{
													byte corpsIconIndex = data.readByte_();
													int color = data.readInt();
													slgChatMsg.refreshCorpsIcon(corpsIconIndex, color);
												}
												if (Slg_Model.GlobalChatList.Count > 30)
												{
													Slg_Model.GlobalChatList.Remove(0);
												}
												Slg_Model.GlobalChatList.Add(slgChatMsg);
											}
										}
										else
										{
											// 2059 is a full language-channel history. It replaces
											// the main list, adding entries in arrival order, and
											// prepends each entry to Slg_Model.LanguageChatList
											// without clearing that list first.
											byte count = data.readByte_();
											this._privateLanguageChatList.Clear();
											int i = 0;
											while (i < count)
											{
												string userId = data.readUTF(false);
												string roleName = data.readUTF(false);
												short level = data.readShort();
												int secondsAgo = data.readInt();
												string text = data.readUTF(false);
												string corpsId = data.readUTF(false);
												ChatMsg chatMsg = new ChatMsg(0, level, userId, roleName, secondsAgo, text);
												this._privateLanguageChatList.Add(chatMsg);
												SlgChatMsg slgChatMsg = new SlgChatMsg(corpsId, userId, roleName, secondsAgo, text);
												if (!string.IsNullOrEmpty(corpsId.Trim()))
												{
													byte corpsIconIndex = data.readByte_();
													int color = data.readInt();
													slgChatMsg.refreshCorpsIcon(corpsIconIndex, color);
												}
												Slg_Model.LanguageChatList.Insert(0, slgChatMsg);
												i++;
											}
										}
									}
									else
									{
										// 1146 is the global history, handled like 2059. Here the
										// Slg entry is inserted before its optional corps icon is
										// read, which still updates the same object.
										byte count = data.readByte_();
										this._privateGlobalChatList.Clear();
										int j = 0;
										while (j < count)
										{
											string userId = data.readUTF(false);
											string roleName = data.readUTF(false);
											short level = data.readShort();
											int secondsAgo = data.readInt();
											string text = data.readUTF(false);
											string corpsId = data.readUTF(false);
											ChatMsg chatMsg = new ChatMsg(0, level, userId, roleName, secondsAgo, text);
											this._privateGlobalChatList.Add(chatMsg);
											SlgChatMsg slgChatMsg = new SlgChatMsg(corpsId, userId, roleName, secondsAgo, text);
											Slg_Model.GlobalChatList.Insert(0, slgChatMsg);
											if (!string.IsNullOrEmpty(corpsId.Trim()))
											{
												byte corpsIconIndex = data.readByte_();
												int color = data.readInt();
												slgChatMsg.refreshCorpsIcon(corpsIconIndex, color);
											}
											j++;
										}
									}
								}
								else
								{
									// 1119 is the corps history. It has no corpsId field and no
									// icon bytes, so each record is five reads.
									byte count = data.readByte_();
									this._privateChatList.Clear();
									int k = 0;
									while (k < count)
									{
										string userId = data.readUTF(false);
										string roleName = data.readUTF(false);
										short titleSid = data.readShort();
										int secondsAgo = data.readInt();
										string text = data.readUTF(false);
										ChatMsg chatMsg = new ChatMsg(1, titleSid, userId, roleName, secondsAgo, text);
										this._privateChatList.Add(chatMsg);
										SlgChatMsg slgChatMsg = new SlgChatMsg(titleSid, userId, roleName, secondsAgo, text);
										Slg_Model.CorpsChatList.Insert(0, slgChatMsg);
										k++;
									}
								}
							}
							else
							{
								// 1055 carries refine-resource counts for one colonize station.
								// The key and count are read for every entry even when the
								// building is missing, so the buffer stays in step. An unknown
								// station UID shows a warning and leaves the entries unread.
								int stationUid = data.readInt();
								ColonizeStation colonizeStationByUID = Player.player.getColonizeStationByUID(stationUid);
								if (colonizeStationByUID != null)
								{
									byte count = data.readByte_();
									for (int l = 0; l < count; l++)
									{
										byte key = data.readByte_();
										int resCount = data.readInt();
										if (colonizeStationByUID.buildings.ContainsKey(key))
										{
											((RefineBuilding)colonizeStationByUID.buildings[key]).ResCount = resCount;
										}
									}
									// Recomputes the collect tag now that resource counts have
									// changed.
									MainScreen_Model.refreshCollectTag();
								}
								else
								{
									UIManager.popWarning("Colonizeship UID Erro=" + stationUid);
								}
							}
						}
						else
						{
							// 1152 is a system notice. The banner is shown only for non-empty
							// text, and a trailing space is appended to that text.
							this.SystemNotice = data.readUTF(true);
							if (!string.IsNullOrEmpty(this.SystemNotice))
							{
								this.ShowSysNotice = true;
								this.SystemNotice += " ";
							}
						}
					}
					else
					{
						// 1189 is a daily-claim result. On success it reads crystal, metal and
						// coins, then a 1-based day: day 3 marks GiftList index 2 as claimed. On
						// failure it resets the slots to the day the server sends, marks that day
						// claimable and shows the warning text.
						this.ShowGiftIcon = true;
						if (data.readBool())
						{
							this.isGetToday = true;
							Player.player.Crystal = data.readInt();
							Player.player.Metal = data.readInt();
							Player.player.Coin = data.readInt();
							this.GiftList.GetItem(data.readByte_() - 1).IsGet = true;
							SoundKit.playSound("ucoin_add");
						}
						else
						{
							this.refreshLoginGift(data.readByte_(), true);
							UIManager.popWarning(data.readUTF(false));
						}
					}
				}
				else
				{
					// 1187 is the login-gift state. C# evaluates arguments left to right, so the
					// day byte is read before the claimable bool. Only the first 1187 packet
					// creates awardEvent from the remaining bytes; later ones keep the existing
					// event.
					this.ShowGiftIcon = true;
					// A new commander gets this before the main screen is first shown, which builds the slots.
					if (this.GiftList.Count == 0)
					{
						this.initLoginGift();
					}
					this.refreshLoginGift(data.readByte_(), data.readBool());
					if (this.awardEvent == null)
					{
						this.awardEvent = new AwardSevenday();
						this.awardEvent.bytesRead(data);
					}
					this.view.refreshScvGiftBox();
				}
			}
			else
			{
				// 1125 is a batch of messages, each an icon and a text. Null or empty icons are
				// passed on as empty, and MessageData then replaces them with its default icon.
				byte count = data.readByte_();
				for (int m = 0; m < count; m++)
				{
					string icon = data.readUTF(false);
					string text = data.readUTF(false);
					MainScreen_Model.addMessage(string.IsNullOrEmpty(icon) ? string.Empty : icon, text, null);
				}
			}
		}
		else
		{
			// 1151 sets the alliance limit for Slg_Model and the gift switch in GameSetting_Model.
			Slg_Model.MAX_ALLIACE_COUNT = data.readByte();
			GameSetting_Model.OpenGift = data.readBool();
		}
	}

	public void Station()
	{
		// BuildLocation is set before the switch so that the side bar opens for location 1.
		SideBar_Model.BuildLocation = 1;
		UIManager.switchTo(UiTag.SideBar);
	}

	public void PlayerInfo()
	{
		UIManager.switchTo(UiTag.GameSetting);
	}

	public void CorpsView()
	{
		// Sets the shared SlgEnd_Model.IsWin to true before opening the corps screen, overwriting
		// any value left by a 1211 result.
		SlgEnd_Model.IsWin = true;
		UIManager.switchTo(UiTag.Corps);
	}

	public void Mission()
	{
		UIManager.switchTo(UiTag.Mission);
	}

	public void Battle()
	{
		this.enterBattleMode();
	}

	private void enterBattleMode()
	{
		UIManager.switchTo(UiTag.BattleMode);
	}

	/// <summary>
	/// Opens fleet formation only if at least one PortalBuilding exists among the player's
	/// buildings; otherwise it shows the "need_transferStation" warning.
	/// </summary>
	public void Fleets()
	{
		bool flag = false;
		using (Dictionary<byte, Building>.ValueCollection.Enumerator enumerator = Player.player.Buildings.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Building current = enumerator.Current;
				if (current is PortalBuilding)
				{
					flag = true;
				}
			}
		}
		if (!flag)
		{
			UIManager.popWarning("need_transferStation");
			return;
		}
		UIManager.switchTo(UiTag.Formation);
	}
}
