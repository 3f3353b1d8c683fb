/*
 * Turret production timer: it reads a fort sid and uid. On expiry it removes the uid from the
 * player's TurretProduceEvents map and sends TURRET_PRODUCT_END with that uid.
 */
using System.Collections.Generic;
using TorleVan.Net;


	public class TurretProduceEvent : TimeEvent
	{
		public short fortSid;
		public int fortUid;
		
		public TurretProduceEvent () : base ()
		{
		}
		
		
		public override TimeEvent bytesRead (ByteBuffer data)
		{
		// fortSid must be read to stay aligned with the stream, but it is not included in the
		// completion message.
		fortSid = data.readShort();
         fortUid = data.readInt();
         timeOverAction = turretBuildDone;
         base.bytesRead(data);
         return this;
		}
		
		private void turretBuildDone()
		{
			if(Player.player.TurretProduceEvents.ContainsKey(fortUid))
			{
				Player.player.TurretProduceEvents.Remove(fortUid);
				
			}

			ByteBuffer bb = new ByteBuffer ();
			bb.writeShort (MessageId.MODULE);
			bb.writeByte_ (SubCode.TURRET_PRODUCT_END);
			bb.writeInt (fortUid);
			GameTcpClient.Send (bb);
		}
	}
