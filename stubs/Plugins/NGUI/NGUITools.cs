// Stand-in for NGUI's NGUITools and NGUIMath helpers, as the game calls them.
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;

	// The camera whose culling mask covers the layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	// Unparents a game object first so its old parent no longer counts it this frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}

public static class NGUIMath
{
	public static string DecimalToHex32(int num) { return num.ToString("X8"); }

	public static int ColorToInt(Color c)
	{
		int r = Mathf.RoundToInt(c.r * 255f), g = Mathf.RoundToInt(c.g * 255f);
		int b = Mathf.RoundToInt(c.b * 255f), a = Mathf.RoundToInt(c.a * 255f);
		return (r << 24) | (g << 16) | (b << 8) | a;
	}
}
