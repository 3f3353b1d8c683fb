/*
 * Drives the ship edit screen. In stage mode it shows the selected colonize station's ship model
 * on a stage, creating each model once and keeping it in a list searched by station uid so later
 * selections reuse it; only the selected model is active, and it becomes
 * ColonizeShipBehaviour.current. In planet mode show() only refreshes the model data, and back()
 * returns to the colonize ship screen instead of restoring the home scene.
 */
using System.Collections.Generic;
using TorleVan.UI;
using UnityEngine;

public class ShipEdit_View : UIInterface
{
    private ShipEdit_Model model;

    public GameObject HomeRoot;
    public Transform stage;

	public GameObject SelectColonizeShipObject;
    public	  int selectUID;
	List<ColonizeShipBehaviour> ColonizeList = new List<ColonizeShipBehaviour>();

	ColonizeShipBehaviour getColonizeShipBehaviour(int uid)
	{
		// Linear search by station uid; returns null when no model has been created for that
		// station.
		foreach (var item in ColonizeList) {
			if (item.colonizeStation.uid == uid) {
				return item;
			}
		}
		return null;
	}

	public void refreshColonizeBehaviour(ColonizeStation cs)
	{
		cs.viewMode = ColonizeStation.ViewMode.FACTORY;
		var bhv = getColonizeShipBehaviour (cs.uid);
		if (bhv != null) {
			bhv.init (cs);
			bhv.clearAllRefineBar ();
		}
	}

    void Awake()
    {
        model = new ShipEdit_Model(this);
        initContext(model);

    }
    // Use this for initialization
    void Start()
    {
     
    }

    public void refreshShipModel(ColonizeStation station)
    {
		station.viewMode = ColonizeStation.ViewMode.FACTORY;
		station.setRefineDredgerVisiable (false);
		// Reselecting the same station only reactivates its object if it was hidden, and restores
		// it as current.
		if (selectUID == station.uid) {
			if (!SelectColonizeShipObject.activeSelf) {
				SelectColonizeShipObject.SetActive (true);
				ColonizeShipBehaviour.current = SelectColonizeShipObject.GetComponent<ColonizeShipBehaviour> ();
			}
			return;
		}

		selectUID = station.uid;
		if (SelectColonizeShipObject != null){
			SelectColonizeShipObject.SetActive(false);
		}

		var bhv = getColonizeShipBehaviour (station.uid);
		if (bhv != null) {
			bhv.gameObject.SetActive (true);
			SelectColonizeShipObject = bhv.gameObject;
		} else {
			// A new model is loaded from the station's path, placed at the stage origin and added
			// to the list.
			SelectColonizeShipObject = ResourcesLoader.loadInstance (station.getPath (), Vector3.zero, Quaternion.identity);
			SelectColonizeShipObject.hideFlags = HideFlags.None;
			bhv = SelectColonizeShipObject.GetComponent<ColonizeShipBehaviour> ();
			bhv.colonizeStation = station;
			bhv.init (station);
			SelectColonizeShipObject.transform.SetParent (stage);
			SelectColonizeShipObject.transform.localPosition = Vector3.zero;
			bhv.clearAllRefineBar ();
			ColonizeList.Add (bhv);
		}
		ColonizeShipBehaviour.current = bhv;
    }
	
	#region - Override TorleVan.UI.UIComponnet methods -

	public override void show()
    {
        
	    if (model != null)
        {
			if (ShipEdit_Model.PlanetMode) {
				model.refreshColonizeshipInfo ();
				model.refreshSkins ();
			} else {
				stage.gameObject.SetActive (true); 
				TBOrbit.mainOrbit.Target = stage;
				TBOrbit.mainOrbit.IsLockCamera = true;

				SkyBoxBehaviour.setSkybox (3);
				FormationRoot.current.gameObject.SetActive (false);
				HomeRoot.SetActive (false);
				refreshShipModel (ShipEdit_Model.selectColonize.colonize);
				model.refreshColonizeshipInfo ();
				model.refreshSkins ();
			}
			model.getSaleSkins();
        }

        // The upgrade-state coroutine keeps running until hide() stops all coroutines on this
        // view.
        StartCoroutine(model.refreshUpgradeState());

        base.show();
    }

    public override void hide()
    {
		TBOrbit.mainOrbit.IsLockCamera = false;
        StopAllCoroutines();
		base.hide ();
	}
	
    public override void back()
    {   
		if (ShipEdit_Model.PlanetMode) {
			UIManager.switchTo(UiTag.ColonizeShip);
		} else {
			if (SelectColonizeShipObject != null)
				SelectColonizeShipObject.SetActive (false);
			// Undoes what show() set up in stage mode: hides the stage and model, switches to
			// skybox 0 and reactivates the formation and home roots.
			stage.gameObject.SetActive (false); 
			SkyBoxBehaviour.setSkybox (0);
			FormationRoot.current.gameObject.SetActive (true); 
			HomeRoot.SetActive (true);
			UIManager.switchTo(UiTag.MainScreen);
        }
	}

	#endregion
}
