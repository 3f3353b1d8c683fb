/*
 * Hosts the building panel. show refreshes the upgrade button and building info, then restarts the
 * model's time cost coroutine. hide clears the TDUIManager panel and stops that coroutine.
 */
using UnityEngine;
using System.Collections;
using TorleVan.UI;
public class Building_View : UIInterface
{
    Building_Model model;
    public ShipFactory_View shipyadView;
    IEnumerator timeCostClock;

    void Awake()
    {
        model = new Building_Model(this);
        initContext(model);
    }
    public override void show()
    {
        Building_Model.refreshUpButton();
        model.Info();
        base.show();
        if (timeCostClock != null)
            StopCoroutine(timeCostClock);
        timeCostClock = model.refreshTimeCost();
        StartCoroutine(timeCostClock);
    }

    public override void hide()
    {
        TDUIManager.switchTo(TDUIManager.UiTag.None);
        if (timeCostClock != null)
        {
            StopCoroutine(timeCostClock);
            timeCostClock = null;
        }
        base.hide();
    }

    void Start()
    {
    }

    /// <summary>
    /// Navigates by the current building's location, 1 to the main screen and 2 to the colonize
    /// ship; any other value does nothing.
    /// </summary>
    public override void back()
    {
        if (Building_Model.CurrentBuilding.buildLocation == 1)
        {
            TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
        }
        else if (Building_Model.CurrentBuilding.buildLocation == 2)
        {
            TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.ColonizeShip);
        }
    }

}
