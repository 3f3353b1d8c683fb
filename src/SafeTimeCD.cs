/*
 * Cooldown timer keyed by a short sid. On expiry it removes that sid's entry from
 * Player.player.SafeTimeCDMap if the entry is present.
 */
using UnityEngine;
using TorleVan.Net;
using System.Collections.Generic;




public class SafeTimeCD : TimeEvent
{


    public short sid;
    public SafeTimeCD()
        : base()
    {

    }

    public override TimeEvent bytesRead(ByteBuffer data)
    {

		sid=data.readShort();
        timeOverAction = overAction;
        base.bytesRead(data);
        return this;
    }

    void overAction()
    {
		if (Player.player.SafeTimeCDMap.ContainsKey( sid))
		{
			
			Player.player.SafeTimeCDMap.Remove(sid);

			

		}
    }

}
