/*
 * Stands in for an unbuilt building of one type. Start binds the slot to the first building record
 * of bindType, and a tap shows a hologram of that building and opens the Base screen. From then on
 * the static Building_Model events drive the slot. A build start of its type spawns the real
 * prefab in its place and hides the slot, a finished build hides it, and a cancel that leaves no
 * building shows it again. Handlers are attached in Awake and removed in OnDestroy, so a slot
 * switched off with SetActive(false) still hears them and can come back.
 */
using UnityEngine;
using System;

public class BuildingBaseBehaviour : MonoBehaviour
{
    private const string HOLO_NAME = "HOLO";

    /// <summary>
    /// Last slot tapped; OnTap sets it just before the Base screen opens.
    /// </summary>
    public static BuildingBaseBehaviour currentBaseBehaviour;
    public int bindType; // bind Building Type
    public Building building;
    public Material holo;

    private GameObject buildingObject;
    private static GameObject holoObj;

    #region Dui
    private DUIAdapter buildingInfo;     //建筑血条
    private UILabel bldName;
    #endregion

    void Awake()
    {
        Building_Model.buidStartEvent += new Building_Model.BuildStartEvent(buildStart);
        Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(HandleBuildOverEvent);
        Building_Model.buildCancelEvent += new Building_Model.BuildCancelEvent(HandleBuildCancelEvent);
    }
    void OnDestroy()
    {
        // Removal works with fresh delegate objects because C# delegates compare equal when their
        // target and method match.
        Building_Model.buidStartEvent -= new Building_Model.BuildStartEvent(buildStart);
        Building_Model.buidOverEvent -= new Building_Model.BuildOverEvent(HandleBuildOverEvent);
        Building_Model.buildCancelEvent -= new Building_Model.BuildCancelEvent(HandleBuildCancelEvent);
    }
    
    //添加事件响应，取消、开始建造不能显示建筑和UI。
    void HandleBuildCancelEvent(byte bldType, Building bld)
    {
        if (bldType == bindType && bld == null)
        {
            // A cancelled first build (no building left) brings the empty slot and its UI back.
            gameObject.SetActive(true);
            showBaseDui(true);
        }
    }
    /// <summary>
    /// Matches on the bound building's type, so it depends on Start or initPlayerBuilding having
    /// set building first.
    /// </summary>
    void HandleBuildOverEvent(Building newBld)
    {
        // 处理建造成功，移除
        if (newBld.type == this.building.type && this!=null && this.gameObject!=null)
        {
            gameObject.SetActive(false);
        }
    }
    public void back()
    {
        clearHOLO();
    }

    /// <summary>
    /// 绑定建筑血量
    /// </summary>
    /// <param name="adapter"></param>
    public void BindBldInfo(DUIAdapter adapter)
    {
        buildingInfo = adapter;

        // Without a child named "name" the label stays null, and showBaseDui then only toggles
        // visibility.
        GameObject tagNameObj = adapter.uiObj.FindChild("name");
        if (tagNameObj != null)
        {
            bldName = tagNameObj.GetComponent<UILabel>();
        }
    }

    //显示隐藏建筑的ui。
    public void showBaseDui(bool isShow)
    {
        // Before Start has bound a building, or before BindBldInfo has run, the call does nothing.
        if (building == null || buildingInfo == null)
        {
            return;
        }
        if (isShow)
        {
            buildingInfo.IsVisiable = true;
            if(bldName!=null)
            {
                bldName.text = building.name;
            }
        }
        else
        {
            buildingInfo.IsVisiable = false;
        }
    }
    void Start()
    {
        building = Building.findFirstBuilding((byte)bindType);
        // Level is forced to 0 on the looked-up record; initPlayerBuilding replaces building with
        // the player's record when the player owns this type.
        building.Level = 0;
    }

    void OnDisable()
    {
        if (buildingInfo != null)
        {
            buildingInfo.IsVisiable = false;
        }
    }

