/*
 * Represents one entry in a ship build queue. `bytesRead` decodes it from a network buffer, and
 * `BuildCount` is a bindable count clamped at zero. `getLastTime` estimates the remaining time
 * from the per-unit time and a start timestamp on the Time.realtimeSinceStartup clock.
 * ShipBuildDataComparer orders entries by `timeOrder`, and `copyof` takes the count, total and
 * `BuildTime` from a newer entry.
 */
using UnityEngine;
using System.Collections;
using EZData;
using System.Collections.Generic;

/// <summary>
/// Orders build queue entries by timeOrder; a null sorts first, and equal orders return 0.
/// </summary>
public class ShipBuildDataComparer : IComparer<ShipBuildData>
{


    public int Compare(ShipBuildData x, ShipBuildData y)
    {
        if (x == null)
        {
            return y == null ? 0 : -1;
        }
        if (y == null)
        {
            return 1;
        }
        // Entries with the same timeOrder compare as equal; their relative order after an
        // unstable sort is not fixed.
        if (x.timeOrder == y.timeOrder)
        {
            return 0;
        }
        if (x.timeOrder > y.timeOrder)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}

public class ShipBuildData : EZData.Context {
    public byte shipType;
    /// <summary>
    /// Per-unit build time used in `getLastTime`. It is separate from the bindable `BuildTime`
    /// property, which only decides whether elapsed time is subtracted.
    /// </summary>
    public int buildTime;
    public int allTime;
    /// <summary>
    /// Start timestamp on the Time.realtimeSinceStartup clock.
    /// </summary>
    public float CurrentStartTime;
    public int timeOrder;
    public ShipBuildData(byte shipType, int count, float startTime)
    {
        this.shipType = shipType;
        this.BuildCount = count;
        this.CurrentStartTime = startTime;
    }

    private readonly EZData.Property<int> _privateBuildCountProperty = new EZData.Property<int>();
    public EZData.Property<int> BuildCountProperty { get { return this._privateBuildCountProperty; } }
    /// <summary>
    /// Negative counts are stored as 0, so the count never makes `BuildCount * buildTime` negative.
    /// </summary>
    public int BuildCount { get { return this.BuildCountProperty.GetValue(); } set {
            if (value < 0)
            {
                value = 0;
            }
            this.BuildCountProperty.SetValue(value); } }
    private readonly EZData.Property<string> _privateShipiconProperty = new EZData.Property<string>();
    public EZData.Property<string> ShipiconProperty { get { return this._privateShipiconProperty; } }
    public string Shipicon { get { return this.ShipiconProperty.GetValue(); } set { this.ShipiconProperty.SetValue(value); } }
    private readonly EZData.Property<float> _privateBuildTimeProperty = new EZData.Property<float>();
    public EZData.Property<float> BuildTimeProperty { get { return this._privateBuildTimeProperty; } }
    public float BuildTime { get { return this.BuildTimeProperty.GetValue(); } set { this.BuildTimeProperty.SetValue(value); } }

    /// <summary>
    /// While `BuildTime` is positive, returns the total time for the remaining units minus the time
    /// elapsed since `CurrentStartTime`. Example: 3 units at 10 each, started 4 seconds ago, gives
    /// 30 - 4 = 26. With `BuildTime` at 0 or below, as right after `bytesRead`, it returns the full
    /// 30.
    /// </summary>
    public float getLastTime()
    {
        if (BuildTime > 0)
        {
            return BuildCount * buildTime - (Time.realtimeSinceStartup - CurrentStartTime);
        }
        else
        {
            return BuildCount * buildTime;
        }
    }

    /// <summary>
    /// Fields must be read in exactly this order to stay aligned with the buffer. The start value
    /// is treated as time already elapsed, so `CurrentStartTime` = now - `startTime`; for example,
    /// `startTime` 5 read at 100 gives 95. `BuildTime` is left at 0.
    /// </summary>
    public static ShipBuildData bytesRead(TorleVan.Net.ByteBuffer data)
    {
        //定义为byte，为了兼容船只类型数量的扩展
        byte type = data.readByte_();
        short count = data.readShort();
        int timeOrder = data.readInt();
        int bTime = data.readInt();
        long startTime = data.readInt();
        int allTime = data.readInt();
        return new ShipBuildData(type, count,Time.realtimeSinceStartup - startTime) { buildTime = bTime, allTime = allTime, timeOrder = timeOrder };
    }

    /// <summary>
    /// Copies only `allTime`, `BuildCount` and `BuildTime`. Ship type, order, per-unit time and
    /// start time keep this entry's own values.
    /// </summary>
    public void copyof(ShipBuildData data)
    {
        allTime = data.allTime;
        BuildCount = data.BuildCount;
        BuildTime = data.BuildTime;
    }

    public override string ToString()
    {
        return string.Format("[order:{0}/type:{1}/count:{2}]", timeOrder, shipType, BuildCount);
    }
}
