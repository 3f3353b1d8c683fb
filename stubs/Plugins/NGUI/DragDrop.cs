// Stand-in for NGUI's UICamera touch record and UIDragDropItem: the drag hooks a subclass overrides.
// Releasing ends the drag; a drag is started and dropped by whoever drives the touch (none here yet).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}
}

public class UIDragDropItem : MonoBehaviour
{
	protected UICamera.MouseOrTouch mTouch = new UICamera.MouseOrTouch();

	protected virtual void Start() { }

	protected virtual void OnDragDropStart() { }

	protected virtual void OnDragDropRelease(GameObject surface) { OnDragDropEnd(); }

	protected virtual void OnDragDropEnd() { }
}
