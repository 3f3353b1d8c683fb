/*
 * Runs a support ship's AI every FixedUpdate in one of three modes, and moves it by setting the
 * Target, range and accurateTarget of a sibling Aircraft component. During battle or battle-ready,
 * it picks the most damaged non-turret defender near startPoint and heals it with a raycast laser.
 * Otherwise, in CollectHulkMode, it locks the nearest live debris, mines its HP to zero, then
 * reports the uid over TCP and destroys the debris. If neither applies, it shuttles between
 * startPoint and the nearest asteroid and heads home after collectMax hits. The laser and
 * hitEffect are shared by healing and mining, and stopFireEffect hides both.
 */
using System;using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TorleVan.Net;
using TorleVan.Utils;

public class DredgerBehaviour : MonoBehaviour
{
    /// <summary>
    /// Measured from startPoint rather than from the dredger, because distance() uses startPoint.
    /// </summary>
    public float fixRange = 7f;
    public float speed = 1f;
    /// <summary>
    /// Added to the target's life once per hitCd interval, for example +5 HP per second with hitCd
    /// 1.
    /// </summary>
    public int fixCountPerSec;
    /// <summary>
    /// Seconds required between successive heals or mining hits. The check uses a strict
    /// greater-than.
    /// </summary>
    public float hitCd = 1f; 
    /// <summary>
    /// Drawn from the dredger to the hulk while the laser is not hitting it.
    /// </summary>
    public LineRenderer targetLinker; 
    public bool CollectHulkMode;

    public GameObject laserPrefab; 
    /// <summary>
    /// Taken from laserPrefab's own LineRenderer; no instance is created.
    /// </summary>
    private LineRenderer laser;
    public GameObject hitEffect; 

    /// <summary>
    /// Counts mining hits since the last return to base and is reset near startPoint.
    /// </summary>
    private int collect; //收集数量 
    /// <summary>
    /// In asteroid mode, 30 hits send the ship home.
    /// </summary>
    private int collectMax = 30;
    private float lastHitTime; //上一次发射炮弹时间。
    public ShipBehaviour fixTarget;
    public Transform targetOre;
    public SU_Asteroid asteroid;
    /// <summary>
    /// Locked through beLock so that other dredgers skip it.
    /// </summary>
    public DebrisBehaviour targetHulk;
    private Aircraft airway;
    public Transform startPoint; //采集挖矿星球 
    private TrailRenderer[] engines;

    private void Awake()
    {
        // Fetched in Awake because loadDredger calls returnBase straight after instantiation,
        // before Start has run.
        airway = gameObject.GetComponent<Aircraft>();
    }
     
    private void Start()
    {
        laser = laserPrefab.GetComponent<LineRenderer>();
        // Trails are disabled at once and only re-enabled three seconds later by openEngine.
        engines = this.GetComponentsInChildren<TrailRenderer>();

        hitEffect.GetComponent<ParticleSystem>().Stop();
        setEngineEffect(false);
        StartCoroutine(openEngine(3f));
    }

    public void OnDisable()
    {
        // Releases the debris lock so that findNearestHulk elsewhere can pick it again.
        if (this.targetHulk != null)
        {
            this.targetHulk.beLock = false;
        }
    }

    public void OnEnable()
    {
         
    }

    public IEnumerator openEngine(float delay)
    {
        yield return new WaitForSeconds(delay);
        setEngineEffect(true);
    }

