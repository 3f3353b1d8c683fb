/*
 * Drives the ship factory screen. It owns a ShipFactory_Model that the UI binds to, and lists the
 * player's factory buildings so the camera and model can switch between them. Whenever the panel
 * is enabled or the player's pipelines change, startAllPipelines stops every coroutine, rebuilds
 * the shipyard list, and restarts each pipeline's build timer and a one-second upgrade poll. show
 * starts a second one-second loop that refreshes build time and cost, and hide stops it.
 * selectIndex and CurrentUpTech are static, so they outlive any single panel instance.
 */
using TorleVan.UI;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShipFactory_View : UIInterface
{
    /// <summary>
    /// Set in Awake so other code can reach the live panel.
    /// </summary>
    public static ShipFactory_View current = null;

    public ShipStageBehaviour shipStage;

    public GameObject playerStation;

    /// <summary>
    /// Factory buildings found by initAllShipyads, in sorted order; selectIndex points into this
    /// array.
    /// </summary>
    BuildingBehaviour[] shipyads;

    ShipFactory_Model model;

    public static int selectIndex = 0;

    Coroutine refreshShowRoutine;

    void Awake()
    {
        current = this;
        // initContext receives the model, so the model must exist first.
        model = new ShipFactory_Model(this);
        initContext(model);
    }

    // Use this for initialization
    void Start()
    {
        shipStage.gameObject.SetActive(false);

        // Any later change to the player's pipelines rebuilds the shipyard list and restarts all
        // timers.
        Player.player.pipelinesChange += startAllPipelines;
    }

    void OnDisable()
    {
        // Stops the build timers and both polling loops; OnEnable starts them again.
        StopAllCoroutines();
    }


    void OnEnable()
    {
        // Starts refreshShipUpEvent too.
        startAllPipelines(Player.player.Pipelines);
    }

    /// <summary>
    /// Waits a second before each check, then copies the running upgrade's percent, remaining time
    /// and coin cost into the model. When the upgrade is over, it clears CurrentUpTech and
    /// InUpgrade so later ticks do nothing.
    /// </summary>
    IEnumerator refreshShipUpEvent()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (CurrentUpTech != null && ShipFactory_Model.InUpgrade)
            {
                if (!CurrentUpTech.isOver())
                {
                    model.UpgradePercent = CurrentUpTech.getPercent();
                    model.UpgradeRemainTime = Player.getRemainTime((int)CurrentUpTech.RemainTime);
                    model.CoinCost = Player.getTimeCost(CurrentUpTech.RemainTime);
                }
                else
                {
                    CurrentUpTech = null;
                    ShipFactory_Model.InUpgrade = false;
                }
            }
        }
    }

    public void showShipModel(string shipModelPath)
    {
        shipStage.refreshModel(shipModelPath);
    }

    static TechUpgradeEvent currentUpTech;

    public static TechUpgradeEvent CurrentUpTech
    {
        get
        {
            return currentUpTech;
        }
        set
        {
            // A non-null event looks up its Tech sample and publishes that level as the model's
            // next upgrade level; null only clears the field.
            currentUpTech = value;
            if (currentUpTech != null)
            {
                Tech tch = SampleFactory.techSample.get(currentUpTech.techSid) as Tech;
                ShipFactory_Model.UpNextLevel = tch.level;
            }
        }
    }

    private void startAllPipelines(Dictionary<byte, ShipFactoryPipeline> Pipelines)
    {
        // Clears every coroutine, including the show loop, so no timer runs twice.
        StopAllCoroutines();
        initAllShipyads();
        // While the panel is inactive, only the shipyard list is rebuilt; OnEnable starts the
        // timers later.
        if (isActiveAndEnabled)
        {
            foreach (ShipFactoryPipeline item in Pipelines.Values)
            {
                item.refreshShipModel(null);
                StartCoroutine(item.shipBuildTimer());
            }
            StartCoroutine(refreshShipUpEvent());
            // A non-null handle means show had started the refresh loop, which StopAllCoroutines
            // just ended, so it is restarted here.
            if (refreshShowRoutine != null)
            {
                refreshShowRoutine = StartCoroutine(refreshShow());
            }
        }
    }

    public void switchShipyad(Building building)
    {
        // A null building leaves the model's current shipyard unchanged.
        if (building == null) return;
        model.Shipyad = building;
    }

    public void initAllShipyads()
    {
        ArrayList buildings = new ArrayList();

        BuildingBehaviour[] buildingBehaviours = playerStation.GetComponentsInChildren<BuildingBehaviour>();
        foreach (BuildingBehaviour bi in buildingBehaviours)
        {
            if (bi == null) continue;
            // Keeps only components whose building is exactly FactoryBuilding, not a subclass, and
            // whose buildingType has a pipeline; that pipeline gets this component as its factory.
            if (bi.building.GetType().Equals(typeof(FactoryBuilding)) && Player.player.Pipelines.ContainsKey((byte)bi.buildingType))
            {
                Player.player.Pipelines[(byte)bi.buildingType].factory = bi;
                buildings.Add(bi);
            }
        }

        shipyads = (BuildingBehaviour[])buildings.ToArray(typeof(BuildingBehaviour));
        // Order comes from BuildingBehaviour's own comparison, which sets what each index means.
        Array.Sort(shipyads);
        //if current building is in building list
        for (int i = 0; i < shipyads.Length; i++)
        {
            if (Building_Model.CurrentBuilding == shipyads[i].building)
            {
                selectIndex = i; //return to current building
            }
        }
    }

    /*--------------------------------Panel effect start-----------------------------------------*/

    public override void show()
    {
        SoundKit.playSound("ad_shipyad");

        ShipFactory_Model.MaxShipCap = Player.player.getMaxShipCap();
        ShipFactory_Model.ShipCap = Player.player.getCurrentShipCap();

        initAllShipyads();
        // The toggles mark the first or second shipyard; any other index leaves both off.
        model.FacOneToggle = (selectIndex == 0) ? true : false;
        model.FacTwoToggle = (selectIndex == 1) ? true : false;
        TBOrbit.mainOrbit.IsLockCamera = true;
        TBOrbit.mainOrbit.useRecoverView = false;
        switchShipyad(Building_Model.CurrentBuilding);
        model.refreshAllShipButtons();
        shipStage.gameObject.SetActive(true);
        base.show();
        // The handle lets hide stop the loop and lets startAllPipelines restart it.
        refreshShowRoutine = StartCoroutine(refreshShow());
    }

    public override void hide()
    {
        shipStage.gameObject.SetActive(false);
        // Stops the loop started in show.
        if (refreshShowRoutine != null)
        {
            StopCoroutine(refreshShowRoutine);
            refreshShowRoutine = null;
        }
        base.hide();
    }

    IEnumerator refreshShow()
    {
        while (true)
        {
            // Refreshes before waiting, so the values appear as soon as the panel opens.
            model.refreshBuildTimeAndCost();
            yield return new WaitForSeconds(1);
        }
    }

    /*--------------------------------Panel effect end-----------------------------------------*/



    public void prev()
    {
        // Steps back one shipyard, clamping at 0 without wrapping; the camera is unlocked while
        // its target changes, then locked again.
        if (shipyads == null || shipyads.Length == 0) return;
        selectIndex--;
        if (selectIndex < 0)
        {
            selectIndex = 0;
        }
        TBOrbit.mainOrbit.IsLockCamera = false;
        TBOrbit.mainOrbit.Target = shipyads[selectIndex].transform;
        Building_Model.CurrentBuilding = shipyads[selectIndex].building;
        switchShipyad(Building_Model.CurrentBuilding);
        TBOrbit.mainOrbit.IsLockCamera = true;
    }

    public void switchToFac(int index)
    {
        if (shipyads == null)
            return;
        // An index past the last shipyard pops a warning and changes nothing.
        if (index >= shipyads.Length)
        {
            UIManager.popWarning("SideBar_no_bld");
            return;
        }
        selectIndex = index;
        TBOrbit.mainOrbit.IsLockCamera = false;
        TBOrbit.mainOrbit.Target = shipyads[selectIndex].transform;
        Building_Model.CurrentBuilding = shipyads[selectIndex].building;
        switchShipyad(Building_Model.CurrentBuilding);
        TBOrbit.mainOrbit.IsLockCamera = true;
        // Index 0 turns on the first toggle; any other index turns on the second.
        model.FacOneToggle = (index == 0) ? true : false;
        model.FacTwoToggle = !model.FacOneToggle;
    }



    public override void back()
    {
        // Unlocks the camera and restores its saved view before returning to the main screen.
        TBOrbit.mainOrbit.IsLockCamera = false;
        TBOrbit.mainOrbit.useRecoverView = true;
        TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
    }
}
