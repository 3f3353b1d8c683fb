// Stand-in for NGUI's UICamera touch record and UIDragDropItem: the drag hooks a subclass overrides.
// Releasing ends the drag; Drop is what a finger does (the host's `drop <item> <surface>`).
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

	// The item is picked up, carried and let go over surface (null: over nothing).
	public void Drop(GameObject surface)
	{
		OnDragDropStart();
		OnDragDropRelease(surface);
	}
}
