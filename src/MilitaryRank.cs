/*
 * One military rank from XML, linked to the next rank through nextLevelSid, with score thresholds
 * and an addition factor.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class MilitaryRank: Sample
{
    [XmlAttribute("level")]
    public short level;

    [XmlAttribute("nextLevelSid")]
    public short nextLevelSid;

    [XmlAttribute("rankIcon")]
    public string rankIcon;

    [XmlAttribute("minScore")]
    public int minScore;

    [XmlAttribute("needScore")]
    public int needScore;

    [XmlAttribute("addition")]
    public float addition;
}
