/*
 * Builds and keeps a grid-shaped star map from server messages, with one MapUnitBehaviour per
 * occupied cell. It reveals fog of war around visible units and draws attack, string and alliance
 * lines, which it hands to a StringsManager. Start subscribes to network data and taps, and
 * measures the cell size from the "mapUnit" prefab's collider. OnReciveData then dispatches each
 * message by id. Message 1204 sets the grid size and starts a fresh unit list, and 1232 messages
 * append units; when flagged, they pass the list to HandleMapUnitsChange, which builds the scene
 * with initMap the first time and updates it with refreshMap after that. The revealed fog centres,
 * the fog radius and the player's own base are static, so every instance shares them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorleVan.Net;
using TorleVan;
using BitBenderGames;

public class SlgMapBehaviour : MonoBehaviour
{
  public Transform miniMapCamera;
  public StringsManager stringsRoot;
  public Transform NebulaRoot;
  /// <summary>
  /// Set in Start to one and a half cell widths, and used by isOpenFow as the reveal radius. Until
  /// some instance has run Start it is 0, so only a point lying exactly on a revealed centre counts
  /// as open.
  /// </summary>
  private static float fowRadius;
  /// <summary>
  /// Unit data indexed by each unit's own x and y. It is allocated once, with the grid size known
  /// at the first HandleMapUnitsChange.
  /// </summary>
  private MapUnit[,] mapUnits;
  /// <summary>
  /// Instances laid out on the same indices as mapUnits; a null cell has no unit. Every lookup
  /// below scans the whole grid, so each call costs x*y steps.
  /// </summary>
  private MapUnitBehaviour[,] mapObjects;
  /// <summary>
  /// Keyed by corpsID, so each unit adds its fog centre only once; the values are the world
  /// positions that isOpenFow measures against.
  /// </summary>
  private static Dictionary<string, Vector3> openFowPosList = new Dictionary<string, Vector3>();
  /// <summary>
  /// Set by initMap to the instance whose corpsID matches the player's. Alliance-line colouring and
  /// the 1213 handler compare other units against it.
  /// </summary>
  public static MapUnitBehaviour MyCorpsBase;
  private List<GameObject> nebulas = new List<GameObject>();

  private static CorpsDataBehaviour _lastSelectCorpsMember;
  public static CorpsDataBehaviour SelectCorpsMember
  {
    get
    {
      return _lastSelectCorpsMember;
    }
    // Closes the previous selection's tween before replacing it, then plays the lock tween on the
    // new one. It also sets Slg_Model.CanAttackTarget to whether anything is now selected, so
    // assigning null both clears the selection and turns attacking off.
    set
    {
      if (_lastSelectCorpsMember != null)
      {
        _lastSelectCorpsMember.closeTween();
      }
      _lastSelectCorpsMember = value;
      if (_lastSelectCorpsMember != null)
      {
        Slg_Model.CanAttackTarget = true;
        _lastSelectCorpsMember.lockTween.gameObject.SetActive(true);
        _lastSelectCorpsMember.lockTween.Play(true);
      }
      else
      {
        Slg_Model.CanAttackTarget = false;
      }
    }
  }

  //--------------------------------------------------
  private void clearScene()
  {
    if (mapObjects != null)
    {
      // Dropping each unit's allianceLine reference makes refreshAllianceLine create a new line
      // instead of recolouring one that clearAll is about to destroy.
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {
        if (mapUnit != null)
          mapUnit.allianceLine = null;
      }
    }
    if (stringsRoot != null)
    {
      stringsRoot.clearAll();
    }
  }

  public MobileTouchCamera SlgCamera;
  public bool mapLoadOver = false;
  public int x = 0;
  public int y = 0;
  public List<MapUnit> units;

  void Awake()
  {

  }

  /// <summary>
  /// The defaults are replaced in Start by the prefab collider's x and z sizes, which set the cell
  /// spacing in initMap.
  /// </summary>
  float boxWidth = 100f, boxHight = 100f;
  void Start()
  {
    GameTcpClient.onReciveData += OnReciveData;
    // The prefab is created only to read its collider and is destroyed straight after. For
    // example, a width of 100 gives a fowRadius of 100 * 3 / 2 = 150.
    GameObject go = ResourcesLoader.loadInstance("mapUnit");
    boxWidth = go.GetComponent<BoxCollider>().size.x;
    boxHight = go.GetComponent<BoxCollider>().size.z;
    fowRadius = boxWidth * 3 / 2.0f;
    UnityEngine.Object.Destroy(go);

    TBOrbit.tapEvent += OnTap;
  }

  void OnDestroy()
  {
    // Both events are static, so without this they would keep calling into a destroyed object.
    GameTcpClient.onReciveData -= OnReciveData;
    TBOrbit.tapEvent -= OnTap;
  }

  public CorpsPlanetBehaviour
  setCorpsTag
    (
    string corpsID,
    byte state,
    int index)
  {
    // Tags the planet of the unit with this corpsID and returns it; when no unit matches, it logs
    // an error and returns null.
    MapUnitBehaviour
      mub = getMapUnitBehaviour(corpsID);
    if (mub != null)
    {
      mub.cpb.setTag(state, index);
      return mub.cpb;
    }
    UnityEngine.Debug.LogError("no found getMapUnitBehaviour corpsID=" + corpsID);
    return null;
  }

  //根据corpsID获取数据内容
  public
  MapUnit
  getMapUnit
    (
    string corpsID)
  {
    if (mapUnits != null)
    {
      // Returns the first non-null cell whose corpsID matches, scanning the data grid; it returns
      // null when the grid isn't built yet or nothing matches.
      foreach (MapUnit
        mapUnit
        in
        mapUnits)
      {
        if (mapUnit != null && mapUnit.corpsID.Equals(corpsID))
        {
          return mapUnit;
        }
      }
    }
    return null;
  }

  public
  void
    hideAllPlanetExcept
    (
    MapUnitBehaviour
      selectMapUnit)
  {
    // Deactivates the CorpsBase of every other unit; the selected unit's base is left in whatever
    // state it already has. If either the grid or the selection is null, nothing changes.
    if (mapObjects != null && selectMapUnit != null)
    {
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {
        if (mapUnit == null)
        {
          continue;
        }
        if (mapUnit == selectMapUnit)
        {
          continue;
        }
        mapUnit.CorpsBase.SetActive(false);
      }
    }
  }

  public
  void
    OnTapPlanet
    (
    RaycastHit
      hit)
  {
    // Acts only in map view. A hit on a planet is recorded as the last tapped object; a hit on
    // anything else clears the selection and hides the view.
    if (Slg_View.ViewState == Slg_View.ViewType.MAP_VIEW)
    {
      //星星tap效果生成
      if (hit.transform.GetComponent<CorpsPlanetBehaviour>() != null)
      {
        Slg_View.LastTapObject = hit.transform;
        SoundKit.playSound("slg_tap_star");
      }
      else
      {
        SelectCorpsMember = null;
        Slg_View.instance.hideView();
      }
    }
  }
  private void OnTap(TapGesture gesture)
  {
    // Acts only in planet view. Tapping an object without CorpsDataBehaviour leaves the current
    // selection unchanged.
    if (gesture.Selection && Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW)
    {
      CorpsDataBehaviour mub = gesture.Selection.transform.GetComponent<CorpsDataBehaviour>();
      //星星tap效果生成
      if (mub != null)
      {
        SelectCorpsMember = mub;
        SoundKit.playSound("slg_tap_star");
      }
    }
  }
  //根据corpsID获取对象实例
  public
  MapUnitBehaviour
  getMapUnitBehaviour
    (
    string corpsID)
  {
    if (mapObjects != null)
    {
      // Same scan as getMapUnit, but over instances; matches on the instance's own unit data.
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {

        if (mapUnit == null)
        {
          continue;
        }
        if (mapUnit.unit.corpsID.Equals(corpsID))
        {
          return mapUnit;
        }
      }
    }
    return null;
  }

  //刷新场景内容
  public
  void
    refreshAllSceneUI()
  {
    if (mapObjects != null)
    {
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {
        if (mapUnit == null)
        {
          continue;
        }
        mapUnit.refreshVisiable();
      }
    }
  }
  //隐藏场景内容
  public
  void
    hideAllSceneUI()
  {
    if (mapObjects != null)
    {
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {
        if (mapUnit == null)
        {
          continue;
        }
        mapUnit.setVisiableDUI(false);
      }
    }
  }

  public
  void
    setNebulaVisiable
    (
    bool
      b)
  {
    NebulaRoot.gameObject.SetActive(b);
  }
  //初始化我的摄象机
  public
  void
    initPlayerCamera()
  {
    if (SlgCamera != null && MyCorpsBase != null)
    {
      // A zero lastCameraPos counts as no saved pose, so the camera centres on the player's base;
      // otherwise the stored position and rotation are restored. Fog is then revealed for every
      // visible unit.
      if (lastCameraPos == Vector3.zero)
      {
        LookAt(MyCorpsBase.CorpsBase.transform.position);
      }
      else
      {
        SlgCamera.Transform.position = lastCameraPos;
        SlgCamera.Transform.rotation = lastCameraRotation;
      }
      refreshFow();
    }

  }
  //观察目标对象
  public
  void
    LookAt
    (
    Vector3
      targetPos)
  {
    // Keeps the camera's height and moves it over the target, so LookAt points it straight down
    // (when the camera is above the target) before the camera's boundaries and zoom tilt are
    // reset.
    SlgCamera.transform.position = new Vector3(targetPos.x, SlgCamera.transform.position.y, targetPos.z);
    SlgCamera.transform.LookAt(targetPos);
    SlgCamera.ResetCameraBoundaries();
    SlgCamera.ResetZoomTilt();
  }

  private Vector3 lastCameraPos = Vector3.zero;
  private Quaternion lastCameraRotation = Quaternion.identity;
  //判断位置是否被开发fow
  public
  static
  bool
    isOpenFow
    (
    Vector3
      pos)
  {
    // Finds the revealed centre nearest to pos and reports whether it lies within fowRadius. With
    // a radius of 150 and centres at (0,0,0) and (300,0,0), the point (200,0,0) is 100 from the
    // second centre, so it is open; (0,0,200) is 200 from the nearest, so it is not. An empty list
    // leaves the distance at float.MaxValue, so the result is false.
    if (openFowPosList == null)
      return false;
    float mutiDis = float.MaxValue;
    Vector3
      lastFowPos = Vector3.zero;

    foreach (Vector3
      v
      in openFowPosList.Values)
    {
      float
        tempDistance = Vector3.Distance(pos, v);

      //求出最短距离，用于获得最近的fow中心
      if (tempDistance < mutiDis)
      {
        mutiDis = tempDistance;
        lastFowPos = v;
      }
    }

    //比较最近的fow半径与外部输入的点间的距离判断是否开启
    return mutiDis <= fowRadius;

  }
  //开启fow
  private void openFow(string corpsID, Vector3 pos)
  {
    // Only the first reveal for a corpsID reaches FowManager; later calls for the same ID do
    // nothing, even with a different position.
    if (!openFowPosList.ContainsKey(corpsID))
    {
      FowManager.Instance.RevealGrid(pos);
      openFowPosList.Add(corpsID, pos);
    }

  }

  private void hideFow(string corpsID, Vector3 pos)
  {
    // Hides the grid at pos whether or not the ID was recorded, then forgets the ID so that a
    // later openFow reveals it again.
    FowManager.Instance.HideGrid(pos);
    if (openFowPosList.ContainsKey(corpsID))
    {
      openFowPosList.Remove(corpsID);
    }
  }
  //刷新fow
  //--------------------------------------------------
  public void refreshFow()
  {
    // Only ever reveals: units that are no longer visible are not hidden here; that happens per
    // unit in HandleRefreshUnitFow.
    if (mapObjects != null)
    {
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {
        if (mapUnit == null)
        {
          continue;
        }
        if (mapUnit.unit.isVisiable)
        {
          openFow(mapUnit.unit.corpsID, mapUnit.transform.position);
        }
      }
    }
  }

  public void HandleRefreshUnitFow(string corpsID, bool isVisiable)
  {
    if (mapObjects != null)
    {
      foreach (MapUnitBehaviour
        mapUnit
        in
        mapObjects)
      {
        if (mapUnit == null)
        {
          continue;
        }
        // Every instance with this corpsID takes the new flag, and its fog is opened or hidden to
        // match.
        if (mapUnit.unit.corpsID.Equals(corpsID))
        {
          mapUnit.unit.isVisiable = isVisiable;
          if (mapUnit.unit.isVisiable)
          {
            openFow(mapUnit.unit.corpsID, mapUnit.transform.position);
          }
          else
          {
            hideFow(mapUnit.unit.corpsID, mapUnit.transform.position);
          }
        }
      }
    }
  }

  public void sendMapUnitsReq()
  {
    // Writes a short id and a byte, the same two values as sendSlgMapLoadOver.
    ByteBuffer buf = new ByteBuffer();
    buf.writeShort(3022);
    buf.writeByte_(2);
    GameTcpClient.Send(buf);
  }

  /// <summary>
  /// Each branch reads its fields in the exact order the message lays them out, so changing any
  /// read shifts every later field.
  /// </summary>
  public void OnReciveData(short id, ByteBuffer data)
  {
    {
      if (id == 1204)
      {
        // Only a true flag starts a fresh unit list and takes the new grid size; a false flag
        // keeps the old list and size.
        if (data.readBool())
        {
          units = new List<MapUnit>();
          x = data.readShort();
          y = data.readShort();
          Debug.Log("SLG_MAP_REFRESH_RSP x:" + x + ",y:" + y);
        }
        else
        {
          Debug.Log("----SLG_MAP_REFRESH_RSP-ERRO!!--");
        }
      }
      else if (id == 1232)
      {
        // Units build up across several such messages; they are applied only when a message
        // carries a true refresh flag.
        bool refresh = data.readBool();
        short count = data.readShort();
        for (int i = 0; i < count; i++)
        {
          units.Add(MapUnit.bytesReadMapUnit(data));
        }

        if (refresh)
        {
          HandleMapUnitsChange(units);
        }
      }
      else if (id == 1226)
      {
        string starCorpsID = data.readUTF(false);
        bool isVisiable = data.readBool();
        HandleRefreshUnitFow(starCorpsID, isVisiable);
      }
      else if (id == 1209)
      {
        // All lines are destroyed and alliance lines drawn again before the attack data is read,
        // so this message fully replaces the drawn attack and string lines.
        clearScene();
        refreshAllianceLine();
        //目标攻击线
        if (data.readBool())
        {
          Debug.Log("---当前是有攻击的目标--");
          string operaCorpsID = data.readUTF(false);
          MapUnitBehaviour.myTargetCorp = getMapUnitBehaviour(operaCorpsID);
          // The second flag picks the player's line type: a string line built from the event read
          // next, or a plain attack line.
          if (data.readBool())
          {
            MapUnitBehaviour.myStarStringBuildEvent = new SlgStarStringBuildEvent();
            MapUnitBehaviour.myStarStringBuildEvent.bytesRead(data);
            StarStringBehaviour starString = MyCorpsBase.showMyStringLine();
            stringsRoot.AddString(starString);
          }
          else
          {
            StarStringBehaviour starString = MyCorpsBase.showMyAttackLine();
            stringsRoot.AddString(starString);
          }
        }
        short operatCount = data.readShort();
        for (short i = 0; i < operatCount; i++)
        {
          string operatCorpID = data.readUTF(false);
          MapUnitBehaviour
            mub = getMapUnitBehaviour(operatCorpID);
          if (mub == null)
          {
            // An unknown unit ID ends handling of the whole message, so the records after it are
            // never read.
            return;
          }
          // For each source listed, attackCount attack lines and stringCount string lines are
          // created by the listed unit, with the source as the argument.
          short SourceCount = data.readShort();
          for (short j = 0; j < SourceCount; j++)
          {
            string attackCorpsID = data.readUTF(false);
            int attackCount = data.readInt();
            int stringCount = data.readInt();
            var attackScr = getMapUnitBehaviour(attackCorpsID);
            //攻击动作
            for (int k = 0; k < attackCount; k++)
            {
              StarStringBehaviour starString = mub.showAttackLine(attackScr);
              stringsRoot.AddString(starString);

            }
            //字符串动作
            for (int k = 0; k < stringCount; k++)
            {
              StarStringBehaviour starString = mub.showStringLine(attackScr);
              stringsRoot.AddString(starString);
            }

          }

          short beAttackCount = data.readShort();
          // The under-attack count stores the number of attacker entries, not the total of lines
          // drawn for them.
          mub.underAttackCount = beAttackCount;
          for (short j = 0; j < beAttackCount; j++)
          {
            string beAttackCorpsID = data.readUTF(false);
            int _beAttackCount = data.readInt();
            MapUnitBehaviour attackScr = getMapUnitBehaviour(beAttackCorpsID);
            //被攻击动作
            for (int k = 0; k < _beAttackCount; k++)
            {
              StarStringBehaviour starString = attackScr.showUnderAttackLine(mub);
              stringsRoot.AddString(starString);
            }
          }
        }
      }
      else if (id == 1213)
      {
        //变更主辖旗

        string oldStarCorpsID = data.readUTF(false);
        // Reads three strings: the old star's ID, the new star's ID and the new master's name.
        string newStarCorpsID = data.readUTF(false);
        string newMasterCorpsName = data.readUTF(false);
        MapUnitBehaviour
          oldStar = getMapUnitBehaviour(oldStarCorpsID),
          newStar = getMapUnitBehaviour(newStarCorpsID);
        // The old star is reparented before both alliance lines are refreshed, so the refresh sees
        // the new parent; a line it still has to its former parent is drawn again.
        oldStar.unit.parentCorpsID = newStarCorpsID;
        if (oldStar.allianceLine != null)
        {
          Destroy(oldStar.allianceLine.gameObject);
          oldStar.allianceLine = null;
        }
        refreshAllianceLine(oldStar);
        refreshAllianceLine(newStar);

        // Units whose master was the old star move to the new star, take its name and have their
        // planet info and alliance line refreshed. The visibility test runs after that move, so a
        // unit that was just moved is compared against its new master; any unit sharing the
        // player's master becomes visible and has its fog revealed.
        foreach (MapUnitBehaviour
          mapUnit
          in
          mapObjects)
        {
          if (mapUnit != null)
          {
            if (mapUnit.unit.masterCorpsID.Equals(oldStarCorpsID))
            {
              mapUnit.unit.masterCorpsID = newStarCorpsID;
              mapUnit.unit.masterCorpsName = newMasterCorpsName;
              mapUnit.refreshPlanetInfo();
              refreshAllianceLine(mapUnit);
            }
            if (MyCorpsBase.unit.masterCorpsID.Equals(mapUnit.unit.masterCorpsID))
            {
              mapUnit.unit.isVisiable = true;
              openFow(mapUnit.unit.corpsID, mapUnit.transform.position);
            }
          }
        }
      }
      else if (id == 1217)
      {
        //新的星弦状态
        ushort count = data.readShort_();
        // Each entry carries a start ID, an end ID, a type flag and a signed change count.
        Debug.Log("数量count=" + count);
        for (ushort i = 0; i < count; i++)
        {
          string startCorpsID = data.readUTF(false);
          string endCorpsID = data.readUTF(false);
          bool stringType = data.readBool();
          sbyte changeCount = data.readByte();

          Debug.Log("星弦的更新 startCorpsID=" + startCorpsID + ",endCorpsID=" + endCorpsID + ",stringType=" +
            stringType + ",changeCount=" + changeCount);
          //判断是删除还是增加
          if (changeCount < 0)
          {
            // The name matches the one initName builds, with "0" for a string line and "1" for an
            // attack line. For example, an attack entry from A to B with a change of -2 deletes up
            // to two lines named "1_A-B".
            string deletName = (stringType == true ? "0" : "1") + ("_") + (startCorpsID) + ("-") + (endCorpsID);
            stringsRoot.deleteString(deletName, (byte)Mathf.Abs(changeCount));
          }
          else
          {
            //增加
            //根据startCorpsID找实例
            //根据endCorpsID找实例
            //由startCorpsID实例发动
            MapUnitBehaviour
              starStart = getMapUnitBehaviour(startCorpsID),
              starEnd = getMapUnitBehaviour(endCorpsID);
            // Any non-negative change count adds exactly one line. A missing unit stops the rest
            // of the entries from being read.
            if (starStart == null)
            {
              Debug.LogError("NOT FOUND attacker CORPS:" + startCorpsID);
              return;
            }
            if (starEnd == null)
            {
              Debug.LogError("NOT FOUND defender CORPS:" + endCorpsID);
              return;
            }

            if (stringType)
            {
              StarStringBehaviour starString = starStart.showStringLine(starEnd);
              // Lines created while in planet view start hidden.
              if (Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW)
              {
                starString.gameObject.SetActive(false);
              }
              stringsRoot.AddString(starString);
            }
            else
            {
              StarStringBehaviour starString = starStart.showAttackLine(starEnd);
              if (Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW)
              {
                starString.gameObject.SetActive(false);
              }
              stringsRoot.AddString(starString);
            }
          }
        }
      }
    }
  }

  //--------------------------------------------------
  public void refreshLines()
  {
  }

  //收到数据列表
  //--------------------------------------------------
  private void HandleMapUnitsChange(List<MapUnit> units)
  {
    // A grid size of zero or below from the last 1204 leaves the scene untouched. Each unit is
    // stored at its own x and y, so a unit sent again overwrites its cell.
    if (x > 0 && y > 0)
    {
      if (mapUnits == null)
      {
        mapUnits = new MapUnit[x, y];
      }
      Debug.Log("HandleMapUnitsChange x:" + x + ",y:" + y);
      foreach (MapUnit
          unit
          in
          units)
      {
        Debug.Log("unit[" + unit.x + "," + unit.y + "]");
        mapUnits[unit.x, unit.y] = unit;
      }
      // The first complete list builds instances with initMap; later lists only update them
      // through refreshMap. Fog is revealed for visible units in both cases.
      if (mapLoadOver == true)
      {
        refreshMap();
      }
      else
      {
        initMap();
      }
      refreshFow();
    }
  }

  private void clear()
  {
    if (mapObjects != null)
    {
      // Destroy is deferred to the end of the frame and the references stay in mapObjects, whereas
      // nebulas are destroyed immediately.
      for (byte i = 0; i < x; i++)
      {
        for (byte j = 0; j < y; j++)
        {
          if (mapObjects[i, j] != null)
          {
            UnityEngine.Object.Destroy(mapObjects[i, j].gameObject);
          }
        }
      }
    }
    if (nebulas.Count > 0)
    {
      foreach (GameObject
        go
        in nebulas)
      {
        UnityEngine.Object.DestroyImmediate(go);
      }
    }
  }

  public void refreshAllianceLine(MapUnitBehaviour mub)
  {
    // A unit without a parent gets no line. An existing line is only recoloured, depending on
    // whether the unit is in the player's alliance; otherwise a new line is created toward the
    // parent and handed to stringsRoot.
    if (!string.IsNullOrEmpty(mub.unit.parentCorpsID))
    {
      if (mub.allianceLine != null)
      {
        mub.changeAllianceLineColor(MyCorpsBase.isSameAlliance(mub));
      }
      else
      {
        MapUnitBehaviour parentMub = getMapUnitBehaviour(mub.unit.parentCorpsID);
        StarStringBehaviour line = mub.createAllianceLine(parentMub, MyCorpsBase.isSameAlliance(mub));
        stringsRoot.AddString(line);
      }
    }
  }

  public void refreshAllianceLine()
  {
    if (mapObjects != null)
    {
      // Runs the single-unit refresh for every placed unit that has data and a parent.
      foreach (MapUnitBehaviour mub in mapObjects)
      {
        if (mub != null && mub.unit != null && !string.IsNullOrEmpty(mub.unit.parentCorpsID))
        {
          refreshAllianceLine(mub);
        }
      }
    }
  }

  //根据配置初始化场景
  public
  void
    initMap()
  {
    if (mapUnits == null) return;
    float scale = 1;
    //init camera Boundary
    float borderDis = boxWidth * x * scale;
    SlgCamera.BoundaryMin = new Vector2(-borderDis, -borderDis);
    SlgCamera.BoundaryMax = new Vector2(borderDis, borderDis);
    //initialize fow mask size
    float fowSize = boxWidth * 3 / 2.0f;
    FowManager.
      Instance.
          InitFOWParam(fowSize, 2.0f * borderDis, Vector3.zero);
    FowManager.Instance.BootFow();


    // Removes any instances and nebulas from an earlier build before placing new ones.
    clear();

    if (mapObjects == null)
    {
      mapObjects = new MapUnitBehaviour[x, y];
    }
    float startX = -borderDis / 2 + boxWidth / 2;
    float startZ = borderDis / 2 - boxWidth / 2;
    Vector3 startPos = new Vector3(startX, 0, startZ);
    for (int i = 0; i < x; i++)
    {
      for (int j = 0; j < y; j++)
      {
        if (mapUnits[i, j] != null)
        {
          MapUnitBehaviour instance = MapUnitBehaviour.loadInstance(mapUnits[i, j]);
          // The collider is turned off on every placed unit.
          instance.GetComponent<BoxCollider>().enabled = false;
          instance.SlgCamera = SlgCamera;
          instance.transform.parent = this.transform;
          instance.transform.localPosition = startPos;
          instance.name = instance.unit.corpsID;
          mapObjects[i, j] = instance;
          // z steps down only for occupied cells, so empty cells in a column leave no gap; x
          // advances and z resets once per column.
          startPos.z -= boxHight;
          instance.initCorpsBase();
          // Only the first match is taken while MyCorpsBase is null; a later build does not
          // replace it.
          if (MyCorpsBase == null && mapUnits[i, j].corpsID.Equals(Player.player.CorpsId))
          {
            MyCorpsBase = instance;
            MyCorpsBase.name = "MyBase";
          }

          // Fog is revealed only for visible units that also have a CorpsBase.
          if (instance.unit.isVisiable && instance.CorpsBase != null)
          {
            openFow(instance.unit.corpsID, instance.transform.position);
          }

          SlgNebulaBehaviour nebula = instance.createNebula();
          if (nebula != null)
          {
            // Parenting every nebula under NebulaRoot lets setNebulaVisiable show or hide them all
            // at once.
            nebula.transform.parent = NebulaRoot;
          }
        }
      }
      startPos.x += boxWidth;
      startPos.z = startZ;
    }
    // From now on, unit lists go through refreshMap instead of a rebuild.
    mapLoadOver = true;
  }
  private void sendSlgMapLoadOver()
  {
    ByteBuffer buf = new ByteBuffer();
    buf.writeShort(3022);//SLG
    buf.writeByte_(2);
    GameTcpClient.Send(buf);
  }
  //刷新星区信息
  private
  void
    refreshMap()
  {
    // Swaps in the new data object for each placed unit and refreshes its base; positions and fog
    // are not touched here, and HandleMapUnitsChange reveals fog afterwards.
    for (int i = 0; i < x; i++)
    {
      for (int j = 0; j < y; j++)
      {
        // A unit in a cell that was empty at the first load has no instance until the map is
        // loaded again.
        if (mapUnits[i, j] != null && mapObjects[i, j] != null)
        {
          mapObjects[i, j].unit = mapUnits[i, j];
          mapObjects[i, j].refreshCorpsBase();
        }
      }
    }

  }
}
