/*
 * Turns alliance and corps records from server ByteBuffer packets into EZData contexts that NGUI
 * views bind to, and sends the player's answers back through GameTcpClient. Each static bytesRead
 * method reads its fields in a fixed wire order, so the read calls must match what the server
 * writes. SampleFactory tables and the Corps.CorpsIcons array turn raw ids and indexes into icon
 * names and titles. Invitation and tag boxes also act on themselves: closing or answering one
 * removes it from Slg_Model's collections and then sends a CG_CORPS packet with a CorpsType
 * sub-command byte and the corps id.
 */
using System;

using UnityEngine;



using TorleVan.Net;
using TorleVan.UI;



/// <summary>
/// 同盟信息
/// </summary>
public class CorpsMemberData{
    public CorpsMemberData() {
        
    }

    public string roleName;
    public short honorSid;
    public short positionSid;
    public string title;
    public string honorIcon;
    public int atkCount;
    public int defCount;
    public int contribute;

    /// <summary>
    /// Reads one member in this order: name, position sid, honor sid, then attack count, defence
    /// count and contribution as ints. The sample lookups between the reads take no bytes from the
    /// buffer, so they can move, but the read calls themselves cannot be reordered.
    /// </summary>
    public static CorpsMemberData bytesReadMemberData(ByteBuffer data)
    {
        CorpsMemberData member = new CorpsMemberData();
        member.roleName = data.readUTF(false);
        member.positionSid = data.readShort();
        member.honorSid = data.readShort();

        // An unknown honor sid gets the default medal icon, so honorIcon is never left null.
        MilitaryRank honor = SampleFactory.miltaryRank.getInstance(member.honorSid) as MilitaryRank;
        if (honor == null)
        {
            member.honorIcon = "Icon_Medal_01";
        }
        else
        {
            member.honorIcon = honor.rankIcon;
        }
        // title holds the position's icon name, not localized title text.
        CorpsPosition position = SampleFactory.corpsPositionSample.getInstance(member.positionSid) as CorpsPosition;
        member.title = position.icon;

        member.atkCount = data.readInt();
        member.defCount = data.readInt();
        member.contribute = data.readInt();
        return member;
    }

}
/// <summary>
/// Bindable row for one alliance invitation. When IsMaster is true the record carries only an id
/// and a name; other records also carry icon and colour data.
/// </summary>
public class InvitationBox : EZData.Context
{
    public InvitationBox() { }

    /// <summary>
    /// Corps id sent back in the reply packet and used as the key when the box is removed from
    /// Slg_Model.
    /// </summary>
    public string corpsID;
    /// <summary>
    /// Raw 32-bit colour int from the packet; CorpsColor holds the hex text NGUIMath.DecimalToHex32
    /// makes from it.
    /// </summary>
    public int IconColor;

    /// <summary>
    /// Each bindable value pairs a private readonly EZData.Property with two accessors: views bind
    /// to the ...Property getter, and the plain property reads and writes its value so bound
    /// widgets update.
    /// </summary>
    private readonly EZData.Property<bool> _privateIsMasterProperty = new EZData.Property<bool>();
    public EZData.Property<bool> IsMasterProperty
    {
        get { return _privateIsMasterProperty; }
    }

    /// <summary>
    /// The setter also sets BoxColor, so BoxColor always follows the last IsMaster write; a manual
    /// BoxColor change made before setting IsMaster is overwritten.
    /// </summary>
    public bool IsMaster
    {
        get { return IsMasterProperty.GetValue(); }
        set
        {
            IsMasterProperty.SetValue(value);
            this.BoxColor = value ? "#FFFFFF" : "#ACE93A";
        }
    }

    private readonly EZData.Property<string> _privateAllianceNameProperty = new EZData.Property<string>();
    public EZData.Property<string> AllianceNameProperty
    {
        get { return _privateAllianceNameProperty; }
    }

