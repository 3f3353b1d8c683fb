/*
 * Holds the values the tutorial overlay binds to, which Help_View fills in: caption text and
 * visibility, the NPC talk line and head, and the kind and text of the gesture hint. Help_View
 * calls the static finish when a caption sequence or the last talk line ends, and finish runs and
 * clears the single pending onFinishCallBack.
 */
using EZData;
using TorleVan.UI;

/// <summary>
/// What the tutorial overlay shows: a caption, an NPC talk line (NextTalk moves on) and a gesture
/// hint. onFinishCallBack is the trigger action to run once the caption or talk is over.
/// </summary>
public class Help_Model : UIModel
{
	public delegate void OnFinishCallBack();

	/// <summary>
	/// Static, so only one pending action exists for all instances. Assigning it replaces any
	/// earlier action that has not run yet.
	/// </summary>
	public static OnFinishCallBack onFinishCallBack;

	private Help_View view;

	public Help_Model(Help_View view)
	{
		this.view = view;
	}

	private readonly Property<string> _privateCaptionProperty = new Property<string>();
	public Property<string> CaptionProperty { get { return _privateCaptionProperty; } }
	public string Caption { get { return CaptionProperty.GetValue(); } set { CaptionProperty.SetValue(value); } }

	private readonly Property<bool> _privateShowCaptionProperty = new Property<bool>();
	public Property<bool> ShowCaptionProperty { get { return _privateShowCaptionProperty; } }
	public bool ShowCaption { get { return ShowCaptionProperty.GetValue(); } set { ShowCaptionProperty.SetValue(value); } }

	private readonly Property<string> _privateTalkProperty = new Property<string>();
	public Property<string> TalkProperty { get { return _privateTalkProperty; } }
	public string Talk { get { return TalkProperty.GetValue(); } set { TalkProperty.SetValue(value); } }

	private readonly Property<bool> _privateShowTalkProperty = new Property<bool>();
	public Property<bool> ShowTalkProperty { get { return _privateShowTalkProperty; } }
	public bool ShowTalk { get { return ShowTalkProperty.GetValue(); } set { ShowTalkProperty.SetValue(value); } }

	private readonly Property<bool> _privateShowNpcHeadProperty = new Property<bool>();
	public Property<bool> ShowNpcHeadProperty { get { return _privateShowNpcHeadProperty; } }
	public bool ShowNpcHead { get { return ShowNpcHeadProperty.GetValue(); } set { ShowNpcHeadProperty.SetValue(value); } }

	private readonly Property<int> _privateGestureTypeProperty = new Property<int>();
	public Property<int> GestureTypeProperty { get { return _privateGestureTypeProperty; } }
	/// <summary>
	/// Holds a ShowGesture.GestureTypes value that Help_View.showGesture casts to int, so the bound
	/// view can switch on the number.
	/// </summary>
	public int GestureType { get { return GestureTypeProperty.GetValue(); } set { GestureTypeProperty.SetValue(value); } }

	private readonly Property<string> _privateGestureTipsProperty = new Property<string>();
	public Property<string> GestureTipsProperty { get { return _privateGestureTipsProperty; } }
	public string GestureTips { get { return GestureTipsProperty.GetValue(); } set { GestureTipsProperty.SetValue(value); } }

	/// <summary>
	/// Bound to a tap on the overlay. It shows the next talk line or, after the last one, hides the
	/// talk and calls finish. It does nothing when no talk is open.
	/// </summary>
	public void NextTalk()
	{
		view.nextTalk();
	}

	/// <summary>
	/// Runs the waiting trigger action once.
	/// </summary>
	public static void finish()
	{
		// The action is copied and cleared before it is called, so it runs at most once. A
		// callback that registers the next action also keeps it, instead of having it wiped right
		// after.
		OnFinishCallBack callBack = onFinishCallBack;
		onFinishCallBack = null;
		if (callBack != null)
		{
			callBack();
		}
	}
}
