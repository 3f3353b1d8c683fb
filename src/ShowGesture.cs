/*
 * Trigger action asking the help view to draw a gesture hint between anchors named by hierarchy
 * path, with an optional tip; it runs no callback chain.
 */
using TorleVan.Trigger;
using UnityEngine;
using TorleVan.UI;

[System.Serializable]
public class ShowGesture : Action
{
	// 手势类型
	public enum GestureTypes
	{
		/// <summary>
		/// Explicit numbers matter because serialized trigger data stores enum values by number.
		/// </summary>
		none = 0,
		tap = 1,
		drag = 2,
		pitchZoom = 3,
		twist = 4,
	}

	// 画手势
	[System.NonSerialized]
	public GameObject anchor = null;
	[System.NonSerialized]
	public GameObject endAnchor = null;
	public string anchorHierarchy;
	public string endAnchorHierarchy;
	public string tips;
	public GestureTypes gesture;

	public ShowGesture()
	{

	}

	public override void action()
	{
		if (!string.IsNullOrEmpty (anchorHierarchy) && Help_View.helpView != null) {
			Help_View.helpView.showGesture(gesture, anchorHierarchy, endAnchorHierarchy, tips);
		}else if(Help_View.helpView != null){
			Help_View.helpView.showGesture(GestureTypes.none, null, null, null);
		}
	}

	public override string ToString() {
		// Flags a gesture saved without an anchor path.
		return string.Format ("show Gesture[" + gesture.ToString() + "]   " + (string.IsNullOrEmpty(anchorHierarchy)? "Not init Anchor!" : string.Empty));
	}
}