    public string AllianceName
    {
        get { return AllianceNameProperty.GetValue(); }
        set { AllianceNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsIconProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsIconProperty
    {
        get { return _privateCorpsIconProperty; }
    }

    public string CorpsIcon
    {
        get { return CorpsIconProperty.GetValue(); }
        set { CorpsIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsColorProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsColorProperty
    {
        get { return _privateCorpsColorProperty; }
    }

    public string CorpsColor
    {
        get { return CorpsColorProperty.GetValue(); }
        set { CorpsColorProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateBoxColorProperty = new EZData.Property<string>();
    public EZData.Property<string> BoxColorProperty
    {
        get { return _privateBoxColorProperty; }
    }

    public string BoxColor
    {
        get { return BoxColorProperty.GetValue(); }
        set { BoxColorProperty.SetValue(value); }
    }

    private readonly EZData.Property<bool> _privateShowCloseProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ShowCloseProperty
    {
        get { return _privateShowCloseProperty; }
    }

    public bool ShowClose
    {
        get { return ShowCloseProperty.GetValue(); }
        set { ShowCloseProperty.SetValue(value); }
    }

    /// <summary>
    /// The first bool picks the layout. If it is true, only id and name follow. If it is false, an
    /// icon index byte and a colour int also follow. ShowClose does not come from the packet: it
    /// reflects whether the local player leads a corps at parse time, so a later change of leader
    /// leaves existing boxes as they were.
    /// </summary>
    public static InvitationBox bytesReadInvitationBox(ByteBuffer data)
    {
        InvitationBox box = new InvitationBox();
        box.IsMaster = data.readBool();
        if (box.IsMaster)
        {
            box.corpsID = data.readUTF(false);
            box.AllianceName = data.readUTF(false);
        }
        else
        {
            box.corpsID = data.readUTF(false);
            box.AllianceName = data.readUTF(false);
            // The byte indexes Corps.CorpsIcons directly, so an index past the end of the array
            // throws.
            box.CorpsIcon = Corps.CorpsIcons[data.readByte()];
            box.IconColor = data.readInt();
            box.CorpsColor = NGUIMath.DecimalToHex32(box.IconColor);
        }
        box.ShowClose = Player.player.corps.isLeader();
        return box;
    }

    /// <summary>
    /// Only non-master entries open the confirmation popup, with the #allianceName# placeholder in
    /// the localized text replaced by this box's name. Master entries do nothing here.
    /// </summary>
    public void openDialog()
    {
        if (!IsMaster)
        {
            string str = Localization.Get("slg_alliance_check");
            str = str.Replace("#allianceName#", AllianceName);
            TorleVan.UI.UIManager.popDialog(str, new Dialog_View.DialogCancel(sendRefuse), new Dialog_View.DialogAction(sendAccept));
        }
    }
    /// <summary>
    /// Removes the box locally before sending, so the list changes without waiting for the server.
    /// The packet is the message id, the ReplyInvite sub-command byte, the corps id and true.
    /// </summary>
    private void sendAccept()
    {
        Slg_Model.removeBox(corpsID);
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CG_CORPS);
        buffer.writeByte_((int)CorpsType.Corps_ReplyInvite);
        buffer.writeUTF(corpsID);
        buffer.writeBool(true);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Same packet as sendAccept with false as the answer. It leaves the box in Slg_Model.
    /// </summary>
    private void sendRefuse()
    {
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CG_CORPS);
        buffer.writeByte_((int)CorpsType.Corps_ReplyInvite);
        buffer.writeUTF(corpsID);
        buffer.writeBool(false);
        GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// Only a corps leader can dismiss an invitation; for anyone else the call does nothing. The
    /// box is removed locally by id first, and the removal is then reported through
    /// Slg_Model.sendRemoveMSG.
    /// </summary>
    public void Close()
    {
        if (Player.player.corps.isLeader())
        {
            Slg_Model.removeBox(corpsID);
            Slg_Model.sendRemoveMSG(this);
        }
    }

}
/// <summary>
/// Bindable row for one tag entry: the tagged corps with its icon, colour and name, a state byte, a
/// member's position and name, and the time elapsed.
/// </summary>
public class CorpsTagsBox : EZData.Context {
    public CorpsTagsBox() { }

    public string corpsID;
    

    private readonly EZData.Property<string> _privateTitleIconProperty = new EZData.Property<string>();
    public EZData.Property<string> TitleIconProperty {
        get { return _privateTitleIconProperty; }
    }

    public string TitleIcon {
        get { return TitleIconProperty.GetValue(); }
        set { TitleIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateTitleNameProperty = new EZData.Property<string>();
    public EZData.Property<string> TitleNameProperty {
        get { return _privateTitleNameProperty; }
    }

    public string TitleName {
        get { return TitleNameProperty.GetValue(); }
        set { TitleNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateMemberNameProperty = new EZData.Property<string>();
    public EZData.Property<string> MemberNameProperty {
        get { return _privateMemberNameProperty; }
    }

    public string MemberName {
        get { return MemberNameProperty.GetValue(); }
        set { MemberNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsIconProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsIconProperty {
        get { return _privateCorpsIconProperty; }
    }

    public string CorpsIcon {
        get { return CorpsIconProperty.GetValue(); }
        set { CorpsIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateIconColorProperty = new EZData.Property<string>();
    public EZData.Property<string> IconColorProperty {
        get { return _privateIconColorProperty; }
    }

    public string IconColor {
        get { return IconColorProperty.GetValue(); }
        set { IconColorProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsNameProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsNameProperty {
        get { return _privateCorpsNameProperty; }
    }

    public string CorpsName {
        get { return CorpsNameProperty.GetValue(); }
        set { CorpsNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateSendTimeProperty = new EZData.Property<string>();
    public EZData.Property<string> SendTimeProperty {
        get { return _privateSendTimeProperty; }
    }

    public string SendTime {
        get { return SendTimeProperty.GetValue(); }
        set { SendTimeProperty.SetValue(value); }
    }

    /// <summary>
    /// Raw state byte from the packet; no mapping is applied to it here.
    /// </summary>
    private readonly EZData.Property<int> _privateStateProperty = new EZData.Property<int>();
    public EZData.Property<int> StateProperty {
        get { return _privateStateProperty; }
    }

    public int State {
        get { return StateProperty.GetValue(); }
        set { StateProperty.SetValue(value); }
    }

    /// <summary>
    /// Set from the local player's leader-or-deputy status at parse time, not read from the packet.
    /// </summary>
    private readonly EZData.Property<bool> _privateIsLeaderProperty = new EZData.Property<bool>();
    public EZData.Property<bool> IsLeaderProperty {
        get { return _privateIsLeaderProperty; }
    }

    public bool IsLeader {
        get { return IsLeaderProperty.GetValue(); }
        set { IsLeaderProperty.SetValue(value); }
    }

    private readonly EZData.Property<int> _privateTagIndexProperty = new EZData.Property<int>();
    public EZData.Property<int> TagIndexProperty {
        get { return _privateTagIndexProperty; }
    }

    public int TagIndex {
        get { return TagIndexProperty.GetValue(); }
        set { TagIndexProperty.SetValue(value); }
    }

    /// <summary>
    /// Wire order: corps id, icon index byte, colour int, corps name, state byte, position sid
    /// short, member name, elapsed-time int. The position sid is looked up once to get both the
    /// icon and the localized name. SendTime is the remaining-time text from Player.getRemainTime
    /// followed by the localized "ago" suffix.
    /// </summary>
    public static CorpsTagsBox bytesReadCorpsTagsBox(ByteBuffer data) {
        CorpsTagsBox box = new CorpsTagsBox();
        box.corpsID = data.readUTF(false);
        box.CorpsIcon = Corps.CorpsIcons[data.readByte()];
        box.IconColor = NGUIMath.DecimalToHex32(data.readInt());
        box.CorpsName = data.readUTF(false);
        box.State = data.readByte();
        CorpsPosition titleSample = (SampleFactory.corpsPositionSample.getInstance(data.readShort()) as CorpsPosition);
        box.TitleIcon = titleSample.icon;
        box.TitleName = Localization.Get(titleSample.name);
        box.MemberName = data.readUTF(false);
        box.IsLeader = Player.player.corps.isLeaderOrDeputy();
        box.SendTime = Player.getRemainTime(data.readInt()) + " " + Localization.Get("MainScreen_ago");
        return box;
    }

    /// <summary>
    /// Removes this box from Slg_Model, then asks the server to remove the tag for this corps id.
    /// Unlike InvitationBox.Close, it makes no leader check here.
    /// </summary>
    public void Close() {
        Slg_Model.removeTagBox(this);
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(MessageID.CG_CORPS);
        buffer.writeByte_((int)CorpsType.Corps_TourenmentRemoveTag);
        buffer.writeUTF(corpsID);
        GameTcpClient.Send(buffer);
    }
}
/// <summary>
/// One corps in the alliance member list, read from a server packet.
/// </summary>
public class AllianceMember : EZData.Context {
    public AllianceMember() {

    }
    public string corpsID;
    /// <summary>
    /// Raw colour int; CorpsColor holds its hex text.
    /// </summary>
    public int IconColor;
    public bool isMaster;
    private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
    public EZData.Property<string> NameProperty {
        get { return _privateNameProperty; }
    }

    public string Name {
        get { return NameProperty.GetValue(); }
        set { NameProperty.SetValue(value); }
    }

    private readonly EZData.Property<float> _privateCorpsScoreProperty = new EZData.Property<float>();
    public EZData.Property<float> CorpsScoreProperty {
        get { return _privateCorpsScoreProperty; }
    }

    public float CorpsScore {
        get { return CorpsScoreProperty.GetValue(); }
        set { CorpsScoreProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsIconProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsIconProperty {
        get { return _privateCorpsIconProperty; }
    }

    public string CorpsIcon {
        get { return CorpsIconProperty.GetValue(); }
        set { CorpsIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateMasterColorProperty = new EZData.Property<string>();
    public EZData.Property<string> MasterColorProperty {
        get { return _privateMasterColorProperty; }
    }

    public string MasterColor {
        get { return MasterColorProperty.GetValue(); }
        set { MasterColorProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsColorProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsColorProperty {
        get { return _privateCorpsColorProperty; }
    }

    public string CorpsColor {
        get { return CorpsColorProperty.GetValue(); }
        set { CorpsColorProperty.SetValue(value); }
    }

    /// <summary>
    /// Wire order: master flag, corps id, name, icon index byte, colour int, score float.
    /// MasterColor is set only for the master entry; for the others it stays unset, so only the
    /// master row gets that colour binding.
    /// </summary>
    public static AllianceMember BytesReadMember(ByteBuffer data) {
        AllianceMember member = new AllianceMember();
        member.isMaster = data.readBool();
        if (member.isMaster) {
            member.MasterColor = "00CAFFFF";
        }
        member.corpsID = data.readUTF(false);
        member.Name = data.readUTF(false);
        member.CorpsIcon = Corps.CorpsIcons[data.readByte()];
        member.IconColor = data.readInt();
        member.CorpsColor = NGUIMath.DecimalToHex32(member.IconColor);
        member.CorpsScore = data.readFloat();
        return member;
    }
}
/// <summary>
/// Row view of a CorpsMemberData. The constructor copies the values once, so later changes to the
/// source object do not reach the bar.
/// </summary>
public class CorpsMemberBar : EZData.Context {
    public CorpsMemberBar(CorpsMemberData data) {
        this.MemberName = data.roleName;
        this.TitleIcon = data.title;
        this.HornorIcon = data.honorIcon;
        this.AtkCount = data.atkCount;
        this.DefCount = data.defCount;
        this.Contribute = data.contribute;
    }

    public CorpsMemberData data;
    

    private readonly EZData.Property<string> _privateHornorIconProperty = new EZData.Property<string>();
    public EZData.Property<string> HornorIconProperty {
        get { return _privateHornorIconProperty; }
    }

    public string HornorIcon {
        get { return HornorIconProperty.GetValue(); }
        set { HornorIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateTitleIconProperty = new EZData.Property<string>();
    public EZData.Property<string> TitleIconProperty {
        get { return _privateTitleIconProperty; }
    }

    public string TitleIcon {
        get { return TitleIconProperty.GetValue(); }
        set { TitleIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateMemberNameProperty = new EZData.Property<string>();
    public EZData.Property<string> MemberNameProperty {
        get { return _privateMemberNameProperty; }
    }

    public string MemberName {
        get { return MemberNameProperty.GetValue(); }
        set { MemberNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<int> _privateAtkCountProperty = new EZData.Property<int>();
    public EZData.Property<int> AtkCountProperty {
        get { return _privateAtkCountProperty; }
    }

    public int AtkCount {
        get { return AtkCountProperty.GetValue(); }
        set { AtkCountProperty.SetValue(value); }
    }

    private readonly EZData.Property<int> _privateDefCountProperty = new EZData.Property<int>();
    public EZData.Property<int> DefCountProperty {
        get { return _privateDefCountProperty; }
    }

    public int DefCount {
        get { return DefCountProperty.GetValue(); }
        set { DefCountProperty.SetValue(value); }
    }

    private readonly EZData.Property<int> _privateContributeProperty = new EZData.Property<int>();
    public EZData.Property<int> ContributeProperty {
        get { return _privateContributeProperty; }
    }

    public int Contribute {
        get { return ContributeProperty.GetValue(); }
        set { ContributeProperty.SetValue(value); }
    }
}
/// <summary>
/// Bindable row for one corps in an under-attack list. count and max are plain ints that no view
/// binds to; Count and CountPercent are the bound display values, and nothing in this class derives
/// them from count and max.
/// </summary>
public class UnderAttackListButton : EZData.Context {
    public UnderAttackListButton() {

    }
    public string corpsID;


    private readonly EZData.Property<string> _privateCorpsIconProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsIconProperty {
        get { return _privateCorpsIconProperty; }
    }

    public string CorpsIcon {
        get { return CorpsIconProperty.GetValue(); }
        set { CorpsIconProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateColorTypeProperty = new EZData.Property<string>();
    public EZData.Property<string> ColorTypeProperty {
        get { return _privateColorTypeProperty; }
    }

    public string ColorType {
        get { return ColorTypeProperty.GetValue(); }
        set { ColorTypeProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCorpsNameProperty = new EZData.Property<string>();
    public EZData.Property<string> CorpsNameProperty {
        get { return _privateCorpsNameProperty; }
    }

    public string CorpsName {
        get { return CorpsNameProperty.GetValue(); }
        set { CorpsNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateCountProperty = new EZData.Property<string>();
    public EZData.Property<string> CountProperty {
        get { return _privateCountProperty; }
    }

    public string Count {
        get { return CountProperty.GetValue(); }
        set { CountProperty.SetValue(value); }
    }

    private readonly EZData.Property<float> _privateCountPercentProperty = new EZData.Property<float>();
    public EZData.Property<float> CountPercentProperty {
        get { return _privateCountPercentProperty; }
    }

    public float CountPercent {
        get { return CountPercentProperty.GetValue(); }
        set { CountPercentProperty.SetValue(value); }
    }
    public int count;
    public int max;
}
