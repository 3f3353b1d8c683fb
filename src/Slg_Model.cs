/*
 * Holds the bindable state behind the Slg map screen and turns user actions into network requests
 * and server packets into that state. Actions such as the Open* tabs, chat sending, alliance,
 * connect and attack methods each build a ByteBuffer that starts with a short NetTag and a command
 * byte, then send it through GameTcpClient. Replies come back through OnReciveData, which the
 * constructor subscribes to the client's receive event. It branches on the packet id, reads the
 * payload fields in a fixed order, and writes the results into the Property and Collection objects
 * the view binds to. Static properties and collections are shared by every instance, while
 * instance state needs the Slg_View passed to the constructor.
 */
using UnityEngine;
using EZData;
using System.Collections;
using System;
using System.Collections.Generic;
using TorleVan.Net;
using TorleVan.UI;

public class Slg_Model : UIModel
{
    #region 静态属性
    /// <summary>
    /// Denominator of the MemberCount text built from the league list; with 2 alliance members the
    /// label reads "2/3". It is a mutable static, not a const.
    /// </summary>
    public static int MAX_ALLIACE_COUNT = 3;
    /// <summary>
    /// Static properties belong to the class, not to one model, so their values outlive any single
    /// Slg_Model and are visible to every instance.
    /// </summary>
    private static readonly Property<bool> _privateShowControlPanelProperty = new Property<bool>();

    private static readonly Property<float> _privateColonizeKillProperty = new Property<float>();

    private static readonly Property<float> _privatePlanetConquerProperty = new Property<float>();

    private static readonly Property<bool> _privateCanAttackTargetProperty = new Property<bool>();
    #endregion

    #region 聊天列表
    /// <summary>
    /// Of the chat collections, OnReciveData writes only to ChatList and SystemMsgList; the corps,
    /// global and language lists are only exposed through their static getters here.
    /// </summary>
    private static readonly Collection<SlgChatMsg> _privateCorpsChatList = new Collection<SlgChatMsg>(false);

    private static readonly Collection<SlgChatMsg> _privateGlobalChatList = new Collection<SlgChatMsg>(false);

    private static readonly Collection<SlgChatMsg> _privateLanguageChatList = new Collection<SlgChatMsg>(false);

    private static readonly Collection<SlgChatMsg> _privateChatList = new Collection<SlgChatMsg>(false);

    private static readonly Collection<SlgSystemMsg> _privateSystemMsgList = new Collection<SlgSystemMsg>(false);
    #endregion

    #region 属性
    /// <summary>
    /// Per-instance bindable values; each is wrapped below by an XProperty getter for binding and
    /// an X accessor that goes through GetValue and SetValue.
    /// </summary>
    private readonly Property<string> _privateMemberCountProperty = new Property<string>();
    private readonly Property<int> _privateChanelIndexProperty = new Property<int>();
    private readonly Property<string> _privateSelectChanelProperty = new Property<string>();
    private readonly Property<int> _privateBaseDistanceProperty = new Property<int>();
    private readonly Property<int> _privateEnergyProperty = new Property<int>();
    /// <summary>
    /// Filled once a second by refreshEnergyRecover from the energy recovery event's progress.
    /// </summary>
    private readonly Property<float> _privateEnergyIncrPercentProperty = new Property<float>();
    /// <summary>
    /// Current energy over the player's energy cap, computed in refreshEnergyPercent.
    /// </summary>
    private readonly Property<float> _privateEnergyPercentProperty = new Property<float>();

    private readonly Property<bool> _privateShowAttackBoxProperty = new Property<bool>();
    private readonly Property<bool> _privateShowLeagueProperty = new Property<bool>();
    private readonly Property<string> _privateColorTypeProperty = new Property<string>();
    private readonly Property<string> _privateCorpsIconProperty = new Property<string>();
    private readonly Property<string> _privateCorpsHPProperty = new Property<string>();
    private readonly Property<float> _privateCorpsHpPercentProperty = new Property<float>();
    private readonly Property<float> _privateAtkPercentProperty = new Property<float>();
    private readonly Property<float> _privateDefPercentProperty = new Property<float>();
    private readonly Property<float> _privateEngPercentProperty = new Property<float>();

    private readonly Property<int> _privateCCoinProperty = new Property<int>();

    private readonly Property<int> _privateStarStatusProperty = new Property<int>();
    /// <summary>
    /// Star string build progress, written only while the attack box is shown or when a new target
    /// arrives for the selected unit.
    /// </summary>
    private readonly Property<float> _privateConnectingPercentProperty = new Property<float>();
    private readonly Property<string> _privateConnectingTimeProperty = new Property<string>();

    private readonly Property<bool> _privateShowUnderAttackBoxProperty = new Property<bool>();
    /// <summary>
    /// Rebuilt from SLG_UNDERATTACK_CORPS_LIST_UPDATE, but only when the packet names the currently
    /// selected unit.
    /// </summary>
    private readonly Collection<UnderAttackListButton> _privateUnderAttackList = new Collection<UnderAttackListButton>(false);

    private readonly Property<bool> _privateShowChatProperty = new Property<bool>();

    private readonly Property<string> _privateLastMsgProperty = new Property<string>();

    private readonly Property<string> _privateLastSystemMsgProperty = new Property<string>();

    /// <summary>
    /// 0 shows chat messages and 1 shows system messages; OpenChat, ChatSwitcher and OpenSystemMsg
    /// set it.
    /// </summary>
    private readonly Property<int> _privateMsgTypeProperty = new Property<int>();

    private readonly Property<string> _privateTipsTitleProperty = new Property<string>();

    private readonly Property<bool> _privateShowSlgHelpProperty = new Property<bool>();
    /// <summary>
    /// Help page index, kept between 0 and 5 by NextTips and PrevTips.
    /// </summary>
    private readonly Property<int> _privateHelpIndexProperty = new Property<int>();

    /// <summary>
    /// Static tab index set to 1 through 5 by the Open* methods and ShowHelp. Because it is static,
    /// a newly built model starts on the last tab used, and opening that same tab again returns
    /// early without a request.
    /// </summary>
    private static readonly Property<int> _privateSelectIndexProperty = new Property<int>();

    /// <summary>
    /// Written both by SLG_ATK_PERCENT and by the league list packet, so it shows whichever arrived
    /// last.
    /// </summary>
    private readonly Property<float> _privateWinPercentProperty = new Property<float>();

    private readonly Collection<CorpsMemberBar> _privateSlgMemberList = new Collection<CorpsMemberBar>(false);
    /// <summary>
    /// Cooldown in seconds between member list requests in OpenReport, compared against Time.time
    /// differences.
    /// </summary>
    private float REFRESH_CD = 60;

    /// <summary>
    /// Alliance and invitation lists are static so removeBox and sendRemoveMSG can work on them
    /// without an instance; both are cleared and refilled by the league list packet.
    /// </summary>
    private static readonly Collection<AllianceMember> _privateAllianceList = new Collection<AllianceMember>(false);
    private static readonly Collection<InvitationBox> _privateInvitationList = new Collection<InvitationBox>(false);

    private readonly Property<bool> _privateShowTagProperty = new Property<bool>();

