/*
 * Empty model that only keeps its view; DynStarmap_View binds it in Awake.
 */
using EZData;
using TorleVan.UI;

public class DynStarmap_Model : UIModel
{
	private DynStarmap_View view;

	public DynStarmap_Model(DynStarmap_View view)
	{
		this.view = view;
	}
}
