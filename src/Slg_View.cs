/*
 * Runs the strategy map screen. It switches between the star map and a close-up planet view, keeps
 * screen-edge pointer arrows aimed at the player's base and at tagged corps planets, places the
 * attack box next to the tapped unit, and sends 3022 sub-commands to the server. Most state is
 * static and shared with other classes: instance, selectMapUnit, _lastTapObject, _viewState and
 * tags. Awake must run first because it sets instance and model. Setting ViewState does the camera
 * and visibility switch. show() re-applies the stored state, back() steps out one level at a time,
 * and FixedUpdate repositions the arrows on every physics step while the map is showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorleVan.UI;
using TorleVan.Effect;

public class Slg_View : UIInterface
{
    #region 服务端同步变量
    /// <summary>
    /// 星区(key-军团id,value-军团状态)
    /// </summary>
    public static Dictionary<string, byte> corpsTags = new Dictionary<string, byte>();     

    /// <summary>
    /// Behaviours whose arrows are parented under tagsRoot. FixedUpdate moves each of these arrows,
    /// and RefreshAllCorpsTags empties and rebuilds the list.
    /// </summary>
    public static List<CorpsPlanetBehaviour> tags = new List<CorpsPlanetBehaviour>();

    /// <summary>
    /// view 是否本地修改
    /// </summary>
    private static ViewType _viewState = ViewType.MAP_VIEW;
    #endregion

    #region 服务端校正同步变量
    /// <summary>
    /// Clears each existing tag, empties the list, and then recreates one tag per corpsTags entry,
    /// numbered from 1 in enumeration order. For example, three entries get indexes 1, 2 and 3, and
    /// an empty dictionary leaves no tags.
    /// </summary>
    public static void RefreshAllCorpsTags()
    {
        foreach (CorpsPlanetBehaviour cpb in tags)
        {
            cpb.clearTag();
        }

        tags.Clear();
        int index = 1;
        foreach (var data in corpsTags)
        {
            RefreshCorpsTag(data.Key, data.Value, index);
            index++;
        }
    }
    #endregion

    #region 本地修改， 推送服务端
   
    /// <summary>
    /// Refresh the corps tag.
    /// </summary>
    /// <param name="corpsID">军团ID</param>
    /// <param name="state">军团行动状态(进攻或者被攻</param>
    public static void RefreshCorpsTag(string corpsID, byte state, int index)
    {
        // setCorpsTag can return null. In that case nothing is added, so FixedUpdate never moves
        // an arrow for that corps.
        CorpsPlanetBehaviour cpb = instance.mapBehaviour.setCorpsTag(corpsID, state, index);

        if (cpb != null)
        {
            // Reparenting under tagsRoot with zero local position and unit scale lets
            // setTagsVisiable show or hide every arrow together.
            cpb._tagArrow.parent = instance.tagsRoot;
            cpb._tagArrow.localPosition = Vector3.zero;
            cpb._tagArrow.localScale = Vector3.one;
            Slg_View.tags.Add(cpb);
        }
        else
        {
            Debug.Log("RefreshCorpsTag cpb is null");
        }


    }

    /// <summary>
    /// The setter runs the switch on every assignment, even when the value is unchanged. show()
    /// relies on this to re-apply the current view. A value other than the two listed is only
    /// stored.
    /// </summary>
    public static ViewType ViewState
    {
        get
        {
            return _viewState;
        }

        set
        {
            _viewState = value;
            if (_viewState == ViewType.MAP_VIEW)
            {
                viewMap();
            }
            else if (_viewState == ViewType.PLANET_VIEW)
            {
                planetView();
            }
        }
    }

    public static Transform LastTapObject
    {
        get
        {
            return _lastTapObject;
        }

        set
        {
            // There are three outcomes. A tap on a unit selects it; a tap on anything else clears
            // the selection and hides only the control panel; null clears the selection and hides
            // both attack boxes but leaves the control panel flag as it was.
            if (value != null)
            {
                MapUnitBehaviour tapUnit = value.GetComponentInParent<MapUnitBehaviour>();

                if (tapUnit != null)
                {
                    // Picking a different unit drops the temporary hide left over from the
                    // previous unit.
                    if (tapUnit != selectMapUnit)
                    {
                        UnderAttackBoxTmpHide = false;
                    }
                    selectMapUnit = tapUnit;
                    // The stored transform is the unit's CorpsBase, not the object that was
                    // tapped, so FixedUpdate tracks the base's position.
                    _lastTapObject = tapUnit.CorpsBase.transform;
                    instance.model.refreshStarBox(tapUnit.unit);
                    Slg_Model.ShowControlPanel = true;
                }
                else
                {
                    selectMapUnit = null;
                    _lastTapObject = null;
                    Slg_Model.ShowControlPanel = false;
                }
            }
            else
            {
                selectMapUnit = null;
                _lastTapObject = null;
                instance.model.ShowAttackBox = false;
                instance.model.ShowUnderAttackBox = false;
            }
        }
    }
    #endregion

    public GameObject alliance_chanel;
    public GameObject corps_chanel;
    public GameObject world_chanel;
    public GameObject language_chanel;

    public enum ViewType : byte
    {
        MAP_VIEW = 0,
        PLANET_VIEW = 1,
    }

    public Transform baseArrow;

    public Transform arrow_TL;
    public Transform arrow_BR;

    public BitBenderGames.TouchInputController slgTouch;

    /// <summary>
    /// Added only to the base arrow's projected position, before clamping.
    /// </summary>
    public Vector3 arrowOffset = Vector3.zero;

    /// <summary>
    /// 上一次调停的空间
    /// </summary>
    private static Transform _lastTapObject;

    public static Slg_View instance;

    public SlgMapBehaviour mapBehaviour;

    Slg_Model model;

    public GameObject slgMapRoot;

    public Camera MapCamera;

    public Camera PlanetCamera;

    private Camera _uicamera;

    public Vector3 offset = Vector3.zero;

    public Transform underAttackBox;

    public Transform arrow;

    public Transform tagsRoot;

    public static MapUnitBehaviour selectMapUnit;

    public float underAttackOffset = 0.5f;

    private Vector3 pos = Vector3.zero;

    /// <summary>
    /// Subtracted from the computed pointing angle to match the sprite's resting direction. With
    /// -90, a target straight to the right (0°) gives a Z rotation of 90°.
    /// </summary>
    public float baseArrowAngle = -90;

    private Vector3 basePos = Vector3.zero;

    private float halfScreen;

    public UIGrid[] msgList;


	void Awake ()
	{
		// The model is built with this view and registered as the context before instance is
		// published for other code.
		initContext(model = new Slg_Model(this));
        instance = this;
	}
	// Use this for initialization
	void Start ()
	{
        TorleVan.Net.Client.playerLoadedEvent += HandlePlayerLoaded;        

        slgTouch = MapCamera.gameObject.GetComponent<BitBenderGames.TouchInputController>();

        halfScreen = Screen.width / 2;

        // The NGUI camera that draws the under-attack box's layer. Projections below go from
        // map-camera screen points into this camera's world space, so the arrows and boxes sit on
        // the UI.
        _uicamera = _uicamera = NGUITools.FindCameraForLayer(underAttackBox.gameObject.layer);

        // Replaces any inspector value with the orbit controller's camera.
        PlanetCamera = TBOrbit.mainOrbit.GetComponent<Camera>();

        if (msgList != null)
        {
            foreach (UIGrid grid in msgList)
            {
                // Makes each chat grid order its children by the numeric value of their names.
                grid.onCustomSort = Slg_View.ChatSort;
            }
        }
	}

    void OnDestroy()
    {
        TorleVan.Net.Client.playerLoadedEvent -= HandlePlayerLoaded;
    }

    void HandlePlayerLoaded(Player player)
    {
        // Acts only while the strategy screen is current. It forces the map view, sends both exit
        // messages and leaves for battle mode. sendQuitPlanetView still sees selectMapUnit because
        // switching to the map view does not clear it.
        if (UIManager.current.currentTag == UiTag.SLG)
        {
            ViewState = ViewType.MAP_VIEW;
            sendQuitPlanetView();
            sendQuitSlgMap();

            SkyBoxBehaviour.setSkybox(0);

			UIManager.switchTo(UiTag.BattleMode);
        }
    }

    /// <summary>
    /// 选择聊天频道
    /// </summary>
    public void selectChanel()
    {
        // The selected popup value is compared with localization keys. A match activates one
        // channel object and sets ChanelIndex from 0 to 3. A value that matches none of them
        // changes nothing.
        if (UIPopupList.current.value.Equals("alliance"))
        {
            alliance_chanel.SetActive(true);
            corps_chanel.SetActive(false);
            world_chanel.SetActive(false);
            language_chanel.SetActive(false);
            model.ChanelIndex = 0;
            model.SelectChanel = Localization.Get("alliance");
        }
        else if (UIPopupList.current.value.Equals("MainScreen_button_3"))
        {
            alliance_chanel.SetActive(false);
            corps_chanel.SetActive(true);
            world_chanel.SetActive(false);
            language_chanel.SetActive(false);
            model.ChanelIndex = 1;
            model.SelectChanel = Localization.Get("MainScreen_button_3");
        }
        else if (UIPopupList.current.value.Equals("GameSetting_global"))
        {
            alliance_chanel.SetActive(false);
            corps_chanel.SetActive(false);
            world_chanel.SetActive(true);
            language_chanel.SetActive(false);
            model.ChanelIndex = 2;
            model.SelectChanel = Localization.Get("GameSetting_global");
        }
        else if (UIPopupList.current.value.Equals("GameSetting_local"))
        {
            alliance_chanel.SetActive(false);
            corps_chanel.SetActive(false);
            world_chanel.SetActive(false);
            language_chanel.SetActive(true);
            model.ChanelIndex = 3;
            model.SelectChanel = Localization.Get("GameSetting_local");
        }
    }

    public void setTouch(bool b)
    {
        if (slgTouch != null)
        {
            slgTouch.enabled = b;
        }
    }

    public void openChat()
    {
        model.OpenChat();
    }

    public void SendChat()
    {
        model.ChatSend();
    }

    void refreshArrow(Transform arrowTag, Transform followTarget)
    {
        // Projects the target into UI space and clamps it to the rectangle whose x runs from
        // arrow_TL to arrow_BR and whose y runs from arrow_BR up to arrow_TL.
        Vector3 tmpPos = _uicamera.ScreenToWorldPoint(MapCamera.WorldToScreenPoint(followTarget.position));

        tmpPos.z = 0;

        Vector3 targetPos = tmpPos;

        if (tmpPos.x < arrow_TL.position.x)
        {
            tmpPos.x = arrow_TL.position.x;
        }
        if (tmpPos.x > arrow_BR.position.x)
        {
            tmpPos.x = arrow_BR.position.x;
        }
        if (tmpPos.y < arrow_BR.position.y)
        {
            tmpPos.y = arrow_BR.position.y;
        }
        if (tmpPos.y > arrow_TL.position.y)
        {
            tmpPos.y = arrow_TL.position.y;
        }
        arrowTag.position = tmpPos;

        // Strict comparisons mean a point exactly on the edge counts as outside. An arrow left
        // strictly inside stays upright.
        if (tmpPos.x > arrow_TL.position.x
            && tmpPos.x < arrow_BR.position.x
            && tmpPos.y > arrow_BR.position.y
            && tmpPos.y < arrow_TL.position.y)
        {
            arrowTag.rotation = Quaternion.identity;
        }
        else
        {
            Vector3 toward = targetPos - arrowTag.position;
            toward.z = 0;
            toward.Normalize();
            // The angle is taken from the clamped position toward the real one. For example, a
            // target far to the right is clamped to arrow_BR.x, so toward is (1,0), the angle is
            // 0°, and 0 minus -90 gives a rotation of 90°.
            float tmpAngle = Mathf.Atan2(toward.y, toward.x) * Mathf.Rad2Deg;
            tmpAngle -= baseArrowAngle;
            arrowTag.rotation = Quaternion.Euler(0, 0, tmpAngle);
        }
        
    }

    void FixedUpdate()
    {
        // All pointer and box work happens only in the map view, once both cameras are available.
        if (ViewState == ViewType.MAP_VIEW && MapCamera != null && _uicamera != null)
        {
            //基地指针
            if (baseArrow != null && SlgMapBehaviour.MyCorpsBase != null)
            {
                // Uses the same clamp-and-rotate steps as refreshArrow, but arrowOffset is added
                // first, so basePos (the point the arrow aims at) includes the offset.
                pos = _uicamera.ScreenToWorldPoint(MapCamera.WorldToScreenPoint(SlgMapBehaviour.MyCorpsBase.CorpsBase.transform.position));

                pos += instance.arrowOffset;

                pos.z = 0;

                basePos = pos;

                if (pos.x < arrow_TL.position.x)
                {
                    pos.x = arrow_TL.position.x;
                }
                if (pos.x > arrow_BR.position.x)
                {
                    pos.x = arrow_BR.position.x;
                }
                if (pos.y < arrow_BR.position.y)
                {
                    pos.y = arrow_BR.position.y;
                }
                if (pos.y > arrow_TL.position.y)
                {
                    pos.y = arrow_TL.position.y;
                }

                baseArrow.position = pos;

                if (pos.x > arrow_TL.position.x
                    && pos.x < arrow_BR.position.x
                    && pos.y > arrow_BR.position.y
                    && pos.y < arrow_TL.position.y)
                {
                    baseArrow.rotation = Quaternion.identity;
                }
                else
                {
                    Vector3 toward = basePos - baseArrow.position;
                    toward.z = 0;
                    toward.Normalize();
                    float tmpAngle = Mathf.Atan2(toward.y, toward.x) * Mathf.Rad2Deg;
                    tmpAngle -= baseArrowAngle;
                    baseArrow.rotation = Quaternion.Euler(0, 0, tmpAngle);
                }

            }

            foreach(CorpsPlanetBehaviour cpb in tags)
            {
                if (cpb != null && cpb._tagArrow != null)
                {
                    refreshArrow(cpb._tagArrow, cpb.transform);
                    // Counter-rotates the index label by its parent's local angles so the number
                    // stays level while the arrow turns.
                    cpb._IndexLabel.localRotation = Quaternion.Euler(cpb._IndexLabel.parent.localEulerAngles * -1f);
                }
            }

            if (_lastTapObject != null)
            {
                if (Slg_Model.ShowControlPanel)
                {
                    // If the selected base is inactive, the box is hidden and flagged as
                    // temporarily hidden. The return skips placing the box for this step.
                    if (!selectMapUnit.CorpsBase.activeSelf)
                    {
                        model.ShowUnderAttackBox = false;
                        UnderAttackBoxTmpHide = true;
                        return;
                    }

                    Vector3 tmpPos = _uicamera.ScreenToWorldPoint(MapCamera.WorldToScreenPoint(_lastTapObject.position));

                    Vector3 boxPos = underAttackBox.transform.position;

                    // The box follows the target's x plus underAttackOffset but keeps its own y.
                    // The side arrow follows the target's y but keeps its own x.
                    boxPos.x = tmpPos.x + underAttackOffset;

                    underAttackBox.transform.position = boxPos;

                    Vector3 arrowPos = arrow.transform.position;

                    arrowPos.y = tmpPos.y;

                    arrow.transform.position = arrowPos;
                }
                else if (UnderAttackBoxTmpHide)
                {
                    // Once the base is active again and the control panel is off, the flag is
                    // cleared and the model decides whether the box comes back.
                    if (selectMapUnit.CorpsBase.activeSelf)
                    {
                        UnderAttackBoxTmpHide = false;
                        model.checkShowUnderAttackBox();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes the planet skybox.
    /// </summary>
    /// <param name="planetType">军团星球（只能是军团）</param>
    private static void changePlanetSkybox(byte planetType)
    {
        // Planet type 1 maps to skybox 1, 2 to 0 and 3 to 2. Any other type leaves the current
        // skybox unchanged.
        if (planetType == 1)
        {
            SkyBoxBehaviour.setSkybox(1);
        }
        else if (planetType == 2)
        {
            SkyBoxBehaviour.setSkybox(0);
        }
        else if (planetType == 3)
        {
            SkyBoxBehaviour.setSkybox(2);
        }   
    }

    public static void refreshCorpsData()
    {
        // Request layout: 3022, sub-code 4, then the selected unit's corps id. selectMapUnit must
        // be set, and planetView calls this only in that branch.
        TorleVan.Net.ByteBuffer get = new TorleVan.Net.ByteBuffer();
        get.writeShort(3022);
        get.writeByte_(4);
        get.writeUTF(selectMapUnit.unit.corpsID);

		TorleVan.Net.GameTcpClient.Send(get);
    }

    /// <summary>
    /// 隐藏所有UI
    /// </summary>
    public void hideView()
    {
        Slg_Model.ShowControlPanel = false;
        model.ShowAttackBox = false;
        model.ShowUnderAttackBox = false;
        UnderAttackBoxTmpHide = false;
    }

    /// <summary>
    /// 隐藏箭头
    /// </summary>
    public void setTagsVisiable(bool b)
    {
        instance.tagsRoot.gameObject.SetActive(b);
    }

    /// <summary>
    /// 进入行星视图
    /// </summary>
    private static void planetView()
    {     
        //----镜头切换-----
        if (selectMapUnit != null)
        {
            // Without a selection the method returns here and nothing on screen changes.
            instance.setTagsVisiable(false);
            refreshCorpsData();
            // 第一步关闭当前地图的行星和星云
            instance.mapBehaviour.hideAllPlanetExcept(selectMapUnit);

            //2)行星视角
            changePlanetSkybox(selectMapUnit.unit.corpsPlanet.type);

            // Hands the view to the locked orbit camera centred on the selected base and turns the
            // map camera off.
            TBOrbit.mainOrbit.Target = selectMapUnit.CorpsBase.transform;
            TBOrbit.mainOrbit.IsLockCamera = true;
            instance.MapCamera.gameObject.SetActive(false);
            TBOrbit.mainOrbit.gameObject.SetActive(true);

            selectMapUnit.setAllCorpsDataVisiable(true);
        }
        else
        {
            return;
        }

        Slg_Model.ShowControlPanel = false;

        // 隐藏协助
        if (instance != null && instance.mapBehaviour != null)
        {
            instance.mapBehaviour.hideAllSceneUI();
        }

        // 隐藏动画
        if (selectMapUnit != null)
        {
            selectMapUnit.CorpsBase.GetComponent<Animator>().enabled = false;
        }

        // 隐藏战线与坐标
        instance.mapBehaviour.stringsRoot.setAllVisiable(false);

        // 隐藏战线
        if (MapUnitBehaviour.MyAttackLine != null)
        {
           MapUnitBehaviour.MyAttackLine.gameObject.SetActive(false);
        }

        if (MapUnitBehaviour.MyStringLine != null)
        {
            MapUnitBehaviour.MyStringLine.gameObject.SetActive(false);
        }

        // 隐藏星云
        instance.mapBehaviour.setNebulaVisiable(false);

        // 隐藏基地指针
        instance.baseArrow.gameObject.SetActive(false);

        // 切换音乐
        BGMManager.switchBGM(BGMManager.BgmTag.mainBGM);
    }

    /// <summary>
    /// 回到星图视图
    /// </summary>
    private static void viewMap()
    {
        // 显示行政区数据
        if (selectMapUnit != null)
        {
            
            // Reverses the planet view's changes: the corps data is hidden, tags and lines are
            // shown again, and the map camera replaces the orbit camera.
            selectMapUnit.setAllCorpsDataVisiable(false);
        }

        // 显示标记
        instance.setTagsVisiable(true);
        // 解锁视角锁定
        TBOrbit.mainOrbit.IsLockCamera = false;
        TBOrbit.mainOrbit.gameObject.SetActive(false);
        instance.MapCamera.gameObject.SetActive(true);

        // 显示战线与坐标
        instance.mapBehaviour.stringsRoot.setAllVisiable(true);

        // 显示战线
        if (MapUnitBehaviour.MyAttackLine != null)
        {
            MapUnitBehaviour.MyAttackLine.gameObject.SetActive(true);
        }

        if (MapUnitBehaviour.MyStringLine != null)
        {
            MapUnitBehaviour.MyStringLine.gameObject.SetActive(true);
        }

        // 显示动画
        if (selectMapUnit != null)
        {
            selectMapUnit.CorpsBase.GetComponent<Animator>().enabled = true;
        }        


        // 显示星云
        instance.mapBehaviour.setNebulaVisiable(true);

        // 显示基地指针
        instance.baseArrow.gameObject.SetActive(true);

        // Leaving for the map always clears CanAttackTarget.
        Slg_Model.CanAttackTarget = false;
        BGMManager.switchBGM(BGMManager.BgmTag.mainBGM);
    }

    public void startRefreshAttackBox()
    {
        // Started by name so that stopRefreshAttackBox can stop it by name. Each call starts
        // another loop.
        StartCoroutine("refreshAttackBox");
    }

    /// <summary>
    /// Polls once a second while StarStatus is 2 and stops itself otherwise.
    /// </summary>
    IEnumerator refreshAttackBox()
    {
        while (true)
        {
            // The first check comes one second after the start. Any status other than 2 ends the
            // loop.
            yield return new WaitForSeconds(1f);

            if (model.StarStatus == 2)
            {
                model.refreshStringStatus();
            }
            else
            {
                stopRefreshAttackBox();
                break;
            }         
        }
    }

    public void stopRefreshAttackBox()
    {
        StopCoroutine("refreshAttackBox");
    }

    /// <summary>
    /// Set when the selected base goes inactive while the control panel is shown. Cleared by a tap
    /// on a different unit, by hideView, or when the base reactivates.
    /// </summary>
    private static bool UnderAttackBoxTmpHide = false;

    public override void show()
    {       
        model.closeChat();

        model.requestMsgList();

        StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.BATTLE, false);

        if (_viewState == ViewType.PLANET_VIEW)
        {
            // A planet view whose unit has all died is dropped, and the screen reopens on the map.
            if (selectMapUnit != null && selectMapUnit.checkAllDead())
            {
                _viewState = ViewType.MAP_VIEW;
            }
        }

        // Re-assigning through the setter makes the cameras and visibility match the stored state.
        ViewState =  _viewState;

        slgMapRoot.SetActive(true);

        mapBehaviour.initPlayerCamera();

        // Started on every show. hide() stops it with StopAllCoroutines, and that also ends
        // refreshAttackBox.
        StartCoroutine(model.refreshEnergyRecover());        

        DUIManager.switchTo(DUIManager.UiTag.SlgMap);

        base.show();        
           
        CameraFade.StartAlphaFade(Color.black, true, 1f, 0f, false); 
    }

    public override void hide()
    {
        BGMManager.switchBGM(BGMManager.BgmTag.None);
        DUIManager.switchTo(DUIManager.UiTag.None);
        // Leaving the screen turns the orbit camera back on and the map root off.
        TBOrbit.mainOrbit.gameObject.SetActive(true);
        slgMapRoot.SetActive(false);

        StopAllCoroutines();

        base.hide();	
	}

    public static int ChatSort(Transform a, Transform b)
    {
        // Names must parse as integers, or int.Parse throws. Ordering is numeric, so "10" sorts
        // after "9".
        int A = int.Parse(a.name);

        int B = int.Parse(b.name);

        return A.CompareTo(B);
    }

    public override void back()
    {
        SoundKit.playSound("button_back");

        // Back steps out one level at a time: first a selected sub-panel, then the planet view,
        // then the map screen itself.
        if (Slg_Model.SelectIndex > 0)
        {
            Slg_Model.SelectIndex = 0;
            return;
        }

        if (ViewState == ViewType.PLANET_VIEW)
        {
            ViewState = ViewType.MAP_VIEW;
            sendQuitPlanetView();
            return;
        }

        if (ViewState == ViewType.MAP_VIEW)
        {
            SkyBoxBehaviour.setSkybox(0);
            TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.BattleMode);
            // The UI switches first, and then the server is told the map was left.
            sendQuitSlgMap();         
        }
    }

    void sendQuitSlgMap()
    {
		TorleVan.Net.ByteBuffer get = new TorleVan.Net.ByteBuffer();
		get.writeShort(3022);
        // Sub-code 9 carries no payload.
        get.writeByte_(9);
		TorleVan.Net.GameTcpClient.Send(get);
    }

    void sendQuitPlanetView()
    {
        // Sent only when a unit is selected, as sub-code 10 followed by that unit's corps id.
        if (selectMapUnit != null)
        {
            TorleVan.Net.ByteBuffer get = new TorleVan.Net.ByteBuffer();
            get.writeShort(3022);
            get.writeByte_(10);
            get.writeUTF(selectMapUnit.unit.corpsID);
            TorleVan.Net.GameTcpClient.Send(get);
        }
    }
}
