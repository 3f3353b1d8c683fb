/*
 * Steers a rigidbody toward a target transform on every physics step, using sphere casts both to
 * measure range along the line to the target and to spot obstacles ahead. Start sizes the cast
 * radius from the collider and starts Fly, which calls AI after each fixed update; init copies
 * range, speed and turn rate from a Ship. ObPoint persists between steps: while it is set, the
 * heading is frozen until that point falls behind the aircraft. Turning is done with torque and
 * forward motion with thrust, and thrust stops only inside the range band with the target in line
 * of sight. The roll, pitch, yaw and upDown coroutines move the transform directly instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 介绍: 飞机AI 控制器
public class Aircraft2 : MonoBehaviour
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
    private Vector3 ObPoint = Vector3.zero;


    private static int state;               //飞行状态    

    /// <summary>
    /// Assigning a turret redirects aim to its pitch transform, or to its first child when pitch is
    /// null; other objects are kept as given.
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

        // Half the bounds diagonal is used as the sphere-cast radius; a 2x2x2 box gives about 1.73.
        selfRadius = gameObject.GetComponent<Collider>().bounds.size.magnitude / 2f;

        StartCoroutine(Fly());
    }

    /// <summary>
    /// Overrides the inspector values: range is clamped to 1..100 (150 becomes 100, giving minRange
    /// 50), and lockSpeed is divided by 1000 to get the torque factor. Until this runs, ship stays
    /// null and the shackle check in AI is skipped.
    /// </summary>
    public void init(Ship ship)
    {
        this.ship = ship;
        range = Mathf.Clamp(ship.range, 1, 100);
        minRange = range/2;
        speed = ship.speed;
        angleSpeed = ship.lockSpeed/1000;

    }

    /// <summary>
    /// 目标是否在射程范围内
    /// </summary>
    /// <returns></returns>
    public bool inRange()
    {
        // Uses distanceToTarget cached by the last AI step, which may be the distance to the cast
        // hit point rather than to the target centre, and is 0 before the first step.
        if(target==null)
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
        // Vector3.Angle is already 0..180 degrees; a missing target also yields 0, the same as
        // dead ahead.
        if(target!=null)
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
            // Runs once per physics step.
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

        // A shackled aircraft skips the whole step, so distanceToTarget is not refreshed either.
        if (ship != null && ship.isShackle())         //优化：被禁锢的飞机不做停顿
        {
            return;
        }
        distanceToTarget = Vector3.Distance(transform.position, target.position);
        RaycastHit hit;
        bool isHit = false;

        // No maximum distance is given, so this finds the first collider anywhere along the line
        // to the target; a hit on the target itself replaces the centre distance with the distance
        // to its surface.
        if (Physics.SphereCast(transform.position, selfRadius, (target.position - transform.position).normalized, out hit))
        {
            isHit = isHitTarget(hit);
            if (isHit)
            {
                distanceToTarget = Vector3.Distance(transform.position, hit.point);
                // A clear line to a target beyond minRange cancels any obstacle avoidance in
                // progress.
                if (distanceToTarget > minRange)
                {
                    ObPoint = Vector3.zero;
                }
            }
        }

        if (ObPoint == Vector3.zero)
        {
            // Inside minRange the previous heading is kept rather than re-aimed at the target.
            if (distanceToTarget > minRange)
            {
                targetPos = target.position - transform.position;
                targetPos = targetPos.normalized;
            }

            // The look-ahead grows with speed: 0.5 units/s gives 5, 3 units/s gives 30 clamped to
            // 10, and standing still gives 0.01.
            avoidDistance = Mathf.Clamp(GetComponent<Rigidbody>().velocity.magnitude * 10, 0.01f, 10.0f);
            RaycastHit rayHit;
            if (Physics.SphereCast(transform.position, selfRadius, transform.forward, out rayHit, avoidDistance))
            {
                Debug.DrawLine(transform.position, rayHit.point, Color.red);
                if (rayHit.transform != transform)
                {
                    // The target counts as an obstacle only once it is closer than minRange.
                    if (!isHitTarget(rayHit)||distanceToTarget<minRange)
                    {
                        ObPoint = rayHit.point;
                        // The unit heading is bent by the surface normal: heading (0,0,1) with
                        // normal (1,0,0) becomes (1,0,1), 45 degrees off.
                        targetPos += rayHit.normal * 1.0f;
                    }
                }
            }
        }
        else
        {
            Vector3 localPos = transform.InverseTransformPoint(ObPoint);
            // Zero or negative local z means the obstacle point is level with or behind the
            // aircraft, so avoidance ends.
            if (localPos.z <= 0)
            {
                ObPoint = Vector3.zero;
            }
            else
            {
                Debug.DrawLine(transform.position, ObPoint, Color.yellow);
            }
        }


        // The torque scales with the angle in degrees times the cross product; at 90 degrees off a
        // unit heading the axis has length 1, giving 90 × angleSpeed.
        float angle = Vector3.Angle(transform.forward, targetPos);
        Vector3 axis = Vector3.Cross(transform.forward, targetPos);
        GetComponent<Rigidbody>().AddTorque(axis * angle * angleSpeed);

        // uv.x is the sideways tilt of the up vector; torque about local -z rolls the aircraft
        // back toward level.
        Vector3 uv = Vector3.up - transform.up;
        GetComponent<Rigidbody>().AddRelativeTorque(-Vector3.forward * uv.x * 2.0f * angleSpeed);

        // The force is mass × speed, so the acceleration equals speed whatever the mass.
        if (alwaysFly || distanceToTarget > range || distanceToTarget < minRange || !isHit)
        {
            GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * GetComponent<Rigidbody>().mass * speed);
        }

    }

    private bool isHitTarget(RaycastHit hit)
    {
        // With accurateTarget set, only the exact collider transform counts, not its parents or
        // children.
        if (accurateTarget)
        {
            return hit.collider.transform == target;
        }

        // Otherwise any hit in the same parent or child chain as the target counts.
        if (hit.transform == target || hit.collider.transform == target || hit.collider.transform.IsChildOf(target) || target.IsChildOf(hit.collider.transform))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 旋转
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    IEnumerator roll(float angle)
    {
        // Turns fixedDeltaTime × angleSpeed degrees per step until the Euler z angle is within 1
        // degree of its start plus angle; pitch and yaw do the same on x and y.
        bool dir = angle > 0;
        var idAngle = transform.rotation.eulerAngles.z + angle;
        while (Mathf.Abs(transform.rotation.eulerAngles.z - idAngle) > 1)
        {
            if (dir)
            {
                transform.Rotate(transform.forward, Time.fixedDeltaTime * angleSpeed);
            }
            else
            {
                transform.Rotate(-transform.forward, Time.fixedDeltaTime * angleSpeed);
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// 仰俯
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    IEnumerator pitch(float angle)
    {
        bool dir = angle > 0;
        var idAngle = transform.rotation.eulerAngles.x + angle;
        while (Mathf.Abs(transform.rotation.eulerAngles.x - idAngle) > 1)
        {
            if (dir)
            {
                transform.Rotate(transform.right, Time.fixedDeltaTime * angleSpeed);
            }
            else
            {
                transform.Rotate(-transform.right, Time.fixedDeltaTime * angleSpeed);
            }
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// 偏航
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    IEnumerator yaw(float angle)
    {
        bool dir = angle > 0;
        var idAngle = transform.rotation.eulerAngles.y + angle;
        while (Mathf.Abs(transform.rotation.eulerAngles.y - idAngle) > 1)
        {
            if (dir)
            {
                transform.Rotate(transform.up, Time.fixedDeltaTime * angleSpeed);
            }
            else
            {
                transform.Rotate(-transform.up, Time.fixedDeltaTime * angleSpeed);
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// 升降
    /// </summary>
    /// <param name="distance"></param>
    /// <returns></returns>
    IEnumerator upDown(float distance)
    {
        Vector3 offset = new Vector3(0, distance, 0);
        Vector3 pos = transform.position + offset;
        // Vector3 != compares approximately, so the slerp loop ends once the position is close
        // enough to the point offset vertically by distance.
        while (transform.position != pos)
        {
            transform.position = Vector3.Slerp(transform.position, pos, Time.fixedDeltaTime * angleSpeed);
            yield return new WaitForFixedUpdate();
        }
    }
}
