/*
 * Model of the corps screen (Corps_View). InfoType picks the page: 0 the corps list of a player
 * without a corps (Join applies to the one selected, ShowCreate opens the form), 1 the own corps
 * (OptionIndex 0 techs, 1 members, 2 applicants), 2 the create/edit form (Save). Donations go to
 * the tech picked with CorpsTechButton.ShowDonate.
 * Requests use the corps module 3021 (its sub-code 4 is the corps chat):
 *  1 list                                  -> 1027 i16 n, n x Corps.showBytesReadCorps
 *  2 create: str name, str info, u8 icon, i32 color, u8 location, u8 condition
 *                                          -> 1028 bool; ok: i32 coin, Corps.bytesReadCorps; else str
 *  3 apply: str corpsId                    -> 1029 bool; ok: bool joined, joined: Corps.bytesReadCorps; else str
 *  5 edit: as create                       -> 1103 bool; ok: Corps.bytesReadCorps; else str
 *  6 notice: str notice                    -> 1102 bool; ok: str notice; else str
 *  7 donate: u8 techType, i32 crystal, i32 metal
 *                                          -> 1123 bool; ok: i32 crystal, i32 metal, i32 corpsMerit, Corps.bytesReadCorps; else str
 *  8 quit                                  -> 1104 bool; else str
 * MemberButton's requests (MessageID.CTC_CORPS_REQUEST) are answered by 1030 (AcceptJoin), 1031
 * (DropMember) and 1109 (DutySet): bool; ok: Corps.bytesReadCorps; else str. 1136 pushes the
 * player's corps again: str corpsId, and when not empty Corps.bytesReadCorps.
 */
using System.Collections.Generic;
using UnityEngine;
using EZData;
using TorleVan.Net;
using TorleVan.UI;

/// <summary>
/// Subscribes to every incoming TCP message in its constructor, so the replies listed above are
/// handled here whether or not the screen is open; setCorps redraws only when it is.
/// </summary>
public class Corps_Model : UIModel
{
	/// <summary>
	/// Copy of Player.player.corps taken by enterView; null makes Save create a new corps rather
	/// than edit, and refreshCorps needs it set.
	/// </summary>
	public static Corps CorpsData;
	public static CorpsTechButton currentTechButton;

	/// <summary>
	/// Set by refreshDonateInfo; Donate sends nothing while it is null.
	/// </summary>
	private static CorpsTech donateTech;
	private Corps_View view;

	/// <summary>
	/// The form's colour as an int, sent as is by Save; SelectCorpsColor holds its hex text for
	/// display.
	/// </summary>
	public int corpsColorInt;
	/// <summary>
	/// Form choices sent as bytes by Save, set by ShowCreate, ShowEdit, NextIcon and the
	/// refresh*Index methods.
	/// </summary>
	private byte iconIndex;
	private byte locationIndex;
	private byte conditionIndex;

	public Corps_Model(Corps_View view)
	{
		this.view = view;
		// Every incoming message passes through OnReciveData, which picks its handling by id.
		GameTcpClient.onReciveData += OnReciveData;
	}

	#region bound properties

	private readonly Property<int> _privateInfoTypeProperty = new Property<int>();
	public Property<int> InfoTypeProperty { get { return _privateInfoTypeProperty; } }
	public int InfoType { get { return InfoTypeProperty.GetValue(); } set { InfoTypeProperty.SetValue(value); } }

	private static readonly Property<int> _privateOptionIndexProperty = new Property<int>();
	public static Property<int> OptionIndexProperty { get { return _privateOptionIndexProperty; } }
	public static int OptionIndex { get { return OptionIndexProperty.GetValue(); } set { OptionIndexProperty.SetValue(value); } }

	private readonly Collection<CorpsButton> _privateCorpsList = new Collection<CorpsButton>(false);
	public Collection<CorpsButton> CorpsList { get { return _privateCorpsList; } }

	private readonly Collection<CorpsTechButton> _privateTechs = new Collection<CorpsTechButton>(false);
	public Collection<CorpsTechButton> Techs { get { return _privateTechs; } }

	private readonly Collection<MemberButton> _privateMembers = new Collection<MemberButton>(false);
	public Collection<MemberButton> Members { get { return _privateMembers; } }

	private readonly Collection<MemberButton> _privateApplies = new Collection<MemberButton>(false);
	public Collection<MemberButton> Applies { get { return _privateApplies; } }

