/*
 * Manages one map unit and the building placed on it. loadInstance assigns the MapUnit and runs
 * init, which fills boxes with a grid of empty placeholder transforms across the BoxCollider
 * volume. initCorpsBase then instantiates the building at the placeholder chosen by unit.z,
 * destroys the placeholders and scales the building by its level. Member CorpsData objects are
 * created under CorpsBase and matched by userName, and each FixedUpdate shows or hides the
 * building, its DUI and the nebula from their screen positions. Static fields hold the player's
 * selected target and own lines, shared by every unit.
 */
using UnityEngine;
using System.Collections.Generic;
using BitBenderGames;

/**
 * 星球
 * 
 * 包含一个矩阵(3X3X3)空间集,星球建筑放置于该集合中的某一点
 */
public class MapUnitBehaviour : MonoBehaviour
{

    private const int BASE_1 = 1;
    private const int BASE_2 = 2;
    private const int BASE_3 = 3;
    private const int BASE_4 = 4;

    /// <summary>
    /// Camera used for the world-to-screen tests in refreshVisiable; initCorpsBase also hands its
    /// Camera to the building's DUIAdapter.
    /// </summary>
    public MobileTouchCamera SlgCamera;

    public MapUnit unit;//星球单位

    /// <summary>
    /// Placeholder transforms built by init and destroyed by initCorpsBase once the building has
    /// copied its position from one of them.
    /// </summary>
    private Transform[] boxes;

    /// <summary>
    /// Instantiated building; member CorpsData objects are parented under it, so destroying it
    /// destroys them too.
    /// </summary>
    public GameObject CorpsBase;

    public CorpsPlanetBehaviour cpb;

    /// <summary>
    /// Shared by all units; while it is null, showMyAttackLine and showMyStringLine draw nothing
    /// and return whatever line is already stored.
    /// </summary>
    public static MapUnitBehaviour myTargetCorp = null;//我所选中的集团军

    public StarStringBehaviour allianceLine;//星球之间联盟线
    // 基地之间连线
    public static SlgStarStringBuildEvent myStarStringBuildEvent;
    public static StarStringBehaviour MyAttackLine;//点击并显示的攻击线
    public static StarStringBehaviour MyStringLine;//自动显示的攻击线

    // 角色战斗中、敌人索敌连线
    private static Color COLOR_ME_STRING = Color.yellow;
    private static Color COLOR_ME_ATTACK = new Color(0, 200f / 255f, 1, 1);
    /// <summary>
    /// Other units' lines use alpha 128/255, while the player's own lines use full opacity.
    /// </summary>
    private static Color COLOR_STRING = new Color(1, 1, 0, 128f / 255f);
    private static Color COLOR_ATTACK = new Color(0, 200f / 255f, 1, 128f / 255f);
    private static Color COLOR_UNDER_ATTACK = new Color(128f / 255f, 0, 0, 1);
    private static Color COLOR_ALLIANCE = new Color(153f / 255, 238f / 255f, 18f / 255f, 1);

    private GameObject Nebula;

    //xyz参数必需为3X3X3=27
    public int x = 3, y = 3, z = 3;

    private Vector2 planetScreenPos = Vector2.zero;
    private Vector3 boxSize = Vector3.zero;
    private Vector2 boxScreenPos = Vector2.zero;
    private Vector2 screenCenter = Vector2.zero;


    /// <summary>
    /// Threshold for showing the nebula: half the screen diagonal plus half the box's x/z footprint
    /// diagonal.
    /// </summary>
    private float screenDistance;

    /// <summary>
    /// 地方军组件盒子
    /// </summary>
    private List<CorpsDataBehaviour> membersList = new List<CorpsDataBehaviour>();

    /// <summary>
    /// Units whose alliance line ends at this unit, kept unique by corpsID so recoloring reaches
    /// each of them once.
    /// </summary>
    private List<MapUnitBehaviour> myChild = new List<MapUnitBehaviour>();

    public int underAttackCount = 0;

