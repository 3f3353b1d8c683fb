/*
 * Runs the turret factory screen and its placement mode around the colonize station. show saves
 * the orbit distance limits, wires each base button's click to TapTurretBase, enters or leaves
 * placement according to SetupMode, and starts the model's progress coroutine, which hide stops.
 * Opening placement hides the ship, planet and asteroid field, locks and narrows the orbit camera,
 * offsets the viewport, and subscribes to station install events so the population info stays
 * current. Closing placement restores the saved distances and unsubscribes. back undoes the scene
 * changes and returns to the ship editor or the main screen.
 */
using UnityEngine;
using TorleVan.UI;

public class TurretFactory_View : UIInterface {

    public StageBehaviour stage;
    /// <summary>
    /// Read by show and back to choose between placement mode and the plain factory view.
    /// </summary>
    public static bool SetupMode = false;

    public GameObject turretStage;
    
    public TurretFactory_Model model;

    /// <summary>
    /// Orbit distance range used while placing turrets. The previous limits are saved in show and
    /// restored when placement closes.
    /// </summary>
    private const float view_min = 8f;
    private const float view_max = 16f;

    private TurretBaseBehaviour[] allBases;
    private TurretBaseView[] allBaseBox;

    void Awake()
    {
        model = new TurretFactory_Model(this);
        this.initContext(model);
    }

    public void setupViewMode(bool isOpen)
    {
        Debug.Log("--->>  setupViewMode = " + isOpen);
        if (isOpen)
        {
            ColonizeShipBehaviour.current.gameObject.GetComponent<Collider>().enabled = false;
            ColonizeShipBehaviour.current.setUnitsVisiable(false);
            if (PlanetBehaviour.selectedPlanet != null)
                PlanetBehaviour.selectedPlanet.gameObject.SetActive(false);
            AsteroidFieldInstance.planetAsteroidField.gameObject.SetActive(false);
            SkyBoxBehaviour.setSkybox(3);
            model.MaskState = false;
            TurretFactory_Model.refreshPopinfo(ColonizeShipBehaviour.current.colonizeStation);
            // Handlers are added each time placement opens and removed when it closes.
            ColonizeStation.installTurretEvent -= HandleInstallTurret;
            ColonizeStation.unInstallTurretEvent -= HandleUnInstallTurret;
            ColonizeStation.installTurretEvent += HandleInstallTurret;
            ColonizeStation.unInstallTurretEvent += HandleUnInstallTurret;
            TBOrbit.mainOrbit.IsLockCamera = true;
            DUIManager.switchTo(DUIManager.UiTag.TurretFactory);
            showAllTurretBaseTag(true);
            // For the AR language the viewport is offset by -0.2 instead of 0.2, which moves the
            // scene view to the other side of the screen.
            if(Localization.language == "AR")
                Camera.main.rect = new Rect(-0.2f, 0f, 1, 1);
            else
                Camera.main.rect = new Rect(0.2f, 0f, 1, 1);
            TBOrbit.mainOrbit.minDistance = view_min;
            TBOrbit.mainOrbit.maxDistance = view_max;
            TBOrbit.mainOrbit.IdealDistance = 12f;
        }
        else
        {
            //恢复炮台升级时候更改相机视野        
            TBOrbit.mainOrbit.minDistance = view_min_bak;
            TBOrbit.mainOrbit.maxDistance = view_max_bak;

            ColonizeStation.installTurretEvent -= HandleInstallTurret;
            ColonizeStation.unInstallTurretEvent -= HandleUnInstallTurret;
            turretStage.SetActive(true);
            TBOrbit.mainOrbit.IsLockCamera = false;
            showAllTurretBaseTag(false);
            DUIManager.switchTo(DUIManager.UiTag.None);
            model.buttons.SelectItem(0);
        }
    }

    private void HandleUnInstallTurret(ColonizeStation colonizeStation, int index)
    {
        TurretFactory_Model.refreshPopinfo(colonizeStation);
    }

    private void HandleInstallTurret(ColonizeStation colonizeStation, int index, Fort newFort)
    {
        TurretFactory_Model.refreshPopinfo(colonizeStation);
    }

    public void changeTurretModel(string modelName)
    {
        
        stage.changeModel(modelName);

    }
    /// <summary>
    /// Shows tags only for bases that the station reports as unlocked, and enables their colliders
    /// when opening; locked bases stay hidden. Does nothing until show has filled allBases.
    /// </summary>
    private void showAllTurretBaseTag(bool isOpen)
    {
        if (allBases != null)
        {
            foreach (TurretBaseBehaviour item in allBases)
            {
                if (ColonizeShipBehaviour.current.colonizeStation.checkTurretUnlock(item.Index))
                {
                    item.dui.IsVisiable = isOpen;
                    if (isOpen)
                    {
                        item.GetComponent<Collider>().enabled = true;
                    }
                }
                else
                {
                    item.dui.IsVisiable = false;
                }
            }
        }
    }

