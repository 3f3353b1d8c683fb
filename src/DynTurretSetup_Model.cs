/*
 * Empty model that only keeps its view; DynTurretSetup_View binds it in Awake.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;

public class DynTurretSetup_Model : UIModel
{
	private DynTurretSetup_View view;
	
	public DynTurretSetup_Model(DynTurretSetup_View view)
	{
		this.view = view;
	}
}
