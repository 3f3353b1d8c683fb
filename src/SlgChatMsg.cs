/*
 * Bindable alliance chat row. The three constructors fill the icon from different sources (a fixed
 * icon and colour, a position sid, or a corps icon index and colour), then share the same steps:
 * store the sender id and name, take an embedded bracketed replay code out of the text, and format
 * the elapsed time. A nonzero replay code turns on CanReplay and lets Replay send a CG_CORPSV1
 * request carrying that code and the sender id. CompareTo sorts by leftTime in ascending order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorleVan.Net;
using EZData;

public class SlgChatMsg : EZData.Context, IComparable<SlgChatMsg> {
    private string userID;
    private int replayCode;
    private int leftTime;
    /// <summary>
    /// Corps-name variant: uses a fixed icon and a constant colour in place of icon data from the
    /// packet.
    /// </summary>
    public SlgChatMsg(string corpsName , string userId , string roleName , int leftTime , string msg){
        this.TitleIcon = "IC_rule";
        this.IconColor = NGUIMath.DecimalToHex32(-1913718529);
        this.CorpsName = corpsName;
        this.userID = userId;
        this.PlayerName = roleName;
        this.Msg = msg;
        this.replayCode = 0;
        // Msg must be set before this call, because checkHaveReplayCode reads it and may overwrite
        // it with the code removed.
        this.replayCode = checkHaveReplayCode(Msg);
        this.CanReplay = replayCode != 0;
        this.leftTime = leftTime;
        if (leftTime <= 0) {
            this.Time = Localization.Get("MainScreen_justNow");
        }else{
            this.Time = Player.getRemainTime(leftTime) + " " + Localization.Get("MainScreen_ago");
        }
    }

    /// <summary>
    /// Position-title variant: a positive titleSid is looked up for its icon, and zero or a
    /// negative value uses the level-0 corps icon. It sets no corps name and no icon colour.
    /// </summary>
    public SlgChatMsg(short titleSid, string userId, string roleName, int leftTime, string msg) {
        if (titleSid > 0)
        {
            CorpsPosition position = SampleFactory.corpsPositionSample.getInstance(titleSid) as CorpsPosition;
            this.TitleIcon = position.icon;
        }
        else
        {
            this.TitleIcon = "Icon_corps_lv0";
        }
        this.userID = userId;
        this.PlayerName = roleName;
        this.Msg = msg;
        this.replayCode = 0;
        this.replayCode = checkHaveReplayCode(Msg);
        this.CanReplay = replayCode != 0;
        this.leftTime = leftTime;
        if (leftTime <= 0)
        {
            this.Time = Localization.Get("MainScreen_justNow");
        }
        else
        {
            this.Time = Player.getRemainTime(leftTime) + " " + Localization.Get("MainScreen_ago");
        }
    }

    /// <summary>
    /// Corps-icon variant: the index byte goes straight into Corps.CorpsIcons with no clamping,
    /// unlike refreshCorpsIcon.
    /// </summary>
    public SlgChatMsg(string userId, string playerName, string corpsName, byte corpsIconIndex, int color, int leftTime, string msg) {
        this.TitleIcon = Corps.CorpsIcons[corpsIconIndex];
        this.IconColor = NGUIMath.DecimalToHex32(color);
        this.CorpsName = corpsName;
        this.userID = userId;
        this.PlayerName = playerName;
        this.Msg = msg;
        this.replayCode = 0;
        this.replayCode = checkHaveReplayCode(Msg);
        this.CanReplay = replayCode != 0;
        this.leftTime = leftTime;
        if (leftTime <= 0) {
            this.Time = Localization.Get("MainScreen_justNow");
        } else {
            this.Time = Player.getRemainTime(leftTime) + " " + Localization.Get("MainScreen_ago");
        }
    }

    /// <summary>
    /// Ascending by leftTime. With leftTime values of 5 and 30, the message with 5 comes first.
    /// </summary>
    public int CompareTo(SlgChatMsg other) {
        if (this.leftTime < other.leftTime) {
            return -1;
        } else if (this.leftTime > other.leftTime) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Clamps the index into the icon array, so 255 on a 10-entry array picks the last icon instead
    /// of throwing.
    /// </summary>
    public void refreshCorpsIcon(byte corpsIconIndex ,int color) {
        TitleIcon = Corps.CorpsIcons[Mathf.Clamp(corpsIconIndex, 0, Corps.CorpsIcons.Length - 1)];
        this.IconColor = NGUIMath.DecimalToHex32(color);
    }

    private readonly EZData.Property<string> _privateTitleIconProperty = new EZData.Property<string>();
    public EZData.Property<string> TitleIconProperty {
        get { return _privateTitleIconProperty; }
    }

    public string TitleIcon {
        get { return TitleIconProperty.GetValue(); }
        set { TitleIconProperty.SetValue(value); }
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

    private readonly EZData.Property<string> _privatePlayerNameProperty = new EZData.Property<string>();
    public EZData.Property<string> PlayerNameProperty {
        get { return _privatePlayerNameProperty; }
    }

    public string PlayerName {
        get { return PlayerNameProperty.GetValue(); }
        set { PlayerNameProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateTimeProperty = new EZData.Property<string>();
    public EZData.Property<string> TimeProperty {
        get { return _privateTimeProperty; }
    }

    public string Time {
        get { return TimeProperty.GetValue(); }
        set { TimeProperty.SetValue(value); }
    }

    private readonly EZData.Property<string> _privateMsgProperty = new EZData.Property<string>();
    public EZData.Property<string> MsgProperty {
        get { return _privateMsgProperty; }
    }

    public string Msg {
        get { return MsgProperty.GetValue(); }
        set { MsgProperty.SetValue(value); }
    }

    private readonly EZData.Property<bool> _privateCanReplayProperty = new EZData.Property<bool>();
    public EZData.Property<bool> CanReplayProperty {
        get { return _privateCanReplayProperty; }
    }

    public bool CanReplay {
        get { return CanReplayProperty.GetValue(); }
        set { CanReplayProperty.SetValue(value); }
    }

    /// <summary>
    /// Uses the first '[' and the first ']' in the text. If there is no ']', or it comes before the
    /// '[', the method returns 0. The text between them must parse as an int; a non-number or 0
    /// leaves Msg untouched and returns 0. Example: "good fight [1234]" returns 1234 and Msg
    /// becomes "good fight ".
    /// </summary>
    private int checkHaveReplayCode(string msg) {
        int startIndex = msg.IndexOf('[');
        int endIndex = msg.IndexOf(']');
        if (startIndex < 0 || endIndex <= startIndex) {
            return 0;
        }
        int replayStr = 0;
        string repleyCodeStr = msg.Substring(startIndex + 1, (endIndex - startIndex) - 1);
        if (int.TryParse(repleyCodeStr, out replayStr))
        {
            replayStr = int.Parse(repleyCodeStr);
        }
        if (replayStr != 0) {
            this.Msg = msg.Remove(startIndex, endIndex - startIndex + 1);
        }
        return replayStr;
    }

    /// <summary>
    /// Does nothing when no code was found. Otherwise it sends the sub-command byte, the replay
    /// code and the sender's user id.
    /// </summary>
    public void Replay() {
        if (replayCode != 0) {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort(MessageID.CG_CORPSV1);
            buffer.writeByte_((int)CorpsTypeV1.Corps_Replay);
            buffer.writeInt(replayCode);
            buffer.writeUTF(userID);
            GameTcpClient.Send(buffer);
        }
    }

    

}
