/*
 * Refine-building screen. show hands the current building to the model, builds the rows, aims
 * their cameras and starts a half-second timer that formats the speed-up countdown. hide turns the
 * cameras off and stops that timer.
 */
using UnityEngine;
using System.Collections;
using TorleVan.UI;

public class RefineBuilding_View : UIInterface
{
    private RefineBuilding_Model model;
	protected void Awake()
	{
		model = new RefineBuilding_Model (this);
		initContext(model);
	}

	void OnDisable()
	{
		StopAllCoroutines ();
	}

	void OnEnable()
	{
		StartCoroutine (model.refreshUpProgress());
	}

    /// <summary>
    /// bld must be set before refreshRefineShips, and the rows must exist before
    /// openRefineShipCamera can aim them.
    /// </summary>
    public override void show()
    {
        RefineBuilding bld = (RefineBuilding)Building_Model.CurrentBuilding;
        RefineBuilding_Model.bld = bld;
        model.refreshRefineShips();
        model.openRefineShipCamera();
        model.SpeedupCost = bld.speedCosts;
		_cacheEvent = bld.SpeedupEvent;
		model.InSpeedUp = _cacheEvent != null;
		refreshRoutine = StartCoroutine (refresh ());
		base.show();
    }
    public override void hide() 
    {
        model.closeRefineShipCamera();
		_cacheEvent = null;
		if (refreshRoutine != null)
			StopCoroutine (refreshRoutine);
		base.hide();
    }

	/// <summary>
	/// Set here from the building and also by the model when a speed-up reply arrives, so the
	/// countdown starts without reopening the screen.
	/// </summary>
	public RefineSpeedUpEvent _cacheEvent = null;
	Coroutine refreshRoutine;
	IEnumerator refresh()
	{
		while(true){
			if( _cacheEvent != null && !_cacheEvent.isOver() )
			{
				model.SpeedUpTime = Player.getRemainTime((int)_cacheEvent.RemainTime);
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

    public override void back() {
        Debug.Log("------Refine-building--back-------");
        UIManager.switchTo(UiTag.ColonizeShip);
    }
}
