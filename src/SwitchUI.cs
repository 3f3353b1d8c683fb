/*
 * Trigger action switching to toUI only while a UIManager instance exists.
 */
using TorleVan.Trigger;
using TorleVan.UI;

[System.Serializable]
public class SwitchUI : Action
{
	// toUI
	public UiTag toUI;

	public SwitchUI()
	{
		
	}
	
	public override void action()
	{
		if (UIManager.current != null) {
			UIManager.switchTo(toUI);

			base.action();
		}
	}
}
