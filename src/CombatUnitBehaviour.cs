/*
 * Shows one formation slot's ship and lets it be dragged into another slot. init places the slot,
 * subscribes refresh to the unit's sidChange event and, when ShipSid is non-zero, builds the ship
 * through refreshUnit. While a ship is shown, the ship's collider and drag component handle input
 * and the slot's own collider is off. An empty slot uses its own collider instead. Trigger
 * callbacks keep FormationBehaviour.DragCollidList up to date. exchange swaps units and ship
 * objects with another slot, and Update then slides each ship back onto its slot.
 */
using System;public class CombatUnitBehaviour : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject mark;

    public Formation formation;

    public CombatUnit unit;

    public UnityEngine.GameObject unitObject;

    /// <summary>
    /// Dividing this by the ship's localScale.x gives a drag box of about one world unit per axis
    /// for uniformly scaled ships; for example, a localScale.x of 2 gives a local size of 0.5.
    /// </summary>
    private static UnityEngine.Vector3 dragSize = new UnityEngine.Vector3(1f, 1f, 1f);

    private DUIAdapter duiObj;

    /// <summary>
    /// Set from the loaded ship's getPath() and swapped in exchange.
    /// </summary>
    private string modePath;

    /// <summary>
    /// refreshUnit and refresh call this without a null check, so it must be assigned before a slot
    /// with a ship is initialised or refreshed.
    /// </summary>
    public CombatUnitBehaviour.UnitChangeEvent unitChangeEvent;

    /// <summary>
    /// Set by exchange and cleared by Update once the ship has reached the slot's position.
    /// </summary>
    public bool resetPostion;

    private void Awake()
    {

    }

    /// <summary>
    /// The adapter stored here is shown or hidden by setAactive.
    /// </summary>
    public void bindCombatBox(DUIAdapter duiObj)
    {
        this.duiObj = duiObj;

    }

    private void OnDisable()
    {

    }

    private void OnEnable()
    {
        if (this.unitObject != null)
        {
            this.unitObject.GetComponent<ShipBehaviour>().stopJumpEffect();
        }
    }

    public void setSelectAble(bool isSelectAble)
    {
        if (this.unitObject != null)
        {
            this.unitObject.GetComponent<TorleVan.Camera.TBOrbitAdapter>().enabled = isSelectAble;
        }
    }

    public void setAactive(bool isActive)
    {
        // flag is true when the slot is empty. The slot's own collider is enabled only for an
        // active empty slot; for an occupied slot, the ship's collider and TBDragToMove follow
        // isActive instead.
        bool flag = this.unitObject == null;
        base.gameObject.GetComponent<UnityEngine.Collider>().enabled = (isActive && flag);
        if (!flag)
        {
            this.unitObject.GetComponent<UnityEngine.Collider>().enabled = isActive;
            this.unitObject.GetComponent<TBDragToMove>().enabled = isActive;
        }
        if (this.mark != null)
        {
            this.mark.SetActive(isActive);
        }
        if (this.duiObj != null)
        {
            this.duiObj.IsVisiable = isActive;
        }
    }

    /// <summary>
    /// This only zeroes the ship id. The model is removed when refresh runs.
    /// </summary>
    public void callBack()
    {
        if (this.unitObject != null)
        {
            this.unit.ShipSid = 0;
        }
    }

    public bool isEmpty()
    {
        return this.unitObject == null;
    }

    public void init(CombatUnit unit, UnityEngine.Vector3 postion)
    {
        base.transform.position = postion;
        this.unit = unit;
        this.unit.sidChange += new CombatUnit.SidChange(this.refresh);
        // A ShipSid of 0 means the slot is empty, so no model is built.
        if (this.unit.ShipSid == 0)
        {
            return;
        }
        this.refreshUnit();
        // refreshUnit adds TBDragToMove. Dragging stays off until setAactive(true) turns it on.
        this.unitObject.GetComponent<TBDragToMove>().enabled = false;
    }

    private void OnTap(TapGesture gesture)
    {

    }

    private void refreshUnit()
    {
        // Any previous model is destroyed so that only one ship object belongs to the slot.
        if (this.unitObject != null)
        {
            UnityEngine.Object.Destroy(this.unitObject);
        }
        this.modePath = Player.player.Ships[this.unit.ShipSid].getPath();
        UnityEngine.GameObject gameObject = ShipBehaviour.loadShipObject(Player.player.Ships[this.unit.ShipSid]).gameObject;
        // DUIAdapter components are stripped from the loaded ship.
        DUIAdapter[] components = gameObject.GetComponents<DUIAdapter>();
        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                DUIAdapter obj = components[i];
                UnityEngine.Object.Destroy(obj);
            }
        }
        gameObject.hideFlags = UnityEngine.HideFlags.None;
        // Ensures a TBDragToMove exists and turns trails off while the ship sits in the slot.
        this.wrapShip(gameObject, true);
        (gameObject.GetComponent<UnityEngine.Collider>() as UnityEngine.BoxCollider).size = CombatUnitBehaviour.dragSize / gameObject.transform.localScale.x;
        gameObject.transform.parent = base.transform;
        gameObject.transform.localPosition = UnityEngine.Vector3.zero;
        gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
        // The slot collider is turned off so that the ship's collider alone receives drags and
        // triggers.
        base.transform.GetComponent<UnityEngine.Collider>().enabled = false;
        this.unitObject = gameObject;
        this.unitChangeEvent(this);
    }

    /// <summary>
    /// With isWrap true, adds TBDragToMove when it is missing and disables every trail. With false,
    /// removes the drag component and re-enables the trails.
    /// </summary>
    private void wrapShip(UnityEngine.GameObject ship, bool isWrap)
    {
        TBDragToMove tBDragToMove = ship.GetComponent<TBDragToMove>();
        if (tBDragToMove == null)
        {
            if (isWrap)
            {
                ship.AddComponent<TBDragToMove>();
            }
        }
        else
        {
            if (!isWrap)
            {
                UnityEngine.Object.Destroy(tBDragToMove);
            }
        }
        UnityEngine.TrailRenderer[] componentsInChildren = ship.GetComponentsInChildren<UnityEngine.TrailRenderer>();
        UnityEngine.TrailRenderer[] array = componentsInChildren;
        for (int i = 0; i < array.Length; i++)
        {
            UnityEngine.TrailRenderer trailRenderer = array[i];
            trailRenderer.enabled = !isWrap;
        }
    }

    public void refresh()
    {
        if (this.unit.ShipSid == 0)
        {
            if (this.unitObject != null)
            {
                // After refreshUnit or exchange, the ship's parent is this slot, so this line
                // re-enables the slot collider for the now-empty slot.
                this.unitObject.transform.parent.GetComponent<UnityEngine.Collider>().enabled = true;
                // Listeners are told before the object is destroyed, so they still see the old
                // unitObject.
                this.unitChangeEvent(this);
                this.wrapShip(this.unitObject, false);
                UnityEngine.Object.Destroy(this.unitObject);
                this.unitObject = null;
            }
        }
        else
        {
            this.refreshUnit();
        }
    }

    private void OnTriggerEnter(UnityEngine.Collider other)
    {
        // The slot's own ship is ignored; any other collider entering marks this slot as a drop
        // candidate.
        if (other.gameObject == this.unitObject)
        {
            return;
        }
        FormationBehaviour.DragCollidList.Add(this);
    }

    private void OnTriggerExit(UnityEngine.Collider other)
    {
        FormationBehaviour.DragCollidList.Remove(this);
    }

    public void exchange(UnityEngine.GameObject inObject)
    {

        if (inObject == null)
        {
            return;
        }

        // inObject is expected to be a ship parented under another CombatUnitBehaviour slot.
        CombatUnitBehaviour component = inObject.transform.parent.GetComponent<CombatUnitBehaviour>();

        CombatUnit.exchange(component.unit, this.unit);

        string text = this.modePath;

        this.modePath = component.modePath;

        component.modePath = text;

        // If this slot was empty, the other slot ends up with a null unitObject.
        if (this.unitObject != null)
        {
            this.unitObject.transform.parent = inObject.transform.parent;
        }

        inObject.transform.parent = base.transform;

        component.unitObject = this.unitObject;

        this.unitObject = inObject;

        component.resetPostion = true;

        this.resetPostion = true;

    }

    private void Start()
    {
    }

    private void Update()
    {
        if (this.resetPostion && this.unitObject != null)
        {
            if (this.unitObject.transform.position != base.transform.position)
            {
                // Each frame moves the ship a fraction deltaTime·10 of the remaining distance, for
                // example about 1/6 at 60 fps. Unity's approximate Vector3 comparison lets the
                // else branch end the slide.
                this.unitObject.transform.position = UnityEngine.Vector3.Lerp(this.unitObject.transform.position, base.transform.position, UnityEngine.Time.deltaTime * 10f);
            }
            else
            {
                this.resetPostion = false;
            }
        }
    }

    public string toString()
    {
        // Produces text such as "[1,2,0]15", which is H, L and W followed by the ship id.
        return "[" + this.unit.H + "," + this.unit.L + "," + this.unit.W + "]" + this.unit.ShipSid;
    }

    public delegate void UnitChangeEvent(CombatUnitBehaviour unit);
}
