/*
 * Fires one weapon mount of a ship. FixedUpdate runs its body about every 0.1 s. For any ship
 * other than a flag ship, CheckFire tests battle state, cooldown, target visibility, shackle, aim
 * and range, and turns the mount toward the target. When it passes, fire() writes shutCount shot
 * times spaced shutCD apart into fireList, and this pass and later ones spawn ammo for each slot
 * whose time has come and hand it the weapon and ship through AmmoAble.init. initWeapon has to be
 * called first, since it sets weapon and ship and sizes fireList.
 */
using UnityEngine;

public class WeaponBehaviour : MonoBehaviour
{
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="WeaponBehaviour"/> is fire.
    /// </summary>
    /// <value>
    ///   <c>true</c> if isfire; otherwise, <c>false</c>.
    /// </value>
#region External Property
    public bool isfire = false;

    public ShipBehaviour ship;

    public Weapon weapon;
    
    /// <summary>
    /// Set at Start and on each shot that CheckFire allows, and copied to ship.lastFireTime; the
    /// cooldown is measured from it.
    /// </summary>
    public float lastFireTime;
#endregion

private float timepass;
/// <summary>
/// One slot per shot of a burst, holding the fixed time to fire it, or 0 when empty; shutCount 3
/// with shutCD 0.2 fired at 10 gives [10, 10.2, 10.4].
/// </summary>
public float[] fireList;
    /// <summary>
    ///     因为程序更新频率是30，每帧发射太多次
    ///     需要设置延时
    /// </summary>
    private float delay = 0;

