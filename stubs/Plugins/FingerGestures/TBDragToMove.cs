// Stand-in for the FingerGestures toolbox drag-to-move script (TBDragToMove): tells dragStateEvent when a drag of
// its object starts and ends. The stand-in screen makes a drag only through DragTo (host `drop <object> <onto>`):
// the object is carried to a point, touching what it meets there (OnTriggerEnter both ways), and let go.
using UnityEngine;

public class TBDragToMove : MonoBehaviour
{
    public delegate void DragStateHandler(GameObject dragObject, bool isDragging);
    public event DragStateHandler dragStateEvent;

    public void DragTo(Vector3 position)
    {
        if (!enabled) return;
        if (dragStateEvent != null) dragStateEvent(gameObject, true);
        transform.position = position;
        Collider own = GetComponent<Collider>();
        foreach (Collider c in Physics.OverlapSphere(position, 0.5f, ~0))
        {
            if (c.gameObject == gameObject) continue;
            c.gameObject.SendMessage("OnTriggerEnter", own, SendMessageOptions.DontRequireReceiver);
            if (own != null) gameObject.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
        }
        if (dragStateEvent != null) dragStateEvent(gameObject, false);
    }
}
