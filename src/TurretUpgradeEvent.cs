/*
 * Turret upgrade timer: it reads a fort uid. On expiry it removes that uid from the player's
 * TurretUpgradeEvents map if present, then sends TURRET_UPGRAD_END with the uid to the server.
 */
using System.Collections.Generic;
using TorleVan.Net;


	public class TurretUpgradeEvent : TimeEvent
	{
		public int fortUid;
		
		public TurretUpgradeEvent () : base ()
		{
		}
		
		public override TimeEvent bytesRead (ByteBuffer data)
		{
		fortUid = data.readInt();
         timeOverAction = turretUpgradeDone;
         base.bytesRead(data);
         return this;
		}
		
		private void turretUpgradeDone()
		{
			if(Player.player.TurretUpgradeEvents.ContainsKey(fortUid))
			{
				Player.player.TurretUpgradeEvents.Remove(fortUid);
			}

			ByteBuffer bb = new ByteBuffer ();
			bb.writeShort (MessageId.MODULE);
			bb.writeByte_ (SubCode.TURRET_UPGRAD_END);
			bb.writeInt (fortUid);
			GameTcpClient.Send (bb);

		}
		
	}
