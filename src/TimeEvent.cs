/*
 * Base for countdown timers measured on Unity's realtimeSinceStartup clock. Subclasses read their
 * own fields, set timeOverAction, then call base.bytesRead. That reads the remaining and total
 * times and calls startup, which fixes the start and end times and registers the timer with
 * TimeEventManager. The manager then polls isOver and runs the action.
 */
using TorleVan.Net;

public abstract class TimeEvent
{
    public delegate void TimeOverAction();
    public float remainTime;
    public float allTime;
    public float startTime;
    public float endTime;
    public TimeOverAction timeOverAction;

    public float RemainTime
    {
        get
        {
            remainTime = endTime - UnityEngine.Time.realtimeSinceStartup;
            if (remainTime < 0)
            {
                remainTime = 0;
            }
            return remainTime;
        }
    }

    protected TimeEvent()
    {

    }

    public void startup()
    {
        startTime = UnityEngine.Time.realtimeSinceStartup;
        endTime = startTime + remainTime;
        TimeEventManager.addTimeEvent(this);
    }

    public float getPercent()
    {
        float curTime = UnityEngine.Time.realtimeSinceStartup;
        // A timer that was never started has endTime 0, so it reports 0 progress here and isOver
        // stays false.
        if (endTime == 0 || startTime == 0)
        {
            return 0;
        }
        remainTime = endTime - curTime;
        if (remainTime < 0)
        {
            remainTime = 0;
        }
        // For example, allTime 100 with 30 remaining gives (100 - 30) / 100 = 0.7.
        return (allTime - remainTime) / allTime;
    }

    public bool isOver()
    {
        if (endTime == 0)
        {
            return false;
        }
        if (UnityEngine.Time.realtimeSinceStartup >= endTime)
        {
            remainTime = 0;
            return true;
        }
        return false;
    }
    public virtual TimeEvent bytesRead(ByteBuffer data)
    {
        remainTime = data.readInt();
        allTime = data.readInt();
        startup();
        return this;
    }

   

}
