/*
 * Keeps the ranking screen's data: four cached rank lists (player and corps, each in a global and
 * a local variant), the player's own positions, and a countdown to the next ranking refresh.
 * Server replies arrive through HandleOnReciveData, which the constructor subscribes. Each reply
 * refills one cached list, marks it as loaded and calls refreshRankList. refreshRankList copies
 * whichever list matches RankIndex and SubRankType into the bound PlayerRank or CropsRank
 * collection, and the Switch methods change those two selectors and copy again. sendRankRsq builds
 * the requests, and RankBanner and CorpsRankBanner wrap each parsed entry as a bindable row.
 */
using System.Collections.Generic;

using EZData;

using TorleVan.UI;
using TorleVan.Net;

using UnityEngine;

public class Rank_Model : UIModel
{
    /// <summary>
    /// One flag per cached list, in the order player global, player local, corps global, corps
    /// local. Each is set when its reply is parsed, and Rank_View requests only the lists whose
    /// flag is still false, so lists already received are not fetched again when the view is shown.
    /// </summary>
    public bool PRG_loadOver, PRL_loadOver, CRG_loadOver, CRL_loadOver;
    /// <summary>
    /// Static, so the refresh timer is shared by every Rank_Model instance. Message 1135 replaces
    /// it and refreshMissionTime reads it. Until the first such message it is null and no time is
    /// shown.
    /// </summary>
    static MissionRefreshEvent RankRefreshEvent;

    private Rank_View view;
    /// <summary>
    /// Subscribes to every incoming TCP message. HandleOnReciveData filters by id, so rank data is
    /// parsed whenever it arrives, whether or not the view is showing.
    /// </summary>
    public Rank_Model(Rank_View view)
    {
        this.view = view;
        GameTcpClient.onReciveData += HandleOnReciveData;
    }

    private readonly Property<bool> _privateIsLoadOverProperty = new Property<bool>();
    public Property<bool> IsLoadOverProperty { get { return _privateIsLoadOverProperty; } }
    /// <summary>
    /// Mirrors the loaded flag of the list currently shown; only refreshRankList writes it, so it
    /// changes when that method runs.
    /// </summary>
    public bool IsLoadOver { get { return IsLoadOverProperty.GetValue(); } set { IsLoadOverProperty.SetValue(value); } }

    private readonly Property<bool> _privateHaveCorpsProperty = new Property<bool>();
    public Property<bool> HaveCorpsProperty { get { return _privateHaveCorpsProperty; } }
    public bool HaveCorps { get { return HaveCorpsProperty.GetValue(); } set { HaveCorpsProperty.SetValue(value); } }

    private readonly Property<string> _privateRefreshTimeProperty = new Property<string>();
    public Property<string> RefreshTimeProperty { get { return _privateRefreshTimeProperty; } }
    public string RefreshTime { get { return RefreshTimeProperty.GetValue(); } set { RefreshTimeProperty.SetValue(value); } }

    private readonly Property<int> _privatePlayerRankIndexProperty = new Property<int>();
    public Property<int> PlayerRankIndexProperty { get { return _privatePlayerRankIndexProperty; } }
    /// <summary>
    /// The player's own position from message 1135; 0 means not ranked and suppresses the rank tip.
    /// </summary>
    public int PlayerRankIndex { get { return PlayerRankIndexProperty.GetValue(); } set { PlayerRankIndexProperty.SetValue(value); } }

    private readonly Property<int> _privateSubRankTypeProperty = new Property<int>();
    public Property<int> SubRankTypeProperty { get { return _privateSubRankTypeProperty; } }
    /// <summary>
    /// 0 selects the global list and 1 the local list in refreshRankList; any other value leaves
    /// both collections untouched.
    /// </summary>
    public int SubRankType { get { return SubRankTypeProperty.GetValue(); } set { SubRankTypeProperty.SetValue(value); } }

    private readonly Property<string> _privateMyCorpsIconProperty = new Property<string>();
    public Property<string> MyCorpsIconProperty { get { return _privateMyCorpsIconProperty; } }
    public string MyCorpsIcon { get { return MyCorpsIconProperty.GetValue(); } set { MyCorpsIconProperty.SetValue(value); } }

    private readonly Property<string> _privateMyCorpsColorProperty = new Property<string>();
    public Property<string> MyCorpsColorProperty { get { return _privateMyCorpsColorProperty; } }
    public string MyCorpsColor { get { return MyCorpsColorProperty.GetValue(); } set { MyCorpsColorProperty.SetValue(value); } }