	private readonly Property<string> _privateCorpsNameProperty = new Property<string>();
	public Property<string> CorpsNameProperty { get { return _privateCorpsNameProperty; } }
	public string CorpsName { get { return CorpsNameProperty.GetValue(); } set { CorpsNameProperty.SetValue(value); } }

	private readonly Property<string> _privateCorpsInfoProperty = new Property<string>();
	public Property<string> CorpsInfoProperty { get { return _privateCorpsInfoProperty; } }
	public string CorpsInfo { get { return CorpsInfoProperty.GetValue(); } set { CorpsInfoProperty.SetValue(value); } }

	private readonly Property<int> _privateCorpsLevelProperty = new Property<int>();
	public Property<int> CorpsLevelProperty { get { return _privateCorpsLevelProperty; } }
	public int CorpsLevel { get { return CorpsLevelProperty.GetValue(); } set { CorpsLevelProperty.SetValue(value); } }

	private readonly Property<string> _privateCorpsIconProperty = new Property<string>();
	public Property<string> CorpsIconProperty { get { return _privateCorpsIconProperty; } }
	public string CorpsIcon { get { return CorpsIconProperty.GetValue(); } set { CorpsIconProperty.SetValue(value); } }

	private readonly Property<string> _privateCorpsColorProperty = new Property<string>();
	public Property<string> CorpsColorProperty { get { return _privateCorpsColorProperty; } }
	public string CorpsColor { get { return CorpsColorProperty.GetValue(); } set { CorpsColorProperty.SetValue(value); } }

	private readonly Property<string> _privateLeaderNameProperty = new Property<string>();
	public Property<string> LeaderNameProperty { get { return _privateLeaderNameProperty; } }
	public string LeaderName { get { return LeaderNameProperty.GetValue(); } set { LeaderNameProperty.SetValue(value); } }

	private readonly Property<string> _privateMemberCountProperty = new Property<string>();
	public Property<string> MemberCountProperty { get { return _privateMemberCountProperty; } }
	public string MemberCount { get { return MemberCountProperty.GetValue(); } set { MemberCountProperty.SetValue(value); } }

	private readonly Property<string> _privateNoticeProperty = new Property<string>();
	public Property<string> NoticeProperty { get { return _privateNoticeProperty; } }
	public string Notice { get { return NoticeProperty.GetValue(); } set { NoticeProperty.SetValue(value); } }

	private readonly Property<bool> _privateShowPublishProperty = new Property<bool>();
	public Property<bool> ShowPublishProperty { get { return _privateShowPublishProperty; } }
	public bool ShowPublish { get { return ShowPublishProperty.GetValue(); } set { ShowPublishProperty.SetValue(value); } }

	private readonly Property<bool> _privateCanEditProperty = new Property<bool>();
	public Property<bool> CanEditProperty { get { return _privateCanEditProperty; } }
	public bool CanEdit { get { return CanEditProperty.GetValue(); } set { CanEditProperty.SetValue(value); } }

	private readonly Property<string> _privateEditCorpsNameProperty = new Property<string>();
	public Property<string> EditCorpsNameProperty { get { return _privateEditCorpsNameProperty; } }
	public string EditCorpsName { get { return EditCorpsNameProperty.GetValue(); } set { EditCorpsNameProperty.SetValue(value); } }

	private readonly Property<string> _privateEditCorpsInfoProperty = new Property<string>();
	public Property<string> EditCorpsInfoProperty { get { return _privateEditCorpsInfoProperty; } }
	public string EditCorpsInfo { get { return EditCorpsInfoProperty.GetValue(); } set { EditCorpsInfoProperty.SetValue(value); } }

	private readonly Property<string> _privateEditLocationProperty = new Property<string>();
	public Property<string> EditLocationProperty { get { return _privateEditLocationProperty; } }
	public string EditLocation { get { return EditLocationProperty.GetValue(); } set { EditLocationProperty.SetValue(value); } }

	private readonly Property<string> _privateSelectConditionTypeProperty = new Property<string>();
	public Property<string> SelectConditionTypeProperty { get { return _privateSelectConditionTypeProperty; } }
	public string SelectConditionType { get { return SelectConditionTypeProperty.GetValue(); } set { SelectConditionTypeProperty.SetValue(value); } }

	private readonly Property<string> _privateSelectCorpsColorProperty = new Property<string>();
	public Property<string> SelectCorpsColorProperty { get { return _privateSelectCorpsColorProperty; } }
	public string SelectCorpsColor { get { return SelectCorpsColorProperty.GetValue(); } set { SelectCorpsColorProperty.SetValue(value); } }

