// Stand-in for the FingerGestures gesture objects (Gesture, TapGesture, DragGesture, PinchGesture, TwistGesture)
// and the finger hover event: what a recognizer hands to the OnTap/OnDrag/OnPinch/OnTwist handlers.
using UnityEngine;

public abstract class Gesture
{
    // The object under the finger, null where the finger touched nothing.
    public GameObject Selection;
    public RaycastHit Hit;
}

public enum GestureRecognitionState
{
    Started,
    InProgress,
    Ended
}

public class TapGesture : Gesture
{
    // A tap on the given object (null: on empty space); the hit point is the object's position.
    public TapGesture(GameObject selection)
    {
        Selection = selection;
        if (selection != null)
            Hit.point = selection.transform.position;
    }
}

public class DragGesture : Gesture
{
    public GestureRecognitionState State;
    public Vector2 DeltaMove;
}

public class PinchGesture : Gesture
{
    public float Delta;
}

public class TwistGesture : Gesture
{
    public float DeltaRotation;
}

public enum FingerHoverPhase
{
    Enter,
    Exit
}

public class FingerHoverEvent
{
    public FingerHoverPhase Phase;
}
