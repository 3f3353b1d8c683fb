/*
 * Storage building that reports metal and crystal capacity. getInfo overwrites the shared static
 * maxima with this level's caps plus the next level's caps. It then builds one info entry for each
 * resource with a nonzero cap, giving fill fractions against that maximum.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class StoreBuilding : Building
{
    public static int METALCAP_MAX = 9000000;
    public static int CRYSTALCAP_MAX = 9000000;
    public static int PRANACAP_MAX = 200000;

    [XmlAttributeAttribute("metalCap")]
    public int metalCap;

    [XmlAttributeAttribute("crystalCap")]
    public int crystalCap;

    public StoreBuilding()
        : base()
    {
        buildLocation = 1;
        sortIndex = 90;
    }

    public override List<BuildingInfo> getInfo()
    {
        METALCAP_MAX = metalCap;
        CRYSTALCAP_MAX = crystalCap;

        // Falls back to this instance when the sample lookup returns null.
        StoreBuilding nextSample = (StoreBuilding)(SampleFactory.buildingSample.get(nextLevelSid) ?? this);
        if (nextLevelSid != 0)
        {
            // For example, metalCap 1000 and a next-level cap of 1500 give a max of 2500, so the
            // fractions are 0.4 and 0.6 and the last value is 1500; with nextLevelSid 0 the max
            // equals metalCap and the first fraction is 1.
            METALCAP_MAX += nextSample.metalCap;
            CRYSTALCAP_MAX += nextSample.crystalCap;
        }

        List<BuildingInfo> infos = new List<BuildingInfo>();
        BuildingInfo info1 = new BuildingInfo(Icon.RES_METAL, string.Empty, (float)metalCap / METALCAP_MAX, (float)nextSample.metalCap / METALCAP_MAX, metalCap, METALCAP_MAX - metalCap);
        BuildingInfo info2 = new BuildingInfo(Icon.RES_CRYSTAL, string.Empty, (float)crystalCap / CRYSTALCAP_MAX, (float)nextSample.crystalCap / CRYSTALCAP_MAX, crystalCap, CRYSTALCAP_MAX - crystalCap);
        if (metalCap > 0) { infos.Add(info1); }
        if (crystalCap > 0) { infos.Add(info2); }
        return infos;
    }
}
