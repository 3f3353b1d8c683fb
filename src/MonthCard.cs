/*
 * Month card definition from XML giving its type, time, coins and merits, plus a day count and a
 * purchase flag that starts true.
 */
using UnityEngine;
using TorleVan.Utils;
using TorleVan.Net;
using System.Xml.Serialization;

public class MonthCard : Sample
{
 
    /// <summary>
    /// 0.7天月卡
    /// 1.30天月卡
    /// </summary>
    [XmlAttribute("type")]
    public int type;

    [XmlAttribute("time")]
    public int time;

    [XmlAttribute("coins")]
    public int coins;

    [XmlAttribute("merits")]
    public int merits;

    public int days;

    public bool isBuy = true;
}
