/*
 * Animates a battle-screen menu button through three states, MENU_OUT, MENU and MENU_OPEN. Each
 * switch plays a tween group and blocks further switches until tweenOver is called.
 */
using UnityEngine;

public class BattleScreenButtonEffect : MonoBehaviour {

	private UIPlayTween tween;
	public enum UIState { MENU, MENU_OPEN, MENU_OUT};
	private UIState currentState = UIState.MENU_OUT;
	private bool isFinish = true;

	/// <summary>
	/// 状态切换
	/// </summary>
	/// <param name="toState">状态模式</param>
	public void switchState(UIState toState)
	{
		// While a tween is still running, requests are dropped rather than queued.
		if (!isFinish)
			return;

		// Only these moves are accepted: OUT→MENU, MENU→OPEN, MENU→OUT and OPEN→MENU, and any
		// other request is ignored. Group 0 animates between OUT and MENU, group 1 between MENU
		// and OPEN. The collider is enabled only in MENU.
		switch (currentState) {
		case UIState.MENU_OUT:
			if(toState.Equals(UIState.MENU)){
				currentState = toState;
				gameObject.GetComponent<Collider>().enabled = true;
				tween.tweenGroup = 0;
				tween.Play(true);
				isFinish = false;
			}
			break;
		case UIState.MENU:
			if(toState.Equals(UIState.MENU_OPEN)){
				currentState = toState;
				gameObject.GetComponent<Collider>().enabled = false;
				tween.tweenGroup = 1;
				tween.Play(true);
				isFinish = false;
			}else if(toState.Equals(UIState.MENU_OUT)){
				currentState = toState;
				gameObject.GetComponent<Collider>().enabled = false;
				tween.tweenGroup = 0;
				tween.Play(true);
				isFinish = false;
			}
			break;
		case UIState.MENU_OPEN:
			if(toState.Equals(UIState.MENU)){
				currentState = toState;
				gameObject.GetComponent<Collider>().enabled = true;
				tween.tweenGroup = 1;
				tween.Play(true);
				isFinish = false;
			}
			break;
		}
	}

	public void tweenOver()
	{
		// Re-arms switching and leaves the group matching the settled state: 1 for MENU_OPEN, 0
		// otherwise.
		isFinish = true;
		switch (currentState) {
		case UIState.MENU:
			tween.tweenGroup = 0;
			break;
		case UIState.MENU_OPEN:
			tween.tweenGroup = 1;
			break;
		default:
			tween.tweenGroup = 0;
			break;
		}
	}

	// Use this for initialization
	void Start () {
		// The tween is only fetched here, so switchState relies on Start having run first.
		tween = GetComponent<UIPlayTween> ();
	}
	
	// Update is called once per frame
	void Update () {

	}
}