    /// <summary>
    /// Static list of tag boxes, cleared and rebuilt by SLG_REFRESH_ALL_ICONS.
    /// </summary>
    private static readonly Collection<CorpsTagsBox> _privateCorpsTagList = new Collection<CorpsTagsBox>(false);
    #endregion

    #region 额外数据
    /// <summary>
    /// Set once by the constructor; the ShowChat setter and the attack box code call into it, so
    /// the model needs a real view.
    /// </summary>
    private Slg_View view;
    /// <summary>
    /// Time.time of the last member list request; 0 means no request yet, which lets the first
    /// OpenReport send at once.
    /// </summary>
    private float lastRequestTime = 0;
    /// <summary>
    /// Created on the first SLG_ENERGY_REFRESH and reused after that; while it is null,
    /// refreshEnergyRecover leaves EnergyIncrPercent unchanged.
    /// </summary>
    private SlgEnergyEvent energyRefreshEvent;
    #endregion

    #region 自动生成的属性
    /// <summary>
    /// Each generated pair exposes the raw Property for binding and a typed accessor; writing
    /// through the accessor calls SetValue, which updates the bound widget.
    /// </summary>
    public Property<string> MemberCountProperty
    {
        get
        {
            return _privateMemberCountProperty;
        }
    }
    public string MemberCount
    {
        get
        {
            return MemberCountProperty.GetValue();
        }
        set
        {
            MemberCountProperty.SetValue(value);
        }
    }
    public static Property<bool> ShowControlPanelProperty
    {
        get
        {
            return _privateShowControlPanelProperty;
        }
    }
    public static bool ShowControlPanel
    {
        get
        {
            return ShowControlPanelProperty.GetValue();
        }
        set
        {
            ShowControlPanelProperty.SetValue(value);
        }
    }

    public Property<int> ChanelIndexProperty
    {
        get
        {
            return _privateChanelIndexProperty;
        }
    }
    public int ChanelIndex
    {
        get
        {
            return ChanelIndexProperty.GetValue();
        }
        set
        {
            ChanelIndexProperty.SetValue(value);
        }
    }
    public Property<string> SelectChanelProperty
    {
        get
        {
            return _privateSelectChanelProperty;
        }
    }
    public string SelectChanel
    {
        get
        {
            return SelectChanelProperty.GetValue();
        }
        set
        {
            SelectChanelProperty.SetValue(value);
        }
    }

    public Property<int> BaseDistanceProperty
    {
        get
        {
            return _privateBaseDistanceProperty;
        }
    }
    public int BaseDistance
    {
        get
        {
            return BaseDistanceProperty.GetValue();
        }
        set
        {
            BaseDistanceProperty.SetValue(value);
        }
    }

    public Property<int> EnergyProperty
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

    public Property<float> EnergyIncrPercentProperty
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

    public Property<float> EnergyPercentProperty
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

    public Property<bool> ShowAttackBoxProperty
    {
        get
        {
            return _privateShowAttackBoxProperty;
        }
    }
    /// <summary>
    /// Besides storing the flag, setting it to true recomputes ShowTag from the player's corps role
    /// and ShowLeague from the player's base unit. Setting it to false leaves both flags unchanged.
    /// Showing the box therefore needs Player.player.corps and SlgMapBehaviour.MyCorpsBase to be
    /// set.
    /// </summary>
    public bool ShowAttackBox
    {
        get
        {
            return ShowAttackBoxProperty.GetValue();
        }
        set
        {
            ShowAttackBoxProperty.SetValue(value);
            if (value)
            {
                ShowTag = Player.player.corps.isLeaderOrDeputy();
                ShowLeague = SlgMapBehaviour.MyCorpsBase.unit.isAllianceCorpsLeader();
            }
        }
    }

    public Property<bool> ShowLeagueProperty
    {
        get
        {
            return _privateShowLeagueProperty;
        }
    }
    public bool ShowLeague
    {
        get
        {
            return ShowLeagueProperty.GetValue();
        }
        set
        {
            ShowLeagueProperty.SetValue(value);
        }
    }

    public Property<string> ColorTypeProperty
    {
        get
        {
            return _privateColorTypeProperty;
        }
    }
    public string ColorType
    {
        get
        {
            return ColorTypeProperty.GetValue();
        }
        set
        {
            ColorTypeProperty.SetValue(value);
        }
    }

    public Property<string> CorpsIconProperty
    {
        get
        {
            return _privateCorpsIconProperty;
        }
    }
    public string CorpsIcon
    {
        get
        {
            return CorpsIconProperty.GetValue();
        }
        set
        {
            CorpsIconProperty.SetValue(value);
        }
    }

    public Property<string> CorpsHPProperty
    {
        get
        {
            return _privateCorpsHPProperty;
        }
    }
    public string CorpsHP
    {
        get
        {
            return CorpsHPProperty.GetValue();
        }
        set
        {
            CorpsHPProperty.SetValue(value);
        }
    }
    public Property<float> CorpsHpPercentProperty
    {
        get
        {
            return _privateCorpsHpPercentProperty;
        }
    }
    public float CorpsHpPercent
    {
        get
        {
            return CorpsHpPercentProperty.GetValue();
        }
        set
        {
            CorpsHpPercentProperty.SetValue(value);
        }
    }
    public Property<float> AtkPercentProperty
    {
        get
        {
            return _privateAtkPercentProperty;
        }
    }
    public float AtkPercent
    {
        get
        {
            return AtkPercentProperty.GetValue();
        }
        set
        {
            AtkPercentProperty.SetValue(value);
        }
    }
    public Property<float> DefPercentProperty
    {
        get
        {
            return _privateDefPercentProperty;
        }
    }
    public float DefPercent
    {
        get
        {
            return DefPercentProperty.GetValue();
        }
        set
        {
            DefPercentProperty.SetValue(value);
        }
    }
    public Property<float> EngPercentProperty
    {
        get
        {
            return _privateEngPercentProperty;
        }
    }
    public float EngPercent
    {
        get
        {
            return EngPercentProperty.GetValue();
        }
        set
        {
            EngPercentProperty.SetValue(value);
        }
    }

    public Property<int> CCoinProperty
    {
        get
        {
            return _privateCCoinProperty;
        }
    }
    public int CCoin
    {
        get
        {
            return CCoinProperty.GetValue();
        }
        set
        {
            CCoinProperty.SetValue(value);
        }
    }

    public static Property<float> ColonizeKillProperty
    {
        get
        {
            return _privateColonizeKillProperty;
        }
    }

    public static float ColonizeKill
    {
        get
        {
            return ColonizeKillProperty.GetValue();
        }
        set
        {
            ColonizeKillProperty.SetValue(value);
        }
    }

    public static Property<float> PlanetConquerProperty
    {
        get
        {
            return _privatePlanetConquerProperty;
        }
    }

    public static float PlanetConquer
    {
        get
        {
            return PlanetConquerProperty.GetValue();
        }
        set
        {
            PlanetConquerProperty.SetValue(value);
        }
    }

