/*
 * Shows a rotating 3D model of the selected ship on a stage. Setting `SelectShip` swaps in a
 * pooled model for the new type, and `Update` spins it while the stage is active. `show` and
 * `hide` switch the stage on and off together with the view.
 */
using UnityEngine;
using TorleVan.UI;

public class ShipInfo_View : UIInterface {
    ShipInfo_Model model;
    public Transform stage;
    private GameObject shipObject;
    private byte shipType;
    private byte shownShipType;
    public float offset;
    /// <summary>
    /// Assigning the current type does nothing. Because `shipType` starts at 0, a first assignment
    /// of 0 creates no model.
    /// </summary>
    public byte SelectShip
    {
        set
        {
            if (shipType == value)
            {
                return;
            }
            shipType = value;
            refreshShipModel();
        }
    }

    void Awake()
    {
        model = new ShipInfo_Model(this);
        initContext(model);
    }
    public override void back()
    {
    }
    public override void show()
    {
        stage.gameObject.SetActive(true);
        base.show();
    }
    public override void hide()
    {
        stage.gameObject.SetActive(false);
        base.hide();
    }
    /// <summary>
    /// `shipType` must be a key in the player's ship table. The old model goes back to the pool
    /// under the path of `shownShipType`, the type it was rented for, because `shipType` already
    /// holds the new value. The new model takes over the old one's rotation.
    /// </summary>
    void refreshShipModel()
    {
        //清楚老的模型
        Ship ship = Player.player.Ships[shipType];
        if (shipObject != null)
        {
            ResourcesLoader.returnObjectByName(Player.player.Ships[shownShipType].path, shipObject);
        }

        Vector3 pos = Vector3.zero;
        Quaternion r = Quaternion.identity;
        if (shipObject != null)
        {
            r = shipObject.transform.rotation;
        }
        shipObject = ResourcesLoader.rentObject(ship.path, pos, r);
        shownShipType = shipType;

        shipObject.GetComponent<Collider>().enabled = false;
        shipObject.layer = LayerMask.NameToLayer("UI_3D");
        shipObject.transform.parent = stage.transform;
        // Lifts the model by `offset` along its own up axis after it is parented to the stage.
        shipObject.transform.Translate(Vector3.up * offset);
    }
    void Start() {

    }
    public Vector3 shipRotation;
    void Update() {
        if (stage.gameObject.activeSelf == true&& shipObject!=null)
        {
            // `shipRotation` is in degrees per second for each axis, scaled by frame time.
            shipObject.transform.Rotate(shipRotation * Time.deltaTime);
        }
    }

    private Transform _cacheTransform;
}
