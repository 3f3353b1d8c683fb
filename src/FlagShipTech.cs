/*
 * Flagship technology tied to a ship sid from XML. It adds nothing to the base write and reads
 * nothing from the buffer.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;


public class FlagShipTech : Tech
{
    [XmlAttribute("shipSid")]
    public short shipSid;

    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
    }

    public override Sample bytesRead(ByteBuffer data)
    {
        return this;
    }
}
