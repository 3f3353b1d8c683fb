/*
 * Bindable system-message row. Its Time text is set once in the constructor: a leftTime of zero or
 * less shows the localized "just now", and any other value shows the elapsed time followed by
 * "ago".
 */
using System;
using UnityEngine;
using TorleVan.Net;
using EZData;

public class SlgSystemMsg : EZData.Context, IComparable<SlgSystemMsg> {
    private int leftTime;
    public SlgSystemMsg(int leftTime, string msg) {
        this.Msg = msg;
        this.leftTime = leftTime;
        if (leftTime <= 0) {
            this.Time = Localization.Get("MainScreen_justNow");
        }
        else {
            this.Time = Player.getRemainTime(leftTime) + " " + Localization.Get("MainScreen_ago");
        }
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

    /// <summary>
    /// Sorts by leftTime in descending order. With leftTime values of 5 and 30, the message with 30
    /// comes first.
    /// </summary>
    public int CompareTo(SlgSystemMsg other) {
        if (this.leftTime < other.leftTime) {
            return 1;
        }
        else if (this.leftTime > other.leftTime) {
            return -1;
        }
        return 0;
    }
}