    void OnDestroy()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        lastFireTime = Time.fixedTime;
    }

    /// <summary>
    /// Fixeds the update.
    /// </summary>
    void FixedUpdate()
    {
        if(Time.fixedTime < delay)
            return;
        // Shot times that fall between passes are handled on the next pass, so a burst spacing
        // below 0.1 s comes out in steps of about 0.1 s.
        delay = Time.fixedTime + 0.1f; //10次处理一下

        // Flag ships never start a burst here, but shots already in fireList are still spawned.
        if(ship != null && ship.ship != null && ship.ship.kind != Ship.KIND_FLAG)
        {
            if(CheckFire())
            {
                fire();
            }
        }
        //处理射击振幅
        if (fireList != null)
        {
            for (int i = 0;i < fireList.Length;i++)
            {
                // The check is strictly greater, so the first shot of a burst, timed at the moment
                // of fire(), spawns on the next pass rather than this one.
                if (fireList[i] != 0 && Time.fixedTime > fireList[i])
                {
                    if (ship != null && ship.ship.isHide())
		            {
                        ship.closeHideEffect();
		            }
                    fireList[i] = 0;
                    GameObject wep = null;
                    // The fire sound plays for every attackType, even one that spawns no ammo.
                    GameObject snd = SoundKit.playSound(transform.position, weapon.fireSound);
                    // Type 2 ammo is parented to the mount, and its sound to the ammo, so both
                    // follow the weapon; types 1 and 3 spawn free in the world.
                    if (weapon.attackType == 2)
                    {
                        wep = ResourcesLoader.loadInstance(weapon.ammoType, transform.position, transform.rotation);
                        wep.transform.parent = transform;
                        if (snd != null)
                        {
                            snd.transform.parent = wep.transform;
                        }
                    }
                    else if (weapon.attackType == 1)
                    {
                        wep = ResourcesLoader.loadInstance(weapon.ammoType, transform.position, transform.rotation);
                    }
                    else if (weapon.attackType == 3)
                    {
                        wep = ResourcesLoader.loadInstance(weapon.ammoType, transform.position, transform.rotation);    //创建炮弹
                    }
                    if (wep != null)
                    {
                        wep.name = ship.gameObject.tag; //自己的武器
                        AmmoAble ammoable = wep.GetComponent<AmmoAble>();

                        ammoable.init(weapon, ship);    //武器初始化
                    }
                }
            }
        }
    }
    /// <summary>
    /// 检查开火条件
    /// isActive
    /// hasWeapon
    /// delayTime
    /// Target
    /// inRange
    /// 
    /// return true: fire
    /// </summary>
    /// <returns></returns>
    private bool CheckFire()
    {
        if(!gameObject.activeSelf)
            return false;

        if(BattleScene.InBattle)
        {
            if(weapon == null)
            {
                return false;
            }
            // Example: lastFireTime 10, fixedTime 11.5 and attackcd 1 give timepass 1.5, so the
            // cooldown has passed.
            timepass = (Time.fixedTime - lastFireTime);
            if(timepass >= weapon.attackcd)
            {
                if(ship.target != null && ship.target.activeSelf)
                {
                    ShipBehaviour targetShip = ship.target.GetComponent<ShipBehaviour>();
                    // A hidden target is dropped, not just skipped, so later passes see
                    // ship.target as null until something sets it again.
                    if (targetShip != null && targetShip.ship.isHide())
                    {
                        //目标在隐形模式
                        ship.target = null;
                        return false;
                    }
                    if (!isInShackle() && isLockTarget())   //无效果电磁脉冲，并且开火点指向目标
                    {
                        if (targetInRange())    //范围判断
                        {
                            // The cooldown restarts only when a shot is going ahead.
                            ship.lastFireTime = lastFireTime = Time.fixedTime;  //设置开火时间
                            ship.checkShowWarning();    //显示火炮开火警告UI
                            if ((ship.ship.kind != Ship.KIND_TURRET) && (weapon.attackType != 3))
                            {
                                // Weapons of non-turrets that are not type 3 turn to the point
                                // where their sphere cast hits the target, or to the target's
                                // origin when the cast misses it.
                                Vector3 aimingPos = aimingTarget();
                                if (aimingPos != Vector3.zero)
                                {
                                    transform.LookAt(aimingPos);
                                }
                                else
                                {
                                    transform.LookAt(ship.target.transform);
                                }
                            }
                            return true;
                        }
                        else if (ship.ship.kind == Ship.KIND_TURRET && weapon.attackType == 3)
                        {
                            // A missile turret whose target is outside its band looks for an
                            // attacker between rangeMin and range and switches to it.
                            GameObject target = ship.missileTurretFindAttackerInRange(ship.ship.rangeMin, ship.ship.range);
                            if (target != null)
                            {
                                ship.setTarget(target);
                            }
                        }
                    }
                }
            }
            else
            {
                //隐身战舰隐身技能发射超时后启动隐身
                if(weapon.attackType == 2 && timepass > weapon.lifeTime
                    && !isInShackle() && ship.ship.type == 7)
                {
                    // During cooldown, once more than weapon.lifeTime has passed since the last
                    // shot, a type-2 weapon on a ship of type 7 that is not shackled reopens the
                    // hide effect.
                    ship.openHideEffect();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 武器初始化
    /// </summary>
    /// <param name="wep"></param>
    /// <param name="ship"></param>
    public void initWeapon(Weapon wep, ShipBehaviour ship)
    {
        weapon = wep;
        this.ship = ship;
        // Without this call fireList is null and weapon is unset, so fire() cannot schedule shots.
        fireList = new float[weapon.shutCount];
    }

    /// <summary>
    /// 武器是否在攻击范围内
    /// </summary>
    /// <returns></returns>
    public bool targetInRange()
    {
        if (ship.target == null)
            return false;

        if(ship.ship.kind == Ship.KIND_TURRET)
        {
            // Example: rangeMin 5 and range 20 accept distances from 5 to 20 inclusive; a target 3
            // away is too close.
            if(weapon.attackType == 3)
            {
                //是导弹塔
                float minRange = ship.ship.rangeMin;
                float maxRange = ship.ship.range;
                float delta = transform.DistanceTo(ship.target.transform.position);
                return (delta >= minRange && delta <= maxRange);
            }
            //暂时使用相同的判定
            return transform.DistanceTo(ship.target.transform.position) <= ship.ship.range;
        }

        //战舰攻击范围直接使用战舰的攻击范围
        if (ship.aircraft != null)
        {
            return ship.aircraft.inRange();
        }
        else
        {
            return transform.DistanceTo(ship.target.transform.position) <= ship.ship.range;
        }
    }

    /// <summary>
    /// 是否在电磁脉冲状态
    /// </summary>
    /// <returns></returns>
    public bool isInShackle()
    {
        return ship != null && ship.ship.isShackle();
    }

    /// <summary>
    /// 激光瞄准目标，是否能炮筒能瞄准到目标
    /// </summary>
    /// <returns></returns>
    public Vector3 aimingTarget()
    {

        // The cast has no length limit; Vector3.zero is returned when no hit belongs to the
        // target.
        RaycastHit[] hitInfos = Physics.SphereCastAll(this.transform.position, 0.1f, this.transform.forward);
        if (hitInfos != null && hitInfos.Length > 0)
        {
            foreach (RaycastHit hit in hitInfos)
            {
                // The first hit tied to the target, checked in the order the cast returned them,
                // gives the aiming point.
                if (hit.transform.IsChildOf(transform.root) || hit.transform == transform.root) continue; //不检测自己
                if (hit.transform == ship.target.transform ||   //碰撞对象的相关父节点 或者 目标相关父节点
                    hit.collider.transform == ship.target.transform ||
                    hit.collider.transform.IsChildOf(ship.target.transform) || 
                    ship.target.transform.IsChildOf(hit.collider.transform))
                {
                    return hit.point;
                }
            }
        }
        return Vector3.zero;
    }

    public bool isLockTarget()
    {
        if (ship.ship.kind == Ship.KIND_TURRET)
        {
            // A type-3 turret weapon only needs the target no more than 3 units behind the mount
            // on its local z axis; non-turrets need it in front (z > 0).
            if (weapon.attackType == 3)
            {
                //闪电塔攻击高射的时候是开火点和目标就比要求偏移不远就行
                return transform.InverseTransformPoint(ship.target.transform.position).z > -3f;
            }
            Vector3 postion = aimingTarget();

            // Other turrets need the sphere cast to reach the target.
            return (postion == Vector3.zero)? false : true;
        }

        //检测目标在发射点前方
        return transform.InverseTransformPoint(ship.target.transform.position).z > 0;
    }

    /// <summary>
    /// 发射
    /// </summary>
    public void fire()
    {
        for (byte i = 0;i < weapon.shutCount;i++)
        {
            // Any slots still pending from the previous burst are overwritten; shot i falls due i
            // * shutCD after now.
            fireList[i] = Time.fixedTime + i * weapon.shutCD;
        }
    }
}
