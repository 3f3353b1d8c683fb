/*
 * Timed event that reads a building type byte before the timing fields and sets no expiry action.
 */
using TorleVan.Net;

public class RefineSpeedUpEvent : TimeEvent
{
	public byte buildingType;
	public RefineSpeedUpEvent(){}

	public override TimeEvent bytesRead (ByteBuffer data)
	{
		buildingType = data.readByte_ ();
		base.bytesRead (data);
		return this;
	}
}
