// Stand-in for the FingerGestures recognizer components: each one names the message it sends (EventMessageName,
// "On" + gesture name by default) and raises OnGesture for every gesture it recognizes.
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    public enum SelectionType
    {
        None,
        Selection
    }

    public string EventMessageName;
    // Whether the handlers on the touched object hear of it too (a tap named by the host always reaches it).
    public SelectionType SendMessageToSelection = SelectionType.Selection;
    public int RequiredFingerCount = 1;
    public bool IsExclusive;
    public int MaxSimultaneousGestures = 1;
}

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture
{
    public delegate void GestureEventHandler(T gesture);
    public event GestureEventHandler OnGesture;

    protected GestureRecognizerTS()
    {
        EventMessageName = "On" + typeof(T).Name.Replace("Gesture", "");
    }

    // Tells the subscribers and the handlers on this recognizer's object.
    internal void Raise(T gesture)
    {
        if (OnGesture != null)
            OnGesture(gesture);
        gameObject.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
    }
}

public class TapRecognizer : GestureRecognizerTS<TapGesture> { }

public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
    public bool ApplySameDirectionConstraint = true;
}

public class PinchRecognizer : GestureRecognizerTS<PinchGesture> { }

public class TwistRecognizer : GestureRecognizerTS<TwistGesture> { }
