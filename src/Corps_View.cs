/*
 * Drives the corps screen's controls: a color picker, crystal and metal donation sliders, and name
 * and description inputs. Slider positions become donation counts by scaling with DONATE_RESMAX,
 * but only when a drag finishes. Counts above the player's stock turn the slider red, and
 * refreshMerit derives merit and contribution from the counts. In Arabic the inputs are converted
 * for right-to-left display before reaching the model. show loads the player's corps data and
 * re-enters the model's view.
 */
using System;
using UnityEngine;

public class Corps_View : TorleVan.UI.UIInterface
{
	#region 捐献的资源最大值

	public const int DONATE_RESMAX = 200000;

	#endregion

	Corps_Model model;

	public UISliderColors corpsColorSelector;

	public UISlider crystalSlider;

	public UISlider metalSlider;

	public void onCorpsColorChange()
	{
		// The picked color is stored both as a packed int and as its hex string for display.
		model.corpsColorInt             = NGUIMath.ColorToInt(corpsColorSelector.sprite.color);
		model.SelectCorpsColor = NGUIMath.DecimalToHex32(model.corpsColorInt);
	}

	public void initDonateRes()
	{
		// Recomputes the counts from the slider values on show; merit and slider colors are not
		// refreshed here.
		model.CrystalDonateCount = (int)(model.CrystalDonate * DONATE_RESMAX);
		model.MetalDonateCount   = (int)(model.MetalDonate * DONATE_RESMAX);
	}

	public void refreshDonateSliderColor()
	{
		if (model.CrystalDonateCount > Player.player.Crystal)
		{
			crystalSlider.foregroundWidget.color             = Color.red;
			crystalSlider.thumb.GetComponent<UIWidget>().color = Color.red;
		}
		else
		{
			crystalSlider.foregroundWidget.color             = Color.white;
			crystalSlider.thumb.GetComponent<UIWidget>().color = Color.white;
		}

		if (model.MetalDonateCount > Player.player.Metal)
		{
			metalSlider.foregroundWidget.color             = Color.red;
			metalSlider.thumb.GetComponent<UIWidget>().color = Color.red;
		}
		else
		{
			metalSlider.foregroundWidget.color             = Color.white;
			metalSlider.thumb.GetComponent<UIWidget>().color = Color.white;
		}
	}

	public void crystalDonateChange()
	{
		// With the slider at 0.25 the count is 50000; red marks a count larger than the crystal
		// the player has.
		model.CrystalDonateCount = (int)(model.CrystalDonate * DONATE_RESMAX);
		if (model.CrystalDonateCount > Player.player.Crystal)
		{
			crystalSlider.foregroundWidget.color = Color.red;
			crystalSlider.thumb.GetComponent<UIWidget>().color = Color.red;
		}
		else
		{
			crystalSlider.foregroundWidget.color = Color.white;
			crystalSlider.thumb.GetComponent<UIWidget>().color = Color.white;
		}
		refreshMerit();
	}

	public void metalDonateChange()
	{
		model.MetalDonateCount = (int)(model.MetalDonate * DONATE_RESMAX);
		if (model.MetalDonateCount > Player.player.Metal)
		{
			metalSlider.foregroundWidget.color = Color.red;
			metalSlider.thumb.GetComponent<UIWidget>().color = Color.red;
		}
		else
		{
			metalSlider.foregroundWidget.color = Color.white;
			metalSlider.thumb.GetComponent<UIWidget>().color = Color.white;
		}
		refreshMerit();
	}

	public void refreshMerit()
	{
		// Integer division at each step: 50000 crystal plus 20000 metal gives merit 70 and
		// contribution 7, and totals under 1000 give 0.
		model.CorpsMerit = (model.CrystalDonateCount + model.MetalDonateCount) / 1000;
		model.Contribution = model.CorpsMerit / 10;
	}

	public UIInput inputName;

	public UIInput inputInfo;

	void Awake()
	{
		model = new Corps_Model(this);
		initContext(model);
		crystalSlider.onDragFinished += crystalDonateChange;
		metalSlider.onDragFinished += metalDonateChange;

		// The change handlers are attached only for Arabic, so in other languages inputNameChange
		// and inputInfoChange are not run by these inputs.
		if (Localization.language.Equals("AR"))
		{
			EventDelegate.Add(inputName.onChange, inputNameChange);
			EventDelegate.Add(inputInfo.onChange, inputInfoChange);
		}
	}

	public void inputNameChange()
	{
		var text = inputName.label.text;
		if (Localization.language.Equals("AR"))
		{
			text = RTLService.RTL.Convert(text, RTLService.RTL.NumberFormat.ARABIC);
		}
		model.EditCorpsName = text;
	}

	public void inputInfoChange()
	{
		string content = inputInfo.label.text;
		if (Localization.language.Equals("AR"))
		{
			content = RTLService.RTL.Convert(content, RTLService.RTL.NumberFormat.ARABIC);
			// After conversion the lines are joined in reverse order, so lines a, b, c become c,
			// b, a, with no trailing newline.
			if (content.IndexOf('\n') != -1)
			{
				string[] contents = content.ToString().Split('\n');
				if (contents.Length > 1)
				{
					content = string.Empty;
					for (int i = contents.Length; i > 0; i--)
					{
						if (i == 1)
						{
							content += contents[i - 1];
						}
						else
						{
							content += contents[i - 1] + '\n';
						}
					}
				}
			}
		}

		model.EditCorpsInfo = content;
	}

	public override void show()
	{
		if (Player.player.corps != null)
		{
			Corps_Model.CorpsData = Player.player.corps;
		}
		initDonateRes();
		model.enterView();//重新更新成员列表。
		base.show();
	}

	public override void hide()
	{
		base.hide();
	}

	public override void back()
	{
		// When InfoType is 2, back re-enters the model's view instead of leaving the screen.
		if (model.InfoType == 2)
		{
			model.enterView();
		}
		else
		{
			TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
		}
	}

	public void NoticeChange()
	{
		model.ShowPublish = true;
	}

	public void selectLocation()
	{
		model.EditLocation = Localization.Get(UIPopupList.current.value);
		// The index is looked up from the raw popup value, not the localized text.
		model.refreshLocationIndex(UIPopupList.current.value);
	}

	public void selectConditionType()
	{
		model.SelectConditionType = Localization.Get(UIPopupList.current.value);
		// The condition index is refreshed only when the localized text is not null.
		if (model.SelectConditionType != null)
		{
			model.refreshConditionIndex(UIPopupList.current.value);
		}
	}
}
