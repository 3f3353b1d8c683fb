// Stand-in for NData's NGUI side: NguiRootContext holds a screen's root data context (there are no
// bindings to feed, so the host reads it from here), and NguiUtils.SetVisible shows or hides the
// widgets under an object.
using EZData;
using UnityEngine;

public class NguiRootContext : MonoBehaviour
{
	public Context Context { get; private set; }

	public void SetContext(Context context) { Context = context; }
}

public static class NguiUtils
{
	public static void SetVisible(GameObject go, bool visible)
	{
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true)) widget.enabled = visible;
	}
}
