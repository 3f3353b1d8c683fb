/*
 * Trigger event that fires on FingerGestures gesture events whose kind matches gestureType; only
 * tap, drag and pinch gestures are recognized.
 */
using System;
using TorleVan.Trigger;

[Serializable]
public class WhenFingerGestures : Event
{
	public GestureType gestureType;

	public WhenFingerGestures()
	{

	}

	public override void init()
	{
		FingerGestures.OnGestureEvent += HandleOnGestureEvent;
	}

	private void HandleOnGestureEvent (Gesture gesture)
	{
		// Compares the exact runtime type, so subclasses of these gesture types do not match; a
		// PinchGesture matches GestureType.Pitch.
		if (gesture.GetType().Equals(typeof(TapGesture))) {
			if (gestureType == GestureType.Tap) {
				callEvent();
			}
		} else if (gesture.GetType().Equals(typeof(DragGesture))) {
			if (gestureType == GestureType.Drag) {
				callEvent();
			}
		} else if (gesture.GetType().Equals(typeof(PinchGesture))) {
			if (gestureType == GestureType.Pitch) {
				callEvent();
			}
		}
		
	}

	public override string ToString ()
	{
		return "WhenFingerGestures";
	}
}
