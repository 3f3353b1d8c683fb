/*
 * Controls one placed building's model. It keeps the bound Building record, swaps mesh materials
 * between a hologram and the real ones, mirrors the level into the Animator's "level" integer,
 * drives name, level and health UI, and applies weapon hits. When buildingType is not 0, Start
 * subscribes to the Building_Model events and the player's buildingsChangeEvent, and these lead
 * into initBuilding or buildOver. initBuilding picks the look from the record's UpgradeEvent: a
 * level-1 hologram when isBorn, a hologram one level up for an upgrade, and the real materials
 * when there is none. getHolo saves each renderer's original materials in srcMaterials, and
 * buildOver restores only those.
 */
using UnityEngine;
using System.Collections;
using TorleVan;
using System.Collections.Generic;
using TorleVan.Net;
using System;

[Serializable]
public class BuildingBehaviour : MonoBehaviour, IComparable<BuildingBehaviour>
{
    public static string[] LV_NAME = new string[] { "LV_0", "LV_1", "LV_2", "LV_3", "LV_4", "LV_5", "LV_6", "LV_7", "LV_8", "LV_9", "LV_10" };

    /// <summary>
    /// Invoked from OnAmmoHit with the bound record, on the hit that takes currentLife to zero or
    /// below.
    /// </summary>
    public delegate void DistroyEvent(Building bld);
    public DistroyEvent distroyEvent;

    /// <summary>
    /// Holds objects tagged UNIT inside this trigger during defend edit mode, without duplicates; a
    /// non-empty list turns the warning pulse on.
    /// </summary>
    public ArrayList collideList = new ArrayList();

    public int buildingType;
    public Material holo;

    [HideInInspector]
    public Vector3 lastPosition = Vector3.zero;

    private Dictionary<Renderer, Material[]> srcMaterials = new Dictionary<Renderer, Material[]>();
    /// <summary>
    /// Captured once in Awake and used only for the warning tint; getHolo and buildOver look
    /// renderers up again on each call.
    /// </summary>
    private Renderer[] renders = null;

    public Building building;

    //aminator;
    private Animator animator;
    private int level;

    [HideInInspector]
    private GameObject rangeMark;
    /// <summary>
    /// Once true, the end of any OnAmmoHit call destroys this object, including the call that sets
    /// it.
    /// </summary>
    private bool destoryType = false;

    #region Dui
    //单位信息（UIView）
    [HideInInspector]
    public DUIAdapter unitInfo;
    private UILabel nameLabel;
    private UILabel levelLabel;
    //单位hp显示
    [HideInInspector]
    public DUIAdapter hpTag;
    private UIProgressBar hpProgress;
    private UISprite hpBar;
    /// <summary>
    /// Realtime deadline after which FixedUpdate hides the health bar.
    /// </summary>
    private float hideHpBarTime;
    #endregion

    #region 移动
    private bool playWarningEffect = false;
    private bool startJumpInEffect = false;
    public float jumpSpeed = 10;
    private Vector3 gotoPos;
    #endregion

