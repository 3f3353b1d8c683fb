/*
 * Hosts the side bar. `show` switches the 3D scene for the current location, rebuilds the model's
 * list and opens the info panel; `hide` switches the scene off and closes it. `InfoVisible`
 * mirrors its value into the model's `Toggle`. When open, it narrows Camera.main to start 42
 * percent across the screen; when closed, it restores the viewport cached in `Start`. `Awake` must
 * create the model before `InfoVisible` is set, since the setter uses it.
 */
using UnityEngine;
using TorleVan.UI;

public class SideBar_View : UIInterface {


    SideBar_Model model;
    public override void show()
    {
        // At location 1, unlocked station buildings are refreshed before the list is rebuilt from
        // the scene.
        if (SideBar_Model.BuildLocation == 1)
        {
            if (SpaceStationBehaviour.spaceStation != null)
            {
                SpaceStationBehaviour.spaceStation.refreshAllUnlockBuildings();
            }

            DUIManager.switchTo(DUIManager.UiTag.MainScreen);
        }
        else if (SideBar_Model.BuildLocation == 2)
        {
            DUIManager.switchTo(DUIManager.UiTag.ColonizeShip);
        }
        if (model != null)
        {
            model.refreshSideWindow();
        }
       
        InfoVisible = true;
        base.show();
    }
    public override void hide()
    {
        DUIManager.switchTo(DUIManager.UiTag.None);
        InfoVisible = false;
        base.hide();
    }
    bool infoVisible;
    public bool InfoVisible
    {
        get { return infoVisible; }
        set
        {
            infoVisible = value;
            model.Toggle = infoVisible;
            if (infoVisible)
            {
                Camera.main.rect = new Rect(0.42f, 0, 1f, 1f);
            }
            else {
                Camera.main.rect = _cacheRect;
            }
        }
    }

    void Awake()
    {
        model = new SideBar_Model(this);
        initContext(model);
    }
    public override void back()
    {
        if (SideBar_Model.BuildLocation == 1)
        {
            UIManager.switchTo(UiTag.MainScreen);
        }
        else if (SideBar_Model.BuildLocation == 2)
        {
            UIManager.switchTo(UiTag.ColonizeShip);
        }
    }
    void Start() {
        _cacheRect = Camera.main.rect;
    }
    /// <summary>
    /// Progress is polled every frame, but only while the panel is visible.
    /// </summary>
    void Update() {
        if (infoVisible)
        {
            model.refreshButtonProgress(Time.realtimeSinceStartup);
        }
    }

    /// <summary>
    /// Buttons with a scene location move the camera there, and refine buildings are also collected
    /// from on selection. Every selection sets `CurrentBuilding`, which SideBar_Model.Enter
    /// requires, and sets `IsBuilded` from the building's level.
    /// </summary>
    public void focusOn(BuildingListButton selectedButton)
    {
        if (Player.player != null)
        {
            if (selectedButton.buildingLocation != null)
            {
                if (selectedButton.building is RefineBuilding)
                {
                    // The orbit adapter is enabled and the refine building becomes the current
                    // selection before `collect` is called on it.
                    selectedButton.buildingLocation.GetComponent<TorleVan.Camera.TBOrbitAdapter>().enabled = true;
                    RefineBehaviour rb = selectedButton.buildingLocation.GetComponent<RefineBehaviour>();
                    RefineBehaviour.currentSelect = rb;
                    rb.collect();
                }
                TBOrbit.mainOrbit.Target = selectedButton.buildingLocation;
                TBOrbit.mainOrbit.smoothLookAt = false;
                TBOrbit.mainOrbit.recoverPresetView();
            }
            model.IsBuilded = (selectedButton.building.Level > 0);
            Building_Model.CurrentBuilding = selectedButton.building;
            if (selectedButton.buildingLocation!=null)
            {
                BuildingBehaviour bb = selectedButton.buildingLocation.GetComponent<BuildingBehaviour>();
                if (bb != null)
                {
                    if (bb.building is CenterBuilding)
                    {
                        Debug.Log("[" + bb.building.name + "]playSelectSound");
                    }
                    bb.playSelectSound();
                }
            }
        }
    }

    Rect _cacheRect;
}
