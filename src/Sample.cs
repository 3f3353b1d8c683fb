/*
 * Base record for table-loaded game data. sid, name and asset path come from XML attributes, and
 * subclasses override init, bytesRead and bytesWrite. Clone is a shallow MemberwiseClone, so
 * reference fields stay shared until an override replaces them.
 */
using System;
using System.Xml.Serialization;
[Serializable]
public class Sample : ICloneable
{
    [XmlAttribute("sid")]
    public short sid;

    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("path")]
    public string path = string.Empty;

    public Sample()
    {

    }

    public virtual void init()
    {

    }

    /// <summary>
    /// Writes only the sid, and subclasses add their own fields.
    /// </summary>
    public virtual void bytesWrite(TorleVan.Net.ByteBuffer data)
    {
        data.writeShort(sid);
    }

    public virtual Sample bytesRead(TorleVan.Net.ByteBuffer data)
    {
        return this;
    }

    public virtual object Clone()
    {
        return this.MemberwiseClone();
    }
}
