/*
 * Empty model that only keeps its view; DynDefendEdit_View binds it in Awake.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;

public class DynDefendEdit_Model : UIModel
{
	private DynDefendEdit_View view;
	
	public DynDefendEdit_Model(DynDefendEdit_View view)
	{
		this.view = view;
	}
}