    public Property<int> StarStatusProperty
    {
        get
        {
            return _privateStarStatusProperty;
        }
    }
    public int StarStatus
    {
        get
        {
            return StarStatusProperty.GetValue();
        }
        set
        {
            StarStatusProperty.SetValue(value);
        }
    }
    public Property<float> ConnectingPercentProperty
    {
        get
        {
            return _privateConnectingPercentProperty;
        }
    }
    public float ConnectingPercent
    {
        get
        {
            return ConnectingPercentProperty.GetValue();
        }
        set
        {
            ConnectingPercentProperty.SetValue(value);
        }
    }
    public Property<string> ConnectingTimeProperty
    {
        get
        {
            return _privateConnectingTimeProperty;
        }
    }
    public string ConnectingTime
    {
        get
        {
            return ConnectingTimeProperty.GetValue();
        }
        set
        {
            ConnectingTimeProperty.SetValue(value);
        }
    }

    public static Property<bool> CanAttackTargetProperty
    {
        get
        {
            return _privateCanAttackTargetProperty;
        }
    }

    public static bool CanAttackTarget
    {
        get
        {
            return CanAttackTargetProperty.GetValue();
        }
        set
        {
            CanAttackTargetProperty.SetValue(value);
        }
    }

    public Property<bool> ShowUnderAttackBoxProperty
    {
        get
        {
            return _privateShowUnderAttackBoxProperty;
        }
    }
    public bool ShowUnderAttackBox
    {
        get
        {
            return ShowUnderAttackBoxProperty.GetValue();
        }
        set
        {
            ShowUnderAttackBoxProperty.SetValue(value);
        }
    }

    public Collection<UnderAttackListButton> UnderAttackList
    {
        get
        {
            return _privateUnderAttackList;
        }
    }

    public static Collection<SlgChatMsg> CorpsChatList
    {
        get
        {
            return _privateCorpsChatList;
        }
    }

    public static Collection<SlgChatMsg> GlobalChatList
    {
        get
        {
            return _privateGlobalChatList;
        }
    }

    public static Collection<SlgChatMsg> LanguageChatList
    {
        get
        {
            return _privateLanguageChatList;
        }
    }

    public static Collection<SlgChatMsg> ChatList
    {
        get
        {
            return _privateChatList;
        }
    }

    public static Collection<SlgSystemMsg> SystemMsgList
    {
        get
        {
            return _privateSystemMsgList;
        }
    }

    public Property<bool> ShowChatProperty
    {
        get
        {
            return _privateShowChatProperty;
        }
    }
    /// <summary>
    /// Setting the flag also calls view.setTouch with the opposite value, so map touch is off while
    /// the chat panel is open and back on when it closes.
    /// </summary>
    public bool ShowChat
    {
        get
        {
            return ShowChatProperty.GetValue();
        }
        set
        {
            ShowChatProperty.SetValue(value);
            view.setTouch(!value);
        }
    }

    public Property<string> LastMsgProperty
    {
        get
        {
            return _privateLastMsgProperty;
        }
    }

    public string LastMsg
    {
        get
        {
            return LastMsgProperty.GetValue();
        }
        set
        {
            LastMsgProperty.SetValue(value);
        }
    }

    public Property<string> LastSystemMsgProperty
    {
        get
        {
            return _privateLastSystemMsgProperty;
        }
    }

    public string LastSystemMsg
    {
        get
        {
            return LastSystemMsgProperty.GetValue();
        }
        set
        {
            LastSystemMsgProperty.SetValue(value);
        }
    }

    public Property<int> MsgTypeProperty
    {
        get
        {
            return _privateMsgTypeProperty;
        }
    }
    public int MsgType
    {
        get
        {
            return MsgTypeProperty.GetValue();
        }
        set
        {
            MsgTypeProperty.SetValue(value);
        }
    }

    public Property<string> TipsTitleProperty
    {
        get
        {
            return _privateTipsTitleProperty;
        }
    }
    public string TipsTitle
    {
        get
        {
            return TipsTitleProperty.GetValue();
        }
        set
        {
            TipsTitleProperty.SetValue(value);
        }
    }

    public Property<bool> ShowSlgHelpProperty
    {
        get
        {
            return _privateShowSlgHelpProperty;
        }
    }
    public bool ShowSlgHelp
    {
        get
        {
            return ShowSlgHelpProperty.GetValue();
        }
        set
        {
            ShowSlgHelpProperty.SetValue(value);
        }
    }

    public Property<int> HelpIndexProperty
    {
        get
        {
            return _privateHelpIndexProperty;
        }
    }
    public int HelpIndex
    {
        get
        {
            return HelpIndexProperty.GetValue();
        }
        set
        {
            HelpIndexProperty.SetValue(value);
        }
    }

    public static Property<int> SelectIndexProperty
    {
        get
        {
            return _privateSelectIndexProperty;
        }
    }
    public static int SelectIndex
    {
        get
        {
            return SelectIndexProperty.GetValue();
        }
        set
        {
            SelectIndexProperty.SetValue(value);
        }
    }

    public Property<float> WinPercentProperty
    {
        get
        {
            return _privateWinPercentProperty;
        }
    }
    public float WinPercent
    {
        get
        {
            return WinPercentProperty.GetValue();
        }
        set
        {
            WinPercentProperty.SetValue(value);
        }
    }

    public Collection<CorpsMemberBar> SlgMemberList
    {
        get
        {
            return _privateSlgMemberList;
        }
    }

    public static Collection<AllianceMember> AllianceList
    {
        get
        {
            return _privateAllianceList;
        }
    }
    public static Collection<InvitationBox> InvitationList
    {
        get
        {
            return _privateInvitationList;
        }
    }

    public Property<bool> ShowTagProperty
    {
        get
        {
            return _privateShowTagProperty;
        }
    }
    public bool ShowTag
    {
        get
        {
            return ShowTagProperty.GetValue();
        }
        set
        {
            ShowTagProperty.SetValue(value);
        }
    }

    public static Collection<CorpsTagsBox> CorpsTagList
    {
        get
        {
            return _privateCorpsTagList;
        }
    }
    #endregion