    /// <summary>
    /// Screen center and screenDistance are captured once here. Example: a 1920x1080 screen gives
    /// center (960,540) at length about 1101.4; a box of x=100, z=100 gives (50,50) at about 70.7,
    /// so screenDistance is about 1172.
    /// </summary>
    private void Awake()
    {
        BoxCollider box = (BoxCollider)GetComponent<BoxCollider>();
        boxSize = box.size;
        screenCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        Vector2 size = new Vector2(boxSize.x / 2, boxSize.z / 2);
        screenDistance = Mathf.Abs(Vector2.Distance(Vector2.zero, screenCenter)) + Mathf.Abs(Vector2.Distance(Vector2.zero, size));
    }

    /// <summary>
    /// 给本盟主添加一个子连线
    /// </summary>
    /// <param name="child"></param>
    public void addChildCorps(MapUnitBehaviour child)
    {
        // A child whose corpsID is already present is ignored, and null entries are skipped during
        // the comparison.
        foreach (MapUnitBehaviour behaviour in myChild)
        {
            if (behaviour != null && behaviour.unit.corpsID.Equals(child.unit.corpsID)) return;
        }
        myChild.Add(child);
    }

    /// <summary>
    /// 设置dui可视状态
    /// </summary>
    /// <param name="b"></param>
    public void setVisiableDUI(bool b)
    {
        // Depends on cpb, which initCorpsBase assigns.
        cpb.property.IsVisiable = b;
    }


    /// <summary>
    /// Returns a random point on the sphere's surface, with the radius scaled by localScale.x only.
    /// Example: collider radius 0.5 and scale 4 give R = 2, so the point lies 2 units from the
    /// center.
    /// </summary>
    public Vector3 getPointOnSpree(Transform sphere)
    {
        Vector3 C = sphere.position;
        float R = sphere.GetComponent<SphereCollider>().radius * sphere.localScale.x;
        return Random.onUnitSphere * R + C;
    }


