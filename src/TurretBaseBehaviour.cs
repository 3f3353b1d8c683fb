/*
 * Puts a turret ship model on a mount and keeps the mount's UI toggle in step with whether a model
 * is attached. contextBind links the UI. installTurret and removeTurret swap models through the
 * resource pool, and resetTurret resets the Fort data and rebuilds the model.
 */
using UnityEngine;

public class TurretBaseBehaviour : MonoBehaviour
{
    private int index;
    public int Index {
        get { return index; }
    }
    public Fort turret;
    private GameObject turretObj;
    [HideInInspector]
    public ShipBehaviour turretBehaviour;
    [HideInInspector]
    public DUIAdapter dui;
    [HideInInspector]
    public UIToggle installTag;
    [HideInInspector]
    public UIButton baseButton;
    public static TurretBaseBehaviour CurretSelectBase;
    private UILabel indexLabel;

    void Awake()
    {
        // The GameObject's name must parse as an integer, or int.Parse throws here. A mount named
        // "3" gets Index 3.
        index = int.Parse(this.gameObject.name);
    }

    void Start()
    {

    }

    /// <summary>
    /// Tags the adapter "TBASE", blanks its "level" label and sets the toggle from whether a model
    /// is already attached. The result is the same whether this runs before or after an install.
    /// </summary>
    public void contextBind(DUIAdapter duiAdapter)
    {
        dui = duiAdapter;
        duiAdapter.tag = "TBASE";
        indexLabel = duiAdapter.uiObj.FindChild("level").GetComponent<UILabel>();
        indexLabel.text = string.Empty;
        installTag = duiAdapter.uiObj.GetComponent<UIToggle>();
        baseButton = duiAdapter.uiObj.GetComponent<UIButton>();
        installTag.value = turretObj != null;
    }

    /// <summary>
    /// Any current model is returned to the pool before the new one loads. The new model sits at
    /// the mount's origin with no local rotation.
    /// </summary>
    public ShipBehaviour installTurret(Fort turret)
    {
        if (turretObj != null)
        {
            TorleVan.ResourcesLoader.returnObjectByName(this.turret.path, turretObj);
        }
        if (installTag != null)
        {
            installTag.value = true;
        }
        this.turret = turret;
        ShipBehaviour tb = ShipBehaviour.loadShipObject(turret);
        turretObj = tb.gameObject;
        tb.transform.parent = this.transform;
        tb.transform.localPosition = Vector3.zero;
        tb.transform.localRotation = Quaternion.identity;
        tb.gameObject.tag = "1";
        return tb;
    }

    public void removeTurret()
    {
        if (turretObj != null)
        {
            TorleVan.ResourcesLoader.returnObjectByName(turret.path, turretObj);
            this.turret = null;
            this.turretObj = null;
        }
        if (installTag != null)
        {
            installTag.value = false;
        }

    }

    /// <summary>
    /// A null Fort does nothing. Otherwise the Fort is reset, the old model is removed, and the new
    /// model is installed and kept in turretBehaviour.
    /// </summary>
    public ShipBehaviour resetTurret(Fort turret)
    {
        if (turret == null)
            return null;
        turret.reset();
        removeTurret();
        this.turret = turret;
        turretBehaviour = installTurret(turret);
        return turretBehaviour;
    }

    void OnEnable()
    {

    }
}
