/*
 * Storage screen view: Awake creates and binds its model, show refreshes capacities before
 * choosing the sound from CrystalCap, and back returns to the main screen.
 */
using TorleVan.UI;
using UnityEngine;

public class Storage_View : UIInterface
{
	private Storage_Model model;

	private void Awake()
	{
		model = new Storage_Model(this);
		initContext(model);
	}

	public override void show()
	{
		model.refreshCap();
		if (model.CrystalCap > 0)
		{
			SoundKit.playSound("ad_res_crystal");
		}
		else
		{
			SoundKit.playSound("ad_res_metal");
		}
		base.show();
	}

	public override void hide()
	{
		base.hide();
	}

	public override void back()
	{
		UIManager.switchTo(UiTag.MainScreen);
	}
}
