/*
 * Presents one corps member as a bindable row and sends the corps requests made from it. The
 * constructor formats the last login, the title and the honor icon once. Each action method either
 * sends at once or opens a confirmation dialog whose callback builds a ByteBuffer message and
 * sends it through GameTcpClient. Every message written here starts with the message id, then the
 * request type byte, then the member's user id, followed by its own payload. A static reference to
 * the row whose title box is open keeps only one title box open across all rows.
 */
using System;
using TorleVan.Net;
using TorleVan.UI;
using EZData;

public class MemberButton : Context
{
    public CorpsMember member;

    public MemberButton(CorpsMember member)
    {
        this.member=member;
        MemberName = member.roleName;
        // A leftTime of zero or less shows the localized "just now" text; otherwise the
        // remaining-time text is followed by the localized "ago" word.
        if (member.leftTime <= 0)
            LoginTime = Localization.Get("MainScreen_justNow");
        else
            LoginTime = Player.getRemainTime(member.leftTime) + " " + Localization.Get("MainScreen_ago");

        if (member.title != null)
        {
            TitleName = Localization.Get(member.title.name);
            TitleIcon = member.title.icon;
        }
        else
        {
            // A member with no title gets an empty title name and a fixed level-0 corps icon.
            TitleName = string.Empty;
            TitleIcon = "Icon_corps_lv0";
        }
        ContributeCount = member.contribute;
        HornorIcon = Player.getHornorIcon(member.hornorLevel);
    }

    /// <summary>
    /// Shared by all rows: the row whose title box is open, or null.
    /// </summary>
    private static MemberButton lastSelectMember;

    private readonly Property<string> _privateLoginTimeProperty = new Property<string>();
    public Property<string> LoginTimeProperty { get { return _privateLoginTimeProperty; } }
    public string LoginTime
    {
        get { return LoginTimeProperty.GetValue(); }
        set { LoginTimeProperty.SetValue(value); }
    }

