using TorleVan.UI;

/// <summary>
/// Panel of an empty building slot (UiTag.Base), opened by BuildingBaseBehaviour with the slot's
/// hologram shown.
/// </summary>
public class Base_View : UIInterface
{
	private Base_Model model;

	void Awake()
	{
		model = new Base_Model(this);
		initContext(model);
	}

	public override void back()
	{
		leave(true);
	}

	/// <summary>
	/// Returns to the station or the colony ship; the hologram goes unless a build was just asked
	/// for, whose reply replaces the slot.
	/// </summary>
	public void leave(bool clearHolo)
	{
		if (clearHolo && BuildingBaseBehaviour.currentBaseBehaviour != null)
		{
			BuildingBaseBehaviour.currentBaseBehaviour.clearHOLO();
		}
		if (Base_Model.building != null && Base_Model.building.buildLocation == 2)
		{
			UIManager.switchTo(UiTag.ColonizeShip);
		}
		else
		{
			UIManager.switchTo(UiTag.MainScreen);
		}
	}
}
