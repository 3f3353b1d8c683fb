// Stand-in for the FingerGestures manager: the global gesture event and the fingers on the screen. The host's
// `tap <object>` calls FingerGestures.Tap(go), which does what a finger lifted over that object does (`tapat`: over
// a point of it); `drag` and `pinch` call Drag and Pinch.
using System.Collections.Generic;
using UnityEngine;

public static class FingerGestures
{
    public delegate void GestureEventHandler(Gesture gesture);
    public static event GestureEventHandler OnGestureEvent;

    // Screen positions of the fingers down; the stand-in screen only takes whole taps, so none stay down.
    public static readonly List<Vector2> Touches = new List<Vector2>();

    // Raises the tap on every enabled TapRecognizer (their OnGesture and the handlers on their objects), sends
    // "OnTap" to the selection, and raises OnGestureEvent. point: where the finger hits the selection (its
    // position when not given).
    public static TapGesture Tap(GameObject selection, Vector3? point = null)
    {
        TapGesture gesture = new TapGesture(selection);
        if (point != null) gesture.Hit.point = point.Value;
        bool toSelection = selection != null;
        foreach (TapRecognizer r in Object.FindObjectsOfType<TapRecognizer>())
        {
            if (!r.enabled) continue;
            r.Raise(gesture);
            if (r.gameObject == selection) toSelection = false;
        }
        if (toSelection)
            selection.SendMessage("OnTap", gesture, SendMessageOptions.DontRequireReceiver);
        if (OnGestureEvent != null)
            OnGestureEvent(gesture);
        return gesture;
    }

    // A one-finger drag over empty space (host `drag`): every enabled DragRecognizer hears it move by delta, then end.
    public static DragGesture Drag(Vector2 delta)
    {
        DragGesture gesture = new DragGesture { State = GestureRecognitionState.InProgress, DeltaMove = delta };
        DragRecognizer[] all = Object.FindObjectsOfType<DragRecognizer>();
        foreach (DragRecognizer r in all) if (r.enabled) r.Raise(gesture);
        gesture.State = GestureRecognitionState.Ended;
        gesture.DeltaMove = Vector2.zero;
        foreach (DragRecognizer r in all) if (r.enabled) r.Raise(gesture);
        if (OnGestureEvent != null)
            OnGestureEvent(gesture);
        return gesture;
    }

    // Two fingers closing in or spreading out by delta (host `pinch`), heard by every enabled PinchRecognizer.
    public static PinchGesture Pinch(float delta)
    {
        PinchGesture gesture = new PinchGesture { Delta = delta };
        foreach (PinchRecognizer r in Object.FindObjectsOfType<PinchRecognizer>()) if (r.enabled) r.Raise(gesture);
        if (OnGestureEvent != null)
            OnGestureEvent(gesture);
        return gesture;
    }
}
