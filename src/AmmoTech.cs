/*
 * An ammunition tech row that adds ammoSid to Tech. bytesRead reads nothing, so it adds no fields
 * to the wire form.
 */
using System.Xml.Serialization;
using TorleVan.Net;

/// <summary>
/// 弹药科技
/// </summary>
public class AmmoTech : Tech
{
	
	[XmlAttribute("ammoSid")]
	public short ammoSid;
	
	public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
    }

    public override Sample bytesRead(ByteBuffer data)
    {
        return this;
    }
}
