/*
 * A TimeEvent subtype with only an empty constructor, so it uses the base parsing and timing
 * unchanged.
 */
using UnityEngine;

public class SlgStarStringBuildEvent : TimeEvent {
	public SlgStarStringBuildEvent ()
	{
	}
}
