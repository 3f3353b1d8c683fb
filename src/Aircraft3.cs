/*
 * Steers a rigidbody toward a target transform on every physics step, with no avoidance state
 * carried between steps. Start sizes the cast radius from the collider, derives minRange and
 * starts Fly, which calls AI after each fixed update; init overrides range, speed and turn rate
 * from a Ship. Each step casts a ray toward the target to measure range, aims the heading at the
 * target, then bends it away from anything the forward sphere cast hits. Torque turns toward the
 * heading and levels the roll, and thrust is applied unless the aircraft sits inside the range
 * band with the target in line of sight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 介绍: 飞机AI 控制器
public class Aircraft3 : MonoBehaviour
{
    private Ship ship;
    // 属性: 引爆的目标，通常要摧毁的目标
    public Transform target;
    public float speed = 1.0f;                  //飞机速度
    public float angleSpeed = 1.0f;             //角速度
    public float range = 1.0f;                      //锁定范围
    public float minRange = 0.5f;                   //飞行走火范围
    public float B = 1000.0f;                       //动力系数
    public float m = 2.5f;                          //质量
    public bool accurateTarget = false;         //精确锁定目标
    public bool alwaysFly = false;              //始终不断的飞机

    private float avoidDistance;
    private float selfRadius;
    private float distanceToTarget;
    private Vector3 targetPos = Vector3.zero;                           //目标点


    private static int state;               //飞行状态    

    /// <summary>
    /// Assigning a turret redirects aim to its pitch transform, or to its first child when pitch is
    /// null.
    /// </summary>
    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
            if (target != null)
            {
                var t = target.GetComponent<TurretBehaviour>();
                if (t != null)
                {
                    if (t.pitch != null) target = t.pitch;
                    else target = target.GetChild(0);
                }
            }
        }
    }

    void Start()
    {

        selfRadius = gameObject.GetComponent<Collider>().bounds.size.magnitude / 2f;
        B = GetComponent<Rigidbody>().mass * speed;
        minRange = range / 2;

        StartCoroutine(Fly());
    }

    /// <summary>
    /// Range is clamped to 1..100 and minRange recomputed as half of it, so calling this after
    /// Start replaces the values Start derived.
    /// </summary>
    public void init(Ship ship)
    {
        this.ship = ship;
        range = Mathf.Clamp(ship.range, 1, 100);
        minRange = range / 2;
        speed = ship.speed;
        angleSpeed = ship.lockSpeed / 1000;
    }

    /// <summary>
    /// 目标是否在射程范围内
    /// </summary>
    /// <returns></returns>
    public bool inRange()
    {
        // Uses distanceToTarget from the last AI step, which may be measured to the ray hit point.
        if (target == null)
        {
            return false;
        }
        return distanceToTarget < range;
    }

    /// <summary>
    /// 获取自身前端方向和目标方向的夹角
    /// </summary>
    /// <returns></returns>
    public float getAngleToTarget()
    {
        if (target != null)
        {
            return Mathf.Abs(Vector3.Angle(this.transform.forward, target.position - this.transform.position));
        }
        return 0;
    }
    /// <summary>
    /// 飞行AI代码
    /// </summary>
    /// <returns></returns>
    IEnumerator Fly()
    {
        while (true)
        {
            yield return new WaitForFixedUpdate();
            AI();
        }
    }

    private void AI()
    {
        if (target == null)
        {
            return;
        }

        distanceToTarget = Vector3.Distance(transform.position, target.position);

        RaycastHit hit;
        // A thin ray, not a sphere, is used here, so a clear line needs only the centre path to be
        // unobstructed.
        bool isHit = false; if (Physics.Raycast(transform.position, (target.position - transform.position).normalized, out hit))
        {
            isHit = isHitTarget(hit);
            if (isHit)
            {
                distanceToTarget = Vector3.Distance(transform.position, hit.point);
            }


        }


        // Inside minRange the previous heading is kept.
        if (distanceToTarget > minRange)
        {
            targetPos = target.position - transform.position;
            targetPos = targetPos.normalized;
        }

        Vector3 ObPoint = Vector3.zero;
        // The look-ahead is ten times the current speed, clamped to 0.01..10.
        avoidDistance = Mathf.Clamp(GetComponent<Rigidbody>().velocity.magnitude * 10, 0.01f, 10.0f);
        RaycastHit rayHit;
        if (Physics.SphereCast(transform.position, selfRadius, transform.forward, out rayHit, avoidDistance))
        {
            Debug.DrawLine(transform.position, rayHit.point, Color.red);
            if (rayHit.transform != transform)
            {
                // The target is treated as an obstacle only once it is closer than minRange.
                if (!isHitTarget(rayHit) || distanceToTarget < minRange)
                {
                    targetPos += rayHit.normal * 1.0f;

                    ObPoint = rayHit.point;
                }
            }
        }

        // The torque is the angle in degrees times the cross product, so larger errors turn
        // harder.
        float angle = Vector3.Angle(transform.forward, targetPos);
        Vector3 axis = Vector3.Cross(transform.forward, targetPos);
        GetComponent<Rigidbody>().AddTorque(axis * angle * angleSpeed);

        Vector3 uv = Vector3.up - transform.up;
        GetComponent<Rigidbody>().AddRelativeTorque(-Vector3.forward * uv.x * 2.0f * angleSpeed);

        // The force is mass × speed, so the acceleration equals speed regardless of mass.
        if (alwaysFly || distanceToTarget > range || distanceToTarget < minRange || !isHit)
        {
            Vector3 f = Vector3.forward * GetComponent<Rigidbody>().mass * speed;
            GetComponent<Rigidbody>().AddRelativeForce(f);
        }
    }

    private bool isHitTarget(RaycastHit hit)
    {
        if (accurateTarget)
        {
            return hit.collider.transform == target;
        }

        if (hit.transform == target || hit.collider.transform == target || hit.collider.transform.IsChildOf(target) || target.IsChildOf(hit.collider.transform))
        {
            return true;
        }

        return false;
    }

}