    public void setEngineEffect(bool b)
    {
        if (engines != null)
        {
            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].enabled = b;
            }
        }
    }

    public static DredgerBehaviour loadDredger(Transform startPoint)
    { 
        GameObject dredger = ResourcesLoader.loadInstance("s_ship_01",Vector3.zero, Quaternion.identity);
        dredger.hideFlags = HideFlags.None;
        DredgerBehaviour dredgerBhv = dredger.GetComponent<DredgerBehaviour>();
        dredgerBhv.startPoint = startPoint;
        // Start has not run yet, so laser is null and stopFireEffect does nothing here.
        dredgerBhv.returnBase();
        return dredgerBhv;
    }

    public void findNextOre()
    {
        // If no field or asteroid is found, airway keeps its previous target.
        stopFireEffect();

        if (AsteroidFieldInstance.planetAsteroidField == null)
        {
            return;
        }

        targetOre = AsteroidFieldInstance.planetAsteroidField.getNearestAsteroid(this.transform.position);
        if (targetOre == null)
        {
            return;
        }
        asteroid = targetOre.GetComponent<SU_Asteroid>();
        airway.Target = targetOre;
        // The approach ranges differ by mode: 4 for asteroids, 2 for hulks, 2.5 while healing and
        // 1 for base.
        airway.range = 4f;
        airway.accurateTarget = true;
    }

    //setup spacehulk target
    public void setNextHulk(DebrisBehaviour next)
    {
        // Passing null leaves hulk mode and falls back to asteroid mining.
        if (next == null)
        {
            //no hulk use asteroid mode           
            Debug.Log("---- colse setNextHulk -----");

            CollectHulkMode = false;
            targetLinker.gameObject.SetActive(false);
            findNextOre();
            return;

        }
        targetHulk = next;
        targetOre = next.transform; 
        airway.Target = next.transform;
        airway.range = 2f;
        airway.accurateTarget = true;
        targetLinker.gameObject.SetActive(true);
    }

    public DebrisBehaviour findNearestHulk()
    {
        float minDist = float.MaxValue;
        DebrisBehaviour hulk = null;

        DebrisBehaviour[] allHulks = PlanetBehaviour.selectedPlanet.debrisList.ToArray();
        for (int i = 0; i < allHulks.Length; i++)
        {
            if (allHulks[i] == null)
            {
                continue;
            }
            //not beLock and hulk HP>0
            if (!allHulks[i].beLock && allHulks[i].hulk.HP > 0)
            {
                float dist = allHulks[i].transform.DistanceTo(gameObject.transform.position);
                // Because the test is <=, a later hulk wins a distance tie. The winner is locked
                // before it is returned.
                if (dist <= minDist)
                {
                    minDist = dist;
                    hulk = allHulks[i];
                }
            }
        }
        if (hulk != null)
        {
            hulk.beLock = true;
        }
        return hulk;
    }
     
    public ShipBehaviour fixNearestFriendShip()
    {
        ShipBehaviour ship = null;
        // Starting at 1 means only ships below full life qualify. For example, defenders at 0.8
        // and 0.5 in range give the 0.5 one.
        float lifeLack=1;
        float currLifeRatio,dist;

        List<GameObject> defenders = BattleSceneBehaviour.Defenders;
        foreach (GameObject target in defenders)
        {
            if (target == null)
            {
                continue;
            }
            if (!target.activeSelf)
            {
                continue;
            }
            ShipBehaviour shipBhv = target.GetComponent<ShipBehaviour>();
            if (shipBhv != null)
            {
                Ship s = shipBhv.ship;
                // Turrets are never healed.
                if (s.kind == Ship.KIND_TURRET)//turret excp  
                    continue;
                currLifeRatio = (float)(s.currentLife) / s.life;
                dist = distance(target);
                if (dist <= fixRange)
                {
                    if (currLifeRatio < lifeLack)
                    {
                        lifeLack = currLifeRatio;
                        ship = shipBhv;
                    }

                }
            }
        }
        return ship;
    }

    public float distance(GameObject target)
    {
        if (target == null)
        {
            // A missing target can never be inside fixRange.
            return float.MaxValue;
        }
        return startPoint.DistanceTo(target.transform.position);
    }

    public void returnBase()
    {
        targetLinker.gameObject.SetActive(false);
        stopFireEffect();
        airway.Target = startPoint;
        airway.range = 1f;
        airway.accurateTarget = false;
    }

    private void stopFireEffect()
    {
        if (laser != null && hitEffect != null)
        {
            this.laser.enabled = false;
            // The idle particle effect is parked at the origin.
            hitEffect.transform.position = Vector3.zero;
            hitEffect.GetComponent<ParticleSystem>().Stop();
        }
    }

    private void fixing()
    {
        if (this.fixTarget == null || !this.fixTarget.gameObject.activeSelf
            || fixTarget.ship.isHealth())
        {
            stopFireEffect();
            return;
        }
         
        airway.range = 2.5f; 
        laser.SetPosition(0, this.transform.position);

        RaycastHit hit;
        // The raycast has no length limit. Healing happens only when the first object hit is the
        // target itself, so another collider in between stops the beam.
        if (Physics.Raycast(this.transform.position, this.transform.forward, out hit))
        {
            if (hit.collider.gameObject == this.fixTarget.gameObject)
            {
                //miter effect
                this.laser.enabled = true;
                laser.SetPosition(1, hit.point);
                hitEffect.transform.position = hit.point;
                if (!hitEffect.GetComponent<ParticleSystem>().isPlaying)
                {
                    hitEffect.GetComponent<ParticleSystem>().Play();
                }
                if (Time.time - lastHitTime > this.hitCd)
                {
                    fixTarget.setHp(fixTarget.ship.CurrentLife + this.fixCountPerSec); 
                    lastHitTime = Time.time;
                }
            }
            else
            {
                stopFireEffect();
                return;
            }
        }
        else
        {
            stopFireEffect();
            return;
        }
    }

    private void mining()
    {
        targetLinker.SetPosition(0, this.transform.position);
        laser.SetPosition(0, this.transform.position);

        if (this.CollectHulkMode)
        {
            targetLinker.SetPosition(1, targetOre.position);
            targetLinker.gameObject.SetActive(true);
        }

        RaycastHit hit;
        // Unlike healing, the ray is limited to the current approach range.
        if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, airway.range))
        {
            //hit
            if (hit.collider.gameObject == targetOre.gameObject)
            {
                // The linker line is hidden while the laser holds the target and shown again
                // whenever it loses contact.
                if (CollectHulkMode && targetLinker.gameObject.activeSelf)
                {
                    targetLinker.gameObject.SetActive(false);
                }

                //miter effect
                this.laser.enabled = true;
                laser.SetPosition(1, hit.point);
                hitEffect.transform.position = hit.point; 
                if (!hitEffect.GetComponent<ParticleSystem>().isPlaying)
                {
                    hitEffect.GetComponent<ParticleSystem>().Play();
                }
                 
                // Each hit removes 1 HP. At hitCd 1, 30 hits, and so about 30 seconds of contact,
                // fill collect.
                if (Time.time - lastHitTime > this.hitCd)
                {
                    //attack target
                    if (CollectHulkMode)
                    {
                        targetHulk.hulk.HP--;
                    }
                    else
                    {
                        asteroid.HP--;
                    }
                    collect++; 
                    lastHitTime = Time.time;
                }
            }
            else
            {
                if (this.CollectHulkMode && !targetLinker.gameObject.activeSelf)
                {
                    targetLinker.gameObject.SetActive(true); 
                }
                stopFireEffect();
                return;
            }
        }
        else
        {
            if (this.CollectHulkMode && !targetLinker.gameObject.activeSelf)
            {
                targetLinker.gameObject.SetActive(true);
            }
            stopFireEffect();
            return;
        }
        
    }

    /***
     * 
     * 挖掘模式 
     * 易于矿石代表资源数量，当挖掘完成就重新搜索其他矿石进行挖掘。
     * 碎片类需要作为一个任意进行处理以确定不被其他意外毁坏
     * 
     * 
     ***/

    public void sendCollectSpaceHulk(int uid)
    {
        // Message fields are written as a short, a byte and the int uid, in that order.
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3012);
        data.writeByte_(13);
        data.writeInt(uid);
        TorleVan.Net.GameTcpClient.Send(data);
    }

    private void FixedUpdate()
    { 
        AI();
    }

    private void AI()
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (BattleScene.InBattle || BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY)
        {

            // A new heal target is sought when the current one is gone or inactive.
            if (this.fixTarget == null || !this.fixTarget.gameObject.activeSelf)
            { 
                fixTarget = fixNearestFriendShip(); 
            }

            if (fixTarget != null)
            {
                // A healed target is released and another is chosen; healing resumes on a later
                // step.
                if (this.fixTarget.ship.isHealth())
                {
                    fixTarget.inFixing = false;
                    fixTarget = fixNearestFriendShip();
                }
                else
                {
                    this.fixTarget.inFixing = true;
                    this.airway.Target = fixTarget.transform;
                    fixing();
                }

            }
            else
            {
                //find no target up to go escape
                returnBase(); 
                return;
            }
        }
        //in expore
        else if (CollectHulkMode)
        {
            if (this.targetHulk == null)
            {
                DebrisBehaviour hulk = findNearestHulk();
                setNextHulk(hulk);
            }
            else
            {
                // A depleted hulk is counted, reported and removed from the planet. On the next
                // step, a new hulk is locked.
                if (targetHulk.hulk.HP <= 0)
                { 
                    ColonizeShip_Model.CollectCount++;
                    ColonizeShip_Model.refreshCollectPercent();
                    sendCollectSpaceHulk(targetHulk.hulk.uid);  

                    //destory debris
                    PlanetBehaviour.selectedPlanet.clearDebris(targetHulk.hulk.uid);
                    GameObject.Destroy(targetHulk.gameObject);
                    targetHulk = null; //clear 
                    targetLinker.gameObject.SetActive(false);

                }
                else
                {
                    mining();
                } 
            }
        }
        else//can't find HulK switch to hover target
        {
            if (this.airway.Target == this.startPoint)
            {
                this.airway.alwaysFly = true;
                // distance(gameObject) measures from startPoint to the dredger itself, so mining
                // restarts within 1.5 units of base.
                if (distance(this.gameObject) <= 1.5f)
                {
                    if (this.collect > 0)
                    {
                        collect = 0;
                    }
                    findNextOre();
                }
            }
            else
            {
                this.airway.alwaysFly = false;
                if (this.collect >= this.collectMax)
                {
                    returnBase();
                }
                else
                {
                    // This also retargets after healing has pointed airway at a ship instead of
                    // the ore.
                    if (targetOre == null || !targetOre.gameObject.activeSelf
                        || asteroid.HP <= 0 || this.airway.Target != targetOre)
                    {
                        findNextOre();
                    }
                    else
                    {
                        mining();
                    }
                }
            }
        }

    }

}