    /// <summary>
    /// Same toggle for a single base, found by child name under the orbit target. If no child has
    /// that name, nothing happens.
    /// </summary>
    public static void setBaseTagVisiable(string index, bool isOpen)
    {
        Transform maintransform = TBOrbit.mainOrbit.Target.FindChild(index);
        if (maintransform != null)
        {
            TurretBaseBehaviour item = maintransform.GetComponent<TurretBaseBehaviour>();
            item.dui.IsVisiable = isOpen;
            if (isOpen)
            {
                item.GetComponent<Collider>().enabled = true;
            }
        }      
    }

    /// <summary>
    /// Restores the viewport saved in Start and the default skybox. In placement mode it also shows
    /// the hidden scene objects again, re-enables the ship collider, closes placement and switches
    /// to ShipEdit; otherwise it switches to MainScreen.
    /// </summary>
    public override void back()
    {
        Camera.main.rect = _cacheRect;
        SkyBoxBehaviour.setSkybox(0);

        if (TurretFactory_View.SetupMode)
        {
            AsteroidFieldInstance.planetAsteroidField.gameObject.SetActive(true);
            if (PlanetBehaviour.selectedPlanet != null)
                PlanetBehaviour.selectedPlanet.gameObject.SetActive(true);

        ColonizeShipBehaviour.current.gameObject.GetComponent<Collider>().enabled = true;
        ColonizeShipBehaviour.current.setUnitsVisiable(true);
        setupViewMode(false);
        TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.ShipEdit);
        }
        else
        {
            TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.MainScreen);
        }
    }

    //进入工厂前，记录下TBOrbit.mainOrbit.minDistance; maxDistance
    float view_min_bak, view_max_bak;

    public override void show()
    {
        
        // Saved first, because setupViewMode may overwrite these limits.
        view_min_bak = TBOrbit.mainOrbit.minDistance;
        view_max_bak = TBOrbit.mainOrbit.maxDistance;
        
        
        SoundKit.playSound("ad_turretfactory");

        model.State = 0;
        // Bases are collected again as children of the orbit target each time the screen opens.
        allBases = TBOrbit.mainOrbit.Target.GetComponentsInChildren<TurretBaseBehaviour>();
        foreach (TurretBaseBehaviour item in allBases)
        {
            EventDelegate.Add(item.baseButton.onClick, TapTurretBase);
        }

        model.SetupVisible = SetupMode;
        setupViewMode(SetupMode);
        base.show();

        _refreshCoroutine = StartCoroutine(model.refreshUpProgress());
    }

    private Coroutine _refreshCoroutine;

    public override void hide()
    {
        turretStage.SetActive(false);
        // Stops the coroutine started in show.
        if (_refreshCoroutine != null)
        {
            StopCoroutine(_refreshCoroutine);
            _refreshCoroutine = null;
        }
        base.hide();
    }

    /// <summary>
    /// Tapping a base that holds a fort removes it: the station uninstalls it, it returns to the
    /// player's FortList and the model's list, and the server is told. When the list already holds
    /// turretMaxCount turrets, removal is refused with a warning, because the removed turret would
    /// be added to that list. Tapping an empty base only resets its toggle.
    /// </summary>
    public void TapTurretBase()
    {
        if (model.turretListButtons.Count >= model.turretFactory.turretMaxCount)
        {

            TorleVan.UI.UIManager.popWarning("turretMaxCountLimit2");
            return;
        }
        // The base index is the clicked button's name parsed as a byte, matching the keys of
        // forts.
        byte baseIndex = byte.Parse(UIButton.current.name);
        if (Player.player != null && ColonizeShipBehaviour.current.colonizeStation.forts.ContainsKey(baseIndex))
        {
            UIButton.current.GetComponent<TurretBaseView>().level.text = string.Empty;
            Fort turret = ColonizeShipBehaviour.current.colonizeStation.forts[baseIndex];
            ColonizeShipBehaviour.current.colonizeStation.unInstallTurret(baseIndex);
            Player.player.FortList.Add(turret);
            
            model.addTurret(turret);

            sendRemoveTurret(turret.uid, baseIndex);
            SoundKit.playSound("removeTurret");
        }
        else
        {
            UIButton.current.GetComponent<UIToggle>().value = false;
        }
    }

    /// <summary>
    /// Same 3012 layout as the install message in TurretDragItem, with sub-type 2.
    /// </summary>
    private void sendRemoveTurret(int uid, byte index)
    {
        TorleVan.Net.ByteBuffer bytes = new TorleVan.Net.ByteBuffer();
        bytes.writeShort(3012);
        bytes.writeByte_((byte)2);
        bytes.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
        bytes.writeInt(uid);
        bytes.writeByte_(index);
        TorleVan.Net.GameTcpClient.Send(bytes);
    }

    private Rect _cacheRect;
    /// <summary>
    /// Captures the camera rect so that back can restore it after placement offsets the viewport.
    /// </summary>
    void Start()
    {
        _cacheRect = Camera.main.rect;
    }
}