    /**
     * 判断该星系所有敌人是否都已经死亡
     */
    public bool checkAllDead()
    {
        // Returns true for an empty list or one with only null entries; an hp of zero or below
        // counts as dead.
        foreach (CorpsDataBehaviour data in membersList)
        {
            if (data != null)
            {
                if (0 < data.corpsData.hp) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 设置所有DATA状态
    /// </summary>
    /// <param name="b"></param>
    public void setAllCorpsDataVisiable(bool b)
    {
        foreach (CorpsDataBehaviour data in membersList)
        {
            if (data != null)
            {
                data.gameObject.SetActive(b);
                data.setDuiVisiable(b);
            }
        }
    }

    /// <summary>
    /// 与其他角色组是否同一个联盟
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool isSameAlliance(MapUnitBehaviour other)
    {
        // A missing masterCorpsID on either side means "not same alliance", even when both sides
        // lack one.
        if (string.IsNullOrEmpty(unit.masterCorpsID) || string.IsNullOrEmpty(other.unit.masterCorpsID)) return false;
        return unit.masterCorpsID.Equals(other.unit.masterCorpsID);
    }

    /// <summary>
    /// 刷新角色数据
    /// </summary>
    public void refreshCorpsData()
    {
        if (unit != null)
        {
            foreach (KeyValuePair<string, CorpsData> members in unit.corpsMembers)
            {
                refreshMember(members.Value);
            }
        }
    }

    
    /// <summary>
    /// Linear scan that returns the first live member whose userName equals the given ID, or null.
    /// </summary>
    private CorpsDataBehaviour getCorpsDataBehaviour(string userID)
    {
        foreach (CorpsDataBehaviour data in membersList)
        {
            if (data != null && data.corpsData.userName.Equals(userID)) return data;
        }
        return null;
    }

    /// <summary>
    /// 刷新角色锁定状态
    /// </summary>
    /// <param name="userID"></param>
    /// <param name="isLock"></param>
    public void refreshMemberLockState(string userID, bool isLock)
    {
        CorpsDataBehaviour member = getCorpsDataBehaviour(userID);
        // The lock state changes only when the member and this unit are both active; otherwise the
        // same not-found error is logged even if the member exists.
        if (member != null && member.gameObject.activeSelf && gameObject.activeSelf)
        {
            member.corpsData.isLock = isLock;
            // The refresh coroutine runs on the shared UnityMonoBehaviour.instance host rather
            // than on this component.
            UnityMonoBehaviour.instance.StartCoroutine(member.refresh());
        }
        else
        {
            Debug.LogError("NOT FOUND THIS USER=" + userID);
        }
    }

    /// <summary>
    /// 刷新角色HP
    /// </summary>
    /// <param name="userID"></param>
    /// <param name="hp"></param>
    /// <param name="hpmax"></param>
    public void refreshMemberHP(string userID, int hp, int hpmax)
    {
        // Unlike refreshMemberLockState, this applies the HP values even when the member or this
        // unit is inactive.
        CorpsDataBehaviour member = getCorpsDataBehaviour(userID);
        if (member != null)
        {
            member.corpsData.hp = hp;
            member.corpsData.hpMax = hpmax;
            UnityMonoBehaviour.instance.StartCoroutine(member.refresh());
        }
        else
        {
            Debug.LogError("NOT FOUND THIS USER=" + userID);
        }
    }


    /// <summary>
    /// 刷新角色数据
    /// </summary>
    /// <param name="data"></param>
    public void refreshMember(CorpsData data)
    {
        if (data != null)
        {
            CorpsDataBehaviour member = getCorpsDataBehaviour(data.userName);
            // An unknown userName gets a new CorpsData prefab instance under CorpsBase, so
            // CorpsBase must already exist.
            if (member==null)
            {
                GameObject oinstance = ResourcesLoader.loadInstance("CorpsData");
                oinstance.hideFlags = HideFlags.None;
                oinstance.transform.parent = CorpsBase.transform;
                oinstance.transform.localPosition = Vector3.zero;
                oinstance.transform.localScale = Vector3.one;
                member = oinstance.GetComponent<CorpsDataBehaviour>();
                member.corpsData = data;
                membersList.Add(member);
            }
            else
            {
                // A known member just receives the new data reference.
                member.corpsData = data;
            }
            // The data is stored in every view, but the visual refresh runs only in planet view.
            if (Slg_View.ViewState == Slg_View.ViewType.PLANET_VIEW)
                UnityMonoBehaviour.instance.StartCoroutine(member.refresh());
        }
    }

    /// <summary>
    /// 清除本人的攻击我的连线
    /// </summary>
    public static void clearMyString()
    {
        // The timed event is unregistered and cleared before the line is destroyed, so
        // showMyStringLine will not draw again until a new event is assigned.
        if (myStarStringBuildEvent != null)
        {
            TimeEventManager.removeTimeEvent(myStarStringBuildEvent);
            myStarStringBuildEvent = null;
        }
        if (MyStringLine != null) Destroy(MyStringLine.gameObject);
    }

    /// <summary>
    /// 清除本人的攻击线
    /// </summary>
    public static void clearMyAttackLine()
    {
        // Clearing the target as well stops showMyAttackLine and showMyStringLine from drawing
        // until a new target is chosen.
        myTargetCorp = null;
        if (MyAttackLine != null) Destroy(MyAttackLine.gameObject);
    }

    /// <summary>
    /// 改变子连线颜色
    /// </summary>
    /// <param name="isSameAlliance"></param>
    public void changeAllianceLineColor(bool isSameAlliance)
    {
        // The color goes into the material's _TintColor property: green for the same alliance, red
        // otherwise.
        if (isSameAlliance)
            allianceLine.lineRender.material.SetColor("_TintColor", COLOR_ALLIANCE);
        else
            allianceLine.lineRender.material.SetColor("_TintColor", Color.red);
        if (myChild.Count > 0)
        {
            // Recurses through every registered child, so a whole chain of alliance lines ending
            // at this unit is recolored.
            foreach (MapUnitBehaviour child in myChild)
            {
                child.changeAllianceLineColor(isSameAlliance);
            }
        }
    }

    /**
     * 创建允盟线
     */
    public StarStringBehaviour createAllianceLine(MapUnitBehaviour parent,bool isFriend)
    {
        // Registering with the parent first lets the parent's changeAllianceLineColor reach this
        // line later.
        parent.addChildCorps(this);
        allianceLine = StarStringBehaviour.loadAllianceInstance();
        allianceLine.transform.position = CorpsBase.transform.position;
        Vector3 start = CorpsBase.transform.position;
        Vector3 end = parent.CorpsBase.transform.position;
        // Passes 0 for the third and fifth Draw arguments, where showStringLine passes random
        // values; the last argument is distance/20, e.g. 400 units gives 20.
        if(isFriend)
            allianceLine.Draw(start, end, 0, COLOR_ALLIANCE, 0, Vector3.Distance(start, end) / 20);
        else
            allianceLine.Draw(start, end, 0, Color.red, 0, Vector3.Distance(start, end) / 20);
        // Width tapers from 2 at the start to 10 at the end.
        allianceLine.lineRender.SetWidth(2f, 10f);
        return allianceLine;
    }

    /// <summary>
    /// 点击后显示攻击线
    /// </summary>
    public StarStringBehaviour showMyAttackLine()
    {
        // Draws from the player's base (SlgMapBehaviour.MyCorpsBase) to the static target, using
        // no fields of this instance.
        if (myTargetCorp != null)
        {
            MyAttackLine = StarStringBehaviour.loadInstance();
            MyAttackLine.transform.position = SlgMapBehaviour.MyCorpsBase.CorpsBase.transform.position;
            float baiDu = Vector3.Distance(MyAttackLine.transform.position, myTargetCorp.CorpsBase.transform.position) / 4;

            MyAttackLine.lineRender.SetWidth(10f, 10f);
            Vector3 start = SlgMapBehaviour.MyCorpsBase.CorpsBase.transform.position;
            Vector3 end = myTargetCorp.CorpsBase.transform.position;
            MyAttackLine.Draw(start, end, 0, COLOR_ME_ATTACK, 0, Vector3.Distance(start, end) / 20);
            // The last argument is true for attack lines and false for string lines.
            MyAttackLine.initName(SlgMapBehaviour.MyCorpsBase.unit.corpsID, myTargetCorp.unit.corpsID,true);
        }
        return MyAttackLine;
    }

    /// <summary>
    /// 显示本人的连线
    /// </summary>
    public StarStringBehaviour showMyStringLine()
    {
        // Needs both a selected target and an active build event.
        if (myTargetCorp != null && myStarStringBuildEvent != null)
        {
            MyStringLine = StarStringBehaviour.loadInstance();
            MyStringLine.transform.position = SlgMapBehaviour.MyCorpsBase.CorpsBase.transform.position;
            float baiDu = Vector3.Distance(MyStringLine.transform.position, myTargetCorp.CorpsBase.transform.position) / 4;

            MyStringLine.lineRender.SetWidth(10f, 10f);
            Vector3 start = SlgMapBehaviour.MyCorpsBase.CorpsBase.transform.position;
            Vector3 end = myTargetCorp.CorpsBase.transform.position;
            MyStringLine.Draw(start, end, 0, COLOR_ME_STRING, 0, Vector3.Distance(start, end) / 20);
            MyStringLine.initName(SlgMapBehaviour.MyCorpsBase.unit.corpsID, myTargetCorp.unit.corpsID, false);
        }
        return MyStringLine;
    }

    /// <summary>
    /// 显示连线
    /// </summary>
    public StarStringBehaviour showStringLine(MapUnitBehaviour target)
    {
        StarStringBehaviour line = StarStringBehaviour.loadInstance();
        line.transform.position = CorpsBase.transform.position;
        // The random offset range is a quarter of the line length. Example: 400 units gives baiDu
        // 100, so the third Draw argument is a float in [-100,100) cast to int, and the angle is
        // an integer from 0 to 359.
        float baiDu = Vector3.Distance(line.transform.position, target.CorpsBase.transform.position) / 4;

        Vector3 start = CorpsBase.transform.position;
        Vector3 end = target.CorpsBase.transform.position;
        line.Draw(start, end, (int)Random.Range(-baiDu, baiDu), COLOR_STRING, Random.Range(0, 360), Vector3.Distance(start, end) / 20);
        line.initName(unit.corpsID, target.unit.corpsID, false);
        return line;
    }

    /// <summary>
    /// 显示攻击线
    /// </summary>
    public StarStringBehaviour showAttackLine(MapUnitBehaviour target)
    {
        // Same as showStringLine except for the color and the attack flag passed to initName.
        StarStringBehaviour line = StarStringBehaviour.loadInstance();
        line.transform.position = CorpsBase.transform.position;
        float baiDu = Vector3.Distance(line.transform.position, target.CorpsBase.transform.position) / 4;

        Vector3 start = CorpsBase.transform.position;
        Vector3 end = target.CorpsBase.transform.position;
        line.Draw(start, end, (int)Random.Range(-baiDu, baiDu), COLOR_ATTACK, Random.Range(0, 360), Vector3.Distance(start, end) / 20);
        line.initName(unit.corpsID, target.unit.corpsID,true);
        return line;
    }

    /// <summary>
    /// 显示被攻击线
    /// </summary>
    public StarStringBehaviour showUnderAttackLine(MapUnitBehaviour target)
    {
        // Same as showAttackLine but drawn in the opaque dark red COLOR_UNDER_ATTACK.
        StarStringBehaviour line = StarStringBehaviour.loadInstance();
        line.transform.position = CorpsBase.transform.position;
        float baiDu = Vector3.Distance(line.transform.position, target.CorpsBase.transform.position) / 4;

        Vector3 start = CorpsBase.transform.position;
        Vector3 end = target.CorpsBase.transform.position;
        line.Draw(start, end, (int)Random.Range(-baiDu, baiDu), COLOR_UNDER_ATTACK, Random.Range(0, 360), Vector3.Distance(start, end) / 20);
        line.initName(unit.corpsID, target.unit.corpsID,true);
        return line;
    }

    /// <summary>
    /// 刷新星球信息
    /// </summary>
    public void refreshPlanetInfo()
    {
        if (cpb != null && unit!=null)
        {
            cpb.updatePlanetProperty(unit);
        }
    }


    /// <summary>
    /// Hidden while the camera object is inactive.
    /// </summary>
    public void refreshVisiable()
    {
        if (!SlgCamera.gameObject.activeSelf)
        {
            return;
        }
        if (SlgCamera != null && CorpsBase != null)
        {
            planetScreenPos = SlgCamera.Cam.WorldToScreenPoint(CorpsBase.transform.position);
            // The bounds are strict, so a building projected exactly on a screen edge counts as
            // off screen.
            if (0 < planetScreenPos.x && planetScreenPos.x < Screen.width && 0 < planetScreenPos.y && planetScreenPos.y < Screen.height)
            {
                if (!CorpsBase.activeSelf)
                    CorpsBase.SetActive(true);
                // An on-screen building is always activated, but its DUI is shown and its info
                // refreshed only where the fog check passes.
                bool isOpenFog = SlgMapBehaviour.isOpenFow(CorpsBase.transform.position);
                if (isOpenFog)
                    refreshPlanetInfo();
                setVisiableDUI(isOpenFog);
            }
            else
            {
                CorpsBase.SetActive(false);
                setVisiableDUI(false);
            }

            if (Nebula != null)
            {
                boxScreenPos = SlgCamera.Cam.WorldToScreenPoint(transform.position);
                // The nebula follows this unit's own position, not the building's. Example: with
                // the threshold 1172 from above, a unit projected at (2200,540) is 1240 from
                // center and its nebula is hidden.
                Nebula.SetActive(Vector2.Distance(screenCenter, boxScreenPos) < screenDistance);
            }
        }
    }


    /// <summary>
    /// Visibility is re-evaluated at the physics step rate, not once per rendered frame.
    /// </summary>
    void FixedUpdate()
    {
        refreshVisiable();
    }

    void clearBoxs()
    {

        // Destroys the placeholder objects; the array keeps its now-destroyed references.
        foreach (Transform point in boxes)
        {
            Destroy(point.gameObject);
        }
    }

    /// <summary>
    /// Relies on boxSize having been read in Awake before it runs.
    /// </summary>
    void init()
    {
        boxes = new Transform[x * y * z];

        // Cell size per axis. Example: boxSize.x = 90 with x = 3 gives xSize = 30.
        float xSize = boxSize.x / x;
        float ySize = boxSize.y / y;
        float zSize = boxSize.z / z;

        int index = 0;
        float px = 0, py = 0, pz = 0;
        // The counters are bytes, so each dimension must stay at most 255. The index grows with k
        // fastest, giving index = i*y*z + j*z + k, so the center of a 3x3x3 grid is index 13.
        for (byte i = 0; i < x; i++)
        {
            px = i * xSize;//不能严格相等
            for (byte j = 0; j < y; j++)
            {
                py = j * ySize;//不能严格相等
                for (byte k = 0; k < z; k++)
                {
                    pz = k * zSize;//不能严格相等
                    GameObject obj = new GameObject();
                    obj.transform.parent = transform;
                    obj.hideFlags = HideFlags.None;
                    obj.transform.localPosition = new Vector3(px, py, pz);
                    obj.name = index.ToString();
                    // Shifts each point back one cell along every axis. In the example above,
                    // 0/30/60 become -30/0/30 when the parent is unscaled, which puts the middle
                    // cell at the unit's origin.
                    obj.transform.Translate(-xSize, -ySize, -zSize);//都向后移一位
                    boxes[index] = obj.transform;
                    index++;
                }
            }
        }
    }

    /**
     * 载入星球建筑
     */
    public void initCorpsBase()
    {
        // Destroying the old building also destroys its member children; their membersList entries
        // then compare equal to null and are skipped.
        if (CorpsBase != null)
        {
            Destroy(CorpsBase);
        }
        // boxes must already exist, so init (run by loadInstance) has to come first.
        if (unit != null && boxes!=null)
        {
            // An unknown corpsBaseSid logs an error and returns without creating a building.
            CorpsBase buildingSample = SampleFactory.corpsBaseSample.getInstance(unit.corpsBaseSid) as CorpsBase;
            if (buildingSample == null)
            {
                Debug.LogError("CorpsBaseSid ERRO!sid=" + unit.corpsBaseSid);
                return;
            }

            CorpsBase = ResourcesLoader.loadInstance(buildingSample.path);
            if (CorpsBase != null)
            {

                cpb = CorpsBase.GetComponent<CorpsPlanetBehaviour>();
                DUIAdapter duiAdapter = cpb.GetComponent<DUIAdapter>();
                duiAdapter._camera = SlgCamera.GetComponent<Camera>();
                CorpsBase.hideFlags = HideFlags.None;
                CorpsBase.transform.parent = transform;
                // unit.z selects a placeholder index in boxes, not a z coordinate.
                CorpsBase.transform.localPosition = boxes[unit.z].localPosition;
                //销毁boxes
                clearBoxs();
                float localScaleX = CorpsBase.transform.localScale.x;
                // Each level adds 10% to the prefab's x scale, applied to all three axes. Example:
                // scale 1 at level 5 becomes 1.5.
                float localScaleX2 = localScaleX * (1 + buildingSample.level / 10f);
                CorpsBase.transform.localScale = new Vector3(localScaleX2, localScaleX2, localScaleX2);
                CorpsBase.name = unit.z.ToString();
            }

        }
    }

    /// <summary>
    /// 创建周围背景尘埃
    /// </summary>
    /// <returns></returns>
    public SlgNebulaBehaviour createNebula()
    {
        // With no nebulaType, Nebula stays unset and refreshVisiable skips the nebula toggle.
        if (unit!=null && !string.IsNullOrEmpty(unit.nebulaType))
        {
            GameObject gameObject = ResourcesLoader.loadInstance("slg_nebula", transform.position, Quaternion.identity);
            gameObject.transform.parent = transform;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.hideFlags = HideFlags.None;
            SlgNebulaBehaviour behaviour = gameObject.GetComponent<SlgNebulaBehaviour>();
            behaviour.refresh(unit.corpsBaseSid, unit.nebulaType);
            Nebula = gameObject;
            return behaviour;
        }
        return null;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void refreshCorpsBase()
    {
        
    }

    /**
     * 返回单元
     */
    public static MapUnitBehaviour loadInstance(MapUnit unit)
    {
        GameObject gameObject = ResourcesLoader.loadInstance("mapUnit");
        gameObject.hideFlags = HideFlags.None;
        MapUnitBehaviour behaviour = gameObject.GetComponent<MapUnitBehaviour>();
        // unit is assigned before init, which builds the placeholder grid initCorpsBase needs
        // later.
        behaviour.unit = unit;
        behaviour.init();
        return behaviour;
    }

}
