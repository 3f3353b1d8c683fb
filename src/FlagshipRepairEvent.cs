/*
 * Flagship repair timer: it reads a ship type byte, and on expiry sends a module message with
 * sub-code 24 and that ship type to the server.
 */
using TorleVan.Net;


	public class FlagshipRepairEvent : TimeEvent
	{
		private const byte SHIP_REPAIR_END = 24;

		public byte shipType;
		
		public FlagshipRepairEvent () : base ()
		{
		}
		
		public override TimeEvent bytesRead (ByteBuffer data)
		{
		shipType = data.readByte_();
         timeOverAction = repairDone;
         base.bytesRead(data);
         return this;
		}
		
		private void repairDone()
		{
			ByteBuffer bb = new ByteBuffer ();
			bb.writeShort (MessageId.MODULE);
			bb.writeByte_ (SHIP_REPAIR_END);
			bb.writeByte_ (shipType);
			GameTcpClient.Send (bb); 
		}
		
	}
