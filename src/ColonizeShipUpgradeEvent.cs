/*
 * Colonize-ship upgrade timer: it reads the ship uid ahead of the shared timing fields, and on
 * expiry sends a module message with COLONIZ_SHIPUP_END and that uid.
 */
using System.Xml.Serialization;
using TorleVan.Net;

public class ColonizeShipUpgradeEvent : TimeEvent
{
    public int shipUid;
    public ColonizeShipUpgradeEvent()
        : base()
    {
    }

     public override TimeEvent bytesRead(ByteBuffer data)
     {
         shipUid = data.readInt();
         timeOverAction = sendUpOver;
         base.bytesRead(data);
         return this;
     }
     void sendUpOver()
     {
         ByteBuffer bb = new ByteBuffer();
         bb.writeShort (MessageId.MODULE);
         bb.writeByte_(SubCode.COLONIZ_SHIPUP_END);
         bb.writeInt (shipUid);
         GameTcpClient.Send (bb);  
     }

}
