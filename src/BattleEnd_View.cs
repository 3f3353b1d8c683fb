using TorleVan.UI;

/// <summary>
/// Battle result screen (UiTag.BattleResult). Leaving it leaves the battle the way the battle
/// screen's back does once the battle is over: the scene is cleared and the screen of the battle
/// mode opens.
/// </summary>
public class BattleEnd_View : UIInterface
{
	public BattleScreen_View battleScreen;

	private BattleEnd_Model model;

	void Awake()
	{
		model = new BattleEnd_Model(this);
		initContext(model);
	}

	public override void back()
	{
		BattleEnd_Model.ShowReplay = false;
		battleScreen.back();
	}
}