    private readonly Property<string> _privateTitleNameProperty = new Property<string>();
    public Property<string> TitleNameProperty { get { return _privateTitleNameProperty; } }
    public string TitleName
    {
        get { return TitleNameProperty.GetValue(); }
        set { TitleNameProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateInReviewProperty = new Property<bool>();
    public Property<bool> InReviewProperty { get { return _privateInReviewProperty; } }
    public bool InReview
    {
        get { return InReviewProperty.GetValue(); }
        set { InReviewProperty.SetValue(value); }
    }

    private readonly Property<int> _privateContributeCountProperty = new Property<int>();
    public Property<int> ContributeCountProperty { get { return _privateContributeCountProperty; } }
    public int ContributeCount
    {
        get { return ContributeCountProperty.GetValue(); }
        set { ContributeCountProperty.SetValue(value); }
    }

    private readonly Property<string> _privateHornorIconProperty = new Property<string>();
    public Property<string> HornorIconProperty { get { return _privateHornorIconProperty; } }
    public string HornorIcon
    {
        get { return HornorIconProperty.GetValue(); }
        set { HornorIconProperty.SetValue(value); }
    }

    private readonly Property<string> _privateTitleIconProperty = new Property<string>();
    public Property<string> TitleIconProperty { get { return _privateTitleIconProperty; } }
    public string TitleIcon
    {
        get { return TitleIconProperty.GetValue(); }
        set { TitleIconProperty.SetValue(value); }
    }

    private readonly Property<string> _privateMemberNameProperty = new Property<string>();
    public Property<string> MemberNameProperty { get { return _privateMemberNameProperty; } }
    public string MemberName
    {
        get { return MemberNameProperty.GetValue(); }
        set { MemberNameProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateCanPKProperty = new Property<bool>();
    public Property<bool> CanPKProperty { get { return _privateCanPKProperty; } }
    public bool CanPK
    {
        get { return CanPKProperty.GetValue(); }
        set { CanPKProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateCanKickProperty = new Property<bool>();
    public Property<bool> CanKickProperty { get { return _privateCanKickProperty; } }
    public bool CanKick
    {
        get { return CanKickProperty.GetValue(); }
        set { CanKickProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateCanTitleProperty = new Property<bool>();
    public Property<bool> CanTitleProperty { get { return _privateCanTitleProperty; } }
    public bool CanTitle
    {
        get { return CanTitleProperty.GetValue(); }
        set { CanTitleProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateCanMailProperty = new Property<bool>();
    public Property<bool> CanMailProperty { get { return _privateCanMailProperty; } }
    public bool CanMail
    {
        get { return CanMailProperty.GetValue(); }
        set { CanMailProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateShowTitleBoxProperty = new Property<bool>();
    public Property<bool> ShowTitleBoxProperty { get { return _privateShowTitleBoxProperty; } }
    public bool ShowTitleBox
    {
        get { return ShowTitleBoxProperty.GetValue(); }
        set { ShowTitleBoxProperty.SetValue(value); }
    }


    public void ReviewPass()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CTC_CORPS_REQUEST);
        buffer.writeByte_((byte)RequestType.AcceptJoin);
        buffer.writeUTF(member.userId);
        // The trailing bool is the answer to the join request; ReviewReject writes the same
        // message with false.
        buffer.writeBool(true);
        GameTcpClient.Send(buffer);
    }

    public void ReviewReject()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CTC_CORPS_REQUEST);
        buffer.writeByte_((byte)RequestType.AcceptJoin);
        buffer.writeUTF(member.userId);
        buffer.writeBool(false);
        GameTcpClient.Send(buffer);
    }

    public void CorpFight()
    {
        // Asks for confirmation first; the fight is only sent from the dialog's confirm callback.
        UIManager.popDialog("Corps_fight_warning", null, sendCorpsFight);
    }

    private void sendCorpsFight()
    {
        // The battle state is set before the request goes out. The 3D widget panels are then
        // closed and the NGUI side switches to the battle screen.
        BattleScene.sceneState = BattleScene.BattleState.BATTLE_REQ;
        ByteBuffer buffer=new ByteBuffer();
        buffer.writeShort(MessageID.CTC_TASK);
        buffer.writeByte_((byte)TorleVan.Task.Corps_fightWithMe);
        buffer.writeUTF(member.userId);
        GameTcpClient.Send(buffer);
        DynGalaxy_View.battleMode = DynGalaxy_View.BattleMode.corpsFight;
        DUIManager.switchTo(DUIManager.UiTag.None);
        UIManager.switchTo(UiTag.Battle);        
    }

    public void SendMail()
    {

    }

    public void KickOut()
    {
        // Kicking also waits for the dialog's confirmation.
        UIManager.popDialog("Corps_kick_sure", null, sendKick);
    }

    private void sendKick()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CTC_CORPS_REQUEST);
        buffer.writeByte_((byte)RequestType.DropMember);
        buffer.writeUTF(member.userId);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Toggles this row's box and then closes the one open before; when that was this row and its
    /// box is now closed, the shared reference is cleared.
    /// </summary>
    public void TitleEdit()
    {
        ShowTitleBox = !ShowTitleBox;

        // Example: with row A's box open, clicking row B opens B, closes A through CloseTitleBox
        // and then stores B. Clicking A again while its box is open closes A and leaves no stored
        // row.
        if (lastSelectMember != null && (lastSelectMember != this || !ShowTitleBox))
            lastSelectMember.CloseTitleBox();
        if (ShowTitleBox)
            lastSelectMember = this;
    }

    public void CloseTitleBox()
    {
        ShowTitleBox = false;
        lastSelectMember = null;
    }

    public void Disqualification()
    {
        sendDisqualification();
    }

    private void sendDisqualification()
    {
        // The leader's title is never removed, and a member without a title or with title sid 0
        // sends nothing.
        if (member.userId == Player.player.corps.LeaderUserName)
            return;
        if (member.title == null || member.title.sid == 0)
            return;

        // The box closes before sending; the shared open-row reference is left as it is.
        ShowTitleBox = false;

        ByteBuffer buffer=new ByteBuffer();
        buffer.writeShort(MessageID.CTC_CORPS_REQUEST);
        buffer.writeByte_((byte)RequestType.DutySet);
        buffer.writeUTF(member.userId);
        // Duty id 0 is written as the new title; Assistant writes 2 and ChangeLeader writes 1.
        buffer.writeShort(0);
        GameTcpClient.Send(buffer);
    }

    public void Assistant()
    {
        if (member.userId == Player.player.corps.LeaderUserName)
            return;
        // Skips the leader and members already holding title 2. Otherwise the position sample 2
        // gives both the maximum count and the dialog text.
        if (member.title == null || member.title.sid != 2)
        {
            CorpsPosition positonSample = (CorpsPosition)SampleFactory.corpsPositionSample.get(2);
            // When as many members already hold title 2 as the sample allows, a warning is shown
            // and no dialog opens.
            if (Corps_Model.getTitleCount(2) >= positonSample.maxCount)
            {
                UIManager.popWarning(Localization.Get("Corps_nomore"));
                return;
            }
            UIManager.popDialog(positonSample.info, null, sendAssistant);
        }
    }

    private void sendAssistant()
    {
        ShowTitleBox = false;
        ByteBuffer buffer=new ByteBuffer();
        buffer.writeShort(MessageID.CTC_CORPS_REQUEST);
        buffer.writeByte_((byte)RequestType.DutySet);
        buffer.writeUTF(member.userId);
        buffer.writeShort(2);
        GameTcpClient.Send(buffer);
    }

    public void ChangeLeader()
    {
        // Only members not already holding title 1 get the dialog, and its localized text has
        // "%A%" replaced by the member's role name.
        if (member.title == null || member.title.sid != 1)
        {
            string info = Localization.Get("Corps_ChangeLeader_sure").Replace("%A%", member.roleName);
            UIManager.popDialog(info, null, sendChangeLeader);
        }
    }

    private void sendChangeLeader()
    {
        ShowTitleBox = false;
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CTC_CORPS_REQUEST);
        buffer.writeByte_((byte)RequestType.DutySet);
        buffer.writeUTF(member.userId);
        buffer.writeShort(1);
        GameTcpClient.Send(buffer);
    }
}
/// <summary>
/// A bindable list entry that pairs an index with a display name; ConditionItem below has the same
/// shape.
/// </summary>
public class LocationItem : Context
{
    public int index;
    public LocationItem()
    {

    }

    private readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name
    {
        get { return NameProperty.GetValue(); }
        set { NameProperty.SetValue(value); }
    }
}

public class ConditionItem : Context
{
    public int index;
    public ConditionItem()
    {

    }

    private readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name
    {
        get { return NameProperty.GetValue(); }
        set { NameProperty.SetValue(value); }
    }
}
