using UnityEngine;
using TorleVan.UI;

/// <summary>
/// Info panel of a planet base (TDUIManager.UiTag.PlanetInfo), opened by PlanetBaseBehaviour with
/// the tapped base in planetBase.
/// </summary>
public class PlanetInfo_View : UIInterface
{
	public static GameObject planetBase;

	public UILabel nameLabel;
	public UILabel infoLabel;

	public override void show()
	{
		if (planetBase != null)
		{
			PlanetBaseBehaviour baseBehaviour = planetBase.GetComponent<PlanetBaseBehaviour>();
			nameLabel.text = Localization.Get(planetBase.name);
			infoLabel.text = baseBehaviour != null ? Localization.Get(baseBehaviour.BaseType) : string.Empty;
		}
		base.show();
	}

	public override void back()
	{
		planetBase = null;
		TDUIManager.switchTo(TDUIManager.UiTag.None);
	}
}
