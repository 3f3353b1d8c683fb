using TorleVan.UI;

/// <summary>
/// Mission screen (UiTag.Mission), opened by the main screen's Mission button: the player's
/// missions with their progress and rewards.
/// </summary>
public class Mission_View : UIInterface
{
	void Awake()
	{
		initContext(new Mission_Model());
	}
}
