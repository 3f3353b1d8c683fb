/*
 * Flies a destroy-on-hit missile in fixed steps. init copies speed, lifetime and lock rate from
 * the Weapon, picks a guidance mode and a target, possibly a random enemy near the shooter's
 * target, and may tilt the launch direction randomly. While the missile is not hit, each
 * FixedUpdate steers toward the target or a predicted intercept, tests a small sphere for
 * colliders, then moves forward. OnHit sends OnAmmoHit to the struck object and splash damage to
 * nearby enemies; the next step spawns the hit effect and destroys the object, after despawnDelay
 * when DelayDespawn is set. timer measures flight time and, after a delayed hit, the despawn wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmmoMissile : AmmoAble
{
    public enum MissileType
    {
        Unguided, // 不受牵引
        Guided, // 单目标追踪
        Predictive // 预测追踪
    }
    private float colliderRadius = 0.1f;
    private TrailRenderer trailRender;
    private ShipBehaviour srcShip;
    private Weapon src;
    public float lifeTime = 5;
    public float despawnDelay = 1;
    public float speed = 300f;
    public Transform target;
    public float lockSpeed = 1;
    private float RaycastAdvance = 2f;
    public MissileType missileType;
    public LayerMask layerMask;
    public bool DelayDespawn;
    public ParticleSystem[] delayedParticles;
    private ParticleSystem[] particles;
    /// <summary>
    /// Hides the inherited transform property; Awake fills it, and every transform use in this
    /// class goes through this cached field.
    /// </summary>
    private Transform transform;
    


    /// <summary>
    /// isHit ends flight; isHitFlag marks that the hit effect was spawned, or must be skipped after
    /// lifetime expiry, so the effect loads at most once.
    /// </summary>
    private bool isHit;
    private bool isHitFlag;
    private float timer;
    private Vector3 targetLastPos;
    private Vector3 step;
    private MeshRenderer meshRenderer;



    private bool isAttacker;
    private Vector3 IdealPos = Vector3.zero;

    //导弹的随机偏移角度
    public int rotateRange = 15;
    /// <summary>
    /// Seconds of straight flight before steering starts: 0.1 for turret missiles, 0 for ship
    /// missiles.
    /// </summary>
    private float rotateDelay;
    private bool isRandom;
    public float randomRadius = 4;
    private float xAngle, yAngle, zAngle;

    private static bool debug = true;
    private static bool debugRe = true;


    void Start()
    {
        trailRender = gameObject.GetComponent<TrailRenderer>();
    }

    /// <summary>
    /// 设置导弹参数
    /// </summary>
    /// <param name="src"></param>
    public override void init(Weapon src, ShipBehaviour ship)
    {
        isAttacker = ship.isAttacker;
        isHit = false;
        srcShip = ship;
        this.src = src;
        lifeTime = src.lifeTime;
        speed = src.speed;
        lockSpeed = src.lockSpeed;
        //定义导弹类型
        missileType = src.isTrack ? MissileType.Guided : MissileType.Predictive;

        //以下操作是让导弹发射方向先随机偏移一定角度，然后在飞行时逐渐转回来，这样看起来就是分离扩散出去的
        //由于炮塔的导弹发射方向变化会比较大，所以延迟方向增大
        if (ship.ship.kind == Ship.KIND_TURRET)//炮塔
        {
            rotateDelay = 0.1f;//类似导弹的延迟锁定
        }
        else
        {
            rotateDelay = 0;//舰船不需要
            if (srcShip.ship.kind != Ship.KIND_TURRET)
            {
                initRotate();
            }
        }
        if (lockSpeed == 0)
        {
            missileType = MissileType.Unguided;
        }

        isRandom = src.isRandom;

        randomRadius = src.randomRadius;

        if (ship.target != null)
        {
            IdealPos = ship.target.transform.position;

            if (isRandom)//随机目标
            {
                // Collects enemies of the shooter (Defenders for an attacker, Attackers otherwise)
                // that lie within randomRadius of the ship's target, skipping missing and hidden
                // ships; the ship's target itself qualifies when it is in that list.
                List<GameObject> targets = new List<GameObject>();
                GameObject[] objs = isAttacker ? BattleSceneBehaviour.Defenders.ToArray() : BattleSceneBehaviour.Attackers.ToArray();
                foreach (var obj in objs)
                {
                    if (obj == null)
                        continue;
                    ShipBehaviour shipB = obj.GetComponent<ShipBehaviour>();
                    if (shipB != null && shipB.ship.isHide())
                    {
                        continue;
                    }
                    if (ship.target.transform.DistanceTo(obj.transform.position) < randomRadius)
                    {
                        targets.Add(obj);
                    }
                }
                // Integer Random.Range excludes its maximum, so 3 candidates give an index of 0, 1
                // or 2; with no candidates, target keeps its previous value.
                if (targets.Count > 0)
                {
                    target = targets[Random.Range(0, targets.Count)].transform;
                }
            }
            else
            {
                target = ship.target.transform;
            }

        }
        else
        {
            // With no ship target the missile is destroyed immediately.
            OnMissileDestroy();
        }
    }
    private void setTarget(ref Transform target)
    {
        this.target = target;
    }

    /// <summary>
    /// 先随机偏移炮弹角度，之后炮弹飞行中逐渐转回正常飞行轨迹
    /// </summary>
    private void initRotate()
    {
        // Integer Random.Range excludes its maximum, so with rotateRange 15 xAngle falls in
        // -15..-1 and yAngle in -15..14. These draws use UnityEngine.Random, which
        // BattleScene.RandomSeed seeds.
        xAngle = Random.Range(-rotateRange, 0);
        yAngle = Random.Range(-rotateRange, rotateRange);

        if (BattleSceneBehaviour.inReplayMode)
        {
            if (debugRe)
            {
                debugRe = false;
            }

        }
        else if (debug)
        {
            debug = false;
        }
    }
    /// <summary>
    /// 导弹开始锁定目标的角度变化
    /// </summary>
    private void rotate()
    {
        //以下变换为开始追踪时炮弹角度连续变换过程
        //角度锁定
        if (xAngle == 0f && yAngle == 0f)
        {
            return;
        }
        //xAngle变为0，yAngle变为0，zAngle不变
        xAngle = Mathf.Lerp(xAngle, 0f, lockSpeed * Time.fixedDeltaTime);
        yAngle = Mathf.Lerp(yAngle, 0f, lockSpeed * Time.fixedDeltaTime);

        //改变炮弹方向,Y轴的旋转角度均匀变化
        transform.Rotate(xAngle, yAngle, 0f);
    }

    /// <summary>
    /// 预测锁定
    /// </summary>
    /// <param name="sPos">导弹起始位置</param>
    /// <param name="tPos">目标当前位置</param>
    /// <param name="tLastPos">目标上一帧位置</param>
    /// <param name="pSpeed">子弹飞行速度</param>
    /// <returns></returns>
    public static Vector3 Predict(Vector3 sPos, Vector3 tPos, Vector3 tLastPos, float pSpeed)
    {
        // Target velocity is estimated from its movement over one fixed step; tLastPos is whatever
        // targetLastPos holds, Vector3.zero right after OnSpawned.
        Vector3 tVel = (tPos - tLastPos) / Time.fixedDeltaTime;
        // A positive flight time leads the aim by that time × velocity; without a real intercept
        // the aim stays on the current position.
        float fTime = GetProjFlightTime(tPos - sPos, tVel, pSpeed);
        if (fTime > 0)//根据目标速度和子弹飞行速度 可以预测敌舰移动后的位置
            return tPos + fTime * tVel;
        return tPos;
    }
    /// <summary>
    /// 预测算法
    /// </summary>
    /// <param name="dist"></param>
    /// <param name="tVel"></param>
    /// <param name="pSpeed"></param>
    /// <returns></returns>
    private static float GetProjFlightTime(Vector3 dist, Vector3 tVel, float pSpeed)
    {
        // Solves |dist + tVel·t| = pSpeed·t, written as a t² + b t + c = 0, and returns the root
        // in the form 2c / (√det − b). For a still target at distance 300 with speed 300: a =
        // −90000, b = 0, c = 90000, √det = 180000, so t = 180000 / 180000 = 1 second.
        float a = Vector3.Dot(tVel, tVel) - pSpeed * pSpeed;
        float b = 2 * Vector3.Dot(tVel, dist);
        float c = Vector3.Dot(dist, dist);
        float det = b * b - 4 * a * c;
        // A discriminant of 0 or less means no intercept; −1 makes Predict fall back to the
        // current position.
        if (det > 0)
            return 2 * c / (Mathf.Sqrt(det) - b);
        return -1f;
    }
    void Awake()
    {
        transform = GetComponent<Transform>();
        particles = GetComponentsInChildren<ParticleSystem>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    public void OnSpawned()
    {
        // Clears per-flight state and re-shows the mesh that OnHit hides, so a reused missile
        // starts unhit with timer 0.
        isHit = false;
        isHitFlag = false;
        timer = 0f;
        targetLastPos = Vector3.zero;
        step = Vector3.zero;
        meshRenderer.enabled = true;
    }

    /// <summary>
    /// 延迟效果
    /// </summary>
    private void Delay()
    {
        // Stops every child particle system; those not listed in delayedParticles are also cleared
        // at once, while listed ones keep their live particles to fade during despawnDelay.
        if (particles.Length > 0 && delayedParticles.Length > 0)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                bool iscur = false;
                for (int j = 0; j < delayedParticles.Length; j++)
                {
                    if (particles[i] == delayedParticles[j])
                    {
                        iscur = true;
                        break;
                    }
                }

                particles[i].Stop(false);//Stop(true) - stop emitting and clear existing particles
                //just allow particles to grow old and die while the parent is deactivated
                if (!iscur)
                {
                    particles[i].Clear(false);//Clear() - clear existing particles but don't stop emitting new ones 
                }


            }
        }
    }
    void OnMissileDestroy()
    {
        Destroy(gameObject);
    }


    private void OnHit(GameObject hitObject)
    {
        // isHit is set before the null checks, so the missile stops flying even when no damage can
        // be sent.
        isHit = true;
        if (src == null || hitObject == null)
        {
            return;
        }

        HitEvent hitParam = new HitEvent(transform.position, src.atk, src.armorBreakFactor, src.attackType, src.effectSid);
        //播放导弹命中音效
        if (!string.IsNullOrEmpty(src.HitSound))
        {
            SoundKit.playSound(this.transform.position, src.HitSound);
        }

        meshRenderer.enabled = false;
        hitObject.SendMessage("OnAmmoHit", hitParam, SendMessageOptions.DontRequireReceiver);


        // Splash damage falls off linearly from atk × hitDecay at the centre to 0 at hitRadius and
        // skips the directly hit object. With atk 100, hitDecay 0.5, hitRadius 10 and distance 4
        // it deals 100 × 0.5 × 6 / 10 = 30.
        if (src.hitRadius > 0)
        {
            GameObject[] objs = isAttacker ? BattleSceneBehaviour.Defenders.ToArray() : BattleSceneBehaviour.Attackers.ToArray();

            foreach (var obj in objs)
            {
                if (obj == null || !obj.activeSelf || obj == hitObject)
                    continue;
                float d = transform.DistanceTo(obj.transform.position);
                if (d < src.hitRadius)//计算半径伤害
                {
                    hitParam = new HitEvent(transform.position, src.atk * (src.hitDecay * (src.hitRadius - d) / src.hitRadius), src.armorBreakFactor, src.attackType, src.effectSid);
                    obj.SendMessage("OnAmmoHit", hitParam, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // Restarting timer makes FixedUpdate wait despawnDelay seconds from the hit before
        // destroying.
        if (DelayDespawn)
        {
            timer = 0;
            Delay();
        }

    }


    void FixedUpdate()
    {
        if (isHit)
        {
            // The hit effect is loaded once, on the first step after the hit; lifetime expiry sets
            // isHitFlag too, so expired missiles skip it.
            if (!isHitFlag)
            {

                ResourcesLoader.loadInstance(src.hitEffect, transform.position, Quaternion.identity);
                isHitFlag = true;
            }
            //如果命中，判断导弹的延迟
            if (!DelayDespawn || (DelayDespawn && timer >= despawnDelay))
            {
                OnMissileDestroy();
            }
        }
        else
        {
            if (target != null && target.gameObject.activeSelf)
            {
                IdealPos = target.position;
                // Turret missiles (rotateDelay 0.1) fly straight until timer passes 0.1 s; with
                // rotateDelay 0, steering starts on the first step.
                bool toReachRotaDelay = rotateDelay > 0 ? timer > rotateDelay : true;

                //导弹延迟计算
                if (toReachRotaDelay)
                {
                    if (missileType == MissileType.Predictive)
                    {
                        //导弹预测方向角度
                        Vector3 predictPos = Predict(transform.position, IdealPos, targetLastPos, speed);
                        targetLastPos = IdealPos;
                        transform.rotation = Quaternion.Lerp(transform.rotation,
                        Quaternion.LookRotation(predictPos - transform.position), Time.fixedDeltaTime * lockSpeed);
                    }
                    else if (missileType == MissileType.Guided)
                    {
                        transform.rotation = Quaternion.Lerp(transform.rotation,
                        Quaternion.LookRotation(IdealPos - transform.position), Time.fixedDeltaTime * lockSpeed);
                    }
                    //设置完角度后回转初始射击度，保证准度
                    rotate();
                }

            }
            //导弹距离计算
            step = transform.forward * Time.fixedDeltaTime * speed;

            //Hit check
            Collider[] overlappedColliders = Physics.OverlapSphere(transform.position, colliderRadius, layerMask);
            // Only the first valid overlapping collider found this step calls OnHit, so one step
            // applies damage once.
            if (overlappedColliders.Length > 0)
            {
                foreach (var c in overlappedColliders)
                {
                    if (c == null || c.gameObject == null || !c.gameObject.activeSelf)
                    {
                        continue;
                    }
                    if (c.gameObject == this.gameObject)
                    {
                        continue;
                    }

                    // Colliders tagged with this missile's own name are passed over, the same
                    // tag-equals-name test the laser uses.
                    if (c.tag.Equals(gameObject.name))
                    {
                        continue;
                    }
                    OnHit(c.gameObject);
                    break;
                }
            }


            //Self-descturct
            if (timer >= lifeTime || !BattleScene.InBattle)
            {
                isHit = true;
                isHitFlag = true;
            }

            //瞬移到下一个位置
            transform.position += step;
        }

        //计算时间
        timer += Time.fixedDeltaTime;
    }
}
