/*
 * Holds a corps record: level data from XML plus live details filled from network buffers. The
 * static readers look up the sample by sid and fill it, either with the full record (bytesRead:
 * techs, members and applicants) or with a short listing (showBytesRead: name, limits and member
 * count). Membership helpers search memberList by user id and compare against Player.player to
 * decide leadership and contribution.
 */
using UnityEngine;
using TorleVan.Net;

using System.Collections.Generic;
using System.Xml.Serialization;
public class Corps : Sample
{
    [XmlIgnore]
    public static int COST = 1000;
    [XmlIgnore]
    public static string[] CorpsIcons = {
                       "UnionBadge_logo_01", "UnionBadge_logo_02", "UnionBadge_logo_03", "UnionBadge_logo_04", 
                       "UnionBadge_logo_05", "UnionBadge_logo_06", "UnionBadge_logo_07", "UnionBadge_logo_08",
                       "UnionBadge_logo_09","UnionBadge_logo_10"};
    /// <summary>
    /// isLeader compares this against the local player's UserId.
    /// </summary>
    [XmlIgnore]
    private string leaderUserName;
    public string LeaderUserName
    {
        get { return leaderUserName; }
        set { leaderUserName = value; }
    }
    [XmlIgnore]
    private string leaderRoleName;
    public string LeaderRoleName
    {
        get { return leaderRoleName; }
        set { leaderRoleName = value; }
    }

    [XmlAttribute("levelUpNeedExp")]
    public int levelUpNeedExp;
    [XmlIgnore]
    public int currentExp;
    [XmlIgnore]
    public int currentHonorPoints;
    [XmlIgnore]
    public int stars;
    [XmlAttribute("level")]
    public short level;
    [XmlIgnore]
    public short count;
    [XmlAttribute("maxNum")]
    public short maxNum;
    [XmlIgnore]
    public string uid;

    [XmlIgnore]
	public string corpsName;
    [XmlIgnore]
    public string corpsInfo;
    [XmlIgnore]
    public byte CorpsIconIndex;
    [XmlIgnore]
    public byte Location;
    [XmlIgnore]
    public byte conditionType;
    [XmlIgnore]
    public int levelLimit;
    [XmlIgnore]
    public int honorLimit = 1;//军衔限制
    [XmlIgnore]
    public int CorpsColor;
    [XmlIgnore]
    public string notice;
    [XmlIgnore]
    public List<CorpsMember> memberList = new List<CorpsMember>();
    [XmlIgnore]
    public List<CorpsMember> applyList = new List<CorpsMember>();
    [XmlIgnore]
    public Dictionary<byte, CorpsTech> techMap = new Dictionary<byte, CorpsTech>();
    
    /// <summary>
    /// Logs and returns null when the sid has no sample, so callers must check the result.
    /// </summary>
    public static Corps showBytesReadCorps(ByteBuffer data)
    {
        short sid = data.readShort();
        Corps corps = SampleFactory.corpsSample.getInstance(sid) as Corps;
        if (corps != null)
        {

            corps.showBytesRead(data);
        }
        else
        {
            Debug.LogError("corps sid erro="+sid);
        }
        return corps;
    }
    public bool isLeaderOrDeputy()
    {
        // Counts as leader or deputy when the member's position grants the member-management
        // right; a non-member gets false.
        CorpsMember cm = getMember(Player.player.UserId);
        if (cm != null)
        {
            return cm.canOperatMember();
        }
        return false;
    }
    public bool isLeader()
    {
        // A null or empty leader name never matches, so this is false until a full record is read.
        return !string.IsNullOrEmpty(leaderUserName) && Player.player.UserId.Equals(leaderUserName);
    }
    public void replaceTech(CorpsTech newTech)
    {
        // Adds the tech of this type or replaces the existing one.
        techMap[newTech.type] = newTech;
    }
    public int getMyContribution()
    {
        foreach (CorpsMember cm in memberList)
        {
            // String == compares by value; returns 0 when the local player is not a member.
            if (cm.userId == Player.player.UserId)
            {
                return cm.contribute;
            }
        }
        return 0;
    }

