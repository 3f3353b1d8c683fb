/*
 * Research timer built with a tech sid. It reads the tech type, and on expiry drops that type from
 * the player's TechUpgradeEvents map and reports TECH_UPGRADE_END for it to the server.
 */
using TorleVan.Net;
using System.Collections.Generic;

public class TechUpgradeEvent : TimeEvent
{
    public byte techType;
	public short techSid;
	public TechUpgradeEvent(short techSid)
	{
		this.techSid = techSid;
	}
    public override TimeEvent bytesRead(ByteBuffer data)
    {
        timeOverAction = ResearchDone;
        techType = data.readByte_();
        base.bytesRead(data);
        return this;
    }

    public void ResearchDone()
    {
    	
        if (Player.player != null && Player.player.TechUpgradeEvents.ContainsKey(techType))
        {
            Player.player.TechUpgradeEvents.Remove(techType);
           
        }

		// The message is sent even when Player.player is null or has no entry.
		ByteBuffer bb = new ByteBuffer ();
		bb.writeShort (MessageId.MODULE);
		bb.writeByte_ (SubCode.TECH_UPGRADE_END);
		bb.writeByte_ (techType);
		GameTcpClient.Send (bb);
    }
}
