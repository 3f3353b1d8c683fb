// Stand-in for the FingerGestures toolbox drag-to-move script (TBDragToMove): tells dragStateEvent when a drag of
// its object starts and ends; the stand-in screen makes no drags, so it never fires.
using UnityEngine;

public class TBDragToMove : MonoBehaviour
{
    public delegate void DragStateHandler(GameObject dragObject, bool isDragging);
    public event DragStateHandler dragStateEvent;
}
