/*
 * XML-mapped buff adding icon, percent and cost attributes to Sample.
 */
using System.Xml.Serialization;

public class Buff : Sample
{
    [XmlAttribute("icon")]
    public string icon;
    [XmlAttribute("percent")]
    public float percent;
    [XmlAttribute("cost")]
    public int cost;
}
