/*
 * Ship refine timer for a ship at a colonize site: it reads three identifiers ahead of the shared
 * timing fields, and on expiry sends SHIP_REFINE_UPEND with all three to the server.
 */
using TorleVan.Net;

public class RefineShipUpEvent : TimeEvent
{
    private int colonizeUID;
    private int shipUid;
    private byte bldType;

     public RefineShipUpEvent()
        : base()
    {
    }


     public override TimeEvent bytesRead(ByteBuffer data)
     {
         // The read order is colonize uid, building type, ship uid, and sendUpOver writes them
         // back in that same order.
         colonizeUID = data.readInt ();
         bldType = data.readByte_ ();
         shipUid = data.readInt ();
         timeOverAction = sendUpOver;
         base.bytesRead (data);
         return this;
     }
     public void sendUpOver(){
         ByteBuffer bb = new ByteBuffer ();
         bb.writeShort (MessageId.MODULE);
         bb.writeByte_ (SubCode.SHIP_REFINE_UPEND);
         bb.writeInt (colonizeUID);
         bb.writeByte_ (bldType);
         bb.writeInt (shipUid);
         GameTcpClient.Send (bb);
     }
}
