using UnityEngine;
using TorleVan.Net;


public class StarRefreshTimeEvent : TimeEvent
{



    public StarRefreshTimeEvent()
        : base()
    {

    }

    /// <summary>
    /// The end action is empty, so the event only expires.
    /// </summary>
    public override TimeEvent bytesRead(ByteBuffer data)
    {

        timeOverAction = overAction;
        base.bytesRead(data);
        return this;
    }

    void overAction()
    {
      
    }

}