    private readonly Property<int> _privateCorpsRankIndexProperty = new Property<int>();
    public Property<int> CorpsRankIndexProperty { get { return _privateCorpsRankIndexProperty; } }
    /// <summary>
    /// The corps' own position from message 1135; 0 turns HaveCorps off even when the player has a
    /// corps.
    /// </summary>
    public int CorpsRankIndex { get { return CorpsRankIndexProperty.GetValue(); } set { CorpsRankIndexProperty.SetValue(value); } }

    private readonly Property<bool> _privatePlayerRankToggleProperty = new Property<bool>();
    public Property<bool> PlayerRankToggleProperty { get { return _privatePlayerRankToggleProperty; } }
    public bool PlayerRankToggle { get { return PlayerRankToggleProperty.GetValue(); } set { PlayerRankToggleProperty.SetValue(value); } }

    private readonly Property<bool> _privateCorpsRankToggleProperty = new Property<bool>();
    public Property<bool> CorpsRankToggleProperty { get { return _privateCorpsRankToggleProperty; } }
    public bool CorpsRankToggle { get { return CorpsRankToggleProperty.GetValue(); } set { CorpsRankToggleProperty.SetValue(value); } }

    private readonly Property<int> _privateRankIndexProperty = new Property<int>();
    public Property<int> RankIndexProperty { get { return _privateRankIndexProperty; } }
    /// <summary>
    /// 0 shows player ranks through PlayerRank and 1 shows corps ranks through CropsRank.
    /// </summary>
    public int RankIndex { get { return RankIndexProperty.GetValue(); } set { RankIndexProperty.SetValue(value); } }

    private readonly Property<string> _privatePlayerLocalLabelProperty = new Property<string>();
    public Property<string> PlayerLocalLabelProperty { get { return _privatePlayerLocalLabelProperty; } }
    /// <summary>
    /// Written by both local replies, player and corps, so it holds the label from whichever
    /// arrived last.
    /// </summary>
    public string PlayerLocalLabel { get { return PlayerLocalLabelProperty.GetValue(); } set { PlayerLocalLabelProperty.SetValue(value); } }

    private readonly Collection<RankBanner> _privatePlayerRank = new Collection<RankBanner>(false);
    /// <summary>
    /// The collections the view binds to. refreshRankList refills them from the cached lists below,
    /// so switching tabs needs no new request.
    /// </summary>
    public Collection<RankBanner> PlayerRank { get { return _privatePlayerRank; } }

    private readonly Collection<CorpsRankBanner> _privateCropsRank = new Collection<CorpsRankBanner>(false);
    public Collection<CorpsRankBanner> CropsRank { get { return _privateCropsRank; } }

    /// <summary>
    /// Reply caches, one per tab combination; each is cleared and rebuilt when its own reply
    /// arrives.
    /// </summary>
    List<RankBanner> RankGlobal = new List<RankBanner>();
    List<RankBanner> RankLocal = new List<RankBanner>();

    List<CorpsRankBanner> CropsRankGlobal = new List<CorpsRankBanner>();
    List<CorpsRankBanner> CorpsRankLocal = new List<CorpsRankBanner>();

    public void SwitchToGlobalRank()
    {
        SubRankType = 0;
        refreshRankList();
    }
    public void SwitchToLocalRank()
    {
        SubRankType = 1;
        refreshRankList();
    }
    /// <summary>
    /// The two toggles are always set opposite to each other, so exactly one tab button shows as
    /// active.
    /// </summary>
    public void SwitchToPlayerRank()
    {
        RankIndex = 0;
        PlayerRankToggle = true;
        CorpsRankToggle = false;
        refreshRankList();
    }
    public void SwitchToCorpsRank()
    {
        RankIndex = 1;
        PlayerRankToggle = false;
        CorpsRankToggle = true;
        refreshRankList();
    }