    public CorpsMember getMember(string userId)
    {
        foreach (CorpsMember cm in memberList)
        {
            if (cm.userId.Equals(userId))
            {
                return cm;
            }
        }
        return null;
    }
    public void refreshContribution(string userId, int contribute)
    {
        foreach (CorpsMember cm in memberList)
        {
            // Updates every entry with this id, not just the first.
            if (cm.userId.Equals(userId))
            {
                cm.contribute = contribute;
            }
        }
    }
    public void removeMember(string userId)
    {
        foreach (CorpsMember cm in memberList)
        {
            if (cm.userId.Equals(userId))
            {
                // Returning right after Remove is required, because moving on in a foreach over a
                // list that was just changed throws.
                memberList.Remove(cm);
                return;
            }
        }
    }
    public void removeApply(string userId)
    {
        foreach (CorpsMember cm in applyList)
        {
            if (cm.userId.Equals(userId))
            {
                applyList.Remove(cm);
                return;
            }
        }
    }
    public static Corps bytesReadCorps(ByteBuffer data)
    {
        short sid = data.readShort();
        Corps corps = SampleFactory.corpsSample.getInstance(sid) as Corps;
        if (corps != null)
        {
           
            corps.bytesRead(data);
        }
        else {
            Debug.LogError("corps sid erro=" + sid);
        }
        return corps;
    }
    public override object Clone()
    {
        Corps c = (Corps)base.Clone();
        // New collections keep a clone from sharing member, applicant and tech data with the
        // sample.
        c.memberList = new List<CorpsMember>();
        c.applyList = new List<CorpsMember>();
        c.techMap = new Dictionary<byte, CorpsTech>();
        return c;
    }
    public Sample bytesRead(ByteBuffer data)
    {
        // Reads in this order: identity and progress, location and join limits, notice, leader,
        // then techs, members and applicants.
        uid = data.readUTF(false);
        CorpsIconIndex = data.readByte_();
        CorpsColor = data.readInt();
        currentExp = data.readInt();
        currentHonorPoints = data.readInt();
        stars = data.readInt();
        corpsName=data.readUTF(false);
        corpsInfo = data.readUTF(false);
        Location = data.readByte_();
        conditionType = data.readByte_();
        levelLimit=data.readShort ();
        honorLimit = data.readShort();
        notice = data.readUTF(false);
        leaderUserName = data.readUTF(false);
        leaderRoleName = data.readUTF(false);
        byte techLength = data.readByte_();
        for (byte i = 0; i < techLength; i++)
        {
            short sid = data.readShort();
            CorpsTech ct = SampleFactory.corpsTechSample.getInstance(sid) as CorpsTech;
            // Each tech record is a sid followed by its own data; Add throws if the same tech type
            // appears twice.
            ct.bytesRead(data);


            techMap.Add(ct.type, ct);
        }
        short length = data.readShort();
        
        // The lists are appended to, not cleared, so this expects the empty collections of a fresh
        // clone.
        for (int i = 0; i < length; i++)
        {
            CorpsMember cm = new CorpsMember();
            cm.bytesRead(data);
            memberList.Add(cm);
        }
        // Uses CorpsMember.CompareTo, so the highest contribution comes first; List.Sort is
        // unstable, so ties may end up in any order.
        memberList.Sort();
        // The applicant count reuses length, and applicants are left unsorted.
        length = data.readShort();
        for (int i = 0; i < length; i++)
        {
            CorpsMember cm = new CorpsMember();
            cm.bytesRead(data);
            applyList.Add(cm);
        }
		return this;
    }
    /// <summary>
    /// Listing variant: skips exp, honor, stars, notice, leader and the lists, and reads the member
    /// count instead.
    /// </summary>
    public Sample showBytesRead(ByteBuffer data)
    {
        uid = data.readUTF(false);
        CorpsIconIndex = data.readByte_();
        CorpsColor = data.readInt();
        corpsName = data.readUTF(false);
        corpsInfo = data.readUTF(false);
        Location = data.readByte_();
        conditionType = data.readByte_();
        levelLimit = data.readShort();
        honorLimit = data.readShort();
        count = data.readShort();
        return this;
    }
}
