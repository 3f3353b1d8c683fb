/*
 * Sets up the player's station scene and launches its colony ship. Awake stores this instance and
 * its GameObject in statics, and the shared asteroid field is shown and hidden along with the
 * station. Start initializes every building base under the station, collects the buildings and
 * parks one colony ship at its port. It also subscribes to the build-finished event so that a
 * finished command center unlocks bases. The launch runs in three steps: refreshColonizeShipPort
 * creates or resets the ship, sendColonizeShip frees its physics and steers it at colonizePoint,
 * and reayToJump waits until it is lined up before boosting it and sending a packet to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorleVan.Net;

public class SpaceStationBehaviour : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; the most recently woken station is the one other code reaches.
    /// </summary>
    public static SpaceStationBehaviour spaceStation;
    public static GameObject playerStation = null;

    public BuildingBaseBehaviour[] bases;
    public BuildingBehaviour[] buildings;

    public Transform colonizePoint;
    public Transform colonizeShipPort;
    [HideInInspector]
    public ColonizeShipBehaviour freeColonialShip;

    // Use this for initialization

    void Awake()
    {
        spaceStation = this;
        // playerStation is what Start and refreshAllUnlockBuildings search for bases, so it must
        // be set before Start runs.
        playerStation = this.gameObject;
    }



    void OnEnable()
    {
        // The asteroid field is a shared static instance; it is skipped while it does not exist.
        if (AsteroidFieldInstance.spaceStationField != null)
            AsteroidFieldInstance.spaceStationField.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        if (AsteroidFieldInstance.spaceStationField != null)
            AsteroidFieldInstance.spaceStationField.gameObject.SetActive(false);
    }

    void Start()
    {
        // Every base is initialized before the buildings are collected and before the ship port is
        // refreshed.
        bases = playerStation.GetComponentsInChildren<BuildingBaseBehaviour>();
        foreach (BuildingBaseBehaviour b in bases)
        {
            b.initPlayerBuilding();
        }
        buildings = playerStation.GetComponentsInChildren<BuildingBehaviour>();
        refreshColonizeShipPort();
        // A finished build calls buidOverEvent, which only reacts to the command center.
        Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(buidOverEvent);
    }

    void OnDestroy()
    {
        Building_Model.buidOverEvent -= new Building_Model.BuildOverEvent(buidOverEvent);
    }

    void buidOverEvent(Building bld)
    {
        if (bld.type == Building.BLD_COMMAND_CENTER)
            refreshAllUnlockBuildings();
    }

    /// <summary>
    /// Returns null and logs an error for a null station. Otherwise it loads the prefab, freezes
    /// its rigidbody and disables its colliders so the ship stays still at the port. It then makes
    /// the ship both ColonizeShipBehaviour.current and freeColonialShip.
    /// </summary>
    public ColonizeShipBehaviour initColonizeShipPort(ColonizeStation colonizeStation)
    {
        if (colonizeStation == null)
        {
            UnityEngine.Debug.LogError("colonizeStation is null!!");
            return null;
        }
        GameObject colonizeShipObj = TorleVan.ResourcesLoader.loadInstance(colonizeStation.path, Vector3.zero, Quaternion.identity);
        colonizeShipObj.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        ColonizeShipBehaviour colonizeShipBehaviour = colonizeShipObj.GetComponent<ColonizeShipBehaviour>();
        colonizeShipBehaviour.setColliderEnable(false);
        ColonizeShipBehaviour.current = colonizeShipBehaviour;
        colonizeShipBehaviour.init(colonizeStation);
        freeColonialShip = colonizeShipBehaviour;
        return colonizeShipBehaviour;
    }

    public void sendColonizeShip()
    {
        if (freeColonialShip != null)
        {
            UnityEngine.Debug.Log("--SendColonizeShipHome-2-sendColonizeShip");
            // Unity only simulates a non-kinematic rigidbody with a MeshCollider when the collider
            // is convex, so this is set before physics is released.
            freeColonialShip.GetComponent<MeshCollider>().convex = true;
            freeColonialShip.GetComponent<Rigidbody>().isKinematic = false;
            freeColonialShip.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            // Low speed and turn rate let the ship turn toward colonizePoint while reayToJump
            // keeps polling.
            freeColonialShip.airWay.Target = colonizePoint;
            freeColonialShip.airWay.speed = 1.5f;
            freeColonialShip.airWay.angleSpeed = 1.5f;
            StartCoroutine(reayToJump());
        }
    }

    public IEnumerator reayToJump()
    {
        while (true)
        {
            // Worked case: a value of 178 from getAngleToTarget gives |178 - 180| = 2, which is
            // under 5, so the ship jumps. A value of exactly 180 gives 0, which is not accepted,
            // so polling goes on.
            float angle = Mathf.Abs(freeColonialShip.airWay.getAngleToTarget() - 180.0f);
            if (angle != 0 && angle < 5.0f)
            {
                SoundKit.playSound(freeColonialShip.transform.position, "effect_colonizeShip_jump");
                freeColonialShip.startThruster(true);
                freeColonialShip.airWay.speed = 100;
                // The packet holds the short 3002, the byte 4 and the uid of
                // ColonizeShipBehaviour.current's station. initColonizeShipPort made that the same
                // ship as freeColonialShip.
                ByteBuffer bb = new ByteBuffer();
                bb.writeShort(3002);
                bb.writeByte_(4);
                bb.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
                GameTcpClient.Send(bb);
                // One send, then the coroutine ends; until then it checks once per second.
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// 刷新母舰   视图层仅初始化一艘流民船  如果需要购买多艘请加入此函数
    /// </summary>
    public void refreshColonizeShipPort()
    {
        //初始
        if (Player.player != null
            && Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) == null
            && freeColonialShip == null
            )
        {
            // A ship is created only when the player exists, no station is in DEFEND_HOME state
            // and no ship is held yet. It uses the station in FREE state and is parented to the
            // port.
            freeColonialShip = initColonizeShipPort(Player.player.getColonizeStationByState(ColonizeStation.State.FREE));
            if (freeColonialShip == null)
                return;
            freeColonialShip.transform.parent = colonizeShipPort.transform;
            //任何未完成的母舰任务 都不会显示母舰
            if (Player.player.Missions.ContainsKey(51) && (int)Player.player.Missions[51].State == 0)
                freeColonialShip.gameObject.SetActive(false);
        }

        // New or existing, the ship is put back at the port with its thruster off and its
        // rigidbody frozen. Its airWay target is cleared and its speed set to 0, which undoes what
        // sendColonizeShip set.
        if (freeColonialShip != null)
        {
            //重置桅舰位置
            freeColonialShip.startThruster(false);
            freeColonialShip.transform.position = colonizeShipPort.transform.position;
            freeColonialShip.transform.rotation = colonizeShipPort.transform.rotation;
            freeColonialShip.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            if (freeColonialShip.airWay != null)
            {
                freeColonialShip.airWay.Target = null;
                freeColonialShip.airWay.speed = 0;
            }
        }
    }

    

    /// <summary>
    /// This method only shows bases and never hides them. Bases are fetched again on each call, so
    /// newly added bases are included.
    /// </summary>
    public void refreshAllUnlockBuildings()
    {
        if (Player.player.Buildings.ContainsKey(Building.BLD_COMMAND_CENTER))
        {
            CenterBuilding centerBuilding = (CenterBuilding)Player.player.Buildings[Building.BLD_COMMAND_CENTER];
            int mainLevel = centerBuilding.Level;
            // A pending upgrade does not count yet. A level 3 command center that is upgrading
            // counts as 2, so only bases needing level 2 or less are shown.
            if (centerBuilding.UpgradeEvent != null)
                mainLevel--;

            BuildingBaseBehaviour[] bases = playerStation.GetComponentsInChildren<BuildingBaseBehaviour>();
            if (bases != null)
            {
                foreach (BuildingBaseBehaviour b in bases)
                {
                    // Bases with no building attached are skipped.
                    if (b.building == null)
                        continue;
                    if (b.gameObject.activeSelf && b.building.needMainLevel <= mainLevel)
                    {
                        b.showBaseDui(true);
                    }
                }
            }
        }
        else
        {
            // With no command center yet, only the first active base bound to the command-center
            // type is offered.
            BuildingBaseBehaviour[] bases = playerStation.GetComponentsInChildren<BuildingBaseBehaviour>();
            if (bases != null)
            {
                foreach (BuildingBaseBehaviour b in bases)
                {
                    if (b.gameObject.activeSelf && b.bindType == Building.BLD_COMMAND_CENTER)
                    {
                        b.showBaseDui(true);
                        break;
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        if (BattleScene.InBattle)
        {
            return;
        }
    }
}
