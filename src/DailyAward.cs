/*
 * One day's login reward from XML: the crystal, metal and coin amounts for a given day number.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class DailyAward : Sample
{
    [XmlAttribute("day")]
    public int day;
    
    [XmlAttribute("crystal")]
    public int crystal;

    [XmlAttribute("metal")]
    public int metal;

    [XmlAttribute("coin")]
    public int coin;

}