    /// <summary>
    /// Clears and refills only the collection for the chosen tab; the other collection keeps its
    /// previous rows. Example: RankIndex 1 and SubRankType 0 copies CropsRankGlobal into CropsRank
    /// and takes IsLoadOver from CRG_loadOver. Every reply calls this, so a reply for a tab that is
    /// not on screen just copies the current tab again.
    /// </summary>
    public void refreshRankList()
    {
        if (RankIndex == 0)//个人
        {
            if (SubRankType == 0)//全球
            {
                IsLoadOver = PRG_loadOver;
                PlayerRank.Clear();
                foreach (RankBanner ra in RankGlobal)
                {
                    PlayerRank.Add(ra);
                }
            }
            else if (SubRankType == 1)//同盟
            {
                IsLoadOver = PRL_loadOver;
                PlayerRank.Clear();
                foreach (RankBanner la in RankLocal)
                {
                    PlayerRank.Add(la);
                }
            }
        }
        else if (RankIndex == 1)//军团
        {
            if (SubRankType == 0)//全球
            {
                IsLoadOver = CRG_loadOver;
                CropsRank.Clear();
                foreach (CorpsRankBanner lb in CropsRankGlobal)
                {
                    CropsRank.Add(lb);
                }
            }
            else if (SubRankType == 1)//同盟
            {
                IsLoadOver = CRL_loadOver;
                CropsRank.Clear();
                foreach (CorpsRankBanner cb in CorpsRankLocal)
                {
                    CropsRank.Add(cb);
                }
            }
        }
    }

    /// <summary>
    /// tag comes from the 1135 handler: 0 when number is the new rank itself, 1 when number is a
    /// positive change, -1 when it is negative.
    /// </summary>
    public void showRankChange(int tag,int number)
    {
        StatusBar_Model.showRankTip(tag, number);
    }


    /// <summary>
    /// Called once a second by Rank_View's coroutine. RemainTime is truncated to whole seconds
    /// before Player.getRemainTime formats it into RefreshTime.
    /// </summary>
    public void refreshMissionTime()
    {
        if (RankRefreshEvent != null)
        {
            this.RefreshTime = Player.getRemainTime((int)RankRefreshEvent.RemainTime);
        }
    }

    /// <summary>
    /// The buffer is consumed sequentially, so fields must be read in exactly the order the server
    /// writes them. Each rank reply starts with a success bool; on failure a text follows that is
    /// shown as a warning and no cache changes.
    /// </summary>
    private void HandleOnReciveData(short id, ByteBuffer data)
    {
        if (id == 1092)
        {
            if (data.readBool())
            {
                byte rankType = data.readByte_();
                // Only types 1 and 2 are parsed; any other type still reaches refreshRankList but
                // changes no cache.
                if (rankType == 0x01)//玩家个人排行榜 全球
                {
                    PRG_loadOver = true;
                    short count = data.readShort();
                    RankGlobal.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        // count comes from the preceding short. Each entry is decoded by
                        // Rank.bytesRead and wrapped as a bindable row.
                        RankGlobal.Add(new RankBanner(Rank.bytesRead(data)));
                    }
                }
                else if (rankType == 0x02)//玩家个人排行榜 本地
                {
                    PRL_loadOver = true;
                    // The local reply carries a localization key before the count; it is looked up
                    // and shown as the local list's label.
                    PlayerLocalLabel = Localization.Get(data.readUTF(false));
                    short count = data.readShort();
                    RankLocal.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        RankLocal.Add(new RankBanner(Rank.bytesRead(data)));
                    }
                }

                // Copies the currently selected tab again so an open screen updates without any
                // further call.
                refreshRankList();
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == 1093)
        {
            if (data.readBool())
            {
                byte rankType = data.readByte_();
                // Same layout as message 1092, but entries are decoded with CorpsRank.bytesRead.
                if (rankType == 0x01)//军团排行榜 全球
                {
                    CRG_loadOver = true;
                    short count = data.readShort();
                    CropsRankGlobal.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        CropsRankGlobal.Add(new CorpsRankBanner(CorpsRank.bytesRead(data)));
                    }
                }
                else if (rankType == 0x02)//军团排行榜 本地
                {
                    CRL_loadOver = true;
                    PlayerLocalLabel = Localization.Get(data.readUTF(false));
                    short count = data.readShort();
                    CorpsRankLocal.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        CorpsRankLocal.Add(new CorpsRankBanner(CorpsRank.bytesRead(data)));
                    }
                }

