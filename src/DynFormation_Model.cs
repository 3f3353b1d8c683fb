/*
 * Empty model that only keeps its view; DynFormation_View binds it in Awake.
 */
using EZData;
using TorleVan.UI;

public class DynFormation_Model : UIModel
{
	private DynFormation_View view;

	public DynFormation_Model(DynFormation_View view)
	{
		this.view = view;
	}
}
