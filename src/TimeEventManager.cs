/*
 * Holds a shared static list of running timers. The timer coroutine checks the list every 0.1
 * seconds, runs the action of each expired event it finds and drops that event from the list.
 * addTimeEvent, DelyAction and removeTimeEvent change the list while holding a lock on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

public class TimeEventManager
{
    static List<TimeEvent> events = new List<TimeEvent>();
    const float SEC = 0.1f;

    public static void clear()
    {
        events.Clear();
    }

    /// <summary>
    /// Events fire only while a coroutine is driving this enumerator; the loop never ends on its
    /// own.
    /// </summary>
    public static IEnumerator timer()
    {
        while (true)
        {

            lock (events)
            {
                for (int i = 0; i < events.Count; i++)
                {
                    TimeEvent te = events.Get(i);
                    if (te.isOver())
                    {
                        if (te.timeOverAction != null)
                        {
                            // The action runs before removal, so an action that calls
                            // removeTimeEvent (as BuildingEvent does) removes the event first; C#
                            // lock is reentrant on the same thread, so this does not deadlock.
                            te.timeOverAction();
                        }
                        events.Remove(te);
                    }
                }
            }

            yield return new WaitForSeconds(SEC);
        }
    }

    public static void addTimeEvent(TimeEvent timeEvent)
    {
        lock (events)
        {
            events.Add(timeEvent);
        }
    }


    public static void DelyAction(float delySec, TimeEvent.TimeOverAction callBack)
    {
        lock (events)
        {
            DelyEvent te = new DelyEvent(delySec, callBack);
            // startup registers the event through addTimeEvent, which takes the same lock again on
            // this thread.
            te.startup();
        }

    }


    public static void removeTimeEvent(TimeEvent timeEvent)
    {
        if (timeEvent == null)
        {
            return;
        }

        lock (events)
        {
            if (events.Contains(timeEvent))
            {
                events.Remove(timeEvent);
            }
        }
    }

}
