/*
 * Keeps a reference to its view and exposes no bound properties or commands.
 */
using UnityEngine;

public class ColonizeFactory_Model : TorleVan.UI.UIModel {

	private ColonizeFactory_View view;

	public ColonizeFactory_Model (ColonizeFactory_View view){
		this.view = view;
	}

}
