/*
 * Drives the galaxy battle screen. Awake creates the model and binds it as the UI context. show
 * hides the home and formation objects, reveals the galaxy, aims the orbit camera at it and fills
 * the energy label. hide and back then undo those scene changes in different ways.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;
using TorleVan.Effect;

public class BattleMode_View : UIInterface
{
	private BattleMode_Model model;

	public GameObject playerHome;
	public GameObject formationRoot;
	public GameObject galaxy;
	

	private void Awake()
	{
		model = new BattleMode_Model(this);

		initContext(model);
	}

	public override void show(){
		// If galaxy is unassigned, show does nothing at all, and base.show is skipped too.
		if (galaxy == null)
		{
			return;
		}

		if (StatusBar_View.statusBar!=null)
		{
			StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.MAIN, true);
			StatusBar_View.statusBar.show();
		}
			
		model.TotalEnergy = Player.player.Energy.ToString();

		BGMManager.switchBGM(BGMManager.BgmTag.mainBGM);
		CameraFade.StartAlphaFade (Color.black, true, 1f, 0f, false);
		// Activating the main orbit object is meant to make Camera.main resolvable for the
		// clear-flags change below.
		if(Camera.main==null)
		{
			Debug.Log ("Camera.main is null");
			TBOrbit.mainOrbit.gameObject.SetActive(true);
		}
		// A solid-color clear is used while the galaxy is shown, and hide switches back to Skybox.
		Camera.main.clearFlags =CameraClearFlags.Color;


		playerHome.SetActive (false);
		formationRoot.SetActive (false);
		galaxy.SetActive (true);

		TBOrbit.mainOrbit.Target = galaxy.transform;

		DUIManager.switchTo(DUIManager.UiTag.BattleMode);
		base.show();
	}

	public override void hide(){
		// hide only removes the galaxy and restores the skybox, so home and formation stay
		// inactive; back reactivates them instead.
		galaxy.SetActive (false);

		Camera.main.clearFlags =CameraClearFlags.Skybox;
		DUIManager.switchTo(DUIManager.UiTag.None);
		base.hide();
	}

	public override void back(){
		backHome();
	}
	
	void backHome(){
		galaxy.SetActive (false);
		playerHome.SetActive (true);
		formationRoot.SetActive (true);
		// Leaves through UIManager rather than DUIManager and does not call base.hide.
		UIManager.switchTo(UiTag.MainScreen);
	}
	
	public void BattleMode()
	{
	}
}

public class BattleMode_Model : UIModel
{
	BattleMode_View view;
	/// <summary>
	/// Backing store bound by EZData, and it is written as a string so the label can show it
	/// directly.
	/// </summary>
	private readonly EZData.Property<string> _privateTotalEnergyProperty = new EZData.Property<string>();

	public EZData.Property<string> TotalEnergyProperty { get { return this._privateTotalEnergyProperty; } }

	public string TotalEnergy
	{
		get { return TotalEnergyProperty.GetValue(); }
		set { TotalEnergyProperty.SetValue (value); }
	}

	public BattleMode_Model(BattleMode_View view)
	{
		this.view = view;
	}
}
