/*
 * Builds and edits one player formation as an H by L by W grid of slot objects cloned from the
 * combatUnitBehaviour prefab, grouped under one child object per layer. Start, or a fleetsChange
 * event, calls initFleet for the player's formation whose bindBldType matches this object. That
 * call rebuilds the grid, the layer objects and the F_list, M_list and B_list rows. The layer
 * methods activate layers and point the main orbit camera at one of them. Drag events from ship
 * objects toggle slot colliders and swap ships on drop, and refresh methods push ship changes into
 * every slot. The selected ship type, last selection, view and drag list are static, so every
 * instance shares them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using IxtaLio;

public class FormationBehaviour : MonoBehaviour, IComparable<FormationBehaviour>
{
	public Vector3 positionOffset = Vector3.zero;
    public static FormationBehaviour current;

    public GameObject combatUnitBehaviour;
    /// <summary>
    /// Slot objects indexed [layer, L position, W position]. Only initFleet fills this, so every
    /// method that walks it needs initFleet to have run for the current formation.
    /// </summary>
    private GameObject[, ,] units;

    /// <summary>
    /// Written by selectedShip. HandleShipAdvanceUpEvent compares against it, and because it is
    /// static, all formations share one value.
    /// </summary>
    public static byte selectedShipType;

    /// <summary>
    /// Last tapped or dragged ship object. Its parent transform must carry the slot's
    /// CombatUnitBehaviour, which removeSelected relies on.
    /// </summary>
    public static GameObject lastSelect;

    public GameObject[] layerList;

    /// <summary>
    /// Three layer tints. getLayerColor clamps any index into this range.
    /// </summary>
    private static Color[] layerColor = new Color[] { Color.yellow, Color.green, Color.blue };

    public static Formation_View view;
    [HideInInspector]
    public List<CombatUnitBehaviour> F_list = new List<CombatUnitBehaviour>();
    [HideInInspector]
    public List<CombatUnitBehaviour> M_list = new List<CombatUnitBehaviour>();
    [HideInInspector]
    public List<CombatUnitBehaviour> B_list = new List<CombatUnitBehaviour>();

    /// <summary>
    /// Candidate slots for a drop. It is cleared when a drag starts and scanned by findNearestUnit
    /// on release. Entries are cast to CombatUnitBehaviour while iterating, so any other type
    /// stored here would throw InvalidCastException.
    /// </summary>
    public static ArrayList DragCollidList = new ArrayList();

    private StatusBar_View statusBarView;


    /// <summary>
    /// Snapshot taken by recordUnicode at the end of initFleet.
    /// </summary>
    [HideInInspector]
    public int formationUnicode;

    /// <summary>
    /// Start and refreshFleets use this to match the object to a player formation with the same
    /// bindBldType. It is also OR-ed into getFormationUnicode.
    /// </summary>
    public int bindBldType;

    public Formation formation;

    /// <summary>
    /// Layer used by clearAll, set by changeActiveLayer and lookAtSelectLeayer. A negative value
    /// makes clearAll do nothing.
    /// </summary>
    public int selectLayerIndex;

    
    /// <summary>
    /// Orders instances by ascending bindBldType; equal values compare as 0.
    /// </summary>
    public int CompareTo(FormationBehaviour other)
    {
        if (this.bindBldType < other.bindBldType)
            return -1;
        else if (this.bindBldType > other.bindBldType)
            return 1;
        else
            return 0;
    }

    public void saveFormationName(string name)
    {
        if (formation == null)
            return;
        formation.name = name;
    }

    public string getForamtionName()
    {
        if(formation != null)
            return formation.name;
        return string.Empty;
    }

    public void recordUnicode()
    {
        formationUnicode = this.getFormationUnicode();
    }

    TapRecognizer tr;
    void OnDrag(DragGesture gesture)
    {
        if (TBOrbit.mainOrbit.Target != this.transform)
            return;
        return;
    }

    /// <summary>
    /// Detaches the tap, shipChange, fleetsChange and ship advance handlers added in Awake and
    /// Start, so those events stop reaching a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        if (tr != null)
            tr.OnGesture -= OnTap;

        Ship.shipAdvanceUpEvent -= HandleShipAdvanceUpEvent;

        if (Player.player != null)
        {
            Player.player.fleetsChange -= refreshFleets;
            Player.player.shipChange -= this.HandleShipChange;
        }
    }


    /// <summary>
    /// Ignores taps unless the main orbit camera targets this transform or one of its layers. A tap
    /// on an object tagged UNIT becomes the shared lastSelect.
    /// </summary>
    void OnTap(TapGesture gesture)
    {
        if (TBOrbit.mainOrbit.Target != this.transform && (TBOrbit.mainOrbit.Target == null || TBOrbit.mainOrbit.Target.parent != this.transform))
            return;

        // if slection is a unit . turn to selection state
        if ((bool)gesture.Selection && gesture.Selection.tag.Equals("UNIT"))
        {
            lastSelect = gesture.Selection;
        }
    }

    /// <summary>
    /// Adds the object's hash to a sum over occupied slots of (h - l - w) * h times the ship's
    /// ShipSid, then ORs that with a CRC of the name and with bindBldType. For example, ShipSid 5
    /// at h 2, l 1, w 0 adds (2 - 1 - 0) * 2 * 5 = 10, while any ship on layer 0 adds nothing.
    /// Returns 0 when no formation is set.
    /// </summary>
    public int getFormationUnicode()
    {
        if (formation == null)
            return 0;

        int sum = this.GetHashCode();
        // A null or empty name is hashed as an empty string.
        int formationNameCode = IxtaLio.ToolKit.crcCode(string.IsNullOrEmpty(formation.name)?string.Empty:formation.name);
        if (formation == null)return 0;
        for (int h = 0; h < formation.H; h++)
        {
            for (int l = 0; l < formation.L; l++)
            {
                for (int w = 0; w < formation.W; w++)
                {
                    CombatUnitBehaviour cub = units[h, l, w].GetComponent<CombatUnitBehaviour>();
                    if (cub.unitObject != null)
                    {
                        int posiCode = (h - l - w) * h;
                        short shipSid = cub.unit.ShipSid;
                        sum += posiCode * shipSid;
                    }
                }
            }
        }
        return formationNameCode | sum | this.bindBldType;
    }

    public void refreshUseShip(byte shipType,byte shipCount)
    {
    }

    /// <summary>
    /// Asks every slot in every layer to refresh itself.
    /// </summary>
    public void refresh()
    {
        if (formation == null)
            return;
        for (int h = 0; h < formation.H; h++)
        {
            for (int l = 0; l < formation.L; l++)
            {
                for (int w = 0; w < formation.W; w++)
                {
                    CombatUnitBehaviour cub = units[h, l, w].GetComponent<CombatUnitBehaviour>();
                    cub.refresh();
                }
            }
        }
    }

    public void unitSelectable(bool canSelectable)
    {
        if (formation == null)
            return;
        for (int h = 0; h < formation.H; h++)
        {
            for (int l = 0; l < formation.L; l++)
            {
                for (int w = 0; w < formation.W; w++)
                {
                    CombatUnitBehaviour cub = units[h, l, w].GetComponent<CombatUnitBehaviour>();
                    cub.setSelectAble(canSelectable);
                }
            }
        }
    }

    /// <summary>
    /// Writes the type to both the current formation and the static selectedShipType in one step.
    /// formation must be set.
    /// </summary>
    public void selectedShip(byte shipType)
    {
        this.formation.useShipType = selectedShipType = shipType;
    }

    /// <summary>
    /// Returns the last selected ship through its slot, which is the parent of the selected object.
    /// </summary>
    public void removeSelected()
    {
        if (lastSelect == null)
            return;
        lastSelect.transform.parent.GetComponent<CombatUnitBehaviour>().callBack();
    }

    /// <summary>
    /// Calls callBack on every slot of the selected layer only; other layers are untouched.
    /// </summary>
    public void clearAll()
    {
        if (formation == null)
            return;
        if (selectLayerIndex < 0)
            return;
        for (int l = 0; l < formation.L; l++)
        {
            for (int w = 0; w < formation.W; w++)
            {
                CombatUnitBehaviour cub = units[selectLayerIndex, l, w].GetComponent<CombatUnitBehaviour>();
                cub.callBack();
            }
        }
    }

    public void init()
    {
        this.unitSelectable(false);
        this.refresh();
    }

    /// <summary>
    /// Shows every layer but turns off the layer and slot colliders, deactivates each slot and
    /// disables selection. The grid stays visible but cannot be edited.
    /// </summary>
    public void done()
    {
        if (layerList != null)
        {
            foreach (GameObject l in layerList)
            {
                l.SetActive(true);
                l.GetComponent<Collider>().enabled = false;
                CombatUnitBehaviour[] cubList = l.GetComponentsInChildren<CombatUnitBehaviour>();
                foreach (CombatUnitBehaviour cub in cubList)
                {
                    cub.GetComponent<Collider>().enabled = false;
                    cub.setAactive(false);
                }
            }
        }
        this.unitSelectable(false);
    }

    /// <summary>
    /// Unity stops this coroutine if the GameObject is deactivated or destroyed.
    /// </summary>
    public void playSailEffect()
    {
        StartCoroutine(sailEffect(F_list, M_list, B_list));
    }

    /// <summary>
    /// Plays the jump row by row: F_list slots in random order, then M_list, then B_list. The rows
    /// are copied first because entries are removed as they play, and the fields must stay intact.
    /// A slot without a ship is dropped without waiting. Each ship adds a 0.05 second pause.
    /// </summary>
    public IEnumerator sailEffect(List<CombatUnitBehaviour> f_list, List<CombatUnitBehaviour> m_list, List<CombatUnitBehaviour> b_list)
    {
        List<CombatUnitBehaviour> tmp1 = new List<CombatUnitBehaviour>();
        List<CombatUnitBehaviour> tmp2 = new List<CombatUnitBehaviour>();
        List<CombatUnitBehaviour> tmp3 = new List<CombatUnitBehaviour>();
        foreach (CombatUnitBehaviour p in f_list)
        {
            tmp1.Add(p);
        }
        foreach (CombatUnitBehaviour p in m_list)
        {
            tmp2.Add(p);
        }
        foreach (CombatUnitBehaviour p in b_list)
        {
            tmp3.Add(p);
        }
        // loading sound
        SoundKit.playSound(this.transform.position, "effect_engine_warp_2");

        while (tmp1.Count > 0)
        {
            // Removing the picked slot afterwards makes each slot play exactly once and ensures
            // the loop ends.
            CombatUnitBehaviour cb = tmp1.GetRandom<CombatUnitBehaviour>();
            if (cb.unitObject != null)
            {
                ShipBehaviour ship = cb.unitObject.GetComponent<ShipBehaviour>();
                ship.setEngineEffect(true);
                ship.playJumpInEffect(ship.transform.position, ship.transform.forward * 1000.0f, 0.1f);
                GameObject sd = SoundKit.playSound(ship.transform.position, "ship-jump-l");
                // Parenting the sound to the ship keeps it with the ship as it moves.
                sd.transform.parent = ship.transform;
                yield return new WaitForSeconds(0.05f);
            }
            tmp1.Remove(cb);
        }
        while (tmp2.Count > 0)
        {
            CombatUnitBehaviour cb = tmp2.GetRandom<CombatUnitBehaviour>();
            if (cb.unitObject != null)
            {
                ShipBehaviour ship = cb.unitObject.GetComponent<ShipBehaviour>();
                ship.setEngineEffect(true);
                ship.playJumpInEffect(ship.transform.position, ship.transform.forward * 1000.0f, 0.04f);
                GameObject sd = SoundKit.playSound(ship.transform.position, "ship-jump-l");
                sd.transform.parent = ship.transform;
                yield return new WaitForSeconds(0.05f);
            }
            tmp2.Remove(cb);
        }
        while (tmp3.Count > 0)
        {
            CombatUnitBehaviour cb = tmp3.GetRandom<CombatUnitBehaviour>();
            if (cb.unitObject != null)
            {
                ShipBehaviour ship = cb.unitObject.GetComponent<ShipBehaviour>();
                ship.setEngineEffect(true);
                ship.playJumpInEffect(ship.transform.position, ship.transform.forward * 1000.0f, 0.04f);
                GameObject sd = SoundKit.playSound(ship.transform.position, "ship-jump-l");
                sd.transform.parent = ship.transform;
                yield return new WaitForSeconds(0.05f);
            }
            tmp3.Remove(cb);
        }
    }

    /// <summary>
    /// Pins the orbit distance to 8, pitch to 45 and yaw to 0, so the camera views each layer from
    /// one fixed angle.
    /// </summary>
    private void layerViewAdapter(GameObject layerObject)
    {
        
        TorleVan.Camera.TBOrbitAdapter tmp = layerObject.AddComponent<TorleVan.Camera.TBOrbitAdapter>();
        tmp.smoothMotion = true;
        tmp.smoothFollowSpeed = 20.0f;
        tmp.minDistance = 8.0f;
        tmp.maxDistance = 8.0f;
        tmp.clampYawAngle = true;
        tmp.clampPitchAngle = true;
        tmp.pan_lockX = true;
        tmp.minPitch = 45.0f;
        tmp.maxPitch = 45.0f;
        tmp.minYaw = 0.0f;
        tmp.maxYaw = 0.0f;
    }

    /// <summary>
    /// clearAll runs first, on the old formation and selected layer, before the reference is
    /// replaced. Children are destroyed, which Unity completes at the end of the frame, so the new
    /// layers sit alongside the old ones until then.
    /// </summary>
    public void initFleet(Formation fleet)
    {
        this.clearAll();

        this.formation = fleet;

        foreach (Transform c in this.transform)
        {
            Destroy(c.gameObject);
        }

        units = new GameObject[fleet.H, fleet.L, fleet.W];
        // set the layer object
        layerList = new GameObject[fleet.H];

        F_list.Clear();
        M_list.Clear();
        B_list.Clear();

        // Slot spacing comes from the prefab's box collider size. A prefab without a BoxCollider
        // leaves this null, and the next line throws.
        BoxCollider cubPrefabCollider = combatUnitBehaviour.GetComponent<Collider>() as BoxCollider;
        Vector3 size = cubPrefabCollider.size;
        Vector3 scale = new Vector3(1, 1, 1);

        // Integer halves centre the grid on this transform. With L = 3 and a collider width of 2,
        // widthExcess is 1 * 2 = 2, giving x positions of -2, 0 and 2 around this object.
        float widthExcess = (fleet.L / 2) * size.x * scale.x;
        float heightExcess = (fleet.H / 2) * size.y * scale.y;
        float depthExcess = (fleet.W / 2) * size.z * scale.z;


        for (int h = 0; h < fleet.H; h++)
        {
            float y = this.transform.position.y + Mathf.Abs(h * size.y * scale.y) - heightExcess;
            GameObject layerObj = new GameObject();
            layerViewAdapter(layerObj);
            layerObj.transform.position = new Vector3(this.transform.position.x, y, this.transform.position.z);
            layerObj.name = "layer_" + h;

            // The layer collider is flat, spans the whole layer and starts disabled.
            BoxCollider bc = layerObj.AddComponent<BoxCollider>();
            bc.enabled = false;
            bc.size = new Vector3(fleet.L * size.x, 0, fleet.W * size.z);
            layerObj.transform.parent = this.transform;

            layerList[h] = layerObj;

            for (int x = 0; x < fleet.L; x++)
            {
                float x1 = this.transform.position.x + Mathf.Abs(x * size.x * scale.x) - widthExcess;
                for (int z = 0; z < fleet.W; z++)
                {
                    float z1 = this.transform.position.z + Mathf.Abs(z * size.z * scale.z) - depthExcess;
                    Vector3 refPosList = new Vector3(x1, y, z1);
                    GameObject cubInstance = Instantiate(combatUnitBehaviour) as GameObject;
                    // Slot colliders start disabled; resetUnitCollider and resetAllUnitCollider
                    // turn them on.
                    cubInstance.GetComponent<Collider>().enabled = false;
                    cubInstance.transform.parent = layerList[h].transform;

                    CombatUnitBehaviour lub = cubInstance.GetComponent<CombatUnitBehaviour>();
                    lub.formation = fleet;
                    // Through unitChange, every ship object later placed in this slot gets drag
                    // handling.
                    lub.unitChangeEvent += unitChange;
                    // Stamps the grid coordinates onto the formation's unit before the slot is
                    // initialised with it.
                    fleet.units[h, x, z].setLocation(h, x, z);
                    lub.init(fleet.units[h, x, z], refPosList);
                    // The name joins the three indexes; for example, layer 1, x 0, z 2 gives 102.
                    cubInstance.name = h + "" + x + "" + z;

                    units[h, x, z] = cubInstance;

                    lub.setAactive(false);
                    // The W index picks the row: z 2 goes to F_list, 1 to M_list and 0 to B_list,
                    // and any other z joins no row.
                    if (z == 2)
                        this.F_list.Add(lub);
                    if (z == 1)
                        this.M_list.Add(lub);
                    if (z == 0)
                        this.B_list.Add(lub);
                }
            }
        }
        this.recordUnicode();
    }

    /// <summary>
    /// Every direct child of each layer must carry a CombatUnitBehaviour with a mark object. Both
    /// the mark and the collider follow isActive.
    /// </summary>
    public void resetAllUnitCollider(bool isActive)
    {
        if (layerList != null)
        {
            for (int i = 0; i < layerList.Length; i++)
            {
                GameObject layer = layerList[i];
                CombatUnitBehaviour cub = null;
                foreach (Transform child in layer.transform)
                {
                    cub = child.GetComponent<CombatUnitBehaviour>();
                    cub.mark.SetActive(isActive);
                    cub.GetComponent<Collider>().enabled = isActive;
                }

            }
        }
    }

    /// <summary>
    /// Enabling turns on the collider of every slot in the layer. Disabling turns off only occupied
    /// slots, so empty slots keep whatever state they had.
    /// </summary>
    public void resetUnitCollider(int layerIndex, bool isActive)
    {
        GameObject layer = layerList[layerIndex];
        CombatUnitBehaviour[] cubList = layer.GetComponentsInChildren<CombatUnitBehaviour>();
        foreach (CombatUnitBehaviour cub in cubList)
        {
            if (isActive)
            {
                cub.GetComponent<Collider>().enabled = isActive;
            }
            else
            {
                if (cub.unitObject != null)
                    cub.GetComponent<Collider>().enabled = isActive;
            }
        }
    }

    /// <summary>
    /// On drop, exchanges with the nearest candidate slot. If there is none, it sets resetPostion
    /// on the dragged object's own slot.
    /// </summary>
    private static void checkMoveUnit(GameObject dragUnit)
    {
        CombatUnitBehaviour cub = findNearestUnit(dragUnit);
        if (cub != null)
        {
            cub.exchange(dragUnit);
        }
        else
        {
            dragUnit.transform.parent.GetComponent<CombatUnitBehaviour>().resetPostion = true;
        }
    }

    /// <summary>
    /// A candidate wins only if it is closer to the dragged object than the home slot (its parent)
    /// is. For example, if the object is 3 from home and candidates sit at 2 and 4, the one at 2 is
    /// picked. If every candidate is 3 or more away, null is returned.
    /// </summary>
    private static CombatUnitBehaviour findNearestUnit(GameObject dragUnit)
    {
        CombatUnitBehaviour theCub = null;
        float nearestEnemyDistance = Vector3.Distance(dragUnit.transform.parent.transform.position, dragUnit.transform.position);

        foreach (CombatUnitBehaviour cub in DragCollidList)
        {
            float distance = Vector3.Distance(cub.transform.position, dragUnit.transform.position);
            if (distance < nearestEnemyDistance)
            {
                theCub = cub;
                nearestEnemyDistance = distance;
            }
        }
        return theCub;
    }

    private void hideUI()
    {
        view.DragHide();
    }

    private void showUI()
    {
        view.DragOverShow();
    }

    /// <summary>
    /// Drag start clears the candidate list, locks vertical panning, enables every slot collider on
    /// the ship's layer and clears resetPostion. Drop unlocks panning and resolves the move, and
    /// only then disables colliders of occupied slots on that layer.
    /// </summary>
    private void unitDragEvent(GameObject dragUnit, bool isDragging)
    {

        FormationBehaviour.lastSelect = dragUnit;
        CombatUnitBehaviour cub = dragUnit.transform.parent.GetComponent<CombatUnitBehaviour>();
        if (isDragging)
        {


            FormationBehaviour.DragCollidList.Clear();
            TBOrbit.mainOrbit.pan_lockY = true;
            this.resetUnitCollider(cub.unit.H, true);
            cub.resetPostion = false;
        }
        else
        {
            TBOrbit.mainOrbit.pan_lockY = false;
            checkMoveUnit(dragUnit);
            this.resetUnitCollider(cub.unit.H, false);
        }
    }

    /// <summary>
    /// Refreshes the view, then hooks unitDragEvent onto the new ship's TBDragToMove. With no view
    /// set, it returns before hooking, and that ship gets no drag handling.
    /// </summary>
    private void unitChange(CombatUnitBehaviour unit)
    {
        if (view == null)
            return;
        view.refreshView();
        if (unit.unitObject != null)
        {
            unit.unitObject.GetComponent<TBDragToMove>().dragStateEvent += unitDragEvent;
        }
        if (TBOrbit.mainOrbit.Target != this.transform)
            return;
    }

    /// <summary>
    /// Clamps the index, so -1 gives yellow and 5 gives blue. The alpha argument replaces the
    /// colour's own.
    /// </summary>
    public static Color getLayerColor(int layerIndex, float alpha)
    {

        Color layerC = layerColor[Mathf.Clamp(layerIndex, 0, layerColor.Length - 1)];
        layerC.a = alpha;

        return layerC;
    }

    /// <summary>
    /// Activates only the chosen layer and its slots and deactivates the rest. It then makes that
    /// layer the camera's panning plane and orbit target, setting the target while the camera is
    /// unlocked and locking it again afterwards. An index outside 0 to H - 1 deactivates every
    /// layer and leaves the camera unchanged.
    /// </summary>
    public void changeActiveLayer(int layer)
    {
        if (layerList == null)
            return;

        selectLayerIndex = layer;
        for (int i = 0, sz = layerList.Length; i < sz; i++)
        {

            if (layer == i)
            {
                TBOrbit.mainOrbit.panningPlane = layerList[layer].transform;

                layerList[i].SetActive(true);
                CombatUnitBehaviour[] cubList = layerList[i].GetComponentsInChildren<CombatUnitBehaviour>();
                foreach (CombatUnitBehaviour cub in cubList)
                {
                    cub.setAactive(true);
                }

                TBOrbit.mainOrbit.IsLockCamera = false;
                TBOrbit.mainOrbit.Target = layerList[i].transform;
                TBOrbit.mainOrbit.IsLockCamera = true;
            }
            else
            {
                CombatUnitBehaviour[] cubList = layerList[i].GetComponentsInChildren<CombatUnitBehaviour>();
                foreach (CombatUnitBehaviour cub in cubList)
                {
                    cub.setAactive(false);
                }
                layerList[i].SetActive(false);
            }

        }
    }

    /// <summary>
    /// Makes the same camera move as changeActiveLayer but leaves every layer and slot active. Here
    /// an out-of-range index throws on layerList[layer].
    /// </summary>
    public void lookAtSelectLeayer(int layer)
    {
        if (layerList == null)
            return;

        selectLayerIndex = layer;
       
            TBOrbit.mainOrbit.panningPlane = layerList[layer].transform;

            TBOrbit.mainOrbit.IsLockCamera = false;
            TBOrbit.mainOrbit.Target = layerList[layer].transform;
            TBOrbit.mainOrbit.IsLockCamera = true;
        for (int i = 0, sz = layerList.Length; i < sz; i++)
        {
            layerList[i].SetActive(true);
            CombatUnitBehaviour[] cubList = layerList[i].GetComponentsInChildren<CombatUnitBehaviour>();
            foreach (CombatUnitBehaviour cub in cubList)
            {
                cub.setAactive(true);
            }
        }
    }
    // Use this for initialization

    void Awake()
    {
        // Subscribes to the static Ship event in Awake, before Start runs.
        Ship.shipAdvanceUpEvent += HandleShipAdvanceUpEvent;
    }

    void HandleShipAdvanceUpEvent(byte shipType, byte advanceLevel)
    {
        // The comparison uses the static selectedShipType, so every instance matches or misses
        // together.
        if (selectedShipType == shipType)
        {
            Debug.Log("=FOR===HandleShipAdvanceUpEvent====");
            refresh();
        }
    }
    /// <summary>
    /// Hooks the main camera's TapRecognizer and player events, then builds the grid from each
    /// player formation with this bindBldType. When several match, each one rebuilds the grid and
    /// the last one wins. fleetsChange is only hooked when Fleets is non-null.
    /// </summary>
    void Start()
    {
        tr = Camera.main.GetComponent<TapRecognizer>();
        tr.OnGesture += OnTap;
        if (Player.player != null)
        {
            Player.player.shipChange += this.HandleShipChange;
            if (Player.player.Fleets != null)
            {
                Player.player.fleetsChange += refreshFleets;
                foreach (Formation f in Player.player.Fleets)
                {
                    if (f.bindBldType == this.bindBldType)
                        initFleet(f);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes only when the changed ship's type is the one the current formation uses.
    /// </summary>
    void HandleShipChange(Ship ship)
    {
        if (formation != null && formation.useShipType == ship.type)
        {
            this.refresh();
        }
    }

    /// <summary>
    /// Uses the same matching as Start, rebuilding once for each formation with this bindBldType.
    /// </summary>
    void refreshFleets(List<Formation> fleets)
    {
        foreach (Formation f in fleets)
        {
            if (f.bindBldType == this.bindBldType)
                initFleet(f);
        }
    }
}