    void Awake()
    {
        animator = this.gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            level = animator.GetInteger("level");
        }
        renders = gameObject.GetComponentsInChildren<MeshRenderer>();
    }
    
    /// <summary>
    /// Orders by building type only; equal types compare as 0.
    /// </summary>
    public int CompareTo(BuildingBehaviour other)
    {
        // Needs building bound on both sides.
        if (building.type < other.building.type)
        {
            return -1;
        }
        else if (building.type > other.building.type)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// 绑定信息
    /// </summary>
    /// <param name="adapter"></param>
    public void BindUnitInfo(DUIAdapter adapter)
    {
        unitInfo = adapter;
        // Both children are looked up unconditionally, but the texts are filled only if building
        // is already bound at this point.
        nameLabel = adapter.uiObj.FindChild("name").GetComponent<UILabel>();
        levelLabel = adapter.uiObj.FindChild("level").GetComponent<UILabel>();
        if (building != null && nameLabel != null)
        {
            nameLabel.text = Localization.Get(building.name);
        }
        if (building != null && levelLabel != null)
        {
            // A record at level 3 shows "LV-3".
            levelLabel.text = "LV-" + building.level.ToString();
        }
    }

    public void removeChild(GameObject _cacheModel)
    {
        Destroy(_cacheModel);
    }

    /// <summary>
    /// 删除
    /// </summary>
    void OnDestroy()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_IN_BATTLE)
        {
            // During a battle the orbit camera is moved off this building before it goes, onto the
            // battle scene object when one exists.
            if (TBOrbit.mainOrbit.Target == transform)
            {
                if (BattleSceneBehaviour.current != null)
                {
                    TBOrbit.mainOrbit.Target = BattleSceneBehaviour.current.transform;
                }
            }
        }

        // Runs even when Start never subscribed (buildingType 0); removing a delegate that was
        // never added leaves the event unchanged.
        Building_Model.buidStartEvent -= new Building_Model.BuildStartEvent(OnBuildEvent);
        Building_Model.buidOverEvent -= new Building_Model.BuildOverEvent(buildOverEvent);
        Building_Model.buildCancelEvent -= new Building_Model.BuildCancelEvent(buildCancelEvent);

        if(Player.player != null)
        {
            Player.player.buildingsChangeEvent -= new Player.BuildingsChange(HandleBuildingsChange);
        }

        if (hpTag != null)
        {
            // Only the health UI object is destroyed with the building; unitInfo is left alone.
            GameObject.Destroy(hpTag.uiObj);
        }
    }
    void OnEnable()
    {
        // Each time the object is enabled, records with buildLocation 2 push their level into the
        // Animator again.
        if (building != null && building.buildLocation == 2)
        {
            Level = building.level;
        }
    }
    public void setBuildRangeVisible(bool isVisible)
    {
        // rangeMark exists only after Start has run with a non-zero buildingType.
        rangeMark.SetActive(isVisible);
    }

    void Start()
    {
        // With buildingType 0 the object gets no range mark, no audio change and no event
        // subscriptions.
        if (buildingType == 0)
        {
            return;
        }
        AudioSource audios = GetComponent<AudioSource>();
        if (audios != null)
        {
            audios.playOnAwake = false;
        }

        //加载拖拽范围标识
        rangeMark = Instantiate(ResourcesLoader.load("ShipRangeMark")) as GameObject;
        rangeMark.transform.parent = this.transform;
        rangeMark.transform.localScale = Vector3.one;
        rangeMark.transform.localRotation = Quaternion.identity;
        rangeMark.transform.localPosition = Vector3.zero;
        // The mark sits at this object's centre, unscaled and unrotated, with radius 1, and stays
        // hidden until enterEditMode.
        rangeMark.GetComponent<LocationMark>().Radius = 1;
        rangeMark.SetActive(false);

        //事件监听
        Building_Model.buidStartEvent += new Building_Model.BuildStartEvent(OnBuildEvent);
        Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(buildOverEvent);
        Building_Model.buildCancelEvent += new Building_Model.BuildCancelEvent(buildCancelEvent);

        if(Player.player != null)
        {
            Player.player.buildingsChangeEvent += new Player.BuildingsChange(HandleBuildingsChange);
        }
    }

    void HandleBuildingsChange(Dictionary<byte, Building> buildings)
    {
        // The dictionary is keyed by building type; if this type is absent, the model stays as it
        // is.
        if (building != null && buildings.ContainsKey(building.type))
        {
            initBuilding(buildings[building.type]);
        }
    }
    
    /// <summary>
    /// Example: a renderer with materials [hull, noholo_glow] ends up as [holo, noholo_glow], and
    /// Level becomes the given value.
    /// </summary>
    public void getHolo(int level)
    {
        MeshRenderer[] renders = gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renders.Length; i++)
        {
            // Renderer.materials returns a new array on each read, so edits to mats don't reach
            // the array kept in srcMaterials.
            Material[] mats = renders[i].materials;
            // Each renderer's real materials are kept the first time it turns into a hologram.
            if (!srcMaterials.ContainsKey(renders[i]))
            {
                srcMaterials[renders[i]] = renders[i].materials;
            }
            for (int j = 0; j < mats.Length; j++)
            {
                if (mats[j].name.StartsWith("noholo"))
                {
                    continue;
                }
                mats[j] = holo;
            }
            renders[i].materials = mats;
        }
        Level = level;
    }

    void OnTriggerEnter(Collider other)
    {
        if(DefendEdit_View.inDefendEditMode)
        {
            if (other.gameObject.CompareTag("UNIT"))
            {
                if(!collideList.Contains(other.gameObject))
                    collideList.Add(other.gameObject);
                if(collideList.Count > 0)
                    PlayWarningEffect = true;
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (DefendEdit_View.inDefendEditMode)
        {
            if (other.gameObject.CompareTag("UNIT"))
            {
                collideList.Remove(other.gameObject);
                if (collideList.Count == 0)
                    PlayWarningEffect = false;
            }
        }
    }
    
    public bool IsCollideSomething
    {
        get
        {
            // Outside edit mode this reports false, whatever the list holds.
            if (DefendEdit_View.inDefendEditMode)
            {
                return collideList.Count > 0;
            }
            return false;
        }
    }

    public bool PlayWarningEffect
    {
        get { return this.playWarningEffect; }
        set
        {
            // Turning the warning off resets every renderer to white at once; turning it on only
            // lets FixedUpdate start pulsing.
            this.playWarningEffect = value;
            if (!this.playWarningEffect)
            {
                foreach (Renderer r in renders)
                {
                    r.material.color = Color.white;
                }
            }
        }
    }

    public void playJumpInEffect(Vector3 startPos, Vector3 gotoPos)
    {
        // The object jumps to startPos now, and FixedUpdate then eases it toward gotoPos at
        // jumpSpeed.
        this.transform.position = startPos;
        this.gotoPos = gotoPos;
        this.startJumpInEffect = true;
    }

    void OnTap(TapGesture gesture)
    {
        if (gesture == null || gesture.Selection == null || building == null)
        {
            return;
        }
        if (gesture.Selection == gameObject)
        {
            // In defend edit mode with EditModeIndex other than 1, a tap only selects this
            // building for editing when nothing is selected, and never opens the building screen.
            if (DefendEdit_View.inDefendEditMode && DefendEdit_Model.EditModeIndex != 1)
            {
                if (DefendEditBehaviour.selectUnit == null)
                {
                    enterEditMode();
                }
                return;
            }
            if (TBOrbit.mainOrbit.IsLockCamera)
            {
                return;
            }
            if(BattleScene.sceneState != 0)
            {
                
                return;
            }
            if(building is RefineBuilding)
            {
                if (((RefineBuilding)building).needCollect())
                {
                    //需要去回收的矿场不能弹出建筑信息。
                    return;
                }
            }
            // Only objects tagged TAG_BLD open the Building screen, with CurrentBuilding set first
            // so the screen reads this record.
            if (gesture.Selection.CompareTag("TAG_BLD"))
            {
                Building_Model.CurrentBuilding = building;
                TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Building);
                playSelectSound();
                return;
            }
        }
    }
    public void enterEditMode()
    {
        DefendEdit_Model.EditModeIndex = 2;
        DefendEditBehaviour.clearUnitMark();
        DefendEditBehaviour.selectUnit = gameObject;
        DefendEdit_Model.CanDel = false;
        setBuildRangeVisible(true);
    }
    public void playSelectSound()
    {
        // The in-build sound plays only while the record's upgradeEvent is set.
        if(building.upgradeEvent != null)
        {
            SoundKit.playSound("button_bld_inbuild");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public int Level
    {
        get
        {
            return this.level;
        }
        set
        {
            this.level = value;

            if (animator != null)
            {
                animator.SetInteger("level", this.level);
            }
        }
    }

    private void upgreadeEffect()
    {
        // Example: a building at Level 2 with an upgrade under way shows a level-3 hologram.
        if (building.UpgradeEvent != null)
        {
            int lvl = building.Level + 1;
            getHolo(lvl);
        }
    }

    void OnBuildEvent(Building newBld)
    {
        if (buildingType != newBld.type)
        {
            return;
        }
        initBuilding(newBld);
    }

    void buildOverEvent(Building bld)
    {
        if (buildingType != bld.type)
        {
            return;
        }
        SoundKit.playSound("button_bld_end");
        // buildOver restores the materials first; initBuilding then rebinds the record and, when
        // UpgradeEvent is null, runs buildOver again.
        buildOver(bld);
        initBuilding(bld);
    }

    void buildCancelEvent(byte bldType, Building bld)
    {
        if (buildingType != bldType)
        {
            return;
        }
        // With a record, buildLocation 1 restores the model if the player still owns the type and
        // destroys it otherwise. buildLocation 2 restores it in every case, and any other value
        // only rebinds building.
        if (bld != null)
        {
            building = bld;
            if (bld.buildLocation == 1)
            {
                if (Player.player.Buildings.ContainsKey(bld.type))
                {
                    buildOver(bld);
                }
                else
                {
                    Destroy(this.gameObject);
                }
            }
            else if (bld.buildLocation == 2)
            {
                buildOver(bld);
            }
        }
        else
        {//null 代表升级或者建造取消，而非首次建造。
            Destroy(this.gameObject);
        }
    }

    public void initBuilding(Building building)
    {
        this.building = building;

        // Activating here lets a hidden model come back when a build or upgrade event arrives for
        // it.
        this.gameObject.SetActive(true);

        this.Level = building.Level;
        if (this.building.UpgradeEvent != null)
        {
            if (this.building.UpgradeEvent.isBorn)
            {
                getHolo(1);
            }
            else
            {
                upgreadeEffect();
            }
        }
        else
        {
            buildOver(building);
        }
    }

    void buildOver(Building bld)
    {
        // Requires building to be bound; a record of another type changes nothing.
        if (bld == null || bld.type != building.type)
        {
            return;
        }
        {
            MeshRenderer[] renders = gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renders.Length; i++)
            {
                Material[] mats = renders[i].materials;
                // A renderer that was never a hologram keeps its materials.
                if (!srcMaterials.ContainsKey(renders[i]))
                {
                    continue;
                }
                // Relies on each renderer having the same material count as when its originals
                // were saved.
                for (int j = 0; j < mats.Length; j++)
                {
                    if (mats[j].name.StartsWith("noholo"))
                    {
                        continue;
                    }
                    // Real materials are restored from the ones kept in getHolo; "noholo"
                    // materials are left alone.
                    mats[j] = srcMaterials[renders[i]][j];
                }
                renders[i].materials = mats;
            }
        }
        // Level comes from the record's level field here, while initBuilding reads its Level
        // property.
        Level = bld.level;
    }

    /// <summary>
    /// 绑定Hp血条
    /// </summary>
    /// <param name="adapter"></param>
    public void bindHpbar(DUIAdapter adapter)
    {
        hpTag = adapter;
        // The bar starts hidden; the UISprite and UIProgressBar are read from the same UI object.
        hpTag.IsVisiable = false;

        hpBar = adapter.uiObj.GetComponent<UISprite>();
        hpProgress = adapter.uiObj.GetComponent<UIProgressBar>();
    }

    public void setHp(float nowHp)
    {
        // On an inactive object nothing changes, not even currentLife.
        if (!gameObject.activeSelf)
            return;

        // Example: life 200 and nowHp 49.7 show the bar at about 0.25 and store 49; at 0 or below
        // the bar hides.
        hpTag.IsVisiable = (nowHp > 0);
        building.currentLife = (int)nowHp;
        if (hpTag.IsVisiable)
        {
            // Each visible update pushes the hide deadline 2.5 s out, so the bar stays up while
            // hits keep coming.
            hpProgress.value = nowHp / building.life;
            //2.5秒无操作隐藏hp栏
            hideHpBarTime = Time.realtimeSinceStartup + 2.5f;
        }
    }

    /// <summary>
    /// 处理命中事件
    /// </summary>
    /// <param name="hit"></param>
    public void OnAmmoHit(HitEvent hit)
    {
        if (hit == null) return;
        if (building.currentLife > 0)
        {
            // armorArgs is indexed by dmgType - 1, so dmgType 1 reads entry 0.
            float armorArg = building.armorArgs[hit.dmgType - 1];
            float damage = hit.damageData;    //基本伤害
            // A positive break factor f raises damage on both branches. armorArg 1.5 with f 0.2
            // gives 0.5*1.2+1 = 1.6, so 100 becomes 160. armorArg 0.5 with f 1 gives -0.5/2+1 =
            // 0.75 instead of 0.5. armorArg 1 gives 1 whatever f is.
            if (armorArg >= 1)
            {
                damage *= (armorArg - 1) * (1 + hit.armorBreakFactor) + 1;
            }
            else
            {
                damage *= (armorArg - 1) / (1 + hit.armorBreakFactor) + 1;
            }

            setHp(building.currentLife - damage);

            // Effect damage is applied after the hit, from the already reduced currentLife.
            if (hit.effectSid != 0)
            {
                addEffect(hit.effectSid, damage);
            }
            // Only the hit that crosses zero reaches this, because later hits fail the currentLife
            // > 0 check.
            if (building.currentLife <= 0 )
            {
                if (distroyEvent != null)
                {
                    distroyEvent(building);
                }
                SoundKit.playSound(transform.position, building.destroySound);
                ResourcesLoader.rentObject(building.destroyEffect, transform.position, transform.rotation);
                // In replay mode nothing is recorded or sent; sendBuildingDie checks the same flag
                // again.
                if (!BattleSceneBehaviour.inReplayMode)
                {
                    //战斗记录
                    BattleSceneBehaviour.record.addReAction(new DefBuildDestoryAction(building.type), 100);

                    //同步建筑死亡到服务器
                    sendBuildingDie();
                }
                if (BattleRecord.compatible)
                {
                    destoryType = true;
                }
            }
        }

        if (destoryType)
        {
            Destroy(this.gameObject);
        }
    }

    private void addEffect(short effectSid, float damage)
    {
        // A sample that is not a WeaponEffect casts to null and adds nothing.
        WeaponEffect weaponEffect = SampleFactory.weaponEffectSample.getInstance(effectSid) as WeaponEffect;
        if(weaponEffect != null)
        {
            setHp(building.currentLife - weaponEffect.getDamage(building, damage));
        }
    }

    /// <summary>
    /// 发送建筑死亡
    /// </summary>
    private void sendBuildingDie()
    {
        if (BattleSceneBehaviour.inReplayMode)
            return;
        
        // The message is a short and a byte of fixed header values, followed by the building type
        // as a byte.
        ByteBuffer bytebuf = new ByteBuffer();
        bytebuf.writeShort(3006);
        bytebuf.writeByte_(8);
        bytebuf.writeByte_(building.type);
        GameTcpClient.Send(bytebuf);
    }

    void FixedUpdate()
    {
        if (hpTag != null) {
            if ((Time.realtimeSinceStartup > hideHpBarTime))
                hpTag.IsVisiable = false;
        }
        
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (startJumpInEffect)
        {
            // Lerp covers a fixed share of the remaining gap each step, and Unity's Vector3 ==
            // accepts tiny differences, so the jump ends once the object is close enough.
            this.transform.position = Vector3.Lerp(this.transform.position, gotoPos, Time.deltaTime*jumpSpeed);
            if (this.transform.position == gotoPos)
            {
                startJumpInEffect = false;
            }
        }
        if (playWarningEffect)
        {
            // PingPong(Time.time, 1) rises from 0 to 1 and back every 2 seconds; at 1.5 s the tint
            // is halfway between white and red.
            float lerp = Mathf.PingPong(Time.time, 1) / 1;
            foreach(Renderer r in renders)
            {
                r.material.color = Color.Lerp(Color.white, Color.red, lerp);
            }
        }
    }

    public bool DestoryType { get { return destoryType; } set { destoryType = value; } }
}