	/// <summary>
	/// Static, like the other donate fields, so refreshDonateInfo can fill them without an
	/// instance.
	/// </summary>
	private static readonly Property<bool> _privateInDonateProperty = new Property<bool>();
	public static Property<bool> InDonateProperty { get { return _privateInDonateProperty; } }
	public static bool InDonate { get { return InDonateProperty.GetValue(); } set { InDonateProperty.SetValue(value); } }

	private static readonly Property<string> _privateDonateTechNameProperty = new Property<string>();
	public static Property<string> DonateTechNameProperty { get { return _privateDonateTechNameProperty; } }
	public static string DonateTechName { get { return DonateTechNameProperty.GetValue(); } set { DonateTechNameProperty.SetValue(value); } }

	private static readonly Property<string> _privateDonateTechInfoProperty = new Property<string>();
	public static Property<string> DonateTechInfoProperty { get { return _privateDonateTechInfoProperty; } }
	public static string DonateTechInfo { get { return DonateTechInfoProperty.GetValue(); } set { DonateTechInfoProperty.SetValue(value); } }

	private static readonly Property<string> _privateDonateTechExpProperty = new Property<string>();
	public static Property<string> DonateTechExpProperty { get { return _privateDonateTechExpProperty; } }
	public static string DonateTechExp { get { return DonateTechExpProperty.GetValue(); } set { DonateTechExpProperty.SetValue(value); } }

	/// <summary>
	/// Slider positions; Donate scales them by Corps_View.DONATE_RESMAX and truncates to whole
	/// amounts.
	/// </summary>
	private readonly Property<float> _privateCrystalDonateProperty = new Property<float>();
	public Property<float> CrystalDonateProperty { get { return _privateCrystalDonateProperty; } }
	public float CrystalDonate { get { return CrystalDonateProperty.GetValue(); } set { CrystalDonateProperty.SetValue(value); } }

	private readonly Property<float> _privateMetalDonateProperty = new Property<float>();
	public Property<float> MetalDonateProperty { get { return _privateMetalDonateProperty; } }
	public float MetalDonate { get { return MetalDonateProperty.GetValue(); } set { MetalDonateProperty.SetValue(value); } }

	private readonly Property<int> _privateCrystalDonateCountProperty = new Property<int>();
	public Property<int> CrystalDonateCountProperty { get { return _privateCrystalDonateCountProperty; } }
	public int CrystalDonateCount { get { return CrystalDonateCountProperty.GetValue(); } set { CrystalDonateCountProperty.SetValue(value); } }

	private readonly Property<int> _privateMetalDonateCountProperty = new Property<int>();
	public Property<int> MetalDonateCountProperty { get { return _privateMetalDonateCountProperty; } }
	public int MetalDonateCount { get { return MetalDonateCountProperty.GetValue(); } set { MetalDonateCountProperty.SetValue(value); } }

	private readonly Property<int> _privateCorpsMeritProperty = new Property<int>();
	public Property<int> CorpsMeritProperty { get { return _privateCorpsMeritProperty; } }
	public int CorpsMerit { get { return CorpsMeritProperty.GetValue(); } set { CorpsMeritProperty.SetValue(value); } }

	private readonly Property<int> _privateContributionProperty = new Property<int>();
	public Property<int> ContributionProperty { get { return _privateContributionProperty; } }
	public int Contribution { get { return ContributionProperty.GetValue(); } set { ContributionProperty.SetValue(value); } }

	#endregion

	/// <summary>
	/// Shows the player's corps, or the corps list when the player has none.
	/// </summary>
	public void enterView()
	{
		// Read again on each entry, so the page follows the player's corps as last set by
		// setCorps.
		CorpsData = Player.player.corps;
		InDonate = false;
		ShowPublish = false;
		if (CorpsData == null)
		{
			InfoType = 0;
			// The list arrives later in reply 1027, which refills CorpsList.
			send(1);
		}
		else
		{
			InfoType = 1;
			refreshCorps();
		}
	}

