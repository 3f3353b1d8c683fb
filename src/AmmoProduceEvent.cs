/*
 * Ammo production timer: bytesRead takes the uid ahead of the shared timing fields, and on expiry
 * ammoBuildDone sends a module message with sub-code 34 and that uid.
 */
using TorleVan.Net;


	public class AmmoProduceEvent : TimeEvent
	{
		private const byte AMMO_PRODUCT_END = 34;

		public int uid;
		public AmmoProduceEvent()
			: base()
		{
		}

		public override TimeEvent bytesRead(ByteBuffer data)
		{
			uid = data.readInt ();
			timeOverAction = ammoBuildDone;
			base.bytesRead(data);
			return this;
		}

		private void ammoBuildDone ()
		{
			// A round unloaded meanwhile has nothing to report.
			if (Player.player == null || Player.player.getAmmo(uid) == null)
				return;
			ByteBuffer bb = new ByteBuffer ();
			bb.writeShort (MessageId.MODULE);
			bb.writeByte_ (AMMO_PRODUCT_END);
			bb.writeInt (uid);
			GameTcpClient.Send (bb); 
		}
	}
