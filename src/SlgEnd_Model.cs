/*
 * Shows the end-of-season result screen's data and handles claiming its reward. The values are
 * static EZData properties, so every instance of the model and any UI bound to them read the same
 * values. The constructor links the model to its view and listens to every incoming server packet.
 * OnReciveData reacts to two packet ids: one re-opens the claim for a new result, and the other
 * stores the merit the server returns and marks the reward as claimed. close() sends the
 * panel-closed message once until a new result resets the flag.
 */
using UnityEngine;

public class SlgEnd_Model : TorleVan.UI.UIModel
{
    SlgEnd_View view;
    /// <summary>
    /// Guard for close(): set after the closing message is sent and cleared again only when packet
    /// 1211 arrives.
    /// </summary>
    private bool isSend=false;

	public SlgEnd_Model(SlgEnd_View view)
	{
        this.view = view;

        // Every packet the TCP client receives is passed to OnReciveData, and each constructed
        // model adds its own subscription.
        TorleVan.Net.GameTcpClient.onReciveData += OnReciveData;
	}

    // 是否胜利
    private static readonly EZData.Property<bool> _privateIsWinProperty = new EZData.Property<bool>();

    /// <summary>
    /// The static readonly Property objects hold the values, and binding code uses them directly.
    /// The plain static properties below only wrap GetValue and SetValue.
    /// </summary>
    public static EZData.Property<bool> IsWinProperty
    {
        get { return _privateIsWinProperty; }
    }

    public static bool IsWin
    {
        get { return IsWinProperty.GetValue(); }
        set
        {
            // The order matters: the win flag is stored first, then the background colour is
            // derived from it, then the view is told. SlgEnd_View.instance is used without a null
            // check, so it must exist before IsWin is set.
            IsWinProperty.SetValue(value);
            // 背景颜色
            BgColor = value ? "#FFFFFFFF" : "#FF0002FF";
            SlgEnd_View.instance.checkNeedMaster(value);
        }
    }

    // 攻陷人Name
    private static readonly EZData.Property<string> _privateMasterNameProperty = new EZData.Property<string>();

    public static EZData.Property<string> MasterNameProperty
    {
        get { return _privateMasterNameProperty; }
    }

    public static string MasterName
    {
        get { return MasterNameProperty.GetValue(); }
        set { MasterNameProperty.SetValue(value); }
    }

    // 敌方来源星区
    private static readonly EZData.Property<int> _privateCorpsStarProperty = new EZData.Property<int>();

    public static EZData.Property<int> CorpsStarProperty
    {
        get { return _privateCorpsStarProperty; }
    }

    public static int CorpsStar
    {
        get { return CorpsStarProperty.GetValue(); }
        set { CorpsStarProperty.SetValue(value); }
    }

    // 敌方旗帜
    private static readonly EZData.Property<string> _privateCorpsIconProperty = new EZData.Property<string>();

    public static EZData.Property<string> CorpsIconProperty
    {
        get { return _privateCorpsIconProperty; }
    }

    public static string CorpsIcon
    {
        get { return CorpsIconProperty.GetValue(); }
        set { CorpsIconProperty.SetValue(value); }
    }

    // 敌方颜色
    private static readonly EZData.Property<string> _privateCorpsColorProperty = new EZData.Property<string>();

    public static EZData.Property<string> CorpsColorProperty
    {
        get { return _privateCorpsColorProperty; }
    }

    public static string CorpsColor
    {
        get { return CorpsColorProperty.GetValue(); }
        set { CorpsColorProperty.SetValue(value); }
    }

    // 敌方昵称
    private static readonly EZData.Property<string> _privateCorpsNameProperty = new EZData.Property<string>();

    public static EZData.Property<string> CorpsNameProperty
    {
        get { return _privateCorpsNameProperty; }
    }

    public static string CorpsName
    {
        get { return CorpsNameProperty.GetValue(); }
        set { CorpsNameProperty.SetValue(value); }
    }

    // 军团功勋
    private static readonly EZData.Property<int> _privateAddMeritProperty = new EZData.Property<int>();