	private void refreshCorps()
	{
		CorpsName = CorpsData.corpsName;
		CorpsInfo = CorpsData.corpsInfo;
		CorpsLevel = CorpsData.level;
		// The clamp keeps an out-of-range index inside the icon table: a negative one shows the
		// first icon, one past the end the last.
		CorpsIcon = Corps.CorpsIcons[Mathf.Clamp(CorpsData.CorpsIconIndex, 0, Corps.CorpsIcons.Length - 1)];
		CorpsColor = NGUIMath.DecimalToHex32(CorpsData.CorpsColor);
		LeaderName = CorpsData.LeaderRoleName;
		// e.g. 12 members with a maxNum of 30 show as "12/30".
		MemberCount = CorpsData.memberList.Count + "/" + CorpsData.maxNum;
		Notice = CorpsData.notice;

		// Rights come from the player's own member entry; without one, nobody can be kicked or
		// reviewed and editing stays off.
		CorpsMember me = CorpsData.getMember(Player.player.UserId);
		bool canOperate = me != null && me.canOperatMember();
		CanEdit = me != null && me.canModifyInfos();

		Techs.Clear();
		// The map's values are copied and sorted by tech type, so the order on screen does not
		// depend on the dictionary's order.
		List<CorpsTech> techs = new List<CorpsTech>(CorpsData.techMap.Values);
		techs.Sort(delegate(CorpsTech a, CorpsTech b) { return a.type.CompareTo(b.type); });
		foreach (CorpsTech tech in techs)
		{
			Techs.Add(new CorpsTechButton(tech));
		}

		Members.Clear();
		foreach (CorpsMember member in CorpsData.memberList)
		{
			bool self = member.userId == Player.player.UserId;
			MemberButton button = new MemberButton(member);
			button.CanPK = !self;
			button.CanMail = !self;
			// Kicking needs the operate right and never targets the player or the leader; titles
			// are given only by the leader, and only to others.
			button.CanKick = canOperate && !self && member.userId != CorpsData.LeaderUserName;
			button.CanTitle = CorpsData.isLeader() && !self;
			Members.Add(button);
		}

		Applies.Clear();
		foreach (CorpsMember member in CorpsData.applyList)
		{
			MemberButton button = new MemberButton(member);
			// Applicants can be accepted or refused only by members with the operate right.
			button.InReview = canOperate;
			Applies.Add(button);
		}
	}

	/// <summary>
	/// How many members hold the title (corps position sid).
	/// </summary>
	public static int getTitleCount(int titleSid)
	{
		// Members without a title are skipped; with no corps the count is 0.
		int count = 0;
		if (CorpsData != null)
		{
			foreach (CorpsMember member in CorpsData.memberList)
			{
				if (member.title != null && member.title.sid == titleSid)
				{
					count++;
				}
			}
		}
		return count;
	}

	public static void refreshDonateInfo(CorpsTech tech)
	{
		// Kept for Donate, which sends this tech's type.
		donateTech = tech;
		DonateTechName = Localization.Get(tech.name) + " LV-" + tech.level;
		DonateTechInfo = Localization.Get(tech.des);
		// N0 groups thousands by the current culture, e.g. 12345 and 50000 show as "12,345/50,000"
		// in English cultures.
		DonateTechExp = tech.currentExp.ToString("N0") + "/" + tech.levelUpNeedExp.ToString("N0");
	}

	/// <summary>
	/// OptionIndex is static, so the chosen tab is still chosen when the screen opens again.
	/// </summary>
	public void ShowTechs() { OptionIndex = 0; }

	public void ShowMembers() { OptionIndex = 1; }

	public void ShowApplies() { OptionIndex = 2; }

	public void CloseDonate()
	{
		InDonate = false;
	}

	/// <summary>
	/// Gives the amounts of the two sliders to the tech picked; more than the player holds is
	/// refused.
	/// </summary>
	public void Donate()
	{
		if (donateTech == null)
		{
			return;
		}
		// Each amount is a slider fraction of DONATE_RESMAX, truncated: were the maximum 1000, a
		// slider at 0.5 would give 500.
		CrystalDonateCount = (int)(CrystalDonate * Corps_View.DONATE_RESMAX);
		MetalDonateCount = (int)(MetalDonate * Corps_View.DONATE_RESMAX);
		// Nothing is sent when both amounts come to zero.
		if (CrystalDonateCount + MetalDonateCount <= 0)
		{
			return;
		}
		if (CrystalDonateCount > Player.player.Crystal || MetalDonateCount > Player.player.Metal)
		{
			// Only the shortfall is offered: holding 200 crystal, asking 300 and having enough
			// metal offers 100 crystal and 0 metal.
			StatusBar_Model.popCoinBuyRes(Mathf.Max(CrystalDonateCount - Player.player.Crystal, 0), Mathf.Max(MetalDonateCount - Player.player.Metal, 0));
			return;
		}
		// Payload after the header: tech type byte, crystal, then metal, the layout of sub-code 7.
		ByteBuffer buffer = request(7);
		buffer.writeByte_(donateTech.type);
		buffer.writeInt(CrystalDonateCount);
		buffer.writeInt(MetalDonateCount);
		GameTcpClient.Send(buffer);
	}

