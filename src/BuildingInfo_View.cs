/*
 * Hosts the building info panel. It creates its model on Awake and shows or hides the window
 * through an animator flag, playing open and close sounds. The model's once-per-second clock runs
 * only while the panel is shown.
 */
using UnityEngine;
using System.Collections;
using TorleVan.UI;

public class BuildingInfo_View : UIInterface
{
    BuildingInfo_Model model;
    bool infoVisible = false;
    IEnumerator bldClock;

    public Animator animator;

    /// <summary>
    /// Every set updates the animator and plays a sound, even when the value is unchanged.
    /// </summary>
    public bool InfoVisible
    {
        set
        {
            infoVisible = value;
            animator.SetBool("visible", infoVisible);
            if (infoVisible)
                SoundKit.playSound("window_open");
            else
                SoundKit.playSound("window_close");
        }
        get { return infoVisible; }
    }

    void Awake()
    {
        model = new BuildingInfo_Model(this);
        initContext(model);
        // Syncs the field from the animator without going through the setter, so no sound plays at
        // startup.
        infoVisible = animator.GetBool("visible");
    }

    public override void back()
    {
        if (Building_Model.CurrentBuilding != null && Building_Model.CurrentBuilding.Level == 0)
        {
            BuildingBaseBehaviour.currentBaseBehaviour.clearHOLO();
        }

        // Back does nothing while an upgrade runs. Otherwise it returns to the previous screen
        // when no building is selected, or goes to the main or colonize ship screen according to
        // buildLocation.
        if (model.InUpgrade == false)
        {
            if (Building_Model.CurrentBuilding == null)
            {
                TorleVan.UI.UIManager.backPrev();
            }
            else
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
    }

    public override void show()
    {
        InfoVisible = true;
        model.refresh();
        base.show();
        // Stops any earlier clock first, so repeated show calls leave only one coroutine running.
        if (bldClock != null)
            StopCoroutine(bldClock);
        bldClock = model.refreshBldClock();
        StartCoroutine(bldClock);
    }

    public override void hide()
    {
        if (bldClock != null)
        {
            StopCoroutine(bldClock);
            bldClock = null;
        }
        InfoVisible = false;
        base.hide();
    }
}
