/*
 * Empty model that only keeps its view; DynBattle_View binds it in Awake.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;

public class DynBattle_Model : UIModel
{
	private DynBattle_View view;
	
	public DynBattle_Model(DynBattle_View view)
	{
		this.view = view;
	}
}
