/*
 * Corps technology definition loaded from XML, plus the player's current experience in it.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class CorpsTech:Tech
{
    [XmlAttribute("needCorpsLevel")]
    public int needCorpsLevel;
    
    [XmlAttribute("levelUpNeedExp")]
    public int levelUpNeedExp;
    
    [XmlAttribute("increasePer")]
    public float increasePer;


    public int currentExp;


    public override Sample bytesRead(ByteBuffer data)
    {
        // Only the current experience comes from the buffer; the XML fields and the base Tech
        // state stay as they were loaded.
        currentExp = data.readInt();
        return this;
    }

}
