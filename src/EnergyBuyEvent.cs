/*
 * Timed event that reads a buy count byte before the shared timing fields and sets no expiry
 * action.
 */
using UnityEngine;
using TorleVan.Net;

public class EnergyBuyEvent : TimeEvent {
	public byte buyCount=0;
	public EnergyBuyEvent(){
	
	
	
	}
	public override TimeEvent bytesRead(ByteBuffer data)
	{
		buyCount = data.readByte_();
		base.bytesRead(data);
		return this;
	}
	
	
}