	public void Join()
	{
		// Nothing is sent without a selection; reply 1029 either joins at once or only files the
		// application.
		CorpsButton selected = CorpsList.SelectedItem;
		if (selected == null)
		{
			return;
		}
		ByteBuffer buffer = request(3);
		buffer.writeUTF(selected.corps.uid);
		GameTcpClient.Send(buffer);
	}

	/// <summary>
	/// Opens the form for a new corps; creating one costs Corps.COST coins.
	/// </summary>
	public void ShowCreate()
	{
		EditCorpsName = string.Empty;
		EditCorpsInfo = string.Empty;
		iconIndex = 0;
		// -1 has all bits set, so the default colour text is FFFFFFFF.
		corpsColorInt = -1;
		SelectCorpsColor = NGUIMath.DecimalToHex32(corpsColorInt);
		locationIndex = 0;
		EditLocation = Localization.Get("lan0");
		conditionIndex = 0;
		SelectConditionType = string.Empty;
		InfoType = 2;
	}

	public void ShowEdit()
	{
		// Only members whose entry allows changing infos reach the form, which starts from the
		// corps's current values.
		if (CorpsData == null || !CanEdit)
		{
			return;
		}
		EditCorpsName = CorpsData.corpsName;
		EditCorpsInfo = CorpsData.corpsInfo;
		iconIndex = CorpsData.CorpsIconIndex;
		corpsColorInt = CorpsData.CorpsColor;
		SelectCorpsColor = NGUIMath.DecimalToHex32(corpsColorInt);
		locationIndex = CorpsData.Location;
		EditLocation = Localization.Get("lan" + locationIndex);
		conditionIndex = CorpsData.conditionType;
		SelectConditionType = string.Empty;
		InfoType = 2;
	}

	public void NextIcon()
	{
		// Wraps to 0 after the last icon, e.g. with 4 icons index 3 goes to 0.
		iconIndex = (byte)((iconIndex + 1) % Corps.CorpsIcons.Length);
		CorpsIcon = Corps.CorpsIcons[iconIndex];
	}

	/// <summary>
	/// The form's key is "lan" + index, as CorpsButton shows it.
	/// </summary>
	public void refreshLocationIndex(string key)
	{
		locationIndex = keyIndex(key);
	}

	public void refreshConditionIndex(string key)
	{
		conditionIndex = keyIndex(key);
	}

	private static byte keyIndex(string key)
	{
		// Walks back over the trailing digits: for "lan12" it stops before '1', so "12" parses to
		// 12; a key with no trailing digits, or a number above 255, gives 0.
		int start = key.Length;
		while (start > 0 && char.IsDigit(key[start - 1]))
		{
			start--;
		}
		byte index;
		return byte.TryParse(key.Substring(start), out index) ? index : (byte)0;
	}

	/// <summary>
	/// Creates the corps of a player without one, else saves the edited look and info.
	/// </summary>
	public void Save()
	{
		// An empty name is refused before anything else, on edit as well as on create.
		if (string.IsNullOrEmpty(EditCorpsName))
		{
			UIManager.popWarning("noInputAnything");
			return;
		}
		bool create = CorpsData == null;
		// Coins are checked only for a new corps; reply 1028 returns the coin total left.
		if (create && Player.player.Coin < Corps.COST)
		{
			UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
			return;
		}
		// Create and edit share one payload layout and differ only in sub-code 2 or 5.
		ByteBuffer buffer = request(create ? 2 : 5);
		buffer.writeUTF(EditCorpsName);
		// A null info is sent as an empty string, so writeUTF gets text.
		buffer.writeUTF(EditCorpsInfo == null ? string.Empty : EditCorpsInfo);
		buffer.writeByte_(iconIndex);
		buffer.writeInt(corpsColorInt);
		buffer.writeByte_(locationIndex);
		buffer.writeByte_(conditionIndex);
		GameTcpClient.Send(buffer);
	}