                refreshRankList();
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == 1135)
        {
            // The old timer is removed from TimeEventManager before being replaced. The rest of
            // the message carries both own positions and the rank-change info.
            if (RankRefreshEvent != null)
            {
                TimeEventManager.removeTimeEvent(RankRefreshEvent);
            }
            RankRefreshEvent = new MissionRefreshEvent();
            RankRefreshEvent.bytesRead(data);
            
            PlayerRankIndex = data.readInt();
            CorpsRankIndex = data.readInt();
            
            // When true, the tip shows the new rank itself. Otherwise an int follows, and its sign
            // picks the tip type. Example: loop = -3 calls showRankChange(-1, -3), and loop = 0
            // shows nothing.
            bool refreshBaseRank = data.readBool();
            if (refreshBaseRank)
            {
                if (PlayerRankIndex != 0)//都没有上榜，无提示
                {
                    showRankChange(0, PlayerRankIndex);
                }
            }
            else
            {
                int loop = data.readInt();
                if (loop != 0)
                {
                    showRankChange(loop > 0 ? 1 : -1, loop);
                }
            }

            // Icon and color are refreshed only when HaveCorps is true; otherwise the previous
            // values remain. CorpsIconIndex indexes Corps.CorpsIcons, and NGUIMath.DecimalToHex32
            // turns the numeric color into hex text.
            HaveCorps = ((Player.player.corps != null) && (CorpsRankIndex != 0));
            if (HaveCorps)
            {
                MyCorpsIcon = Corps.CorpsIcons[Player.player.corps.CorpsIconIndex];
                MyCorpsColor = NGUIMath.DecimalToHex32(Player.player.corps.CorpsColor);
            }
        }
    }

    /// <summary>
    /// Maps the 1-based (rankIndex, subType) pair to a request byte: (1,1)→1, (1,2)→2, (2,1)→3,
    /// (2,2)→4; any other pair sends nothing. Every request is message 3017 asking for up to 100
    /// rows from row 0. These indices differ from RankIndex and SubRankType, which count from 0.
    /// </summary>
    public void sendRankRsq(int rankIndex, int subType)
    {
        if (rankIndex == 1 && subType == 1)
        {
            ByteBuffer obuffer = new ByteBuffer();
            obuffer.writeShort(3017);
            obuffer.writeByte_(1);
            obuffer.writeShort(0);//从第0行开始取
            obuffer.writeShort(100);//取100条
            GameTcpClient.Send(obuffer);
        }
        else if (rankIndex == 1 && subType == 2)
        {
            ByteBuffer obuffer = new ByteBuffer();
            obuffer.writeShort(3017);
            obuffer.writeByte_(2);
            obuffer.writeShort(0);//从第0行开始取
            obuffer.writeShort(100);//取100条
            GameTcpClient.Send(obuffer);
        }
        else if (rankIndex == 2 && subType == 1)
        {
            ByteBuffer obuffer = new ByteBuffer();
            obuffer.writeShort(3017);
            obuffer.writeByte_(3);
            obuffer.writeShort(0);//从第0行开始取
            obuffer.writeShort(100);//取100条
            GameTcpClient.Send(obuffer);
        }
        else if (rankIndex == 2 && subType == 2)
        {
            ByteBuffer obuffer = new ByteBuffer();
            obuffer.writeShort(3017);
            obuffer.writeByte_(4);
            obuffer.writeShort(0);//从第0行开始取
            obuffer.writeShort(100);//取100条
            GameTcpClient.Send(obuffer);
        }
    }
}

/// <summary>
/// Bindable row copied from one decoded CorpsRank. The icon is looked up in Corps.CorpsIcons by
/// index, and the numeric color is turned into hex text.
/// </summary>
public class CorpsRankBanner : Context
{
    public CorpsRankBanner(CorpsRank rank)
    {
        this.Index = rank.index;
        this.Name = rank.name;
        this.CorpsIcon = Corps.CorpsIcons[rank.CorpsIconIndex];
        this.CorpsColor = NGUIMath.DecimalToHex32(rank.CorpsColor);
        this.CorpsPoints = rank.score;
        this.CorpsStars = rank.stars;
        this.Level = rank.level;
        this.MemberCount = rank.memberCount;
    }
    private readonly Property<int> _privateIndexProperty = new Property<int>();
    public Property<int> IndexProperty { get { return _privateIndexProperty; } }
    public int Index { get { return IndexProperty.GetValue(); } set { IndexProperty.SetValue(value); } }

    private readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

    private readonly Property<string> _privateCorpsIconProperty = new Property<string>();
    public Property<string> CorpsIconProperty { get { return _privateCorpsIconProperty; } }
    public string CorpsIcon { get { return CorpsIconProperty.GetValue(); } set { CorpsIconProperty.SetValue(value); } }

