/*
 * Runs one combat unit in the battle scene, which may be a ship, a flagship or a turret, built
 * from a Ship data object. loadShipObject instantiates the prefab and wires up Aircraft, the
 * engine trails and the weapon slots. init then places the unit and tags it "0" for the attacking
 * side or "1" for the other side, and that tag steers targeting, warnings and which search helper
 * is used. FixedUpdate reruns the target search about once a second, ticks timed effects, hides
 * the HP bar and animates the jump-in and the collision warning. Hits pass from OnAmmoHit through
 * getHit and addEffect into setHp, and a kill is reported to the server and the battle record
 * except in replay or wargame mode.
 */
using System;
using UnityEngine;
using System.Collections;
using TorleVan.Combat.Buff;
using TorleVan.Net;
using System.Collections.Generic;
using TorleVan.Utils;

public class ShipBehaviour : MonoBehaviour
{

    /// <summary>
    /// Replaced in Start by an instance of the "targetLink" resource. checkLinkTarget turns it on
    /// and off and moves its two end points.
    /// </summary>
    public LineRenderer targetLinker;

    public SU_Spaceship spaceShip;
    public TurretBehaviour turretBehaviour;

    /// <summary>
    /// Identifies a defending unit. It is sent in the defend-death message, stored in
    /// DefShipDestoryAction and passed to PointFire when the unit is tapped.
    /// </summary>
    public int formationUid;
    public bool inFixing = false;

    Animator animator;

    /// <summary>
    /// Set by init. When the player has no spare ships of this type left, its ShipSid is zeroed on
    /// death.
    /// </summary>
    public CombatUnit formationUnit;

    [HideInInspector]
    public Aircraft aircraft;


    /// <summary>
    /// Copied from the CombatUnit in init. Together with L and W it indexes Formation.units[H, L,
    /// W] and goes into the attack-death message as single bytes, so only the low 8 bits are sent.
    /// </summary>
    [HideInInspector]
    public int H;
    [HideInInspector]
    public int L;
    [HideInInspector]
    public int W;
    public Ship ship;
    /// <summary>
    /// Set from init's stargetType. Used to look up the player's Formation on death and written
    /// into the attack-death message.
    /// </summary>
    public byte bldType;
    public float lastFireTime = 0;
    /// <summary>
    /// Current enemy. setTarget may store a turret's first child here instead of the object it was
    /// given.
    /// </summary>
    public GameObject target;

    /// <summary>
    /// Live timed effects keyed by effect sid, at most one per sid. A repeat hit with the same sid
    /// extends the stored effect instead of adding a second one.
    /// </summary>
    public Dictionary<short, WeaponEffect> buffMap = new Dictionary<short, WeaponEffect>();
    public Material camp_red;
        public Material camp_blue;
    public Material track_red;
    public Material track_blue;

    /// <summary>
    /// Reads the tag set by init, so it is only meaningful after init has run.
    /// </summary>
    public bool isAttacker
    {
        get { return gameObject.tag.Equals("0"); }
    }

    private Dictionary<byte, Buff> buffs = new Dictionary<byte, Buff>();
    /// <summary>
    /// Filled once by initWeapons. fire and the type-10 attack boost both walk this list.
    /// </summary>
    private List<WeaponBehaviour> weapons = new List<WeaponBehaviour>();


    /// <summary>
    /// Snapshot of target taken when the link starts. checkLinkTarget stops as soon as target
    /// points elsewhere.
    /// </summary>
    private GameObject _linkTarget;
    /// <summary>
    /// Captures target only when it exists and is active. If target is null, _linkTarget keeps its
    /// old value and the coroutine ends at once, leaving the linker disabled.
    /// </summary>
    public void startLinkTarget()
    {
        if (target != null && target.activeSelf)
        {
            _linkTarget = target;
        }
        StartCoroutine(checkLinkTarget());

    }

    /// <summary>
    /// Becomes true on a kill when BattleRecord.compatible is set. OnAmmoHit then plays the destroy
    /// effect and destroys the GameObject at its end.
    /// </summary>
    private bool destoryType = false;

