/*
 * Portal building whose only stat is population, always placed at build location 1. getInfo adds
 * the next level's popNum from the shared building sample table to build one comparison bar.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
public class PortalBuilding : Building
{
    [XmlAttribute("popNum")]
    public int popNum;

    public PortalBuilding()
    {
        this.buildLocation = 1;
        sortIndex = 50;
    }

    public static int POP_MAX = 0;
    /// <summary>
    /// Example: popNum 10 and next level 15 give POP_MAX 25, bars 0.4 and 0.6, value 10 with 15
    /// remaining. POP_MAX is static, so the last call wins.
    /// </summary>
    public override List<BuildingInfo> getInfo()
    {
        POP_MAX = this.popNum;
        PortalBuilding data = (PortalBuilding)(SampleFactory.buildingSample.get(nextLevelSid) ?? this);
        if (nextLevelSid != 0)
        {
            POP_MAX += data.popNum;
        }

        List<BuildingInfo> infos = new List<BuildingInfo>();

        BuildingInfo popInfo = new BuildingInfo("Icon_Set up_team", Localization.Get("Formation_pop"), (float)popNum / (float)POP_MAX, (float)data.popNum / (float)POP_MAX, popNum, POP_MAX - popNum);

        infos.Add(popInfo);
        return infos;
    }
}
