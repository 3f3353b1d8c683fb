/*
 * Loads the contents file once into a static instance and answers cost and level lookups from it.
 * initContents must run first; otherwise every getter logs an error and returns 0 or null. Time
 * and resource costs are piecewise linear: the first TimeCost or ResCost whose range holds the
 * input prices it, and the result is 1 when no range matches.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public class GameContents
{
    [XmlIgnore]
    private const string CONTENT_PATH = "contents.xml";
    [XmlIgnore]
    private static GameContents Contents;

    [XmlArray("timeCostList"), XmlArrayItem("timeCost")]
    public TimeCost[] timeCostList;

    [XmlArray("resCostList"), XmlArrayItem("resCost")]
    public ResCost[] resCostList;

    [XmlArray("expList"), XmlArrayItem("PlayerLevel")]
    public PlayerLevel[] expList;

    public static int[] scvCost = new int[] { 0, 500, 1000, 2000};

    // Coins a global chat message costs.
    public static int chatCost = 10;

    public static int[] evolveLevel = new int[]{10, 20, 40, 80, 100};
    #region 公用接口

    //初始化数据文件
    public static void initContents()
    {
        Contents = (GameContents)SampleFactory.LoadFile(CONTENT_PATH, typeof(GameContents));
    }

    //通过时间获取花费
    public static int getTimeCost(float remainTime)
    {
        if (Contents == null)
        {
            Debug.LogError("need initContents");
            return 0;
        }
        // Zero or negative time costs nothing and never reaches the range search.
        if (remainTime <= 0)
            return 0;

        foreach (TimeCost tc in Contents.timeCostList)
        {
            if (tc.inRange(remainTime))
            {
                return tc.getCost(remainTime);
            }
        }

        // Input that falls outside every configured range gets a flat cost of 1.
        return 1;
    }

    public static int getResCost(int res)
    {
        if (Contents == null)
        {
			Debug.LogError("need initContents");
            return 0;
        }

        if (res <= 0)
            return 0;

        foreach (ResCost rc in Contents.resCostList)
        {
			if (rc.inRange(res))
            {
				return rc.getCost(res);
            }
        }
        return 1;
    }

    public static PlayerLevel getPlayerLevel(short sid)
    {
        if (Contents == null)
        {
            Debug.LogError("need initContents");
            return null;
        }


        // Linear search by sid; the first match wins, and the result is null when the sid is
        // absent.
        foreach (PlayerLevel p in Contents.expList)
        {
            if (p.sid == sid)
            {
                return p;
            }
        }

        return null;
    }
    #endregion
}


[Serializable]
public class TimeCost
{
    [XmlAttribute]
    public float rangeMin;
    [XmlAttribute]
    public float rangeMax;
    [XmlAttribute]
    public float range;
    [XmlAttribute]
    public float a;
    [XmlAttribute]
    public float b;
    [XmlAttribute]
    public float costMax;

    public bool inRange(float time)
    {
        return time >= this.rangeMin && time <= this.rangeMax;
    }

    public int getCost(float remainTime)
    {
        if (remainTime <= 0)
            return 0;
        

        // Cost grows linearly from the start of the range. For example, rangeMin 61, range 60, a
        // 10, b 5 and remainTime 90 give ceil(10/60 * 30 + 5) = 10.
        return (int)Math.Ceiling((a / range) * (remainTime - (rangeMin - 1)) + b);
    }

    public override string ToString()
    {
        return string.Format("rangeMin:{0}, rangeMax:{1}, range:{2} a:{3}, b:{4} costMax:{5}", this.rangeMin, this.rangeMax, this.range, this.a, this.b, this.costMax);
    }
}

[Serializable]
public class ResCost
{
    [XmlAttribute]
    public double rangeMin;
    [XmlAttribute]
    public double rangeMax;
    [XmlAttribute]
    public double range;
    [XmlAttribute]
    public double a;
    [XmlAttribute]
    public double b;
    [XmlAttribute]
    public double costMax;

    public bool inRange(int time)
    {
        return time >= this.rangeMin && time <= this.rangeMax;
    }

    public int getCost(double resource)
    {
        if (resource <= 0)
            return 0;

        // Same formula as TimeCost in double precision. For example, rangeMin 1, range 100, a 20,
        // b 0 and resource 50 give ceil(0.2 * 50) = 10.
        return (int)Math.Ceiling(((a / range) * (resource - (rangeMin - 1)) + b));
    }

    public override string ToString()
    {
        return string.Format("rangeMin:{0}, rangeMax:{1}, range:{2} a:{3}, b:{4} costMax:{5}", this.rangeMin, this.rangeMax, this.range, this.a, this.b, this.costMax);
    }
}

/// <summary>
/// One player level row, looked up by sid through getPlayerLevel.
/// </summary>
[Serializable]
public class PlayerLevel
{
    [XmlAttribute]
    public short sid;
    [XmlAttribute]
    public int level;
    [XmlAttribute]
    public string name;
    [XmlAttribute]
    public int needExp;
    
    [XmlAttribute]
    public int searchPvPNeedMetal;
}