    /// <summary>
    /// Makes sure the enemy warning is shown at most once for each instance.
    /// </summary>
    private bool isShow = false;
    /// <summary>
    /// Shows the enemy warning only for normal-kind ships tagged "1", and never in wargame mode.
    /// </summary>
    public void checkShowWarning()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            return;
        }
        if (ship != null && ship.kind == Ship.KIND_NORMAL && !isShow && gameObject.tag.Equals("1"))
        {
            isShow = true;
            BattleScreen_View.showEnemyWarning(gameObject);
        }
    }

    /// <summary>
    /// Redraws the line each fixed step while the target stays the same active object. It shows the
    /// line only within ship.alert: with alert 30, a distance of 25 draws it and 35 hides it, but
    /// the loop keeps running in both cases.
    /// </summary>
    IEnumerator checkLinkTarget()
    {
        while (target != null && target.activeSelf)
        {
            if (target != _linkTarget)
            {
                targetLinker.enabled = false;
                break;
            }
            float dis = Vector3.Distance(transform.position, target.transform.position);
            if (dis <= ship.alert)
            {
                targetLinker.enabled = true;
                targetLinker.SetPosition(0, transform.position);
                targetLinker.SetPosition(1, target.transform.position);
            }
            else
            {
                targetLinker.enabled = false;
            }
            // Waiting for the physics step keeps the line in step with positions moved in
            // FixedUpdate.
            yield return new WaitForFixedUpdate();
        }
        // Reached after a break or once the target is gone or inactive, so the line is always
        // hidden when the coroutine ends.
        targetLinker.enabled = false;

    }

    /// <summary>
    /// Side colours for the HP bar sprite and the engine particle start colour, picked by
    /// changeCampColor.
    /// </summary>
    Color blueColor = new Color(150 / 255f, 193 / 255f, 1, 1);
    Color redColor = new Color(171 / 255f, 67 / 255f, 0 / 255f, 1);

    /// <summary>
    /// Walks the hierarchy depth-first. A Transform that has a ParticleSystem gets the colour and
    /// its children are not visited. Otherwise each child is searched, and a leaf with no
    /// ParticleSystem is left untouched.
    /// </summary>
    public void changeEngineColor(Transform root, Color color)
    {
        if (root.childCount == 0)
        {
            if (root.GetComponent<ParticleSystem>() != null)
            {
                root.GetComponent<ParticleSystem>().startColor = color;
            }
        }
        else
        {
            if (root.GetComponent<ParticleSystem>() != null)
            {
                root.GetComponent<ParticleSystem>().startColor = color;
            }
            else
            {
                foreach (Transform t in root)
                {
                    changeEngineColor(t, color);
                }
            }


        }
    }

    /// <summary>
    /// Switches the unit's look to one side. It swaps the last material slot of the main renderer,
    /// the first slot of every engine trail, the HP bar tint and the engine particle colours.
    /// engines must already be filled by loadShipObject or Start, because the loops do not check it
    /// for null.
    /// </summary>
    public void changeCampColor(bool isBlue)
    {
        if (isBlue)
        {
            if (hpBar != null)
            {
                hpBar.color = blueColor;
            }
            Material[] newShipColors = gameObject.GetComponent<Renderer>().sharedMaterials;
            // Only the last slot holds the side material, and the other slots keep their
            // materials. The getter hands back an array, so the edited array has to be assigned
            // back before the renderer uses it.
            newShipColors[newShipColors.Length - 1] = camp_blue;
            gameObject.GetComponent<Renderer>().sharedMaterials = newShipColors;
            foreach (TrailRenderer trail in engines)
            {
                Material[] newincolors = trail.GetComponent<Renderer>().sharedMaterials;
                newincolors[0] = track_blue;
                trail.GetComponent<Renderer>().sharedMaterials = newincolors;
            }

            changeEngineColor(transform, blueColor);
        }
        else
        {
            if (hpBar != null)
            {
                hpBar.color = redColor;
            }
            Material[] newShipColors = gameObject.GetComponent<Renderer>().sharedMaterials;

            newShipColors[newShipColors.Length - 1] = camp_red;
            gameObject.GetComponent<Renderer>().sharedMaterials = newShipColors;
            foreach (TrailRenderer trail in engines)
            {
                Material[] newincolors = trail.GetComponent<Renderer>().sharedMaterials;
                newincolors[0] = track_red;
                trail.GetComponent<Renderer>().sharedMaterials = newincolors;
            }
            changeEngineColor(transform, redColor);
        }
    }

    /// <summary>
    /// engines can still be null before loadShipObject or Start has collected the trails, hence the
    /// check.
    /// </summary>
    public void setEngineEffect(bool b)
    {
        if (engines != null)
        {
            foreach (TrailRenderer trail in engines)
            {
                trail.enabled = b;
            }
        }
    }

    /// <summary>
    /// TrailRenderers found in children, taken either at load time or in Start if still unset.
    /// </summary>
    private TrailRenderer[] engines;
    /// <summary>
    /// Must follow loadShipObject, because it reads ship.type and sets the tag that isAttacker, the
    /// warnings and the target searches depend on.
    /// </summary>
    public void init(CombatUnit unit, Vector3 postion, bool isAttacker, byte stargetType)
    {
        bldType = stargetType;
        formationUnit = unit;
        H = unit.H;
        L = unit.L;
        W = unit.W;
        transform.localPosition = postion;
        gameObject.tag = isAttacker ? "0" : "1";

        if (ship.type == 7)
        {
            openHideEffect();
        }
    }

    /// <summary>
    /// ORs bit 8 into buffState, so calling it twice leaves the same state, and fades the materials
    /// to 0.1 alpha.
    /// </summary>
    public void openHideEffect()
    {
        ship.buffState |= 8;

        MaterialKit.alphaEeffect(gameObject, 0.1f);

    }

    public void closeHideEffect()
    {
        // Removes bit 8 by subtraction rather than masking, so it expects the bit set by an
        // earlier openHideEffect.
        ship.buffState -= 8;
        MaterialKit.alphaEeffect(gameObject, 1);
    }

    /// <summary>
    /// Polled by FixedUpdate, which moves the unit toward gotoPos while this is set.
    /// </summary>
    public bool startJumpInEffect = false;
    private Vector3 gotoPos;
    /// <summary>
    /// Teleports to startPos and then lets FixedUpdate close in on gotoPos. With jumpSpeed 10 and a
    /// fixed step of 0.02 s, each step covers 20% of the remaining distance, and the effect stops
    /// once within 0.1 units.
    /// </summary>
    public void playJumpInEffect(Vector3 startPos, Vector3 gotoPos)
    {
        setEngineEffect(true);

        transform.position = startPos;
        this.gotoPos = gotoPos;
        startJumpInEffect = true;
    }

    /// <summary>
    /// Kept after the three-argument overload sets it, so later two-argument calls reuse the last
    /// speed.
    /// </summary>
    public float jumpSpeed = 10f;
    public void playJumpInEffect(Vector3 startPos, Vector3 gotoPos, float jumpSpeed)
    {
        this.jumpSpeed = jumpSpeed;
        playJumpInEffect(startPos, gotoPos);
    }

    /// <summary>
    /// Snaps back to the parent's origin with no rotation, wherever the lerp had got to, and turns
    /// the trails off.
    /// </summary>
    public void stopJumpEffect()
    {
        startJumpInEffect = false;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        setEngineEffect(false);
    }

    /// <summary>
    /// Freezes the rigidbody, when there is one, and drops the target both here and in Aircraft, so
    /// the unit stops moving and chasing.
    /// </summary>
    public void clear()
    {
        if (gameObject.GetComponent<Rigidbody>() != null)
        {
            gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        }
        if (aircraft != null)
        {
            aircraft.Target = null;
        }
        target = null;
    }

    [HideInInspector]
    public DUIAdapter property;
    /// <summary>
    /// The range and alert labels are found by child name under uiObj. updateShipProperty skips a
    /// label that was not found.
    /// </summary>
    public void shipPropertyBind(DUIAdapter adapter)
    {
        property = adapter.GetComponent<DUIAdapter>();
        shipRange = adapter.uiObj.FindChild("range").GetComponent<UILabel>();
        shipAlert = adapter.uiObj.FindChild("alert").GetComponent<UILabel>();
    }
    float lastUpdatetime = 0;
    Vector3 lastPos = Vector3.zero;
    UILabel shipRange;
    UILabel shipAlert;
    /// <summary>
    /// Shows ship.ViewRange and ship.alert as text. Labels that were never bound are skipped.
    /// </summary>
    public void updateShipProperty()
    {
        if (shipRange != null)
        {
            shipRange.text = ship.ViewRange.ToString();
        }
        if (shipAlert != null)
        {
            shipAlert.text = ship.alert.ToString();
        }
    }

    public DUIAdapter battleTag;
    /// <summary>
    /// Starts hidden; nothing else in this class shows the tag.
    /// </summary>
    public void bindBattleTag(DUIAdapter adapter)
    {
        battleTag = adapter;
        battleTag.IsVisiable = false;
    }

    public DUIAdapter unitInfo;
    /// <summary>
    /// Needs ship to be set already, because it writes the localized ship name and "LV-" followed
    /// by the level at once.
    /// </summary>
    public void BindUnitInfo(DUIAdapter adapter)
    {
        unitInfo = adapter;
        nameLabel = adapter.uiObj.FindChild("name").GetComponent<UILabel>();
        level = adapter.uiObj.FindChild("level").GetComponent<UILabel>();
        nameLabel.text = Localization.Get(ship.name);
        level.text = "LV-" + ship.level;
    }

    UILabel nameLabel;
    UILabel level;

    public DUIAdapter hpTag;

    /// <summary>
    /// Plays the sound and rents the effect at the current pose. It does not hide or destroy the
    /// unit; callers do that.
    /// </summary>
    public void playDestoryEffect()
    {

        SoundKit.playSound(transform.position, ship.destroySound);
        ResourcesLoader.rentObject(ship.destroyEffect, transform.position, transform.rotation);
    }

    /// <summary>
    /// Skipped in replay and wargame. The four death messages share the same leading short and
    /// differ in the byte after it and in their payload.
    /// </summary>
    public void sendFlagshipDie()
    {
        if (BattleSceneBehaviour.inReplayMode || BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            return;
        }
        ByteBuffer sendBB = new ByteBuffer();
        sendBB.writeShort(3006);
        sendBB.writeByte_((byte)12);
        GameTcpClient.Send(sendBB);
    }

    /// <summary>
    /// Adds the turret index taken from the parent TurretBaseBehaviour.
    /// </summary>
    private void sendTurretDie(byte turretIndex)
    {
        if (BattleSceneBehaviour.inReplayMode || BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            return;
        }
        ByteBuffer sendBB = new ByteBuffer();
        sendBB.writeShort(3006);
        sendBB.writeByte_((byte)9);
        sendBB.writeByte_(turretIndex);
        GameTcpClient.Send(sendBB);
    }


    /// <summary>
    /// Sends the formation cell as bytes, the ship type and the position. The position is converted
    /// into BattleSceneBehaviour.current's local space, so the receiver gets coordinates relative
    /// to the battle scene rather than world coordinates.
    /// </summary>
    private void sendAttackShipDie()
    {
        if (BattleSceneBehaviour.inReplayMode || BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            return;
        }
        ByteBuffer sendBB = new ByteBuffer();
        sendBB.writeShort(3006);
        sendBB.writeByte_((byte)3);
        sendBB.writeByte_(bldType);
        sendBB.writeByte_((byte)H);
        sendBB.writeByte_((byte)L);
        sendBB.writeByte_((byte)W);
        sendBB.writeShort(ship.type);
        Vector3 pos = BattleSceneBehaviour.current.transform.InverseTransformPoint(transform.position);
        sendBB.writeFloat(pos.x);
        sendBB.writeFloat(pos.y);
        sendBB.writeFloat(pos.z);
        GameTcpClient.Send(sendBB);
    }

    /// <summary>
    /// 防守方的船死亡
    /// </summary>
    private void sendDefendShipDie()
    {
        if (BattleSceneBehaviour.inReplayMode || BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            return;
        }
        // The defending side is identified by formationUid as an int instead of by grid cell.
        ByteBuffer sendBB = new ByteBuffer();
        sendBB.writeShort(3006);
        sendBB.writeByte_((byte)4);
        sendBB.writeInt(formationUid);
        GameTcpClient.Send(sendBB);
    }

    /// <summary>
    /// Scales damage by an armor factor, with armor 1 as neutral. At armor 1.5, breakFactor 0.2 and
    /// damage 100, the result is 100 × (0.5 × 1.2 + 1) = 160. At armor 0.5 it is 100 × (−0.5 / 1.2
    /// + 1) ≈ 58.3. The break factor widens gains and narrows reductions.
    /// </summary>
    private void getHit(HitEvent hit)
    {
        // dmgType is 1-based here; a dmgType of 0 would index −1.
        float armor = ship.armorArgs[hit.dmgType - 1];//防御力
        float damage = hit.damageData;
        if (armor >= 1)
        {
            damage *= (armor - 1) * (1f + hit.armorBreakFactor) + 1f;
        }
        else
        {
            damage *= (armor - 1) / (1f + hit.armorBreakFactor) + 1f;
        }
        // setHp truncates to int, so 58.3 damage from 200 life leaves 141.
        setHp(ship.CurrentLife - damage);
        if (hit.effectSid != 0)
        {
            // The effect gets the already armor-scaled damage, so its getDamage works from what
            // the armor let through.
            addEffect(hit.effectSid, damage);
        }
    }

    /// <summary>
    /// Looks up the effect by sid and applies its immediate damage once. If the effect lasts, a
    /// known sid only has its end time extended. A new sid spawns an effect object under the ship,
    /// sets its type bits in buffState and is stored for checkEffect. If the effect object fails to
    /// load, nothing is stored and no damage over time follows.
    /// </summary>
    void addEffect(short effectSid, float damage)
    {
        //效果或者减益
        WeaponEffect we = SampleFactory.weaponEffectSample.getInstance(effectSid) as WeaponEffect;
        if (we == null)
        {
            return;
        }


        setHp(ship.CurrentLife - we.getDamage(ship, damage));

        // The immediate damage above has already been applied; only the lasting part is skipped
        // for turrets.
        if (ship.kind == Ship.KIND_TURRET && we.type == (byte)TorleVan.Combat.Buff.Buff.BUFF_TYPE1_BEAT)
        {
            //炮台是不受打击buff影响
            return;
        }
        //持续效果
        if (we.activeTime > 0)
        {

            if (buffMap.ContainsKey(effectSid))
            {
                // Refreshes the stored effect's own activeTime, so buffState and the effect object
                // stay as they are.
                buffMap[effectSid].endTime = Time.fixedTime + buffMap[effectSid].activeTime;
            }
            else
            {
                we.endTime = Time.fixedTime + we.activeTime;
                // The visual is chosen from the collider's bounding-box diagonal, so a Collider is
                // required here.
                string path = we.getEffectPath(gameObject.GetComponent<Collider>().bounds.size.magnitude);
                GameObject effectObj = ResourcesLoader.loadInstance(path);
                if (effectObj != null)
                {
                    effectObj.transform.parent = this.transform;
                    effectObj.transform.localPosition = Vector3.zero;
                    we.effectObj = effectObj;
                    ship.buffState |= we.type;
                    buffMap.Add(effectSid, we);
                }
            }

        }

    }

    /// <summary>
    /// Runs every fixed step. Expired effects are destroyed and removed, and every other effect
    /// deals getDamage(ship, 0) on each step, so damage over time scales with the physics rate
    /// rather than with seconds.
    /// </summary>
    void checkEffect()
    {
        List<short> empties = new List<short>();

        if (buffMap.Count > 0)
        {
            empties.Clear();
            foreach (WeaponEffect we in buffMap.Values)
            {
                if (we.checkOver())
                {
                    Debug.Log("--checkEffect-- over=we.sid=" + we.sid + ",we.type=" + we.type);
                    // Bits are cleared by subtraction, and only when no other live effect of the
                    // same type remains, matching the single OR made when the type was added.
                    bool sharedType = false;
                    foreach (WeaponEffect other in buffMap.Values)
                    {
                        // Effects already collected this pass are excluded, so the last of a group
                        // expiring together clears the bit. If A and B share a type and both
                        // expire, A sees B as live and keeps the bit; B then sees A in empties and
                        // subtracts it once.
                        if (other != we && other.type == we.type && !empties.Contains(other.sid)) sharedType = true;
                    }
                    if (!sharedType) ship.buffState -= we.type;
                    empties.Add(we.sid);
                    Destroy(we.effectObj);
                }
                else
                {
                    //持续伤害
                    setHp(ship.CurrentLife - we.getDamage(ship, 0));
                }
            }
            // Removal waits until after the loop, because changing a Dictionary while enumerating
            // it throws.
            foreach (short sid in empties)
            {
                buffMap.Remove(sid);
            }
        }
    }

    /// <summary>
    /// hpBar is tinted by changeCampColor, hpProgress shows the fill, and hideHpBarTime is when
    /// FixedUpdate hides the bar again.
    /// </summary>
    private UISprite hpBar;
    private UIProgressBar hpProgress;
    private float hideHpBarTime;
    /// <summary>
    /// Starts hidden; setHp shows it on the first change for units that are not flagships.
    /// </summary>
    public void bindHpbar(DUIAdapter adapter)
    {
        hpTag = adapter;
        hpTag.IsVisiable = false;
        hpBar = adapter.uiObj.GetComponent<UISprite>();
        hpProgress = adapter.uiObj.GetComponent<UIProgressBar>();
    }
    /// <summary>
    /// Ignored while the object is inactive, and the life is stored truncated to int. For units
    /// that are not flagships, the bar shows while life is above zero with fill life/max: 150 of
    /// 200 gives 0.75. Each update keeps it up for another 2.5 s.
    /// </summary>
    public void setHp(float nowHp)
    {
        if (!gameObject.activeSelf)
            return;
        ship.CurrentLife = (int)nowHp;
        // this != null is Unity's check on whether the component itself has been destroyed.
        if (ship.kind != Ship.KIND_FLAG && this != null && hpTag != null)
        {
            hpTag.IsVisiable = nowHp > 0;
            if (hpTag.IsVisiable)
            {
                hpProgress.value = nowHp / ship.life;
                hideHpBarTime = Time.fixedTime + 2.5f;
            }
        }
        // In replay a local hit that would kill is lifted back to 10 life, so replayed units do
        // not die from these hits.
        if (BattleSceneBehaviour.inReplayMode && ship.CurrentLife <= 0)
        {
            ship.CurrentLife = 10;
        }
    }


    /// <summary>
    /// Entry point for a projectile hit. A living unit takes damage. A kill updates the player's
    /// stock and, outside replay and wargame, records and reports the death by kind. A type-10 unit
    /// that survives may gain an attack boost. Destruction happens at the end only when destoryType
    /// was set.
    /// </summary>
    public void OnAmmoHit(HitEvent hit)
    {
        if (hit == null)
        {
            return;
        }
        // Hits on a unit already at or below zero life skip damage. They can only mark it for
        // destruction when BattleRecord.compatible is set.
        if (ship.CurrentLife > 0)
        {
            getHit(hit);
            //已经达到死的条件
            if (ship.CurrentLife <= 0)
            {
                if (BattleScene.sceneState != BattleScene.BattleState.BATTLE_WARGAME && !BattleSceneBehaviour.inReplayMode)
                {
                    if (ship.kind == Ship.KIND_NORMAL)
                    {
                        //不同兵团 被打死 减数量（而不是只减编制）
                        if (DynGalaxy_View.battleMode != DynGalaxy_View.BattleMode.corpsFight && DynGalaxy_View.battleMode != DynGalaxy_View.BattleMode.exercise && isAttacker && Player.player.Ships.ContainsKey(ship.type))
                        {
                            // Applies only to the player's own attacking normal ships outside
                            // corpsFight and exercise modes. Spare stock is reduced first, and
                            // when none remains the formation cell's ShipSid is zeroed in both the
                            // stored Formation and this unit.
                            if (Player.player.Ships[ship.type].Count > 0)
                            {
                                Player.player.decrShip(ship.type);
                            }
                            else
                            {
                                // The Formation grid is indexed by this unit's H, L and W.
                                Formation fm = Player.player.getFormation(bldType);
                                if (fm != null && fm.units[H, L, W] != null)
                                {
                                 
                                        fm.units[H, L, W].ShipSid = 0;
                                }
                                if (formationUnit != null)
                                {
                                  
                                        formationUnit.ShipSid = 0;
                                }
                            }
                        }

                        // Only during BATTLE_IN_BATTLE is the death added to the record and sent.
                        // The stock changes above happen in any state that reaches this point.
                        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_IN_BATTLE)
                        {
                            if (isAttacker)
                            {

                                // The recorded action carries the same cell and type that
                                // sendAttackShipDie writes.
                                BattleSceneBehaviour.record.addReAction(
                                    new AttackDestoryAction(bldType, H, L, W, ship.type), 100);
                                sendAttackShipDie();
                            }
                            else
                            {
                               
                                BattleSceneBehaviour.record.addReAction(
                                    new DefShipDestoryAction(formationUid), 100);
                                sendDefendShipDie();
                            }
                        }

                    }
                    else if (ship.kind == Ship.KIND_FLAG)
                    {
                        // A flagship death is reported without the BATTLE_IN_BATTLE check that the
                        // other kinds use.
                        sendFlagshipDie();
                    }
                    else if (ship.kind == Ship.KIND_TURRET)
                    {
                        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_IN_BATTLE)
                        {
                            // The turret's index comes from its parent's TurretBaseBehaviour, so a
                            // turret must sit under one.
                            int turretID = transform.parent.GetComponent<TurretBaseBehaviour>().Index;

                            
                                BattleSceneBehaviour.record.addReAction(
                                    new DefFortDestoryAction(turretID), 100);
                            sendTurretDie((byte)transform.parent.GetComponent<TurretBaseBehaviour>().Index);
                        }
                    }
                    // Without BattleRecord.compatible the object is not destroyed here, even
                    // though its life is zero.
                    if (BattleRecord.compatible)
                    {
                        destoryType = true;
                    }
                }
            }
            else
            {
                // Type-10 units gain up to four boosts as life falls below 80%, 60%, 40% and then
                // to 20% or less. The counter allows one boost per hit and in that order: a first
                // hit down to 30% uses only the 80% step, and the next hit takes the 60% step.
                // Each boost multiplies the current atk by 1.5, so all four give about 5.06 times
                // the starting value.
                if (ship.type == 10)
                {
                    // The float cast keeps the percentage from being cut down by integer division.
                    float bili = ship.CurrentLife / (float)ship.life * 100;
                    if (taitanBuffaddMax > 0)
                    {
                        if (bili <= 20 && taitanBuffaddMax==1)
                        {
                            foreach (WeaponBehaviour w in weapons)
                            {
                                w.weapon.atk = w.weapon.atk + (w.weapon.atk * 0.5f);
                            } taitanBuffaddMax--;
                        }
                        else if (bili < 40 && (taitanBuffaddMax == 2))
                        {
                            foreach (WeaponBehaviour w in weapons)
                            {
                                w.weapon.atk = w.weapon.atk + (w.weapon.atk * 0.5f);
                            } taitanBuffaddMax--;
                        }
                        else if (bili < 60 && (taitanBuffaddMax == 3))
                        {
                            foreach (WeaponBehaviour w in weapons)
                            {
                                w.weapon.atk = w.weapon.atk + (w.weapon.atk * 0.5f);
                            } taitanBuffaddMax--;
                        }
                        else if (bili < 80 && (taitanBuffaddMax == 4))
                        {
                            foreach (WeaponBehaviour w in weapons)
                            {
                                w.weapon.atk = w.weapon.atk + (w.weapon.atk * 0.5f);
                            }
                            taitanBuffaddMax--;
                        }
                    }
                }
            }
        }
        else
        {
            if (BattleRecord.compatible)
            {
                destoryType = true;
            }
        }

        // Covers both a kill on this hit and a later hit on a unit that was already dead.
        if (destoryType)
        {
            playDestoryEffect();

            UnityEngine.Object.Destroy(gameObject);

        }
    }

    /// <summary>
    /// Counts the boosts still available to a type-10 unit, from 4 down to 0.
    /// </summary>
    private byte taitanBuffaddMax = 4;

    /// <summary>
    /// Resets the Ship, instantiates its prefab at the origin, activates it and wires up its
    /// components. It returns null for a null ship or a failed load. The prefab must carry a
    /// ShipBehaviour, and init still has to be called to place and tag it.
    /// </summary>
    public static ShipBehaviour loadShipObject(Ship ship)
    {
        if (ship == null)
        {
            return null;
        }
        ship.reset();
        GameObject shipObj = ResourcesLoader.loadInstance(ship.getPath(), Vector3.zero, Quaternion.identity);
        if (shipObj == null)
        {
            return null;
        }
        // Clears any hide flags, so the instance behaves like a normal hierarchy object.
        shipObj.hideFlags = HideFlags.None;

        shipObj.SetActive(true);
        ShipBehaviour sb = shipObj.GetComponent<ShipBehaviour>();
        // ship is assigned right after SetActive. Start only runs later, before the first update,
        // so it already sees the Ship here.
        sb.ship = ship;
        sb.aircraft = shipObj.GetComponent<Aircraft>();
        sb.engines = shipObj.GetComponentsInChildren<TrailRenderer>();
        if (sb.aircraft != null)
        {
            sb.aircraft.init(ship);
        }

        // Runs after ship is assigned, because it reads ship.weapons.
        sb.initWeapons();

        return sb;
    }

    /// <summary>
    /// Distinct objects tagged "UNIT" that currently overlap this one in defend edit mode.
    /// </summary>
    [HideInInspector]
    public System.Collections.ArrayList collideList = new System.Collections.ArrayList();

    /// <summary>
    /// Counts each overlapping "UNIT" object once and turns the flashing warning on while any
    /// remain.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (DefendEdit_View.inDefendEditMode && other.gameObject.CompareTag("UNIT"))
        {
            if (!collideList.Contains(other.gameObject))
            {
                collideList.Add(other.gameObject);
            }
            if (collideList.Count > 0)
            {
                PlayWarningEffect = true;
            }
        }
    }

    /// <summary>
    /// A flagship that touches any object tagged "1" dies immediately, whatever its life.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (ship.kind == Ship.KIND_FLAG && collision.gameObject.CompareTag("1"))
        {
            FlagShipDie();
        }
    }

    /// <summary>
    /// This death path deactivates the object rather than destroying it and sets life to 0
    /// directly. sendFlagshipDie also applies its own replay and wargame check.
    /// </summary>
    public void FlagShipDie()
    {
        if(!BattleSceneBehaviour.inReplayMode){
            Debug.Log("---sendFlagshipDie---");
            sendFlagshipDie();
        }
        playDestoryEffect();
        ship.CurrentLife = 0;
        gameObject.SetActive(false);
    }




    /// <summary>
    /// Turns the warning off, which resets the colours, when the last overlapping "UNIT" object
    /// leaves.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (DefendEdit_View.inDefendEditMode && other.gameObject.CompareTag("UNIT"))
        {
            collideList.Remove(other.gameObject);
            if (collideList.Count == 0)
            {
                PlayWarningEffect = false;
            }
        }
    }

    /// <summary>
    /// Reports overlaps only in defend edit mode and is false otherwise.
    /// </summary>
    public bool IsCollideSomething
    {
        get
        {
            if (DefendEdit_View.inDefendEditMode)
            {
                return collideList.Count > 0;
            }
            return false;
        }
    }

    private bool playWarningEffect = false;

    /// <summary>
    /// Turning it on leaves the flashing to FixedUpdate; turning it off resets every material to
    /// white at once. Renderer.materials hands out per-renderer material instances, so only this
    /// unit changes colour.
    /// </summary>
    public bool PlayWarningEffect
    {
        set
        {
            playWarningEffect = value;
            if (!playWarningEffect)
            {
                foreach (Material mater in GetComponent<Renderer>().materials)
                {
                    mater.color = Color.white;
                }
            }
        }
        get
        {
            return playWarningEffect;
        }
    }

    [HideInInspector]
    public GameObject shipRangeMark;
    [HideInInspector]
    public GameObject shipAlertMark;

    public Vector3 lastPosition;

    /// <summary>
    /// The marks are created in Start, so this must not run before Start. They are moved to the
    /// ship only when shown, and the property panel is refreshed before it appears.
    /// </summary>
    public void setShipInfoVisible(bool isVisible)
    {
        shipRangeMark.SetActive(isVisible);
        shipAlertMark.SetActive(isVisible);

        if (isVisible)
        {
            shipRangeMark.transform.position = transform.position;
            shipAlertMark.transform.position = transform.position;
        }
        if (property != null)
        {
            updateShipProperty();
            property.IsVisiable = isVisible;
        }

    }

    /// <summary>
    /// In defend edit mode, unless EditModeIndex is 1, tapping a non-turret unit selects it when
    /// nothing is selected yet. In battle outside replay, tapping a unit tagged "1" makes it the
    /// point-fire target, flashes it and passes it with formationUid to PointFire. Turrets never
    /// react.
    /// </summary>
    private void OnTap(TapGesture gesture)
    {
        if (gesture.Selection == gameObject)
        {
            if (DefendEdit_View.inDefendEditMode && DefendEdit_Model.EditModeIndex != 1)
            {
                if (ship.kind == Ship.KIND_TURRET)
                {
                    return;
                }
                if (DefendEditBehaviour.selectUnit == null)
                {
                    enterEditMode();
                }
            }
            else if (BattleScene.InBattle)
            {
                Debug.Log("--shipBehaviour-OnTap---" + gameObject.name);
                if (ship.kind == Ship.KIND_TURRET || BattleSceneBehaviour.inReplayMode)
                {
                    return;
                }
                if (gameObject.tag.Equals("1"))
                {
                    PlayWarningEffect = true;
                    BattleScreen_View.PointFireTarget = gameObject;
                    BattleScreen_View.PointFireTag.Play(true);
                    BattleSceneBehaviour.PointFire(gameObject,formationUid);
                }

            }
        }
    }

    /// <summary>
    /// Existing marks are cleared before this unit is selected, so only its range and alert marks
    /// end up visible.
    /// </summary>
    public void enterEditMode()
    {
        DefendEdit_Model.EditModeIndex = 2;
        DefendEditBehaviour.clearUnitMark();
        DefendEditBehaviour.selectUnit = gameObject;
        DefendEdit_Model.CanDel = true;
        setShipInfoVisible(true);
    }

    /// <summary>
    /// Builds the weapon list once; later calls only reset lastFireTime. Each Weapon maps its
    /// attackType to a slot name and takes the first slot with that name that has no
    /// WeaponBehaviour yet. AddComponent then marks that slot as taken, so two cannons land in two
    /// different "cannon" slots. A weapon with no free slot, or with an unknown type, is left out.
    /// </summary>
    public void initWeapons()
    {
        lastFireTime = 0;
        if (weapons.Count > 0)
        {
            return;
        }
        if (ship.kind == Ship.KIND_TURRET)
        {
            if (turretBehaviour != null)
            {
                turretBehaviour.initLookSpeed(ship.lockSpeed);
            }
        }

        weapons.Clear();
        if (ship.weapons != null && ship.weapons.Count > 0)
        {
            foreach (Weapon weapon in ship.weapons) {
                string weaponName = null;
                if (weapon.attackType == Weapon.CANNON)
                {
                    weaponName = "cannon";
                }
                else if (weapon.attackType == Weapon.LASER)
                {
                    weaponName = "laser";
                }
                else if (weapon.attackType == Weapon.MISSILE)
                {
                    weaponName = "missile";
                }
                GameObject slot = findWeaponSlot(transform, weaponName);
                if (slot != null)
                {
                    WeaponBehaviour wb = slot.GetComponent<WeaponBehaviour>();
                    if (wb == null)
                    {
                        wb = slot.AddComponent<WeaponBehaviour>();

                    }
                    wb.initWeapon(weapon, this);

                    weapons.Add(wb);
                }
            }
        }
    }

    /// <summary>
    /// Searches depth-first, checking the node itself and then each child in order. A child whose
    /// name matches and has no WeaponBehaviour is returned; any other child with children is
    /// searched below, so a taken slot's descendants can still be found.
    /// </summary>
    public static GameObject findWeaponSlot(Transform trans, string weaponName)
    {
        if (trans.name.Equals(weaponName) && trans.GetComponent<WeaponBehaviour>() == null)
        {
            return trans.gameObject;
        }
        foreach (Transform beh in trans)
        {
            if (beh.name.Equals(weaponName) && beh.GetComponent<WeaponBehaviour>() == null)
            {
                return beh.gameObject;
            }
            else if (beh.childCount > 0)
            {
                GameObject wb = findWeaponSlot(beh, weaponName);
                if (wb != null && wb.GetComponent<WeaponBehaviour>() == null)
                {
                    return wb;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Skips dead units and flagships. It looks for a new target when the current one is missing or
    /// inactive, or when it is the ColonizeShip and the Aircraft reports it out of range.
    /// </summary>
    void BattleAI()
    {
        if (BattleScene.InBattle)
        {
            if (ship != null && !ship.isDie() && ship.kind != Ship.KIND_FLAG)
            {
                //目标丢失重新找目标
                if (target == null || !target.activeSelf || ((BattleSceneBehaviour.ColonizeShip != null) &&
                    (target == BattleSceneBehaviour.ColonizeShip.gameObject) && !aircraft.inRange()))
                {
                    findNewTarget(null);
                }
            }
        }
    }

    /// <summary>
    /// setTarget ignores null, so a search that finds nothing keeps the previous target.
    /// </summary>
    public void findNewTarget(GameObject skip)
    {
        setTarget(findNewTargetInRange(skip));
    }

    /// <summary>
    /// Attackers choose by ship type: assault and destroyer prefer any fightShip, fighters prefer
    /// turrets, collectors prefer buildings, and all other types take the nearest defender. The
    /// other side searches attackers.
    /// </summary>
    public GameObject findNewTargetInRange(GameObject skip)
    {
        if (isAttacker)
        {
            if (ship.type == Ship.TYPE_3_ASAULT || ship.type == Ship.TYPE_6_DESTROYER)
            {
                return AttackShipAndTurretFirst(skip);
            }
            else if (ship.type == Ship.TYPE_4_FIGHTER)
            {
                return AttackTurretFirst(skip);
            }
            else if (ship.type == Ship.TYPE_5_COLLECTOR)
            {
                return AttackRefineFirst(skip);
            }

            return findNearestDefenderInScene(skip);
        }
        else
        {
            return findNearestAttackerInAlert(skip);
        }
    }

    /// <summary>
    /// Ignores null and inactive targets. If the target has a TurretBehaviour, the stored target
    /// becomes its first child, while Aircraft and the turret still get the original transform.
    /// Normal ships and flagships have their rigidbody unfrozen so they can move.
    /// </summary>
    public void setTarget(GameObject target)
    {
        if (target == null) return;
        if (!target.activeSelf) return;
        this.target = target;
        if (target != null && target.GetComponent<TurretBehaviour>() != null && target.transform.GetChild(0) != null)
        {
            this.target = target.transform.GetChild(0).gameObject;
        }
        if (target != null)
        {
            if (aircraft != null)
            {
                aircraft.Target = target.transform;
            }
            if (ship.kind == Ship.KIND_TURRET)
            {
                if (turretBehaviour != null)
                {
                    turretBehaviour.target = target.transform;

                }
            }
            if (ship.kind == Ship.KIND_NORMAL || ship.kind == Ship.KIND_FLAG)
            {
                gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            }

        }
        else
        {
            if (ship.kind == Ship.KIND_NORMAL)
            {
                gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            }
        }
    }

    /// <summary>
    /// Picks the nearest active building of the ColonizeShip and falls back to the defender search
    /// when none qualifies. It returns null when there is no ColonizeShip.
    /// </summary>
    public GameObject AttackRefineFirst(GameObject skip)
    {
        if (BattleSceneBehaviour.ColonizeShip != null)
        {
            GameObject nearestBuild = null;
            float minDistance = float.MaxValue;
            float tempD;
            foreach (BuildingBehaviour b in BattleSceneBehaviour.ColonizeShip.fightBuildings)
            {
                if (b == null || !b.gameObject.activeSelf || (skip != null && b.gameObject == skip))
                {
                    continue;
                }
                tempD = distance(b.gameObject);
                if (tempD < minDistance)
                {
                    minDistance = tempD;

                    nearestBuild = b.gameObject;
                }
            }
            if (nearestBuild != null)
            {
                return nearestBuild;
            }
            else
            {
                return findNearestDefenderInScene(skip);
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Nearest active fightShip of any kind, with the defender search as fallback when the list is
    /// empty or every entry is skipped.
    /// </summary>
    public GameObject AttackShipAndTurretFirst(GameObject skip)
    {
        if (BattleSceneBehaviour.ColonizeShip != null && BattleSceneBehaviour.ColonizeShip.fightShips.Count > 0)
        {
            GameObject nearestBuild = null;
            float minDistance = float.MaxValue;
            float tempD;
            foreach (ShipBehaviour b in BattleSceneBehaviour.ColonizeShip.fightShips)
            {
                if (b == null || !b.gameObject.activeSelf || (skip != null && b.gameObject == skip))
                {
                    continue;
                }
                tempD = distance(b.gameObject);
                if (tempD < minDistance)
                {
                    minDistance = tempD;

                    nearestBuild = b.gameObject;
                }
            }
            if (nearestBuild != null)
            {
                return nearestBuild;
            }
            else
            {
                return findNearestDefenderInScene(skip);
            }

        }
        else
        {
            return findNearestDefenderInScene(skip);
        }
    }

    /// <summary>
    /// Same as AttackShipAndTurretFirst but counts only turret-kind fightShips, so the fallback
    /// also runs when no turret is active.
    /// </summary>
    public GameObject AttackTurretFirst(GameObject skip)
    {
        if (BattleSceneBehaviour.ColonizeShip != null && BattleSceneBehaviour.ColonizeShip.fightShips.Count > 0)
        {
            GameObject nearestBuild = null;
            float minDistance = float.MaxValue;
            float tempD;
            foreach (ShipBehaviour b in BattleSceneBehaviour.ColonizeShip.fightShips)
            {
                if (b == null || !b.gameObject.activeSelf || (skip != null && b.gameObject == skip))
                {
                    continue;
                }
                if (b.ship.kind != Ship.KIND_TURRET)
                {
                    continue;
                }
                tempD = distance(b.gameObject);
                if (tempD < minDistance)
                {
                    minDistance = tempD;

                    nearestBuild = b.gameObject;
                }
            }
            if (nearestBuild != null)
            {
                return nearestBuild;
            }
            else
            {
                return findNearestDefenderInScene(skip);
            }

        }
        else
        {
            return findNearestDefenderInScene(skip);
        }
    }

    /// <summary>
    /// Measures to the ColonizeShip's surface when the linecast hits something the Aircraft accepts
    /// as that target, and to its origin otherwise. Wargame returns 0.
    /// </summary>
    float distanceToColonize()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            return 0;
        }
        RaycastHit hitInfo;
        if (Physics.Linecast(transform.position, BattleSceneBehaviour.ColonizeShip.transform.position, out hitInfo) && aircraft.isHitTarget(hitInfo, BattleSceneBehaviour.ColonizeShip.transform))
        {
            return Vector3.Distance(transform.position, hitInfo.point);
        }
        return distance(BattleSceneBehaviour.ColonizeShip.gameObject);
    }

    /// <summary>
    /// In wargame every object tagged "1" is a candidate with no distance limit; otherwise the
    /// Defenders list is used, limited to ship.alert. The ColonizeShip then takes over when nothing
    /// was found or it is closer: with a defender at 40 and alert 50, a colonize surface at 30
    /// wins.
    /// </summary>
    public GameObject findNearestDefenderInScene(GameObject skip)
    {
        GameObject[] findObjects;
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            findObjects = GameObject.FindGameObjectsWithTag("1");
        }
        else
        {
            findObjects = BattleSceneBehaviour.Defenders.ToArray();
        }
        if (findObjects == null)
        {
            return null;
        }
        GameObject nearestTarget = null;
        float near = float.MaxValue;
        float tempNear;
        foreach (GameObject enemy in findObjects)
        {
            if (enemy == null || !enemy.gameObject.activeSelf || (skip != null && enemy == skip))
            {
                continue;
            }
            tempNear = distance(enemy);
            if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
            {
                if (tempNear < near)
                {
                    near = tempNear;
                    nearestTarget = enemy;
                }
            }
            else if (tempNear <= ship.alert && tempNear < near)
            {
                near = tempNear;
                nearestTarget = enemy;
            }
        }

        // Short-circuiting means distanceToColonize is only called when a defender was found and a
        // ColonizeShip exists.
        if (nearestTarget == null || (BattleSceneBehaviour.ColonizeShip != null && distanceToColonize() < near))
        {
            if (BattleSceneBehaviour.ColonizeShip != null && BattleSceneBehaviour.ColonizeShip.gameObject != null)
            {
                nearestTarget = BattleSceneBehaviour.ColonizeShip.gameObject;
            }
        }
        return nearestTarget;
    }

    /// <summary>
    /// Nearest active object from the given array with no range limit; null when there is none.
    /// </summary>
    public GameObject findNearestTarget(GameObject[] targets)
    {
        if (targets == null)
        {
            return null;
        }
        GameObject nearestTarget = null;
        float near = float.MaxValue;
        float tempNear;
        foreach (GameObject target in targets)
        {
            if (target == null || !target.activeSelf)
                continue;
            tempNear = distance(target);
            if (tempNear < near)
            {
                near = tempNear;
                nearestTarget = target;
            }
        }

        return nearestTarget;
    }

    /// <summary>
    /// Casts from the turret's ray origin to the target. It is true when the first hit is part of
    /// this unit's own hierarchy, meaning its own body blocks the line.
    /// </summary>
    public bool turretCanHitSelf(Transform target)
    {
        if (turretBehaviour == null)
        {
            return false;
        }
        RaycastHit hitInfo;
        if (Physics.Linecast(turretBehaviour.rayPos.position, target.position, out hitInfo))
        {
            if (hitInfo.transform.IsChildOf(transform.root) || hitInfo.transform == transform.root)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// In wargame it returns the first object tagged "0" that has a ShipBehaviour, not the nearest.
    /// Otherwise the search radius nunber is ship.alert for a fresh search and ship.range when skip
    /// is given. Hidden attackers are always left out.
    /// </summary>
    public GameObject findNearestAttackerInAlert(GameObject skip)
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)
        {
            GameObject[] attackers = GameObject.FindGameObjectsWithTag("0");
            if (attackers == null)
            {
                return null;
            }
            foreach (GameObject a in attackers)
            {
                ShipBehaviour tempShip = a.GetComponent<ShipBehaviour>();
                if (tempShip != null)
                {
                    return a;
                }
            }
            return null;
        }
        else
        {
            if (BattleSceneBehaviour.Attackers == null || BattleSceneBehaviour.Attackers.Count == 0)
            {
                return null;
            }
            GameObject nearestAttack = null;
            float nearest = float.MaxValue;
            float tempd;
            float nunber = skip == null ? ship.alert : ship.range;
            if (ship.kind == Ship.KIND_TURRET)
            {
                foreach (GameObject attacker in BattleSceneBehaviour.Attackers)
                {
                    if (attacker == null || !attacker.activeSelf || (skip != null && attacker == skip))
                    {
                        continue;
                    }
                    // Only turrets with rangeMin 0 drop targets blocked by their own body.
                    if (ship.rangeMin == 0 && turretCanHitSelf(attacker.transform))
                    {
                        continue;
                    }
                    // Measured in the turret's local space, so targets more than 5 units below its
                    // own plane are ignored.
                    if (transform.InverseTransformPoint(attacker.transform.position).y < -5)
                    {
                        continue;
                    }
                    if (attacker.GetComponent<ShipBehaviour>().ship.isHide())
                        continue;
                    tempd = distance(attacker);
                    if (tempd <= nunber && tempd < nearest)
                    {
                        nearest = tempd;
                        nearestAttack = attacker;
                    }
                }
            }
            else
            {
                foreach (GameObject attacker in BattleSceneBehaviour.Attackers)
                {
                    if (attacker == null || !attacker.activeSelf || (skip != null && attacker == skip))
                    {
                        continue;
                    }
                    if (attacker.GetComponent<ShipBehaviour>().ship.isHide())
                        continue;
                    // Non-turret defenders pick nothing when there is no ColonizeShip.
                    if (BattleSceneBehaviour.ColonizeShip != null)
                    {
                        tempd = distance(attacker);
                        // While the station is above 80% life the radius limit applies; below that
                        // any distance counts. With life 1000, 850 keeps the limit and 700 lifts
                        // it.
                        if (BattleSceneBehaviour.ColonizeShip.colonizeStation.currentLife > (BattleSceneBehaviour.ColonizeShip.colonizeStation.life * 0.8f))
                        {
                            if (tempd <= nunber && tempd < nearest)
                            {
                                nearest = tempd;
                                nearestAttack = attacker;
                            }
                        }
                        else
                        {
                            if (tempd < nearest)
                            {
                                nearest = tempd;
                                nearestAttack = attacker;
                            }
                        }
                    }
                }
            }
            return nearestAttack;
        }
    }


    /// <summary>
    /// Nearest visible attacker in a ring with an exclusive inner edge and an inclusive outer edge:
    /// with min 10 and max 50, 10 is rejected and 50 accepted.
    /// </summary>
    public GameObject missileTurretFindAttackerInRange(float min, float max)
    {
        if (BattleSceneBehaviour.Attackers == null || BattleSceneBehaviour.Attackers.Count == 0)
        {
            return null;
        }
        GameObject nearestAttack = null;
        float nearest = float.MaxValue;
        float tempd;
        foreach (GameObject attacker in BattleSceneBehaviour.Attackers)
        {
            if (attacker == null || !attacker.activeSelf)
            {
                continue;
            }
            if (attacker.GetComponent<ShipBehaviour>().ship.isHide())
                continue;
            tempd = distance(attacker);
            if (tempd <= max && tempd > min && tempd < nearest)
            {
                nearest = tempd;
                nearestAttack = attacker;
            }
        }

        return nearestAttack;
    }

    /// <summary>
    /// Returns float.MaxValue for null, so a null object never wins a nearest-distance comparison.
    /// </summary>
    public float distance(GameObject target)
    {
        if (target == null)
        {
            return float.MaxValue;
        }
        return transform.DistanceTo(target.transform.position);
    }

    private int aniLevel;

    /// <summary>
    /// The setter pushes the value to the Animator's "level" integer when one exists; OnEnable
    /// reads it back.
    /// </summary>
    public int AniLevel
    {
        get
        {
            return this.aniLevel;
        }
        set
        {
            this.aniLevel = value;
            if (animator != null)
            {
                this.animator.SetInteger("level", this.aniLevel);
            }
        }
    }

    void Awake()
    {

    }

    /// <summary>
    /// Fills in whatever loadShipObject did not set, creates the target link and the two range
    /// marks sized from the Ship, and subscribes to Player ship changes. ship must be set by now,
    /// since the marks read ViewRange and alert.
    /// </summary>
    void Start()
    {
        if (aircraft == null)
        {
            aircraft = gameObject.GetComponent<Aircraft>();
        }
        if (engines == null)
        {
            engines = gameObject.GetComponentsInChildren<TrailRenderer>();
        }
        if (aircraft != null && ship != null)
        {
            aircraft.init(ship);
        }
        lastFireTime = 0;
        spaceShip = GetComponent<SU_Spaceship>();
        turretBehaviour = GetComponent<TurretBehaviour>();

        //target linker init
        GameObject targetLink = GameObject.Instantiate(ResourcesLoader.load("targetLink")) as GameObject;
        targetLink.transform.parent = transform;
        targetLink.transform.position = Vector3.zero;
        targetLinker = targetLink.GetComponent<LineRenderer>();
        //initialize mark object
        shipRangeMark = Instantiate(ResourcesLoader.load("ShipRangeMark")) as GameObject;
        // The marks are not parented to the ship, so OnDestroy removes them explicitly.
        shipRangeMark.hideFlags = HideFlags.HideInHierarchy;
        shipRangeMark.transform.position = transform.position;
        shipRangeMark.GetComponent<LocationMark>().Radius = ship.ViewRange;
        shipRangeMark.SetActive(false);

        shipAlertMark = Instantiate(ResourcesLoader.load("ShipAlertMark")) as GameObject;
        shipAlertMark.hideFlags = HideFlags.HideInHierarchy;
        shipAlertMark.transform.position = transform.position;
        shipAlertMark.GetComponent<LocationMark>().Radius = ship.alert;
        shipAlertMark.SetActive(false);
        if (Player.player != null)
        {
            // Removed again in OnDestroy so a destroyed unit is not called back.
            Player.player.shipsChange += HandleShipsChange;
        }
        
    }
    /// <summary>
    /// When the player's Ship object for this type is replaced, the unit switches to the new
    /// instance so later reads use the updated data.
    /// </summary>
    void HandleShipsChange(Dictionary<byte, Ship> ships)
    {
        if (ship != null)
        {
            if (ships.ContainsKey(ship.type) && ship != ships[ship.type])
            {//有该船模型，引用不一致
                ship = ships[ship.type];
            }
        }
    }
    /// <summary>
    /// If the battle camera was orbiting this unit, it is handed to an attacker. The HP UI and both
    /// marks are destroyed because they are not children of the unit, and the Player subscription
    /// is dropped.
    /// </summary>
    void OnDestroy()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_IN_BATTLE && TBOrbit.mainOrbit != null && TBOrbit.mainOrbit.Target == transform && BattleScene.InBattle)
        {
            BattleSceneBehaviour.lookatAttacker();
        }
        if (hpTag != null)
        {
            UnityEngine.Object.Destroy(hpTag.uiObj);
        }
        if (shipRangeMark != null) UnityEngine.Object.Destroy(shipRangeMark);
        if (shipAlertMark != null) UnityEngine.Object.Destroy(shipAlertMark);
        if (Player.player != null) Player.player.shipsChange -= HandleShipsChange;
    }
    /// <summary>
    /// Sid 0 means no weapon. An unknown sid is only logged.
    /// </summary>
    public void useAmmo(short weaponSid)
    {
        if (weaponSid != 0)
        {
            Weapon weapon = SampleFactory.weaponSample.get(weaponSid) as Weapon;
            if (weapon != null)
            {
                StartCoroutine(useWeapon(weapon));
            }
            else
            {
                Debug.LogWarning("weapon sid err!" + weaponSid);
            }
        }
    }

    /// <summary>
    /// Fires shutCount rounds spaced weapon.shutCD seconds apart; a count of 0 is written back as
    /// 1. Each round is named after this unit's tag, carries its fire sound as a child so the sound
    /// follows it, and is initialised with this unit.
    /// </summary>
    public IEnumerator useWeapon(Weapon weapon)
    {
        if (weapon.shutCount == 0)
        {
            weapon.shutCount = 1;
        }

        byte i = 0;
        while (i < weapon.shutCount)
        {
            GameObject ammoObj =
                ResourcesLoader.loadInstance(weapon.ammoType, transform.position, transform.rotation);
            if (ammoObj == null)
            {
                Debug.LogError("ammoObj is null weapon.ammoType=" + weapon.ammoType);
            }
            GameObject fireSound = SoundKit.playSound(transform.position, weapon.fireSound);
            fireSound.transform.parent = ammoObj.transform;
            ammoObj.name = gameObject.tag;
            AmmoAble bullet = ammoObj.GetComponent<AmmoAble>();

            if (bullet == null)
            {
                Debug.LogError("AmmoAble is null,weapon type:" + weapon.ammoType);
            }
            bullet.init(weapon, this);
            yield return new WaitForSeconds(weapon.shutCD);
            i++;
        }

        yield return null;
    }
    private float nextFireTime = 0f;
    /// <summary>
    /// A cooldown gate: with fixedTime 12.0 and maxWeaponCD 1.5, the next volley is allowed at
    /// 13.5. It needs the battle to be running and InFlyMode to be on.
    /// </summary>
    public void StarShipFire()
    {
        if (!BattleScene.InBattle || !InFlyMode)
            return;
        if (Time.fixedTime < nextFireTime)
            return;
        fire();
        nextFireTime = Time.fixedTime + ship.maxWeaponCD;
    }

    /// <summary>
    /// Weapons are paid for in list order from CurrentEnergy. With energy 10 and three weapons
    /// costing 4 each, the first two fire and 2 is left. Cost is taken before the type check, so a
    /// missile with no live target still spends its energy.
    /// </summary>
    private void fire()
    {
        foreach (WeaponBehaviour wb in weapons)
        {
            if (wb != null && ship.CurrentEnergy >= wb.weapon.mpCost)
            {
                ship.CurrentEnergy -= wb.weapon.mpCost;
                switch (wb.weapon.attackType)
                {
                    case Weapon.CANNON:
                        wb.fire();
                        break;
                    case Weapon.LASER:
                        wb.fire();
                        break;

                    case Weapon.MISSILE:
                        if (target != null && target.activeSelf)
                        {
                            wb.fire();
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Caches the Animator each time the object is enabled and syncs aniLevel from its "level"
    /// parameter.
    /// </summary>
    void OnEnable()
    {
        animator = gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            this.aniLevel = animator.GetInteger("level");
        }
    }


    [HideInInspector]
    private bool inFlyMode = false;
    /// <summary>
    /// Gates StarShipFire; nothing in this class sets it.
    /// </summary>
    public bool InFlyMode
    {
        get { return inFlyMode; }
        set
        {

            inFlyMode = value;
        }
    }

    /// <summary>
    /// Next fixedTime at which BattleAI may run, which limits target searches to about one per
    /// second.
    /// </summary>
    float delay = 0f;  
    /// <summary>
    /// Order matters: the AI runs first, then effect ticks, then the HP bar timeout. The visual
    /// work after the active check covers the warning flash and the jump-in movement.
    /// </summary>
    void FixedUpdate()
    {
        if (Time.fixedTime > delay)
        {
            delay = Time.fixedTime + 1f;
            BattleAI();
        }

        checkEffect();

        if (hpTag != null)
        {
            if (Time.fixedTime > hideHpBarTime)
            {
                hpTag.IsVisiable = false;
            }
        }

        if (!gameObject.activeSelf)
        {
            return;
        }

        
        // 船冲突效果
        if (playWarningEffect)
        {
            // PingPong rises from 0 to 1 and back every 2 seconds, so the colour swings between
            // white and red.
            float lerp = Mathf.PingPong(Time.time, 1.0f) / 1.0f;
            foreach (Material mater in GetComponent<Renderer>().materials)
            {
                mater.color = Color.Lerp(Color.white, Color.red, lerp);
            }
        }
        //船出来的动画
        if (startJumpInEffect)
        {
            transform.position = Vector3.Lerp(transform.position, gotoPos, Time.fixedDeltaTime * jumpSpeed);
            if (Vector3.Distance(transform.position, gotoPos) < 0.1f)
            {
                startJumpInEffect = false;
            }
        }
    }

    /// <summary>
    /// The force is multiplied by mass, so the resulting acceleration depends only on power and not
    /// on how heavy the rigidbody is.
    /// </summary>
    public void jump(float power)
    {
        gameObject.GetComponent<Rigidbody>().AddForce(transform.forward * GetComponent<Rigidbody>().mass * power);
    }

    /// <summary>
    /// Lets other code read or force the flag that makes OnAmmoHit destroy the object.
    /// </summary>
    public bool DestoryType
    {
        get
        {
            return destoryType;
        }
        set
        {
            destoryType = value;
        }
    }
}