    #region 自定义属性
    /// <summary>
    /// Sends a bare member list request made of the SLG tag and a command byte with no body.
    /// OpenReport is the only caller here and limits it with the REFRESH_CD cooldown.
    /// </summary>
    private void requestMemberData()
    {
        Debug.Log("------requestMemberData------");
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_COMMAND_MEMBER_LIST);
        GameTcpClient.Send(buffer);
    }
    /// <summary>
    /// Rebuilds SlgMemberList from a short count followed by that many member records. The list is
    /// cleared first, so a count of 0 leaves it empty and a negative count runs no iterations. Each
    /// record is read by CorpsMemberData.bytesReadMemberData, which has to consume exactly one
    /// record to keep the next one aligned.
    /// </summary>
    private void refreshCorpsMembersData(ByteBuffer data)
    {
        SlgMemberList.Clear();
        short memberCount = data.readShort();
        for (short i = 0; i < memberCount; i++)
        {
            CorpsMemberData member = CorpsMemberData.bytesReadMemberData(data);
            SlgMemberList.Add(new CorpsMemberBar(member));
        }
    }

    /// <summary>
    /// Requests the alliance data that the SLG_GET_LEAGUE_LIST branch reads. OpenLeague calls it on
    /// every switch to tab 2, with no cooldown.
    /// </summary>
    public void refreshAlliance()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_COMMAND_LEAGUE_LIST);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Returns without a prompt when nothing is selected. Otherwise it replaces #target# in the
    /// localized text with the selected unit's master corps name and hands realSendLeague to
    /// popDialog as the callback.
    /// </summary>
    public void SendLeague()
    {
        if (Slg_View.selectMapUnit == null)
        {
            return;
        }
        string msg = Localization.Get("slg_alliance_send");
        msg = msg.Replace("#target#", Slg_View.selectMapUnit.unit.masterCorpsName);
        UIManager.popDialog(msg, null, realSendLeague);
    }

    /// <summary>
    /// Reads Slg_View.selectMapUnit at the moment the callback runs, not when the dialog opened,
    /// and sends that unit's corpsID after the command byte.
    /// </summary>
    private void realSendLeague()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_CREATE_OR_UPDATE_ALLIANCE);
        buffer.writeUTF(Slg_View.selectMapUnit.unit.corpsID);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Packet layout: SLG tag, attack command, the selected unit's corpsID, then a trailing byte 1.
    /// With no selection nothing is sent.
    /// </summary>
    public void SendATK()
    {
        if (Slg_View.selectMapUnit == null)
        {
            return;
        }
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_BUFLD_ATTACK);
        buffer.writeUTF(Slg_View.selectMapUnit.unit.corpsID);
        buffer.writeByte(1);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Linear search by corpsID that removes only the first matching invitation and stops. With no
    /// match the list is left as it was. Reading Count once before the loop is enough because the
    /// loop returns right after a removal.
    /// </summary>
    public static void removeBox(string boxCorpsID)
    {
        Debug.Log("--->>>boxCorpsID=" + boxCorpsID);
        int index = 0;
        int count = InvitationList.Count;
        for (; index < count; index++)
        {
            InvitationBox box = InvitationList.GetItem(index);
            if (box.corpsID.Equals(boxCorpsID))
            {
                InvitationList.Remove(index);
                return;
            }
        }
    }
    /// <summary>
    /// Chooses the packet by the box's IsMaster flag. A master box sends SLG_MASTER_CANCEL with the
    /// corpsID. Any other box sends SLG_JOIN_ALLIANCE with the corpsID followed by a false flag. It
    /// only sends, and InvitationList is not touched here.
    /// </summary>
    public static void sendRemoveMSG(InvitationBox box)
    {
        if (box.IsMaster)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort((short)NetTag.SLG);
            buffer.writeByte(Guild.SLG_MASTER_CANCEL);
            buffer.writeUTF(box.corpsID);
            GameTcpClient.Send(buffer);
        }
        else
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort((short)NetTag.SLG);
            buffer.writeByte(Guild.SLG_JOIN_ALLIANCE);
            buffer.writeUTF(box.corpsID);
            buffer.writeBool(false);
            GameTcpClient.Send(buffer);
        }
    }

    /// <summary>
    /// Tag list request sent by OpenOrder; the packet is the SLG tag and a command byte.
    /// </summary>
    private void requestTagsData()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_MEMBER_ICON_LIST);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Removes the box from both the bound CorpsTagList and the Slg_View.corpsTags dictionary keyed
    /// by its corpsID, so the two stay in step.
    /// </summary>
    public static void removeTagBox(CorpsTagsBox box)
    {
        Slg_Model.CorpsTagList.Remove(box);
        Slg_View.corpsTags.Remove(box.corpsID);
    }
    #endregion

    /// <summary>
    /// Values for StarStatus. showAttackBox picks READY when the enemy is not our current target,
    /// BUILDING while the string to it is still being built, and ATTACK once it is finished.
    /// </summary>
    public const int STATUS_READY = 1;
    public const int STATUS_BUILDING = 2;
    public const int STATUS_ATTACK = 3;
    /// <summary>
    /// Copies the player's corps merit into CCoin and subscribes energyChange and OnReciveData to
    /// the player and client events, so from this point every received packet passes through this
    /// model.
    /// </summary>
    public Slg_Model(Slg_View view) : base()
    {
        this.view = view;
        CCoin = Player.player.CorpsMerit;
        Player.player.slgEnergyChange += energyChange;
        GameTcpClient.onReciveData += OnReciveData;
    }

    /// <summary>
    /// Reloads CCoin before base.show so the panel opens with the current merit rather than the
    /// value from construction.
    /// </summary>
    public override void show()
    {
        CCoin = Player.player.CorpsMerit;
        base.show();
    }

    #region move
    /// <summary>
    /// Switches to tab 1 and requests member data at most once per REFRESH_CD. For example, with
    /// lastRequestTime 100 and REFRESH_CD 60, opening at 150 gives 50, which is not over 60, so
    /// nothing is sent. Opening at 161 gives 61 and sends again. Re-selecting tab 1 returns before
    /// the check.
    /// </summary>
    public void OpenReport()
    {
        if (SelectIndex == 1) return;
        SelectIndex = 1;
        Debug.Log("OpenReport check CD?=" + (Time.time - lastRequestTime) + "/" + REFRESH_CD);
        if (lastRequestTime == 0 || (Time.time - lastRequestTime) > REFRESH_CD)
        {
            lastRequestTime = Time.time;
            requestMemberData();
        }
    }

    /// <summary>
    /// Unlike OpenReport, every switch to tab 2 sends an alliance request.
    /// </summary>
    public void OpenLeague()
    {
        if (SelectIndex == 2) return;
        SelectIndex = 2;
        refreshAlliance();
    }

    /// <summary>
    /// Only changes the tab; no data is requested for tab 3.
    /// </summary>
    public void OpenRank()
    {
        if (SelectIndex == 3) return;
        SelectIndex = 3;
    }

    /// <summary>
    /// Switching to tab 4 requests the tag data each time.
    /// </summary>
    public void OpenOrder()
    {
        if (SelectIndex == 4) return;
        SelectIndex = 4;
        requestTagsData();
    }

    /// <summary>
    /// Selects tab 5 only; the paged help text is driven by HelpIndex and ShowSlgHelp instead.
    /// </summary>
    public void ShowHelp()
    {
        if (SelectIndex == 5) return;
        SelectIndex = 5;
    }
    #endregion

    #region 邦助界面操作
    public void CloseHelp()
    {
        ShowSlgHelp = false;
    }
    /// <summary>
    /// Clamping keeps HelpIndex in 0..5: at 5 NextTips stays at 5, and at 0 PrevTips stays at 0.
    /// </summary>
    public void NextTips()
    {
        HelpIndex = Mathf.Clamp(HelpIndex + 1, 0, 5);
    }

    public void PrevTips()
    {
        HelpIndex = Mathf.Clamp(HelpIndex - 1, 0, 5);
    }
    #endregion

    #region 战区聊天界面操作

    /// <summary>
    /// Kept as a separate entry point that only forwards to ChatListReq.
    /// </summary>
    public void requestMsgList()
    {
        ChatListReq();
    }

    /// <summary>
    /// MsgType is set before ShowChat so the panel already shows the chat list when it opens and
    /// touch is turned off.
    /// </summary>
    public void OpenChat()
    {
        MsgType = 0;
        this.ShowChat = true;
    }

    /// <summary>
    /// Toggles the panel, and resets MsgType to 0 on both opening and closing.
    /// </summary>
    public void ChatSwitcher()
    {
        this.MsgType = 0;
        ShowChat = !ShowChat;
    }

    /// <summary>
    /// Acts as a toggle. If the panel is open for either message type it is closed and nothing else
    /// changes. Only a closed panel opens with MsgType 1.
    /// </summary>
    public void OpenSystemMsg()
    {
        if (ShowChat)
        {
            ShowChat = false;
            return;
        }
        MsgType = 1;
        ShowChat = true;
    }

    public void closeChat()
    {
        ShowChat = false;
    }

    /// <summary>
    /// The command here is the literal byte 11 written with writeByte_, unlike the named Guild
    /// constants used elsewhere.
    /// </summary>
    public void ChatListReq()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte_((byte)11);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Null or empty LastMsg sends nothing and keeps the input. ChanelIndex picks the route: 0 is
    /// CHAT with literal byte 3, 1 is ZONE SEND_MSG_TO_ALL, 2 is CHAT corps and 3 is CHAT language.
    /// For any other index nothing is sent, but LastMsg is still cleared.
    /// </summary>
    public void ChatSend()
    {
        if (!string.IsNullOrEmpty(LastMsg))
        {
            if (ChanelIndex == 0)
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.writeShort((short)NetTag.CHAT);
                buffer.writeByte_((byte)3);
                buffer.writeUTF(LastMsg);
                GameTcpClient.Send(buffer);
            }
            else if (ChanelIndex == 1)
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.writeShort((short)NetTag.ZONE);
                buffer.writeByte(Zone.SEND_MSG_TO_ALL);
                buffer.writeUTF(LastMsg);
                GameTcpClient.Send(buffer);
            }
            else if (ChanelIndex == 2)
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.writeShort((short)NetTag.CHAT);
                buffer.writeByte(Chat.SEND_MSG_TO_CORPS_CHAT);
                buffer.writeUTF(LastMsg);
                GameTcpClient.Send(buffer);
            }
            else if (ChanelIndex == 3)
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.writeShort((short)NetTag.CHAT);
                buffer.writeByte(Chat.SEND_MSG_TO_LANGUAGE_CHAT);
                buffer.writeUTF(LastMsg);
                GameTcpClient.Send(buffer);
            }
            // Clearing LastMsg empties the bound input once it has been handled.
            LastMsg = string.Empty;
        }
    }
    #endregion


    #region 界面刷新

    //选中Slg上的星球公会
    public void refreshStarBox(MapUnit mu)
    {
        // Three outcomes. The player's own corps hides the attack box and opens the under-attack
        // list. If both units have a master corps ID and the IDs match, the result is the same.
        // Otherwise the attack box is shown. For example, when the player's base has an empty
        // masterCorpsID, every other corps gets the attack box.
        if (mu.corpsID.Equals(SlgMapBehaviour.MyCorpsBase.unit.corpsID))
        {
            ShowAttackBox = false;
            checkShowUnderAttackBox();
        }
        else if (!string.IsNullOrEmpty(SlgMapBehaviour.MyCorpsBase.unit.masterCorpsID) && !string.IsNullOrEmpty(mu.masterCorpsID))
        {
            if (mu.masterCorpsID.Equals(SlgMapBehaviour.MyCorpsBase.unit.masterCorpsID))
            {
                ShowAttackBox = false;
                checkShowUnderAttackBox();
            }
            else
            {
                ShowUnderAttackBox = false;
                showAttackBox(mu);
            }
        }
        else
        {
            ShowUnderAttackBox = false;
            showAttackBox(mu);
        }
    }

    public void refreshStringStatus()
    {
        // Does nothing without a build event. Each call updates the remaining-time text, and once
        // the event reports it is over, turns the string into an attack line.
        if (MapUnitBehaviour.myStarStringBuildEvent != null)
        {
            ConnectingTime = Player.getRemainTime((int)MapUnitBehaviour.myStarStringBuildEvent.RemainTime);

            if (MapUnitBehaviour.myStarStringBuildEvent.isOver())
            {
                // Completion order: clear the build string, stop the view's periodic box refresh,
                // re-evaluate the open box (which now takes the non-building branch), then add the
                // player's attack line to the map.
                MapUnitBehaviour.clearMyString();
                view.stopRefreshAttackBox();

                if (ShowAttackBox)
                {
                    refreshStarBox(Slg_View.selectMapUnit.unit);
                }
                StarStringBehaviour addMyAttackLine = SlgMapBehaviour.MyCorpsBase.showMyAttackLine();
                view.mapBehaviour.stringsRoot.AddString(addMyAttackLine);
            }
            else
            {
                // Progress is written only while the attack box is visible; the time text above is
                // written on every call.
                if (ShowAttackBox)
                {
                    ConnectingPercent = MapUnitBehaviour.myStarStringBuildEvent.getPercent();
                }
            }
        }
    }

    /// <summary>
    /// Asks for the attackers of the selected unit. The update handler discards the reply unless it
    /// names the unit that is selected when it arrives.
    /// </summary>
    private void sendUnderAttackListReq()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_UNDERATTACK_CORPS_LIST);
        buffer.writeUTF(Slg_View.selectMapUnit.unit.corpsID);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// The box is shown at once, before the reply arrives, so it shows the previous UnderAttackList
    /// contents until the SLG_UNDERATTACK_CORPS_LIST_UPDATE packet replaces them.
    /// </summary>
    public void checkShowUnderAttackBox()
    {
        ShowUnderAttackBox = true;
        sendUnderAttackListReq();
    }

    /// <summary>
    /// Fills the icon and a hex colour from the enemy's numeric colour, then picks StarStatus. The
    /// same target with a build event that is not over gives BUILDING and starts the view's
    /// periodic refresh without requesting percentages. The same target with no running build gives
    /// ATTACK. A different target or no target gives READY. Both of those stop the refresh and
    /// request attack percentages for the enemy.
    /// </summary>
    private void showAttackBox(MapUnit enemy)
    {
        ShowAttackBox = true;
        CorpsIcon = enemy.corpsIcon;
        ColorType = NGUIMath.DecimalToHex32(enemy.corpsColor);

        if (MapUnitBehaviour.myTargetCorp != null)
        {
            if (MapUnitBehaviour.myTargetCorp.unit.corpsID.Equals(enemy.corpsID))
            {
                if (MapUnitBehaviour.myStarStringBuildEvent != null && !MapUnitBehaviour.myStarStringBuildEvent.isOver())
                {
                    StarStatus = STATUS_BUILDING;
                    view.startRefreshAttackBox();
                }
                else
                {
                    StarStatus = STATUS_ATTACK;
                    view.stopRefreshAttackBox();
                    requestAttackPercent(enemy.corpsID);
                }
            }
            else
            {
                StarStatus = STATUS_READY;
                view.stopRefreshAttackBox();
                requestAttackPercent(enemy.corpsID);
            }
        }
        else
        {
            StarStatus = STATUS_READY;
            view.stopRefreshAttackBox();
            requestAttackPercent(enemy.corpsID);
        }
    }
    #endregion

    #region 选取界面-操作
    /// <summary>
    /// Decides whether to confirm before connecting. A running build prompts with the key
    /// SLG_VIEW_CONNECT_POP2. An existing attack line prompts with localized text where #corps#
    /// becomes the selected corps name. Otherwise it connects at once. In both prompts DoConnect is
    /// the popDialog callback.
    /// </summary>
    public void ConnectString()
    {
        //检查有没有进攻的进度
        if (MapUnitBehaviour.myStarStringBuildEvent != null)
        {
            UIManager.popDialog("SLG_VIEW_CONNECT_POP2", null, DoConnect);
        }
        else if (MapUnitBehaviour.MyAttackLine != null)
        {
            string warning = Localization.Get("SLG_VIEW_CONNECT_POP1");
            warning = warning.Replace("#corps#", Slg_View.selectMapUnit.unit.corpsName);
            UIManager.popDialog(warning, null, DoConnect);
        }
        else
        {
            DoConnect();
        }
    }

    /// <summary>
    /// Packet layout: SLG tag, SLG_GET_ATTACK_STATUS and the corps ID. showAttackBox sends it
    /// whenever the box is not in the BUILDING state.
    /// </summary>
    public void requestAttackPercent(string corpsUid)
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_GET_ATTACK_STATUS);
        buffer.writeUTF(corpsUid);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Sends the construct request for the selected unit's corpsID; without a selection it logs an
    /// error and sends nothing.
    /// </summary>
    public void DoConnect()
    {
        if (Slg_View.selectMapUnit != null)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort((short)NetTag.SLG);
            buffer.writeByte(Guild.SLG_CONSTRUCT_STAR_STRING);
            buffer.writeUTF(Slg_View.selectMapUnit.unit.corpsID);
            GameTcpClient.Send(buffer);
        }
        else
        {
            Debug.LogError("Slg_View.selectMapUnit is null");
        }
    }

    /// <summary>
    /// Local state is reset before the destroy request goes out. With myTargetCorp null,
    /// refreshStarBox routes a hostile selection through showAttackBox to STATUS_READY, so an open
    /// box flips back to READY at once. The destroy packet carries no corps ID.
    /// </summary>
    public void CancelConnect()
    {
        SoundKit.playSound("button_back");
        MapUnitBehaviour.myTargetCorp = null;
        MapUnitBehaviour.clearMyString();
        if (ShowAttackBox) refreshStarBox(Slg_View.selectMapUnit.unit);
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort((short)NetTag.SLG);
        buffer.writeByte(Guild.SLG_DESTROY_STAR_STRING);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Only switches the view state to the planet view; no packet is sent here.
    /// </summary>
    public void Attack()
    {
        Slg_View.ViewState = Slg_View.ViewType.PLANET_VIEW;
    }
    #endregion

    #region 战斗界面事件

    /// <summary>
    /// Does nothing unless CanAttackTarget is set. The checks then run in order: selected member,
    /// usable fleet, lock state, canAttack. Each failure shows its own warning and stops. Only when
    /// all pass is the battle requested with the member's user name and both UI managers are
    /// switched.
    /// </summary>
    public void battle()
    {
        if (CanAttackTarget)
        {
            if (SlgMapBehaviour.SelectCorpsMember == null)
            {
                UIManager.popWarning("no target");
                return;
            }

            Fleet fleet = Player.player.getBattleFleet();
            // The fleet counts as unusable when it has no formation array, an empty one, or zero
            // ships across its fleets.
            if (fleet.formations == null || fleet.formations.Length == 0 || fleet.getFleetsShipCount() == 0)
            {
                UIManager.popWarning("BattleMode_noFleet");
                return;
            }

            if (SlgMapBehaviour.SelectCorpsMember.corpsData.isLock)
            {
                UIManager.popWarning("slg_target_is_lock");
                return;
            }

            if (SlgMapBehaviour.SelectCorpsMember.canAttack())
            {
                BattleScene.slgRequest(SlgMapBehaviour.SelectCorpsMember.corpsData.userName);
                DUIManager.switchTo(DUIManager.UiTag.None);
                UIManager.switchTo(UiTag.Battle);
            }
            else
            {
                UIManager.popWarning("target_is_destroy");
                return;
            }
        }
    }
    #endregion

    #region RECIVER
    /// <summary>
    /// Called for every packet the client receives. Ids handled by no branch fall through
    /// untouched. Inside each branch the fields must be read in exactly the order the sender wrote
    /// them, since each read moves the buffer on.
    /// </summary>
    public void OnReciveData(short id, ByteBuffer data)
    {
        //能量刷新
        if (id == (short)NetTag.SLG_ENERGY_REFRESH)
        {
            // The energy value is a single byte; through the player it also moves the energy bar. The
            // rest of the payload is timer data for the recovery event.
            Player.player.SlgEnergy = data.readByte ();
            // The event is kept between refreshes. Later packets overwrite its timer through
            // bytesRead instead of creating a new one, so the recovery coroutine keeps the same
            // reference.
            if (energyRefreshEvent != null)
            {
                energyRefreshEvent.bytesRead(data);
            }
            else
            {
                energyRefreshEvent = new SlgEnergyEvent();
                energyRefreshEvent.bytesRead(data);
            }
        }
        else if (id == (short)NetTag.GET_CHAT_MSG_LIST_SC)
        {//聊天消息列表{话数，用户名，内容，频道，时间，颜色，国旗}
            // The message count is one byte. With a count of 0 the branch does nothing, and
            // ChatList keeps its old contents.
            int msg_count = data.readByte();

            if (msg_count > 0)
            {
                ChatList.Clear();
                List<SlgChatMsg> list = new List<SlgChatMsg>();
                for (int i = 0; i < msg_count; i++)
                {
                    // Record field order: user, content, icon byte, seconds-ago int, role name,
                    // colour int, corps name.
                    string user = data.readUTF(false);
                    string content = data.readUTF(false);
                    byte corpsIconIndex = data.readByte_();
                    int secondsAgo = data.readInt();
                    string roleName = data.readUTF(false);
                    int color = data.readInt();
                    string corpsName = data.readUTF(false);

                    SlgChatMsg msg = new SlgChatMsg(user, roleName, corpsName, corpsIconIndex, color, secondsAgo, content);
                    list.Add(msg);
                }
                // The batch is sorted in a plain List before ChatList is filled, so bindings see
                // items only in their final order; the order comes from SlgChatMsg's default
                // comparison.
                list.Sort();
                foreach (SlgChatMsg msg in list)
                {
                    ChatList.Add(msg);
                }
            }
        }
        else if (id == (short)NetTag.GET_CHAT_MSG_SC)
        {//聊天消息{用户名，内容，频道，时间，颜色，国旗}
            // A single pushed message is appended to the end of ChatList with no re-sort, unlike
            // the full list above.
            SoundKit.playSound("newMsg");
            string user = data.readUTF(false);
            string content = data.readUTF(false);
            byte corpsIconIndex = data.readByte_();
            int secondsAgo = data.readInt();
            string roleName = data.readUTF(false);
            int color = data.readInt();
            string corpsName = data.readUTF(false);

            SlgChatMsg msg = new SlgChatMsg(user, roleName, corpsName, corpsIconIndex, color, secondsAgo, content);
            ChatList.Add(msg);
            SoundKit.playSound("newMsg");
        }
        else if (id == (short)NetTag.GET_SYSTEM_MSG_LIST_SC)
        {//系统消息列表{时间，摘要}
            // Unlike the chat list, the system list is cleared even when the packet holds no
            // messages. Each record is an int time followed by the text.
            SystemMsgList.Clear();
            List<SlgSystemMsg> tempMsgList = new List<SlgSystemMsg>();
            int count = data.readByte();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int time = data.readInt();
                    string msg = data.readUTF(false);
                    SlgSystemMsg sysMsg = new SlgSystemMsg(time, msg);
                    tempMsgList.Add(sysMsg);
                }
            }
            tempMsgList.Sort();
            foreach (SlgSystemMsg msg in tempMsgList)
            {
                SystemMsgList.Add(msg);
            }
            // LastSystemMsg takes the last item after sorting; with a count of 3 that is
            // GetItem(2). A count of 0 leaves the previous LastSystemMsg in place.
            if (count > 0)
            {
                LastSystemMsg = SystemMsgList.GetItem(count - 1).Msg;
            }
        }
        else if (id == (short)NetTag.GET_SYSTEM_MSG_SC)
        {
            SoundKit.playSound("newMsg");
            int time = data.readInt();
            string msg = data.readUTF(false);
            SlgSystemMsg sysMsg = new SlgSystemMsg(time, msg);
            // A pushed system message becomes LastSystemMsg immediately and is appended without
            // sorting.
            LastSystemMsg = msg;
            SystemMsgList.Add(sysMsg);
            SoundKit.playSound("newMsg");
        }
        else if (id == (short)NetTag.SLG_SET_TARGET)
        {
            // A leading bool splits success from failure. On failure the rest of the payload is a
            // warning text. On success the old string and attack line are cleared before the new
            // target ID is resolved to its map behaviour.
            if (data.readBool())
            {
                MapUnitBehaviour.clearMyString();
                MapUnitBehaviour.clearMyAttackLine();
                string testTargetID = data.readUTF(false);
                MapUnitBehaviour.myTargetCorp = view.mapBehaviour.getMapUnitBehaviour(testTargetID);
                if (MapUnitBehaviour.myTargetCorp != null)
                {
                    if (MapUnitBehaviour.myStarStringBuildEvent != null)
                    {
                        // The previous build event is removed from TimeEventManager before it is
                        // replaced, so the old timer does not stay registered next to the new one.
                        TimeEventManager.removeTimeEvent(MapUnitBehaviour.myStarStringBuildEvent);
                    }
                    MapUnitBehaviour.myStarStringBuildEvent = new SlgStarStringBuildEvent();
                    MapUnitBehaviour.myStarStringBuildEvent.bytesRead(data);
                    StarStringBehaviour star_string = SlgMapBehaviour.MyCorpsBase.showMyStringLine();
                    view.mapBehaviour.stringsRoot.AddString(star_string);

                    // When the new target is the selected unit, progress and time are filled and
                    // the box is forced open, which also refreshes ShowTag and ShowLeague through
                    // the setter.
                    if (Slg_View.selectMapUnit != null && Slg_View.selectMapUnit.unit.corpsID.Equals(testTargetID))
                    {
                        ConnectingPercent = MapUnitBehaviour.myStarStringBuildEvent.getPercent();
                        ConnectingTime = Player.getRemainTime((int)MapUnitBehaviour.myStarStringBuildEvent.RemainTime);
                        ShowAttackBox = true;
                    }
                    // Re-evaluating the open box sends it through showAttackBox, which picks
                    // BUILDING for this still-running event and starts the view's refresh.
                    if (ShowAttackBox) refreshStarBox(Slg_View.selectMapUnit.unit);
                }
                else
                {
                    // If the target ID matches no map unit, the timer data after it is left unread
                    // and no build event is created.
                    Debug.LogError("targetCorpsID ERRO:" + testTargetID);
                }
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == (short)NetTag.SLG_CLEAR_CORPS_DATA)
        {
            // Replaces the named unit's corps data with a short count of CorpsData records. If the
            // planet view currently shows that corps, its display is refreshed from the new data.
            string testCorpsID = data.readUTF(false);
            MapUnit testMapUnit = Slg_View.instance.mapBehaviour.getMapUnit(testCorpsID);
            testMapUnit.clearCorpsData();
            short membercount = data.readShort();
            for (short i = 0; i < membercount; i++)
            {
                CorpsData member = CorpsData.bytesReadCorpsData(data);
                testMapUnit.addCorpsData(member);
            }
            if (Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW && Slg_View.selectMapUnit.unit.corpsID.Equals(testCorpsID))
            {
                Slg_View.selectMapUnit.refreshCorpsData();
            }
        }
        else if (id == (short)NetTag.SLG_UNDERATTACK_CORPS_LIST_UPDATE)
        {
            // The packet carries the target's ID, a byte entry count, then for each entry an
            // attacker corps ID and two bytes.
            string corpsID = data.readUTF(false);
            // The corps ID is read before the check. When no unit is selected or it does not match,
            // the rest of the payload is left unread and the list keeps its previous contents.
            if (Slg_View.selectMapUnit != null && Slg_View.selectMapUnit.unit.corpsID.Equals(corpsID))
            {
                UnderAttackList.Clear();
                byte icount = data.readByte_();
                for (int i = 0; i < icount; i++)
                {
                    UnderAttackListButton button = new UnderAttackListButton();
                    button.corpsID = data.readUTF(false);
                    // count and max are read for every entry, so an unknown corps leaves the next
                    // entry in step.
                    button.count = data.readByte();
                    button.max = data.readByte();
                    MapUnit mu = Slg_View.instance.mapBehaviour.getMapUnit(button.corpsID);
                    if (mu != null)
                    {
                        button.CorpsName = mu.masterCorpsName;
                        button.CorpsIcon = mu.corpsIcon;
                        button.ColorType = NGUIMath.DecimalToHex32(mu.corpsColor);
                        button.Count = button.count + "/" + button.max;
                        // For count 3 and max 5, Count becomes "3/5" and CountPercent 0.6. A max
                        // of 0 divides floats by zero, which gives Infinity or NaN rather than an
                        // exception.
                        button.CountPercent = (float)button.count / (float)button.max;
                        UnderAttackList.Add(button);
                    }
                    else
                    {
                        // An attacker ID with no map unit raises a warning and is left out of the
                        // list; reading continues with the next entry.
                        UIManager.popWarning("CorpsID Erro:" + button.corpsID);
                    }
                }
            }
        }
        else if (id == (short)NetTag.SLG_ATK_PERCENT)
        {
            // The first three floats are scaled to percent, so 0.25 becomes 25. ColonizeKill and
            // PlanetConquer are stored as received, and WinPercent comes from an int.
            AtkPercent = data.readFloat() * 100;
            DefPercent = data.readFloat() * 100;
            EngPercent = data.readFloat() * 100;
            ColonizeKill = data.readFloat();
            PlanetConquer = data.readFloat();
            WinPercent = data.readInt();
        }
        else if (id == (short)NetTag.SLG_ON_LOCKED)
        {
            // The payload is read only while the SLG UI is current and the planet view is showing.
            // Otherwise the whole packet is ignored. The lock state is applied only to a behaviour
            // that is active and matches the selected corps.
            if (UIManager.current.currentTag == UiTag.SLG && Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW)
            {
                string corpsID = data.readUTF(false);
                string userName = data.readUTF(false);
                bool isLock = data.readBool();
                if (Slg_View.selectMapUnit != null && Slg_View.selectMapUnit.unit.corpsID.Equals(corpsID))
                {
                    MapUnitBehaviour mub = Slg_View.instance.mapBehaviour.getMapUnitBehaviour(corpsID);
                    if (mub != null && mub.gameObject.activeSelf)
                    {
                        mub.refreshMemberLockState(userName, isLock);
                    }
                }
            }
        }
        else if (id == (short)NetTag.SLG_MEMBER_HP_UPDATE)
        {
            // Read only in the planet view. Hit points go to the member in the selected corps's
            // behaviour; unlike the lock branch, there is no activeSelf check.
            if (Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW)
            {
                string corpsID = data.readUTF(false);
                string userName = data.readUTF(false);
                int hp = data.readInt();
                int mhp = data.readInt();
                if (Slg_View.selectMapUnit != null && Slg_View.selectMapUnit.unit.corpsID.Equals(corpsID))
                {
                    MapUnitBehaviour mub = Slg_View.instance.mapBehaviour.getMapUnitBehaviour(corpsID);
                    if (mub != null)
                    {
                        mub.refreshMemberHP(userName, hp, mhp);
                    }
                }
            }
        }
        else if (id == (short)NetTag.SLG_CORPS_HP_UPDATE)
        {
            // On success, a corps ID is followed by hp and max hp, and these are applied only when
            // it matches the selection. The text is always updated, for example 450 and 900 give
            // "450/900". The percent, here 0.5, is set only while the attack box is shown. On
            // failure a warning is shown and the box is hidden.
            if (data.readBool())
            {
                string corpsID = data.readUTF(false);
                if (Slg_View.selectMapUnit != null && corpsID.Equals(Slg_View.selectMapUnit.unit.corpsID))
                {
                    int hp = data.readInt();
                    int mhp = data.readInt();
                    CorpsHP = hp + "/" + mhp;
                    if (ShowAttackBox)
                    {
                        CorpsHpPercent = (float)hp / mhp;
                    }
                }
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
                ShowAttackBox = false;
            }
        }
        else if (id == (short)NetTag.SLG_UPDATE_CORPS_MEMBERS_DATA)
        {//Slg战区公会数据
            // All parsing of this packet happens in refreshCorpsMembersData, which replaces
            // SlgMemberList.
            refreshCorpsMembersData(data);
        }
        else if (id == (short)NetTag.SLG_GET_LEAGUE_LIST)
        {//更新联盟列表
            // Layout: an int win percent, a byte alliance count with that many member records,
            // then a byte invitation count with that many invitation records. Both lists are
            // cleared before they are refilled.
            WinPercent = data.readInt();
            AllianceList.Clear();
            byte aCount = data.readByte_();
            MemberCount = aCount + "/" + MAX_ALLIACE_COUNT;
            for (byte i = 0; i < aCount; i++)
            {
                AllianceMember member = AllianceMember.BytesReadMember(data);
                AllianceList.Add(member);
            }

            InvitationList.Clear();
            byte iCount = data.readByte_();
            for (int i = 0; i < iCount; i++)
            {
                InvitationBox box = InvitationBox.bytesReadInvitationBox(data);
                Slg_Model.InvitationList.Add(box);
            }
        }
        else if (id == (short)NetTag.SLG_ADD_MEMBER_TO_LEAGUE)
        {
            // Only a failure carries data that is read here, a warning text; success gives no
            // feedback in this branch.
            if (!data.readBool())
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == (short)NetTag.SLG_DEL_MEMBER_ON_LEAGUE)
        {
            // As with adding, only a failure is reported, by the warning text that follows the
            // flag.
            if (!data.readBool())
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == (short)NetTag.SLG_REFRESH_ICON)
        {
            // Rebuilds the member-to-tag dictionary from scratch, then redraws all tags.
            // Dictionary.Add throws if a member ID appears twice in one packet.
            Slg_View.corpsTags.Clear();
            byte itemCount = data.readByte_();
            for (byte i = 0; i < itemCount; i++)
            {
                string memberID = data.readUTF(false);
                byte tagID = data.readByte_();
                Slg_View.corpsTags.Add(memberID, tagID);
            }
            Slg_View.RefreshAllCorpsTags();
        }
        else if (id == (short)NetTag.SLG_UPDATE_ICON)
        {
            bool bl = data.readBool();
            if (!bl)
            {
                UIManager.popWarning(data.readUTF(false));
            }
            else
            {
                string memberID = data.readUTF(false);
                byte tagID = data.readByte_();
                // A single update either overwrites or adds the member's tag, so an existing key
                // does not make Add throw; all tags are then redrawn.
                if (Slg_View.corpsTags.ContainsKey(memberID))
                {
                    Slg_View.corpsTags[memberID] = tagID;
                }
                else
                {
                    Slg_View.corpsTags.Add(memberID, tagID);
                }
                Slg_View.RefreshAllCorpsTags();
            }
        }
        else if (id == (short)NetTag.SLG_REFRESH_ALL_ICONS)
        {
            // Rebuilds CorpsTagList completely from byte-counted records.
            Slg_Model.CorpsTagList.Clear();
            byte itemCount = data.readByte_();
            for (byte i = 0; i < itemCount; i++)
            {
                CorpsTagsBox item = CorpsTagsBox.bytesReadCorpsTagsBox(data);
                // TagIndex is 1-based by position, so the first box read gets 1 and the third gets
                // 3.
                item.TagIndex = i + 1;
                Slg_Model.CorpsTagList.Add(item);
            }
        }
        else if (id == (short)NetTag.SLG_ALL_ICON_REFRESH)
        {
            // Only a failure is reported; success carries nothing further read here.
            bool bl = data.readBool();
            if (!bl)
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
    }
    #endregion

    #region EVENTREADER
    /// <summary>
    /// Handler for Player.slgEnergyChange. refreshEnergyPercent then sets Energy again from
    /// Player.player.SlgEnergy, so that value wins if it differs from count.
    /// </summary>
    private void energyChange(int count)
    {
        Energy = count;
        refreshEnergyPercent();
    }
    #endregion

    #region energy
    /// <summary>
    /// Endless Unity coroutine that must be started from a MonoBehaviour and ends only when its
    /// host stops it. Once a second, and only while the SLG UI is current and a recovery event
    /// exists, it copies the event's progress into EnergyIncrPercent.
    /// </summary>
    public IEnumerator refreshEnergyRecover()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (TorleVan.UI.UIManager.current.currentTag == TorleVan.UI.UiTag.SLG)
            {
                if (energyRefreshEvent != null)
                {
                    EnergyIncrPercent = energyRefreshEvent.getPercent();
                }
            }
        }
    }

    /// <summary>
    /// Divides the player's energy by the cap, so 30 with a cap of 60 gives 0.5. A cap of 0 or
    /// below gives 0 instead of dividing by zero.
    /// </summary>
    public void refreshEnergyPercent()
    {
        Energy = Player.player.SlgEnergy;
        float cap = Player.player.getSlgEnergyCap();
        if (cap > 0)
            EnergyPercent = Player.player.SlgEnergy / cap;
        else
            EnergyPercent = 0;
    }
    #endregion
}
