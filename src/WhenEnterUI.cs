/*
 * Fires when UIManager switches to the screen given by ui. init subscribes to the current
 * manager's event, then runs the base init.
 */
using UnityEngine;
using TorleVan.UI;

[System.Serializable]
public class WhenEnterUI : TorleVan.Trigger.Event
{
	public UiTag ui;

	public override void init ()
	{
		UIManager.current.uiSwitchEvent +=  HandleUISwitchEvent;
		base.init ();
	}

	private void HandleUISwitchEvent (TorleVan.UI.UiTag to)
	{
		if (to == ui) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return string.Format ("[WhenEnterUI:"+ui.ToString()+"]");
	}
}
