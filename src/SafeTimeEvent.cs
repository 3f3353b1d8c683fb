/*
 * Timed event that clears Player.player.safeTimeEvent to null when it expires.
 */
using UnityEngine;
using TorleVan.Net;

public class SafeTimeEvent : TimeEvent {

	public SafeTimeEvent(){
	
	
	
	}

	public override TimeEvent bytesRead(ByteBuffer data)
	{
		timeOverAction = overAction;
		base.bytesRead(data);
		return this;
	}
	void overAction(){
		Player.player.safeTimeEvent = null;

	}

}
