/// <summary>
/// Holds a delay and a callback; it reads no server data, and TimeEventManager runs callBack once
/// delySec has passed after startup.
/// </summary>
public class DelyEvent : TimeEvent
{
    public DelyEvent(float delySec, TimeOverAction callBack)
    {
        this.remainTime = delySec;
        this.timeOverAction = callBack;
    }
}
