/*
 * Refine-building timer: it reads a colonize ship uid and then the BuildingEvent fields. On expiry
 * it sends BUILDING_REFINE_UPGRADTEEND with the ship uid and the building type.
 */
using TorleVan.Net;

public class RefineBuildingEvent : BuildingEvent
{
	public int colonizeShipUid;
	
	public RefineBuildingEvent():base()
	{
	}

	public override TimeEvent bytesRead (ByteBuffer data)
	{
		colonizeShipUid = data.readInt ();
		return base.bytesRead (data);
	}

	public override void sendUpgradeOver ()
	{
		ByteBuffer bb = new ByteBuffer ();
		bb.writeShort (MessageId.MODULE);
		bb.writeByte_ (SubCode.BUILDING_REFINE_UPGRADTEEND);
		bb.writeInt (colonizeShipUid);
		bb.writeByte_ (buildingType);
		GameTcpClient.Send (bb);
	}
}
