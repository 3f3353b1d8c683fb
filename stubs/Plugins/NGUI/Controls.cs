// Stand-in for NGUI's controls (UIButton, UIToggle, UIInput, UIPopupList, UIProgressBar, UISlider,
// UISliderColors, UIEventListener): they keep their values, draw nothing, and run their event lists
// when code or the host triggers them (OnClick as NGUI's touch messages would, or a value change).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButton : UIWidgetContainer
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick()
	{
		if (!enabled) return;
		UIButton prev = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = prev;
	}
}

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			UIToggle prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isSelected;
	[SerializeField] string mValue = "";

	// Setting the text shows it on the label and runs onChange.
	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			UIInput prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}

	public void RemoveFocus() { isSelected = false; }
}

public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			Announce();
		}
	}

	// The list announces the value it shows when it is switched on and when it starts, before any choice.
	void OnEnable() { Announce(); }
	void Start() { Announce(); }

	void Announce()
	{
		UIPopupList prev = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = prev;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public delegate void OnDragFinished();

	public static UIProgressBar current;
	public UIWidget foregroundWidget;
	public Transform thumb;
	public OnDragFinished onDragFinished;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public float alpha = 1f;
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			value = Mathf.Clamp01(value);
			if (mValue == value) return;
			mValue = value;
			UIProgressBar prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}

	// The end of a drag (NGUI's touch message): whoever moved the value calls it when the finger lifts.
	public void OnDragEnd() { if (onDragFinished != null) onDragFinished(); }
}

public class UISlider : UIProgressBar
{
}

public class UISliderColors : MonoBehaviour
{
	public UISprite sprite;
	public Color[] colors = { Color.red, Color.yellow, Color.green };

	// The sprite takes the colour at the slider's value as the slider moves, before the slider's other listeners run.
	void Awake() { GetComponent<UIProgressBar>().onChange.Insert(0, new EventDelegate(Tint)); }

	void Tint()
	{
		float at = GetComponent<UIProgressBar>().value * (colors.Length - 1);
		int i = Mathf.Clamp((int)at, 0, colors.Length - 2);
		Color c = Color.Lerp(colors[i], colors[i + 1], at - i);
		c.a = sprite.color.a;
		sprite.color = c;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}

	public void OnClick() { if (onClick != null) onClick(gameObject); }
}