    private readonly Property<string> _privateCorpsColorProperty = new Property<string>();
    public Property<string> CorpsColorProperty { get { return _privateCorpsColorProperty; } }
    public string CorpsColor { get { return CorpsColorProperty.GetValue(); } set { CorpsColorProperty.SetValue(value); } }

    private readonly Property<int> _privateCorpsStarsProperty = new Property<int>();
    public Property<int> CorpsStarsProperty { get { return _privateCorpsStarsProperty; } }
    public int CorpsStars { get { return CorpsStarsProperty.GetValue(); } set { CorpsStarsProperty.SetValue(value); } }

    private readonly Property<int> _privateCorpsPointsProperty = new Property<int>();
    public Property<int> CorpsPointsProperty { get { return _privateCorpsPointsProperty; } }
    public int CorpsPoints { get { return CorpsPointsProperty.GetValue(); } set { CorpsPointsProperty.SetValue(value); } }

    private readonly Property<int> _privateMemberCountProperty = new Property<int>();
    public Property<int> MemberCountProperty { get { return _privateMemberCountProperty; } }
    public int MemberCount { get { return MemberCountProperty.GetValue(); } set { MemberCountProperty.SetValue(value); } }

    private readonly Property<int> _privateLevelProperty = new Property<int>();
    public Property<int> LevelProperty { get { return _privateLevelProperty; } }
    public int Level { get { return LevelProperty.GetValue(); } set { LevelProperty.SetValue(value); } }
}

/// <summary>
/// Bindable row for one decoded Rank. Its icon comes from the MilitaryRank sample found by rankSid.
/// </summary>
public class RankBanner : Context
{
    public RankBanner(Rank rank)
    {
        this.Index = rank.index;
        this.Name = rank.name;
        MilitaryRank mr = SampleFactory.miltaryRank.get(rank.rankSid) as MilitaryRank;
        if (mr == null)
        {
            // Only logs the missing sample id; the icon is left unset.
            Debug.Log("rank.rankSid=" + rank.rankSid);
        }
        else
        {
            this.Icon = mr.rankIcon;
        }
        this.Score = rank.score;
        // The cast makes this float division, so a score of 300 with scoreMax 1200 gives 0.25
        // instead of 0. A scoreMax of 0 yields infinity, or NaN when score is also 0.
        this.ScorePercent = (float)rank.score / rank.scoreMax;

        refreshRankColor(this.Index, rank.score);
    }

    private readonly Property<string> _privateTopColorProperty = new Property<string>();
    public Property<string> TopColorProperty { get { return _privateTopColorProperty; } }
    public string TopColor { get { return TopColorProperty.GetValue(); } set { TopColorProperty.SetValue(value); } }

    private readonly Property<int> _privateIndexProperty = new Property<int>();
    public Property<int> IndexProperty { get { return _privateIndexProperty; } }
    public int Index { get { return IndexProperty.GetValue(); } set { IndexProperty.SetValue(value); } }

    private readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

    private readonly Property<float> _privateScorePercentProperty = new Property<float>();
    public Property<float> ScorePercentProperty { get { return _privateScorePercentProperty; } }
    public float ScorePercent { get { return ScorePercentProperty.GetValue(); } set { ScorePercentProperty.SetValue(value); } }

    private readonly Property<int> _privateScoreProperty = new Property<int>();
    public Property<int> ScoreProperty { get { return _privateScoreProperty; } }
    public int Score { get { return ScoreProperty.GetValue(); } set { ScoreProperty.SetValue(value); } }

    private readonly Property<string> _privateIconProperty = new Property<string>();
    public Property<string> IconProperty { get { return _privateIconProperty; } }
    public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }


    /// <summary>
    /// Picks a fixed color for each band of positions: 1–10, 11–20, 21–30, 31–40 and above 40.
    /// Index 0 or below leaves TopColor unset. Example: index 25 fails the &gt;40 and &gt;30 tests,
    /// passes &gt;20, and gets #006298.
    /// </summary>
    void refreshRankColor(int rankIndex, int HonorPoint)
    {
        if (rankIndex > 40)
        {
            TopColor = "#505050";
        }
        else if (rankIndex > 30)
        {
            TopColor = "#30492E";
        }
        else if (rankIndex > 20)
        {
            TopColor = "#006298";
        }
        else if (rankIndex >10)
        {
            TopColor = "#56236B";
        }
        else if( rankIndex >0 )
        {
            TopColor = "#FBCB4C";
        }
    }
}
