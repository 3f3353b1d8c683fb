/*
 * Describes one achievement from XML attributes, with preAchSid naming a prerequisite and
 * needValue a target amount. bytesRead fills only the progress value, from a four-byte int in the
 * server buffer.
 */
using TorleVan.Net;
using System.Xml.Serialization;

public class Achievement : Sample
{
    [XmlAttribute("googlePlayID")]
    public string googlePlayID;

    [XmlAttribute("level")]
    public int level;

    [XmlAttribute("info")]
    public string info;

    [XmlAttribute("difficulty")]
    public int difficulty;

    [XmlAttribute("preAchSid")]
    public int preAchSid;

    [XmlAttribute("exp")]
    public int exp;

    [XmlAttribute("coin")]
    public int coin;

    [XmlAttribute("needValue")]
    public int needValue;

    /// <summary>
    /// Never loaded from XML; only bytesRead sets it.
    /// </summary>
    [XmlIgnore]
    public int value;//当前进度

    public override Sample bytesRead(ByteBuffer data)
    {
        this.value = data.readInt();
        return this;
    }
}
