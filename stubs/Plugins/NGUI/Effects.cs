// Stand-in for NGUI's UIPlayTween and TypewriterEffect. Nothing is animated: a played tween group
// finishes on the next frame (so a caller can mark itself busy right after Play) and runs onFinished;
// the typewriter's label always shows its whole text, so restarting or finishing it changes nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public int tweenGroup;
	public bool resetOnPlay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	bool mPlaying;

	public void Play(bool forward) { mPlaying = true; }

	void Update()
	{
		if (!mPlaying) return;
		mPlaying = false;
		EventDelegate.Execute(onFinished);
	}
}

public class TypewriterEffect : MonoBehaviour
{
	public void ResetToBeginning() { }

	public void Finish() { }
}
