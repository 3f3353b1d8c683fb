/*
 * Renders a pooled beam weapon with a LineRenderer. init copies the lifetime and damage cooldown
 * from the Weapon and rents a hidden hit effect. Each FixedUpdate within lifeTime, fireLaser
 * raycasts from this object toward the target, or straight ahead in forward mode. It stretches the
 * beam to the hit point, moves the effect there and sends OnAmmoHit on a cooldown. When lifeTime
 * runs out, the target is gone or the battle stops, the beam and effect are switched off and the
 * object is returned to the pool under ammoType.
 */
using UnityEngine;

/// <summary>
/// 发射激光的弹头
/// </summary>
public class AmmoLaserBehaviour : AmmoAble 
{
	/// <summary>
	/// Weapon from the last init: its hitEffect name is needed to return the rented effect, and its
	/// atk and related values fill each HitEvent.
	/// </summary>
	private Weapon src;
    
    public float lifeTime = 1;
	
	public float startTime;
	
	public float shootDistance = 1000;

	public float hitCd = 1;
	private LineRenderer laser;
	private string ammoType;
	private Vector3 targetPos;
	private float lockSpeed = 0;

	/// <summary>
	/// Hit effect rented from the pool in init and kept for this beam's use; it is shown and moved
	/// to the hit point, and hidden otherwise.
	/// </summary>
	private GameObject _cacheEffect=null;
    [HideInInspector]
	public bool forwardMode;

    public GameObject Target;



	private Vector3 direction;
	
	/// <summary>
	/// lastHitTime and lastHitObject form the damage cooldown; init resets only lastHitTime, so
	/// lastHitObject carries over when a pooled beam is reused.
	/// </summary>
	private float lastHitTime;
	private GameObject lastHitObject;
	
	public override void init(Weapon src,ShipBehaviour ship)
	{
        Target = ship.target;
		this.ammoType = src.ammoType;
		// The previous effect is returned before src is replaced, because it must go back under
		// the old weapon's hitEffect name.
		if(this._cacheEffect!=null && this.src!=null)
		{
			ResourcesLoader.returnObjectByName(this.src.hitEffect, this._cacheEffect);
			this._cacheEffect = null;
		}
		this.src = src;
		this.lifeTime = src.lifeTime;
		this.hitCd = src.hitCD;
		this.lockSpeed = src.lockSpeed;
		lastHitTime = startTime = Time.fixedTime;
		this._cacheEffect = ResourcesLoader.rentObject(src.hitEffect,Vector3.zero,Quaternion.identity);
		if(this._cacheEffect==null)
		{
			Debug.LogError("src.hitEffect is null="+src.hitEffect);
		}
		else
		{
			this._cacheEffect.SetActive(false);
		}
		// Flagship and turret beams fire along transform.forward; all others aim at the target's
		// position.
		forwardMode = ship.ship.kind == Ship.KIND_FLAG||ship.ship.kind == Ship.KIND_TURRET;
	}
	
	void Start()
	{
        laser = gameObject.GetComponent<LineRenderer>();
		lastHitTime = startTime = Time.fixedTime;
	}
    void OnEnable()
    {
    }

	void fireLaser()
	{

        // Losing the target or leaving battle ends the beam early, before lifeTime runs out.
        if (Target == null || !Target.activeSelf || !BattleScene.InBattle)
        {
            stopFireEffect();
            ResourcesLoader.returnObjectByName(ammoType, this.gameObject);
            return;
        }
            laser.enabled = true;
            laser.SetPosition(0, transform.position);
            targetPos = Target != null ? Target.transform.position : transform.forward * shootDistance;
            direction = forwardMode?transform.forward:(targetPos - transform.position).normalized;//目标方向
            //Does our ray hit anything
            RaycastHit hit;
            Ray ray = new Ray(transform.position, direction * shootDistance);
            if (Physics.Raycast(ray, out hit))
            {
                laser.SetPosition(1, hit.point);//射线的第二个终点
                // A hit on an object whose tag equals this beam's name switches the beam and
                // effect off for this step and deals no damage.
                if (hit.collider.gameObject.CompareTag(gameObject.name))//发射源对象
                {
                    stopFireEffect();
                    return;
                }
                makeHitEffect(hit.point);

                // 这里是伤害计算（这里加CD扣血）
                if (lastHitObject != hit.collider.gameObject)
                {
                    lastHitObject = hit.collider.gameObject;
                    lastHitTime = Time.fixedTime;
                }
                else
                {
                    if (Time.fixedTime - lastHitTime > hitCd)//如果碰撞物体不变，超过CD则计算伤害，下一次计时重置
                    {

                        HitEvent hitParam = new HitEvent(this.transform.position, this.src.atk, this.src.armorBreakFactor, this.src.attackType, this.src.effectSid);
                        // Objects named like Tag.TAG_COLLIDER pass the hit up to a parent's
                        // OnAmmoHit, others receive it themselves, and a missing receiver raises
                        // no error.
                        if (hit.collider.gameObject.name.Equals(Tag.TAG_COLLIDER))//collider
                        {
                            hit.collider.gameObject.SendMessageUpwards("OnAmmoHit", hitParam, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            hit.collider.gameObject.SendMessage("OnAmmoHit", hitParam, SendMessageOptions.DontRequireReceiver);
                        }

                        lastHitTime = Time.fixedTime;
                    }
                }
            }
            else
            //Show our ray when it hits nothing
            {
                // In forward mode a miss still draws a beam of shootDistance length; a targeted
                // beam that misses is switched off for this step.
                if (forwardMode)//不碰撞物体 射线默认范围
                {
                    laser.SetPosition(1, ray.GetPoint(shootDistance));

                    if (_cacheEffect != null)
                    {
                        _cacheEffect.SetActive(false);
                    }
                }
                else
                {
                    Debug.Log("----laser no hit anythin...-");

                    stopFireEffect();
                }
            }
	}
	//控制命中的特效，如火光
	private void makeHitEffect(Vector3 worldPoint)
	{
        if (null == src)
        {
            return;
        }
		if (_cacheEffect != null)
		{
			_cacheEffect.SetActive(true);
			_cacheEffect.transform.position = worldPoint;
			if(!_cacheEffect.GetComponent<ParticleSystem>().isPlaying)
			{
				_cacheEffect.GetComponent<ParticleSystem>().Play();
			}
		}
	}
	//关闭特效粒子
	private void stopFireEffect()
	{
        laser.enabled = false;
	    gameObject.GetComponent<AudioSource>().mute = true;
		if (_cacheEffect != null)
		{
			_cacheEffect.SetActive(false);
		}
	}
	void FixedUpdate()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        // Lifetime runs on fixed time from the last init, so each pooled reuse starts a fresh
        // lifetime.
        if ((Time.fixedTime - startTime) < lifeTime)//计时
        {
            fireLaser();//射线发射
        }
        else
        {
            stopFireEffect();
            ResourcesLoader.returnObjectByName(ammoType, this.gameObject);
        }
    }
}
