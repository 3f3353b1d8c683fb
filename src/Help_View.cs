using System.Collections;
using UnityEngine;
using TorleVan.UI;

/// <summary>
/// Tutorial overlay over every screen, driven by the trigger actions ShowCaption, ShowNpcTalk and
/// ShowGesture. Captions follow one another on their delays (ms); NPC talk lines wait for a tap.
/// The hand sprite is put on the anchor object of a gesture hint.
/// </summary>
public class Help_View : UIInterface
{
	public static Help_View helpView;

	/// <summary>
	/// How long a caption stays when no delay is given, in seconds.
	/// </summary>
	public float captionTime = 3f;
	public Transform hand;

	private Help_Model model;
	private IEnumerator captionRoutine;
	private string[] talks;
	private int talkIndex;

	void Awake()
	{
		helpView = this;
		model = new Help_Model(this);
		initContext(model);
	}

	public void showCaption(string[] keys, int[] delays)
	{
		if (captionRoutine != null)
		{
			StopCoroutine(captionRoutine);
		}
		captionRoutine = playCaption(keys, delays);
		StartCoroutine(captionRoutine);
		showOverlay();
	}

	private IEnumerator playCaption(string[] keys, int[] delays)
	{
		for (int i = 0; i < keys.Length; i++)
		{
			model.Caption = Localization.Get(keys[i]);
			model.ShowCaption = true;
			float wait = (delays != null && i < delays.Length) ? delays[i] / 1000f : captionTime;
			yield return new WaitForSeconds(wait);
		}
		model.ShowCaption = false;
		captionRoutine = null;
		Help_Model.finish();
	}

	public void showNpcTalk(string[] keys, bool showNpcHead)
	{
		talks = keys;
		talkIndex = 0;
		model.ShowNpcHead = showNpcHead;
		model.Talk = Localization.Get(talks[0]);
		model.ShowTalk = true;
		showOverlay();
	}

	/// <summary>
	/// Shows the next line; after the last the talk closes and its follow-up runs.
	/// </summary>
	public void nextTalk()
	{
		if (talks == null)
		{
			return;
		}
		talkIndex++;
		if (talkIndex < talks.Length)
		{
			model.Talk = Localization.Get(talks[talkIndex]);
			return;
		}
		talks = null;
		model.ShowTalk = false;
		Help_Model.finish();
	}

	/// <summary>
	/// none hides the hint; anchors are scene paths as GameObject.Find takes them.
	/// </summary>
	public void showGesture(ShowGesture.GestureTypes gesture, string anchorHierarchy, string endAnchorHierarchy, string tips)
	{
		model.GestureType = (int)gesture;
		model.GestureTips = string.IsNullOrEmpty(tips) ? string.Empty : Localization.Get(tips);
		if (gesture == ShowGesture.GestureTypes.none)
		{
			return;
		}
		showOverlay();
		GameObject anchor = string.IsNullOrEmpty(anchorHierarchy) ? null : GameObject.Find(anchorHierarchy);
		if (anchor == null)
		{
			Debug.LogWarning("Help anchor not found: " + anchorHierarchy);
			return;
		}
		hand.position = anchor.transform.position;
	}

	private void showOverlay()
	{
		if (!IsShown)
		{
			show();
		}
	}

	public override void back()
	{
		nextTalk();
	}
}
