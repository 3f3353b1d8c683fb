/*
 * Describes one corps position loaded from XML. The three constants are distinct powers of two (1,
 * 2, 4), so they can be OR-ed together as bit flags.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class CorpsPosition: Sample
{
    public const int OPERAT_MEMBER = 1;
    public const int MODIFY_NOTICE = 2;
    public const int MODIFY_INFOS = 4;
    
    [XmlAttribute("level")]
    public int level;
    
    [XmlAttribute("limits")]
    public int limits;
    
    [XmlAttribute("info")]
    public string info;

    [XmlAttribute("maxCount")]
    public int maxCount;

    [XmlAttribute("icon")]
    public string icon = string.Empty;

    
}
