/*
 * Trigger action that shows comma-separated talk keys in the help view, optionally with the NPC
 * head, and registers its callback as the help model's finish callback instead of running it.
 */
using TorleVan.Trigger;
using TorleVan.UI;
using UnityEngine;

[System.Serializable]
public class ShowNpcTalk : Action
{
	// 谈话
	public string talkContentKey;
	public bool showNpcHead = true;

	public ShowNpcTalk()
	{

	}

	public override void action()
	{
		if (Help_View.helpView != null && !string.IsNullOrEmpty (talkContentKey)) {
			string[] talkArray = talkContentKey.Split(new char[]{','});
			Help_View.helpView.showNpcTalk(talkArray, showNpcHead);
			if(callBackAction != null){
				// Overwrites any earlier finish callback; with no callback the earlier one stays
				// registered.
				Help_Model.onFinishCallBack = new Help_Model.OnFinishCallBack(callBackAction.action);
			}
		}
	}

	public override object Clone()
	{
		ShowNpcTalk snt = (ShowNpcTalk)base.Clone ();
		if (callBackAction != null) {
			snt.callBackAction = (Action)callBackAction.Clone ();
		}
		return snt;
	}

	public override string ToString()
	{
		return "ShowNpcTalk[" + talkContentKey + "]";
	}
}
