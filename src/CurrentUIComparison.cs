/*
 * Trigger condition that holds while the UI manager's current tag equals ui; with no
 * UIManager.current it always fails.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

/// <summary>
/// 当前的界面
/// </summary>
[Serializable]
public class CurrentUIComparison : Condition
{
	public UiTag ui;

	public CurrentUIComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		if(UIManager.current == null)
			return false;

		return (UIManager.current.currentTag == ui);
	}

	public override string ToString()
	{
		return string.Format("CurrentUI is" + ui.ToString());
	}

}
