// Stand-in for the FingerGestures toolbox pinch-zoom camera (TBPinchZoom): switched on and off with the pan view;
// the stand-in screen makes no pinches, so it has nothing else to do.
using UnityEngine;

public class TBPinchZoom : MonoBehaviour
{
}
