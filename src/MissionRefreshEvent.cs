/*
 * Timed event that reads only the shared remaining and total times and sets no expiry action.
 */
using UnityEngine;
using TorleVan.Net;


public class MissionRefreshEvent : TimeEvent
{



    public MissionRefreshEvent()
        : base()
    {


    }

    public override TimeEvent bytesRead(ByteBuffer data)
    {


        base.bytesRead(data);
        return this;
    }

}
