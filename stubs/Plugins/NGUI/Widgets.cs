// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite) and UIRoot: they keep their values
// and draw nothing.
using UnityEngine;

public class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public int fontSize = 16;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
