/*
 * Runs one battle scene. Start hooks BattleScene's ready, start, end and support events.
 * initDefender builds the defending station with its ships and buildings, and taps, flagship jumps
 * and support events drop attackers into play. The static Attackers and Defenders lists hold the
 * spawned combatants and are shared by focus fire, buff effects and replay lookups. battleReady
 * clears the scene and, outside replay mode, starts a fresh record; initReplayBattle loads a
 * stored record and switches to replay mode.
 */
using TorleVan.Camera;
using TorleVan.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSceneBehaviour : MonoBehaviour
{
    /// <summary>
    /// Set true only by initReplayBattle. While true, PointFire does not record, FlagShipJump skips
    /// the camera effect, server message and follow camera, startBattle leaves the start time
    /// alone, battleReady keeps the loaded record, and clearBattleScene stops coroutines.
    /// </summary>
    public static bool inReplayMode = false;
    /// <summary>
    /// Replaced by a new BattleRecord in battleReady outside replay mode, or set by
    /// initReplayBattle; PointFire and OnTap append reactions to it.
    /// </summary>
    public static BattleRecord record;
    /// <summary>
    /// Assigned in Awake; initReplayBattle and lookatAttacker reach the scene instance only through
    /// this.
    /// </summary>
    public static BattleSceneBehaviour current;
    public Transform colonizeshipPoint;
    public Fleet attacker;
    public Fleet defender;
    /// <summary>
    /// Indexed by BattleScreen_Model.SelectFleetIndex when a tap drops a fleet; each group spawns
    /// ships through JumpOneShip or JumpFleet.
    /// </summary>
    public GroupBehaviour[] attackFleets;
    /// <summary>
    /// Groups built by HandleBattleSupportEvent, kept here so clearBattleScene can clear them.
    /// </summary>
    public List<GroupBehaviour> supporters = new List<GroupBehaviour>();
    /// <summary>
    /// Every attacking GameObject spawned: the flagship, fleet ships and support ships. Entries can
    /// be destroyed objects, so each reader checks for null.
    /// </summary>
    public static List<GameObject> Attackers = new List<GameObject>();
    /// <summary>
    /// Rebuilt by initDefender: the station object first, then its fight ships and fight buildings.
    /// </summary>
    public static List<GameObject> Defenders = new List<GameObject>();
    /// <summary>
    /// Orbit distance threshold. OnPinch switches to the close view below 39.9, and OnTap drops a
    /// fleet only at 39.99 or more.
    /// </summary>
    public static float JUMP_DISTANCE = 40;
    /// <summary>
    /// Pitch that OnPinch locks the orbit camera to when a fleet is selected, and that OnTap
    /// requires within 0.1 before dropping it.
    /// </summary>
    public static float JUMP_PITCH = 2.5f;
    public static int TacticType;
    public static ColonizeShipBehaviour ColonizeShip;
    public static ShipBehaviour FlagShip;
    private static int refineBuffCount;
    public delegate void BattleBuffChange(int type);
    /// <summary>
    /// Invoked by HandleDistroyEvent with the building's type when a RefineBuilding is destroyed.
    /// </summary>
    public static BattleBuffChange battleBuffChange;
    /// <summary>
    /// Set by OnPinch; true while the camera is closer than 39.9, and in that state OnTap does
    /// nothing.
    /// </summary>
    public static bool ViewModel;
    /// <summary>
    /// Invoked with the group's fleetIndex after a ship or a whole fleet jumps in.
    /// </summary>
    public SendFleetEvent sendFleetEvent;
    public delegate void SendFleetEvent(int fleetIndex);
    #region UNITY方法
    /// <summary>
    /// Returns true only when attackFleets is set and every group has no ships left. A null array
    /// gives false and an empty array gives true. OnTap uses the result to decide whether to warn
    /// the player to choose a fleet.
    /// </summary>
    public bool checkFleetSendOver()
    {
        if (attackFleets != null)
        {
            for (int round = 0; round < attackFleets.Length; round++)
            {
                if (attackFleets[round].RemainShipCount() > 0)
                    return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 根据攻击方随机挑选一个主角
    /// </summary>
    public static void lookatAttacker()
    {
        // Tag "0" marks attackers, as FlagShipJump sets it. The int overload of Random.Range
        // excludes its upper bound, so any index from 0 to Length-1 can be picked. With no tagged
        // object the camera falls back to this scene object.
        GameObject[] attackers = GameObject.FindGameObjectsWithTag("0");
        if ((attackers != null) && (attackers.Length > 0))
            TBOrbit.mainOrbit.Target = attackers[Random.Range(0, attackers.Length)].transform;
        else if (current != null)
            TBOrbit.mainOrbit.Target = current.transform;
    }

    /// <summary>
    /// 集火，防守方的目标UID
    /// </summary>
    /// <param name="enemyShipUid"></param>
    public static void pointFireTarget(int enemyShipUid)
    {
        // Linear search for the first defender ship whose formationUid matches. Destroyed entries
        // are skipped, and with no match nothing happens.
        foreach (GameObject defener in Defenders)
        {
            if (!defener)
                continue;
            var target = defener.GetComponent<ShipBehaviour>();
            if (target != null && target.formationUid == enemyShipUid)
            {
                PointFire(target.gameObject, enemyShipUid);
                break;
            }
        }
    }

    /// <summary>
    /// 集火
    /// </summary>
    /// <param name="target">目标</param>
    public static void PointFire(GameObject target, int uid)
    {
        // Needs a target and at least one attacker. Outside replay the command is recorded first.
        // Then every attacker whose distance to the target is within its ship's alert value is
        // retargeted and linked; the rest keep their targets. For example, with alert 30 a ship 25
        // away switches and one 35 away does not.
        if (target != null && Attackers.Count > 0)
        {
            if (!inReplayMode)
            {
                var action = new PointFireReAction()
                {
                    targetUid = uid
                };
                record.addReAction(action);
            }
            foreach (GameObject attacker in Attackers)
            {
                if (attacker != null && target != null)
                {
                    var attackerBehaviour = attacker.GetComponent<ShipBehaviour>();
                    if (Vector3.Distance(attacker.transform.position, target.transform.position) <= attackerBehaviour.ship.alert)
                    {
                        attackerBehaviour.setTarget(target);
                        attackerBehaviour.startLinkTarget();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 检测是否可以跳跃
    /// </summary>
    /// <returns></returns>
    public bool checkCanJumpFlagShip()
    {
        // Checks run in order and the first failure shows its warning and returns false: no
        // flagship in the fleet, flagship dead (either the spawned one or the fleet data), player
        // flagship type 0, or a repair still running.
        if (attacker.flagship == null)
        {
            TorleVan.UI.UIManager.popWarning("no_flagship_yet");
            return false;
        }
        if ((FlagShip != null && FlagShip.ship.isDie())
            || (attacker.flagship != null && attacker.flagship.isDie()))
        {
            TorleVan.UI.UIManager.popWarning("flagship_destroyed");
            return false;
        }
        if (Player.player.UseFlagShipType == 0)
        {
            TorleVan.UI.UIManager.popWarning("no_flagship_yet");
            return false;
        }
        if ((attacker.flagship.repairEvent != null) && (!attacker.flagship.repairEvent.isOver()))
        {
            TorleVan.UI.UIManager.popWarning("flagship_under_repairing");
            return false;
        }
        return true;
    }

    /// <summary>
    /// 旗舰跳跃进入战斗
    /// </summary>
    /// <param name="jumpPoint">跳入的点，位置的起点</param>
    public void FlagShipJump(Vector3 jumpPoint)
    {
        if (!inReplayMode)
        {
            CameraEffect.mainCameraEffect.makeJumpInEffect();
        }
        if (!inReplayMode)
        {
            sendJumpFlagship();
        }
        // The ship is placed at jumpPoint and faced toward the station. It is then moved 10000
        // units back along its own forward axis, since Translate uses local space by default, so
        // the jump-in effect starts far behind and ends at jumpPoint. Adding it to Attackers and
        // tagging it "0" lets PointFire and lookatAttacker find it.
        FlagShip = ShipBehaviour.loadShipObject(attacker.flagship);
        FlagShip.transform.position = jumpPoint;
        FlagShip.transform.LookAt(colonizeshipPoint);
        FlagShip.transform.Translate(-Vector3.forward * 10000);
        FlagShip.playJumpInEffect(FlagShip.transform.position, jumpPoint, 2);
        FlagShip.InFlyMode = true;
        Attackers.Add(FlagShip.gameObject);
        FlagShip.gameObject.tag = "0";
        if (!inReplayMode)
        {
            SU_CameraFollow.mainCameraFollow.Target = FlagShip.transform;
            // The follow camera is only set up outside replay, but the jump sound below plays in
            // both modes.
            StartCoroutine(startFollowStarShip());
        }
        // 播放跳跃音效
        SoundKit.playSound(FlagShip.gameObject.transform.position, "flagShip_jump");
    }

    /// <summary>
    /// Hands the camera from the orbit script to the follow script and enables the ship's flight
    /// control. Both dampings then rise from 0.1 by 0.05 every 0.1 s until they reach 4, which
    /// takes about 78 steps, roughly 7.8 seconds.
    /// </summary>
    IEnumerator startFollowStarShip()
    {
        TBOrbit.mainOrbit.enabled = false;
        SU_CameraFollow.mainCameraFollow.enabled = true;
        FlagShip.GetComponent<SU_Spaceship>().enabled = true;
        var Damping = 0.1f;
        while (Damping < 4)
        {
            Damping += 0.05f;
            SU_CameraFollow.mainCameraFollow.followDamping = Damping;
            SU_CameraFollow.mainCameraFollow.lookAtDamping = Damping;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// 发送旗舰跳入的消息
    /// </summary>
    void sendJumpFlagship()
    {
        // Message layout: short 3006, byte 11, int 0. It shares the 3006 header with
        // sendFleetJumpToServer, which uses byte 14.
        var data = new ByteBuffer();
        data.writeShort(3006);
        data.writeByte_(11);
        data.writeInt(0);
        GameTcpClient.Send(data);
    }
    #endregion

    #region UNITY Event
    void Awake()
    {
        // Awake runs before any Start, so current is set before the static methods can need it.
        current = this;
    }

    void Start()
    {
        // The connection is set up before the four handlers are subscribed.
        BattleScene.initBattleConnect();
        BattleScene.battleReadyEvent += new BattleScene.BattleReadyEvent(battleReady);
        BattleScene.battleStartEvent += new BattleScene.StartBattleEvent(startBattle);
        BattleScene.endBattleEvent += new BattleScene.EndBattleEvent(endBattle);
        BattleScene.battleSupportEvent += new BattleScene.BattleSupportEvent(HandleBattleSupportEvent);
    }
    #endregion

    #region 我方逻辑
    /// <summary>
    /// 等待我方开战
    /// </summary>
    public bool isbattleReady()
    {
        // True once battleReady or initReplayBattle has stored a defender fleet.
        return defender != null;
    }

    /// <summary>
    /// 搜索匹配机
    /// </summary>
    public void findEnemy()
    {
        BattleScene.pvpRequest();
    }

    #endregion

    #region 敌方逻辑
    public void initDefender()
    {
        Defenders.Clear();
        // Defenders is emptied first; if a station is already loaded, the method returns and the
        // list stays empty.
        if (ColonizeShip != null)
            return;
        ColonizeStation colonizeStation = defender.guard;
        // The view mode is set before getPath, which picks the prefab. The instance is loaded at
        // the origin and only later moved to colonizeshipPoint and parented under this object.
        colonizeStation.viewMode = ColonizeStation.ViewMode.FACTORY;
        GameObject defenderShip = ResourcesLoader.loadInstance(colonizeStation.getPath(), Vector3.zero, Quaternion.identity);
        defenderShip.GetComponent<TBOrbitAdapter>().enabled = false;
        defenderShip.hideFlags = HideFlags.None;
        Defenders.Add(defenderShip);
        var colonizeShipBehaviour = defenderShip.GetComponent<ColonizeShipBehaviour>();

        //删除建造范围发光
        Destroy(colonizeShipBehaviour.defendRange.gameObject);


        ColonizeShip = colonizeShipBehaviour;


        ColonizeShip.hideFlags = HideFlags.None;
        ColonizeShip.transform.position = colonizeshipPoint.position;
        ColonizeShip.transform.parent = transform;
        #region 爆炸
        try
        {
            // Clears old fragments and puts the exploder on the station. Its radius is the squared
            // magnitude of the collider bounds size, for example size (10,4,20) gives 516. Crack
            // prepares the fragments that colonizeShipDie later sets off with ExplodeCracked. Any
            // exception is only logged, so setup continues.
            if (Exploder.FragmentPool.Instance != null)
                Exploder.FragmentPool.Instance.DestroyFragments();
            Exploder.Utils.ExploderSingleton.ExploderInstance.gameObject.transform.position = defenderShip.transform.position;
            Exploder.Utils.ExploderSingleton.ExploderInstance.Radius = defenderShip.GetComponent<Collider>().bounds.size.sqrMagnitude;
            Exploder.Utils.ExploderSingleton.ExploderInstance.Crack();
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex);
        }
        #endregion

        // Defender objects get battle tag "1", while attackers use "0".
        ColonizeShip.fightInit(defender);
        ColonizeShip.setBattleTag("1");

        foreach (var item in ColonizeShip.fightShips)
        {
            Defenders.Add(item.gameObject);
        }
        foreach (var item in ColonizeShip.fightBuildings)
        {
            Defenders.Add(item.gameObject);
            // Each fight building reports its destruction to HandleDistroyEvent.
            item.distroyEvent += new BuildingBehaviour.DistroyEvent(HandleDistroyEvent);
        }
    }

    private void HandleDistroyEvent(Building bld)
    {
        // Exact type comparison: a subclass of RefineBuilding does not trigger the buff change.
        if (bld.GetType().Equals(typeof(RefineBuilding)))
        {
            battleBuffChange(bld.type);
        }
    }
    /// <summary>
    /// Multiplies every active attacker weapon's atk by 1.2. A second call compounds: 100 becomes
    /// 120, then 144.
    /// </summary>
    private void effect_Dps()
    {
        foreach (GameObject attacker in Attackers)
        {
            if (attacker == null || !attacker.activeSelf)
                continue;
            var attackerBehaviour = attacker.GetComponent<ShipBehaviour>();
            foreach (Weapon weapon in attackerBehaviour.ship.weapons)
            {
                weapon.atk = weapon.atk * 1.2f;
            }
        }
    }
    /// <summary>
    /// Adds 20% of max life to current life for each active attacker. For example, life 500 and
    /// current 300 gives 400.
    /// </summary>
    private void effect_Hp()
    {
        foreach (GameObject attacker in Attackers)
        {
            if (attacker == null || !attacker.gameObject.activeSelf)
                continue;
            var attackerBehaviour = attacker.GetComponent<ShipBehaviour>();
            attackerBehaviour.setHp(attackerBehaviour.ship.CurrentLife + attackerBehaviour.ship.life * 0.2f);
        }
    }
    /// <summary>
    /// Raises each of the station's armorArgs by half: 2 becomes 3.
    /// </summary>
    private void effect_ColonizeShipKiller()
    {
        for (int i = 0; i < ColonizeShip.colonizeStation.armorArgs.Length; i++)
        {
            ColonizeShip.colonizeStation.armorArgs[i] = ColonizeShip.colonizeStation.armorArgs[i] * 1.5f;
        }
    }
    /// <summary>
    /// Sets mpCost to 0 for the flagship's weapons, only while the flagship exists and is active.
    /// </summary>
    private void effect_CrazyFlagShip()
    {
        if (FlagShip != null && FlagShip.gameObject.activeSelf)
        {
            foreach (Weapon weapon in FlagShip.ship.weapons)
            {
                weapon.mpCost = 0;
            }
        }
    }
    /// <summary>
    /// Moves the exploder to the station and sets off the fragments cracked in initDefender.
    /// </summary>
    private void colonizeShipDie(ColonizeShipBehaviour colonizeShip)
    {
        Exploder.Utils.ExploderSingleton.ExploderInstance.transform.position = colonizeShip.transform.position;
        Exploder.Utils.ExploderSingleton.ExploderInstance.ExplodeCracked();
    }
    #endregion

    #region 战报播放
    /// <summary>
    /// clearBattleScene runs before inReplayMode is set, so it stops coroutines only if the scene
    /// was already in replay mode. The fleets are then stored and the state is forced to
    /// BATTLE_IN_BATTLE.
    /// </summary>
    public static void initReplayBattle(BattleRecord record, Fleet pvpDefender, Fleet pvpAttacker)
    {
        BattleSceneBehaviour.record = record;
        current.clearBattleScene();
        BattleScene.sceneState = BattleScene.BattleState.BATTLE_IN_BATTLE;
        BGMManager.switchBGM(BGMManager.BgmTag.battleBGM);
        current.defender = pvpDefender;
        current.attacker = pvpAttacker;
        inReplayMode = true;
    }
    #endregion

    #region 战斗事件处理
    /// <summary>
    /// Stores the attacking fleet, which later jumps use for initFleet and the flagship checks.
    /// </summary>
    public void startBattle(Fleet attacker)
    {
        this.attacker = attacker;
        //开战把防守面板隐藏(面板的层级过高，关闭也未关闭面板，故作与BattleSceneBehaviour的UI面板类似处理)
        BattleScreen_Model.IsShowDefendInfo = false;
        BGMManager.switchBGM(BGMManager.BgmTag.battleBGM);
        if (!inReplayMode)
            record.startTime = Time.fixedTime;
    }

    public void endBattle(BattleReport report)
    {
        BGMManager.switchBGM(BGMManager.BgmTag.None);
        // Clearing FlagShip keeps checkCanJumpFlagShip from seeing the dead or old flagship of the
        // previous battle. Objects are destroyed later by clearBattleScene.
        FlagShip = null;
        DUIManager.switchTo(DUIManager.UiTag.None);
    }

    /// <summary>
    /// Clears fleet and support groups, destroys effect objects, the flagship, all attackers and
    /// the station, and deactivates explosion fragments. Defenders is left for initDefender to
    /// reset.
    /// </summary>
    public void clearBattleScene()
    {
        if (inReplayMode)
        {
            StopAllCoroutines();
        }

        foreach (var group in attackFleets)
        {
            group.clear();
        }
        foreach (var group in supporters)
        {
            group.clear();
        }
        supporters.Clear();
        
        GameObject[] effects = GameObject.FindGameObjectsWithTag(Tag.TAG_EFFECT);
        if (effects != null)
        {
            foreach (GameObject effect in effects)
                Destroy(effect);
        }
        if (FlagShip != null)
        {
            Destroy(FlagShip.gameObject);
        }
        foreach (GameObject attacker in Attackers)
        {
            if (attacker == null)
                continue;
            Destroy(attacker);
        }
        Attackers.Clear();
        if (ColonizeShip != null)
        {
            Destroy(ColonizeShip.gameObject);
            ColonizeShip = null;
        }
        if (Exploder.FragmentPool.Instance != null)
            Exploder.FragmentPool.Instance.DeactivateFragments();
        //清空兼容旧坐标系统标记
        BattleRecord.compatible = true;

    }

    public void battleReady(Fleet defender)
    {
        // The defender is stored before the scene is cleared, and a new record is made only
        // outside replay.
        this.defender = defender;
        clearBattleScene();
        if (!inReplayMode)
            record = new BattleRecord();
    }
    #endregion

    #region 触屏操作
    void OnPinch(PinchGesture gesture)
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_END)
            return;

        // Close view when the orbit distance is under 39.9.
        ViewModel = (TBOrbit.mainOrbit.Distance < (JUMP_DISTANCE - 0.1f));
        if (ViewModel)
        {
            if (BattleScreen_Model.lastSelected != null)
            {
                // In the close view the selected fleet is deselected and the pitch range is opened
                // to ±45.
                BattleScreen_Model.lastSelected.SelectedToggle = false;
                BattleScreen_Model.lastSelected = null;
            }
            TBOrbit.mainOrbit.minPitch = -45;
            TBOrbit.mainOrbit.maxPitch = 45;

        }
        else
        {
            if ((BattleScreen_Model.lastSelected != null) && (BattleScreen_Model.lastSelected.FleetCount > 0))
            {
                BattleScreen_Model.lastSelected.SelectedToggle = true;
                // The chained assignment runs right to left, so the max, min and ideal pitch all
                // become 2.5, pinning the camera at the drop angle.
                TBOrbit.mainOrbit.IdealPitch = TBOrbit.mainOrbit.minPitch = TBOrbit.mainOrbit.maxPitch = JUMP_PITCH;
            }
        }
    }

    void OnTap(TapGesture gesture)
    {
        // Taps are ignored after the battle ends, while the orbit camera is inactive, or while the
        // formation UI is open.
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_END)
            return;
        if (!TBOrbit.mainOrbit.gameObject.activeSelf)
            return;
        if (TorleVan.UI.UIManager.current.currentTag == TorleVan.UI.UiTag.Formation)
            return;
        if (ViewModel)
        {
        }
        else
        {
            if (BattleScreen_Model.SelectFleetIndex >= 0)
            {
                // 如果当前选中的对象不是自己，那就不执行后边的逻辑
                if (((Transform)TBOrbit.mainOrbit.Target) != this.transform)
                {
                    return;
                }
                if (BattleScreen_Model.lastSelected.FleetCount == 0)
                {
                    // 选中的舰船数量为0
                    SoundKit.playSound("remove_ship");
                    return;
                }
                // The camera must be at the jump distance and the pitch within 0.1 of 2.5. For
                // example, pitch 2.55 passes and 2.7 does not. The drop point is the orbit
                // camera's own position.
                if ((TBOrbit.mainOrbit.distance >= (JUMP_DISTANCE - 0.01f)) && (Mathf.Abs(TBOrbit.mainOrbit.Pitch - JUMP_PITCH) < 0.1f))
                {
                    //投放指定舰队中指定舰船
                    //攻击方标记为锚点
                    //重播收集器
                    if (BattleScreen_Model.lastSelected.IsMasterMode)
                    {
                        //旗舰收集器
                        var collection = new FleetJumpReAction
                        {
                            fleetIndex = BattleScreen_Model.SelectFleetIndex,
                            jumpPosition = TBOrbit.mainOrbit.transform.position,
                            isMaster = true
                        };
                        record.addReAction(collection);
                        sendFleetJumpToServer((byte)BattleScreen_Model.SelectFleetIndex, (byte)1);
                        initAttackerOneByOne(BattleScreen_Model.SelectFleetIndex, TBOrbit.mainOrbit.transform.position);
                    }
                    else
                    {
                        //整支舰队收集器
                        var collection = new FleetJumpReAction
                        {
                            fleetIndex = BattleScreen_Model.SelectFleetIndex,
                            jumpPosition = TBOrbit.mainOrbit.transform.position,
                            isMaster = false
                        };
                        record.addReAction(collection);

                        sendFleetJumpToServer((byte)BattleScreen_Model.SelectFleetIndex, (byte)BattleScreen_Model.lastSelected.FleetCount);
                        initAttacker(BattleScreen_Model.SelectFleetIndex, TBOrbit.mainOrbit.transform.position);
                    }
                }
            }
            else
            {
                // With no fleet selected, the player is warned only while some fleet still has
                // ships.
                if (!checkFleetSendOver())
                {
                    TorleVan.UI.UIManager.popWarning("Choose_Fleet");
                }
            }
        }
    }

    /// <summary>
    /// 向服务器发送派遣战舰的请求
    /// </summary>
    static bool sendFleetJumpToServer(byte index, byte count)
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3006);
        data.writeByte_(14);
        data.writeByte_(index);
        data.writeByte_(count);
        GameTcpClient.Send(data);
        return true;
    }

    /// <summary>
    /// 一艘一艘的跳入战斗
    /// </summary>
    /// <param name="fleetIndex">舰队序号</param>
    /// <param name="jumpPoint">舰队起始点</param>
    public void initAttackerOneByOne(int fleetIndex, Vector3 jumpPoint)
    {
        // Both branches place the group at jumpPoint, face the station, step back 4 units and jump
        // one ship. The only difference is that initFleet(attacker, true, false) runs first when
        // the group has no fleet yet. A null ship is logged, and then nothing is added and no
        // event fires.
        if (attackFleets[fleetIndex].fleet == null)
        {
            attackFleets[fleetIndex].transform.position = jumpPoint;
            attackFleets[fleetIndex].initFleet(attacker, true, false);
            attackFleets[fleetIndex].transform.LookAt(colonizeshipPoint);
            attackFleets[fleetIndex].transform.Translate(-Vector3.forward * 4);
            GameObject shipJump = attackFleets[fleetIndex].JumpOneShip(colonizeshipPoint);
            if (shipJump != null)
            {
                Attackers.Add(shipJump);
                if (sendFleetEvent != null)
                    sendFleetEvent(attackFleets[fleetIndex].fleetIndex);
            }
            else
            {
                Debug.Log("没有战舰可以投放了");
            }
        }
        else
        {
            //前端没有真正释放舰队，故此无需初始化
            attackFleets[fleetIndex].transform.position = jumpPoint;
            attackFleets[fleetIndex].transform.LookAt(colonizeshipPoint);
            attackFleets[fleetIndex].transform.Translate(-Vector3.forward * 4);
            GameObject shipJump = attackFleets[fleetIndex].JumpOneShip(colonizeshipPoint);
            if (shipJump != null)
            {
                Attackers.Add(shipJump);
                if (sendFleetEvent != null)
                    sendFleetEvent(attackFleets[fleetIndex].fleetIndex);
            }
            else
            {
                Debug.Log("没有战舰可以投放了");
            }
        }
    }

    /// <summary>
    /// 整体跳入战斗
    /// </summary>
    /// <param name="fleetIndex">舰队序号</param>
    /// <param name="jumpPoint">舰队起始点</param>
    public void initAttacker(int fleetIndex, Vector3 jumpPoint)
    {
        // initFleet runs only for a group without a fleet. All of the group's ships are added to
        // Attackers before JumpFleet, and the event fires whatever JumpFleet does.
        attackFleets[fleetIndex].transform.position = jumpPoint;
        if (attackFleets[fleetIndex].fleet == null)
        {
            attackFleets[fleetIndex].initFleet(attacker, true, true);
        }
        attackFleets[fleetIndex].transform.LookAt(colonizeshipPoint);
        attackFleets[fleetIndex].transform.Translate(-Vector3.forward * 4);
        foreach (ShipBehaviour shipb in attackFleets[fleetIndex].ships)
        {
            Attackers.Add(shipb.gameObject);
        }
        attackFleets[fleetIndex].JumpFleet(colonizeshipPoint);
        if (sendFleetEvent != null)
            sendFleetEvent(attackFleets[fleetIndex].fleetIndex);
    }
    #endregion

    /// <summary>
    /// For each jump point, builds a new "supporter" group under this object, with the loop index
    /// as its fleetIndex, from the same supporter.fleet.
    /// </summary>
    private void HandleBattleSupportEvent(BattleSupporter supporter)
    {
        for (int round = 0; round < supporter.jumpPoints.Length; round++)
        {
            var supportFleet = new GameObject();
            supportFleet.name = "supporter";
            supportFleet.transform.parent = transform;
            GroupBehaviour groupBehaviour = supportFleet.AddComponent<GroupBehaviour>();
            groupBehaviour.fleetIndex = round;
            groupBehaviour.transform.position = supporter.jumpPoints[round];
            groupBehaviour.initFleet(supporter.fleet, true, true);
            // Turns the group 180° around the world up axis before its ships are detached and
            // aimed one by one. This form of RotateAround takes radians.
            groupBehaviour.transform.RotateAround(Vector3.up, -180 * Mathf.Deg2Rad);

            foreach (ShipBehaviour shipb in groupBehaviour.ships)
            {
                shipb.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                shipb.changeCampColor(true);
                // Each ship is freed from rigidbody constraints and detached from its group, so
                // the group's transform no longer moves it. It is then aimed at the station,
                // stepped back 4 units, made a solid collider, added to Attackers, and given a
                // jump sound that follows it before jump(3000).
                shipb.transform.parent = null;
                shipb.transform.LookAt(colonizeshipPoint);
                shipb.transform.Translate(-Vector3.forward * 4);
                shipb.gameObject.GetComponent<Collider>().isTrigger = false;
                Attackers.Add(shipb.gameObject);
                // 播放跳入音效
                GameObject effect = SoundKit.playSound(shipb.transform.position,shipb.ship.jumpSound);
                effect.transform.parent = shipb.transform;
                shipb.jump(3000);
            }
            supporters.Add(groupBehaviour);
        }
    }

    #region 时间回溯    
    public static void destoryRecord(ReAction reaction)
    {
        // Used in replay to mark destroyed units: each destroy reaction is matched to its object,
        // which gets DestoryType set. Unmatched reactions and other reaction types do nothing. The
        // station cases need a loaded ColonizeShip.
        switch (reaction.type)
        {
            case ReAction.Type.ATTACK_DESTORY:
                {
                    var action = (AttackDestoryAction)reaction;
                    var shipb = findAttacker(action.buildingType, action.z, action.x, action.y, action.shipType);
                    if (shipb != null)
                        shipb.DestoryType = true;
                    break;
                }
            case ReAction.Type.DEF_DESTORY:
                {

                    var action = (DefDestoryAction)reaction;
                    // A defender destroyed is looked up among the Defenders.
                    var shipb = findDefener(action.buildingType, action.z, action.x, action.y, action.shipType);
                    if (shipb != null)
                        shipb.DestoryType = true;
                    break;
                }
            case ReAction.Type.DEF_SHIP_DESTORY:
                if (ColonizeShip != null)
                {
                    var action = (DefShipDestoryAction)reaction;
                    var shipb = ColonizeShip.findShip(action.uid);
                    if (shipb != null)
                        shipb.DestoryType = true;
                }
                break;
            case ReAction.Type.DEF_FORT_DESTORY:
                if (ColonizeShip != null)
                {
                    var action = (DefFortDestoryAction)reaction;
                    var shipb = ColonizeShip.findFort(action.index);
                    if (shipb != null)
                        shipb.DestoryType = true;
                }
                break;
            case ReAction.Type.DEF_BLD_DESTORY:
                if (ColonizeShip != null)
                {
                    var action = (DefBuildDestoryAction)reaction;
                    var shipb = ColonizeShip.findBuild(action.buildingType);
                    if (shipb != null)
                        shipb.DestoryType = true;
                }
                break;
            case ReAction.Type.DEF_STATION_DESTORY:
                if (ColonizeShip != null)
                {
                    ColonizeShip.DestoryType = true;
                }
                break;
        }

    }
    /// <summary>
    /// Returns the first active attacker with a ShipBehaviour whose bldType and ship.type match,
    /// with H compared to z, L to x and W to y. It returns null when none matches.
    /// </summary>
    static ShipBehaviour findAttacker(int buildingType, int z, int x, int y, int shipType)
    {
        for (int i = 0; i < Attackers.Count; i++)
        {
            if ((Attackers[i] != null) && Attackers[i].activeSelf)
            {
                ShipBehaviour shipb = Attackers[i].GetComponent<ShipBehaviour>();
                if ((shipb != null)
                    && (shipb.bldType == buildingType)
                    && (shipb.H == z) && (shipb.L == x) && (shipb.W == y)
                    && shipb.ship.type == shipType)
                    return shipb;
            }
        }
        return null;
    }
    /// <summary>
    /// Same match as findAttacker, run over Defenders. Entries without a ShipBehaviour, such as the
    /// station object, are skipped.
    /// </summary>
    static ShipBehaviour findDefener(int buildingType, int z, int x, int y, int shipType)
    {
        for (int i = 0; i < Defenders.Count; i++)
        {
            if ((Defenders[i] != null) && Defenders[i].activeSelf)
            {
                ShipBehaviour shipb = Defenders[i].GetComponent<ShipBehaviour>();
                if ((shipb != null)
                    && (shipb.bldType == buildingType)
                    && (shipb.H == z) && (shipb.L == x) && (shipb.W == y)
                    && shipb.ship.type == shipType)
                    return shipb;
            }
        }
        return null;
    }
    #endregion
}
