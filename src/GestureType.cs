/*
 * The gesture a WhenFingerGestures trigger waits for (Pitch is the pinch).
 */
public enum GestureType
{
    Tap,
    Drag,
    Pitch,
}