    public static EZData.Property<int> AddMeritProperty
    {
        get { return _privateAddMeritProperty; }
    }

    public static int AddMerit
    {
        get { return AddMeritProperty.GetValue(); }
        set { AddMeritProperty.SetValue(value); }
    }

    // 行动时间
    private static readonly EZData.Property<string> _privateTimeProperty = new EZData.Property<string>();

    public static EZData.Property<string> TimeProperty
    {
        get { return _privateTimeProperty; }
    }

    public static string Time
    {
        get { return TimeProperty.GetValue(); }
        set { TimeProperty.SetValue(value); }
    }

    // 背景颜色
    private static readonly EZData.Property<string> _privateBgColorProperty = new EZData.Property<string>();

    public static EZData.Property<string> BgColorProperty
    {
        get { return _privateBgColorProperty; }
    }

    public static string BgColor
    {
        get { return BgColorProperty.GetValue(); }
        set { BgColorProperty.SetValue(value); }
    }

    // 获得贡献
    private static readonly EZData.Property<int> _privateContributionProperty = new EZData.Property<int>();

    public static EZData.Property<int> ContributionProperty
    {
        get { return _privateContributionProperty; }
    }

    public static int Contribution
    {
        get { return ContributionProperty.GetValue(); }
        set { ContributionProperty.SetValue(value); }
    }

    // 占领 &  击杀
    private static readonly EZData.Property<float> _privateColonizeKillProperty = new EZData.Property<float>();

    public static EZData.Property<float> ColonizeKillProperty
    {
        get { return _privateColonizeKillProperty; }
    }

    public static float ColonizeKill
    {
        get { return ColonizeKillProperty.GetValue(); }
        set { ColonizeKillProperty.SetValue(value); }
    }

    // 攻占行星
    private static readonly EZData.Property<float> _privatePlanetConquerProperty = new EZData.Property<float>();

    public static EZData.Property<float> PlanetConquerProperty
    {
        get { return _privatePlanetConquerProperty; }
    }

    public static float PlanetConquer
    {
        get { return PlanetConquerProperty.GetValue(); }
        set { PlanetConquerProperty.SetValue(value); }
    }

    // 领取按钮
    private static readonly EZData.Property<bool> _privateIsGetProperty = new EZData.Property<bool>();

    public static EZData.Property<bool> IsGetProperty
    {
        get { return _privateIsGetProperty; }
    }

    public static bool IsGet
    {
        get { return IsGetProperty.GetValue(); }
        set { IsGetProperty.SetValue(value); }
    }
    // 数据返回
    public void OnReciveData(short id, TorleVan.Net.ByteBuffer data)
    {
        // Any other id is ignored, and the buffer is read only for 1212.
        switch (id)
        {
            // Resetting isSend lets close() send its message again for the new result.
            case 1211:// a new season's result: its award can be claimed again
                isSend = false;
                IsGet = false;
                break;
            case 1212:// 领取奖励
                // Reads one int from the packet and overwrites the player's total corps merit with
                // it; it does not add to the old total.
                Player.player.CorpsMerit =data.readInt();
                // Setting IsGet after the merit is stored means anything bound to IsGet only sees
                // the claim as done once the new total is in place.
                IsGet = true;
                break;
        }
            
    }

    /// <summary>
    /// Tells the server the panel closed (command 3022, sub-code 8). The isSend flag makes later
    /// calls on the same model do nothing, so the message goes out at most once a season.
    /// </summary>
    public void close()
    {
        if (isSend)
        {
            return;
        }
        // Packet layout: a short command of 3022, then a one-byte sub-code of 8, with no further
        // payload.
        TorleVan.Net.ByteBuffer buffer = new TorleVan.Net.ByteBuffer();

        buffer.writeShort(3022);

        buffer.writeByte_(8);

        TorleVan.Net.GameTcpClient.Send(buffer);
        // The flag is set only after Send returns, so if Send throws, a later close() sends the
        // message again.
        isSend = true;
    }

}
