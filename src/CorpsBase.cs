/*
 * Holds one corps level's settings read from XML attributes and reports the single buff that level
 * grants. Both lookup methods test the factors in the same order (attack, then armor, then action
 * recovery), so the buff name and the percentage they return always describe the same factor.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class CorpsBase : Sample
{
    [XmlAttribute("type")]
    public byte type;

    [XmlAttribute("level")]
    public byte level;

    [XmlAttribute("info")]
    public string info;

    [XmlAttribute("atkFactor")]
    public float atkFactor;

    [XmlAttribute("armorFactor")]
    public float armorFactor;

    [XmlAttribute("actRecoverFactor")]
    public float actRecoverFactor;
    
    public string getBuffName()
    {
        if(atkFactor > 0) 
        {
            return "ATK_BUF";
        }
        else if(armorFactor > 0)
        {
            return "DEF_BUF";
        }
        else if(actRecoverFactor > 0)
        {
            return "ENERGY_BUF";
        }

        // With no positive factor the name is empty, and getBufferPerent returns 0 for the same
        // input.
        return string.Empty;
    }

    public float getBufferPerent()
    {
        if (atkFactor > 0)
        {
            return atkFactor;
        }
        else if (armorFactor > 0)
        {
            return armorFactor;
        }
        else if (actRecoverFactor > 0)
        {
            return actRecoverFactor;
        }

        return 0;
    }

    /// <summary>
    /// Adds nothing to the base read, so no corps-specific fields come from the buffer.
    /// </summary>
    public override Sample bytesRead(ByteBuffer data)
    {            
        return base.bytesRead(data);
    }

}