	public void Publish()
	{
		// The publish box closes at once; reply 1102 writes the notice back.
		ShowPublish = false;
		ByteBuffer buffer = request(6);
		buffer.writeUTF(Notice == null ? string.Empty : Notice);
		GameTcpClient.Send(buffer);
	}

	public void Quit()
	{
		// The request goes only when the dialog is confirmed; reply 1104 then clears the corps.
		UIManager.popDialog("Corps_quit_sure", null, delegate { send(8); });
	}

	private static ByteBuffer request(int subCode)
	{
		ByteBuffer buffer = new ByteBuffer();
		// Every corps request starts with the module code 3021 and a one-byte sub-code; callers
		// append the payload after them.
		buffer.writeShort(3021);
		buffer.writeByte_((byte)subCode);
		return buffer;
	}

	private static void send(int subCode)
	{
		// Used for requests without payload, such as the list (1) and quit (8).
		GameTcpClient.Send(request(subCode));
	}

	/// <summary>
	/// Takes the corps the server sent as the player's and shows it if the screen is open.
	/// </summary>
	private void setCorps(Corps corps)
	{
		Player.player.corps = corps;
		// CorpsId is set to an empty string, not null, when the corps goes.
		Player.player.CorpsId = corps != null ? corps.uid : string.Empty;
		// With the screen open, enterView redraws for the new state, e.g. after quitting it
		// switches to the list page and asks for the list.
		if (UIState)
		{
			enterView();
		}
	}

	public void OnReciveData(short id, ByteBuffer data)
	{
		// Ids not listed fall through untouched. Within a reply the reads must follow its layout
		// in order, since each read advances the buffer.
		if (id == 1027)
		{
			// The list is rebuilt from scratch; entries that come back null are read past but not
			// shown.
			CorpsList.Clear();
			short count = data.readShort();
			for (int i = 0; i < count; i++)
			{
				Corps corps = Corps.showBytesReadCorps(data);
				if (corps != null)
				{
					CorpsList.Add(new CorpsButton(corps));
				}
			}
		}
		else if (id == 1028)
		{
			if (data.readBool())
			{
				// The coin total precedes the corps in the reply, so it is read first.
				Player.player.Coin = data.readInt();
				setCorps(Corps.bytesReadCorps(data));
			}
			else
			{
				UIManager.popWarning(data.readUTF(false));
			}
		}
		else if (id == 1029)
		{
			if (data.readBool())
			{
				// The second bool tells a direct join, with the corps following, from an
				// application that waits for review.
				if (data.readBool())
				{
					setCorps(Corps.bytesReadCorps(data));
				}
				else
				{
					UIManager.popWarning("Corps_apply_sent");
				}
			}
			else
			{
				UIManager.popWarning(data.readUTF(false));
			}
		}
		else if (id == 1103 || id == 1030 || id == 1031 || id == 1109)
		{
			// Edit and the three member replies share one layout: on success the whole corps comes
			// again and replaces the player's.
			if (data.readBool())
			{
				setCorps(Corps.bytesReadCorps(data));
			}
			else
			{
				UIManager.popWarning(data.readUTF(false));
			}
		}
		else if (id == 1102)
		{
			if (data.readBool())
			{
				// The notice goes both to the player's corps and to the bound field, so the screen
				// shows it without a full redraw.
				string notice = data.readUTF(false);
				if (Player.player.corps != null)
				{
					Player.player.corps.notice = notice;
				}
				Notice = notice;
			}
			else
			{
				UIManager.popWarning(data.readUTF(false));
			}
		}
		else if (id == 1123)
		{
			if (data.readBool())
			{
				Player.player.Crystal = data.readInt();
				Player.player.Metal = data.readInt();
				Player.player.CorpsMerit = data.readInt();
				Corps corps = Corps.bytesReadCorps(data);
				// Closed here because enterView, which also closes it, runs only while the screen
				// is open.
				InDonate = false;
				setCorps(corps);
			}
			else
			{
				UIManager.popWarning(data.readUTF(false));
			}
		}
		else if (id == 1104)
		{
			if (data.readBool())
			{
				// A successful quit leaves the player without a corps.
				setCorps(null);
			}
			else
			{
				UIManager.popWarning(data.readUTF(false));
			}
		}
		else if (id == 1136)
		{
			string corpsId = data.readUTF(false);
			// An empty id means the player now has no corps, and no corps data follows it.
			setCorps(string.IsNullOrEmpty(corpsId) ? null : Corps.bytesReadCorps(data));
		}
	}
}