    public void initPlayerBuilding()
    {
        if (Player.player != null && Player.player.Buildings.ContainsKey((byte)bindType))
        {
            building = Player.player.Buildings[(byte)bindType];
            buildBuilding(building);
        }
    }

    public void makeHOLO()
    {
        // holoObj is static, so this also removes a hologram made by another slot, which keeps at
        // most one in play.
        if (holoObj != null)
        {
            Destroy(holoObj);
        }
        // When the path fails, an error is logged and no hologram is made.
        holoObj = ResourcesLoader.loadInstance(building.path);
        if (holoObj == null)
        {
            Debug.LogError("Building path err:" + building.path);
            return;
        }
        // getHolo(1) swaps the model's materials to the hologram and sets its level to 1; the
        // prefab must carry a BuildingBehaviour.
        holoObj.GetComponent<BuildingBehaviour>().getHolo(1);
        holoObj.transform.position = transform.position;
        holoObj.transform.rotation = transform.rotation;
        holoObj.transform.parent = transform.parent;
    }

    public void clearHOLO()
    {
        // holoObj is not reset here; Unity's == null turns true only once the destroyed object is
        // gone at the end of the frame.
        if (holoObj != null)
        {
            Destroy(holoObj);
        }
    }

    void OnTap(TapGesture gesture)
    {
        if (gesture.Selection == gameObject)
        {
            // Taps are ignored while the camera is locked, outside scene state 0, or in defend
            // edit mode.
            if (TBOrbit.mainOrbit.IsLockCamera)
            {
                return;
            }
            if (BattleScene.sceneState != 0)
            {
                return;
            }
            if (DefendEdit_View.inDefendEditMode)
            {
                return;
            }
            if (holoObj != null)
            {
                clearHOLO();
            }
            currentBaseBehaviour = this;
            showBaseInfo();
        }
    }

    public void showBaseInfo()
    {
        // The hologram comes first, and the screen is switched only after building is set in
        // Base_Model and Building_Model, so the Base screen opens on this record.
        makeHOLO();
        Base_Model.building = building;
        Building_Model.CurrentBuilding = building;
        TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Base);
    }

    void buildStart(Building newBuilding)
    {
        if (bindType != newBuilding.type)
        {
            return;
        }
        // A slot already hidden by an earlier build ignores the event, so each activation spawns
        // at most one building.
        if (this != null && this.gameObject != null && gameObject.activeSelf)
        {
            clearHOLO();
            buildBuilding(newBuilding);
        }
    }

    /// <summary>
    /// The spawned building takes this slot's position, rotation and parent; the slot is then
    /// switched off, to come back if the first build is cancelled.
    /// </summary>
    public void buildBuilding(Building building)
    {
        if (building == null)
        {
            return;
        }
        // HideFlags.None clears any hide flags the loaded instance carried.
        this.buildingObject = ResourcesLoader.loadInstance(building.path);
        this.buildingObject.hideFlags = HideFlags.None;
        buildingObject.transform.position = transform.position;
        buildingObject.transform.rotation = transform.rotation;
        buildingObject.transform.parent = transform.parent;
        BuildingBehaviour bb = buildingObject.GetComponent<BuildingBehaviour>();
        // Without a BuildingBehaviour the method returns early, so the camera keeps its target and
        // the slot stays shown.
        if (bb != null)
        {
            bb.initBuilding(building);
        }
        else
        {
            Debug.LogWarning("[" + bb + "] not bind Prefab" + this);
            return;
        }
        // If the orbit camera was following this slot, it moves to the new building.
        if (TBOrbit.mainOrbit != null && TBOrbit.mainOrbit.Target == transform)
        {
            TBOrbit.mainOrbit.Target = buildingObject.transform;
        }
        if (buildingInfo != null)
        {
            buildingInfo.IsVisiable = false;
        }
        gameObject.SetActive(false);
    }
}
