/*
 * A ship tech row (sample.shiptech.xml) that adds shipSid to Tech: the ship sample a tech level
 * unlocks for its ship type. Like AmmoTech and FlagShipTech, bytesRead reads nothing, so the sid
 * alone is the wire form.
 */
using System.Xml.Serialization;
using TorleVan.Net;

public class ShipTech : Tech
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
