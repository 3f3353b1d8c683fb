/*
 * Steers a physics-driven craft toward a target transform on each fixed step. It turns smoothly
 * and pushes forward with a force until it is in range with a clear line to the target. init
 * copies range, speed and turn rate from the owning Ship. Start derives selfRadius from the
 * collider and avoidOffset from radius, mass, drag and speed, so avoidOffset uses whatever speed
 * is set when Start runs. FixedUpdate measures distance, linecasts to check the target is not
 * blocked, sphere-casts ahead while flying and bends the heading along an obstacle's surface
 * normal; inRange and getAngleToTarget read what it leaves behind.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;

/// <summary>
/// 飞行器 跟随船的
/// </summary>
public class Aircraft : MonoBehaviour
{
    private Ship ship;
    public float speed = 1;//飞行速度
    public float angleSpeed = 1;//刚体自转速度
    public float range = 1f;//攻击距离
    public Transform target;//飞行目标
    /// <summary>
    /// Setting through this property retargets turrets. A target carrying TurretBehaviour is
    /// replaced by its pitch transform, or by its first child when pitch is null, so the craft aims
    /// at the turret's moving part. Assigning the target field directly skips this.
    /// </summary>
    public Transform Target
    {
        get { return target; }
        set { 
			target=value;
			if(target!=null){
				TurretBehaviour tb=target.GetComponent<TurretBehaviour>();
				if(tb!=null){
					if(tb.pitch!=null){
						target=tb.pitch;
					}else{
						target=target.GetChild(0);
					}
				}
			}
		}
    }//设置飞行目标
    public bool accurateTarget;//是否精确目标
    /// <summary>
    /// Overwritten in Start. It serves as the sphere-cast radius and as the minimum look-ahead
    /// distance.
    /// </summary>
    public float selfRadius = 0f;//自身审判半径

    public bool alwaysFly = false;//是否一直飞行
    public bool intercept = false;//是否这个飞行器用来做拦截

    public float avoidOffset;//躲避障碍物的速度偏移量
    public float avoidDistance;//与前方障碍物的距离

    private Vector3 targetPos = Vector3.zero;
    public float distanceToTarget;//目标到自身距离

    /// <summary>
    /// Static, so one value is shared by every Aircraft.
    /// </summary>
    private static int state;

    void Start()
    {
        // Example: collider bounds of size (2,2,1) have magnitude 3, so selfRadius is 1.5.
        selfRadius = gameObject.GetComponent<Collider>().bounds.size.magnitude / 2;
        // Example: selfRadius 1.5, mass 1, drag 0.5 and speed 2 give avoidOffset (1.5+1+0.5)*2 =
        // 6.
        avoidOffset = (selfRadius + GetComponent<Rigidbody>().mass + GetComponent<Rigidbody>().drag) * speed;
    }

    public void init(Ship ship)
    {
        this.ship = ship;
        // Range is clamped to 1–100, so a ship range of 0 still leaves a reachable distance. Speed
        // and lockSpeed are copied unclamped.
        range = Mathf.Clamp(ship.range, 1f, 100f);
        speed = ship.speed;
        angleSpeed = ship.lockSpeed;
    }

    /// <summary>
    /// 攻击范围之内
    /// </summary>
    /// <returns></returns>
    public bool inRange()
    {
        // A distance of 0 means FixedUpdate has not measured yet, or the craft sits exactly on the
        // target; either case counts as out of range.
        if (target == null || distanceToTarget == 0)
        {
            return false;
        }
        return distanceToTarget < range;
    }

    /// <summary>
    /// 获取目标相对角（防止评率改变）
    /// </summary>
    /// <returns></returns>
    public float getAngleToTarget()
    {
        if (target != null)
        {
            // Compares the two world rotations, not the direction to the target, so it reports how
            // differently the craft and the target are facing.
            return Mathf.Abs(Quaternion.Angle(transform.rotation, target.rotation));
        }
        return 0;
    }
	
	void FixedUpdate(){
		if(target == null){
			return;
		}
		// A shackled ship freezes its craft entirely: no distance update, no turning and no
		// thrust.
		if(ship != null && ship.isShackle()){
			return;
		}
        distanceToTarget = Vector3.Distance(transform.position, target.position);
        RaycastHit myRaycastHit,targetHit;
        bool canHitTarget=true;
        // If the line hits the target itself, distance is shortened to the hit point on its
        // surface. If something else blocks it, canHitTarget turns false and the craft keeps
        // flying even within range.
        if (Physics.Linecast(transform.position, target.position, out targetHit ))
        {
            canHitTarget=isHitTarget(targetHit, target);
            if (canHitTarget)//能打到本体
            {
                distanceToTarget = Vector3.Distance(transform.position, targetHit.point);
            }
        }

        targetPos = target.position - transform.position;
        targetPos = targetPos.normalized;

        // Avoidance and thrust run only while flying: when alwaysFly is set, when beyond range, or
        // when the line to the target is blocked.
        bool fly = alwaysFly || distanceToTarget > range || canHitTarget==false;
        if (fly)
        {
            //射线探测前方障碍物
            avoidDistance = Mathf.Clamp(GetComponent<Rigidbody>().velocity.magnitude * speed, selfRadius, 10);
            // Hits on the craft itself or on the target do not count as obstacles.
            if (Physics.SphereCast(transform.position, selfRadius, transform.forward, out myRaycastHit, avoidDistance) && myRaycastHit.transform != transform && isHitObstacle(myRaycastHit))
            {
                // Adds the surface normal, scaled by avoidOffset, to the unit direction so the
                // heading swings away from the obstacle. A large avoidOffset outweighs the pull
                // toward the target.
                targetPos +=myRaycastHit.normal* avoidOffset;
            }
        }

        //实际角度
        Quaternion orientation=Quaternion.identity;
        // LookRotation needs a non-zero vector. When the avoidance term exactly cancels the
        // direction, the craft turns toward the identity rotation instead.
        if(targetPos!=Vector3.zero){
            orientation = Quaternion.LookRotation(targetPos);
        }
        // The Slerp fraction is fixedDeltaTime*0.01*angleSpeed. Example: a 0.02 step with
        // angleSpeed 100 closes 2% of the remaining angle each step.
        transform.rotation = Quaternion.Slerp(transform.rotation, orientation, Time.fixedDeltaTime * 0.01f * angleSpeed);

        //飞行
        if (fly)
        {
            // The force is scaled by mass, so acceleration before drag equals speed whatever the
            // mass.
            GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * (GetComponent<Rigidbody>().mass * speed));
        }
    }

    /// <summary>
    /// 射线碰到了目标
    /// </summary>
    /// <param name="hit"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public bool isHitTarget(RaycastHit hit, Transform target)
    {
        // With accurateTarget, only the exact collider transform counts. Otherwise a hit on the
        // rigidbody's transform, a child collider, or a parent of the target also counts.
        if (accurateTarget)
        {
            return hit.collider.transform == target;
        }
        else
        {
			if(hit.transform == target){
				return true;
			}
			if(hit.collider.transform == target){
				return true;
			}
            if (hit.collider.transform.IsChildOf(target))
            {
                return true;
            }
            if (target.IsChildOf(hit.collider.transform))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 碰到了障碍物
    /// </summary>
    /// <param name="hit"></param>
    /// <returns></returns>
    bool isHitObstacle(RaycastHit hit)
    {
        return !isHitTarget(hit, target);
    }

    /// <summary>
    /// Turns by fixedDeltaTime*angleSpeed degrees on each fixed update until the z Euler angle is
    /// within 1 degree of its start value plus angle. pitch and yaw do the same on x and y.
    /// </summary>
    IEnumerator roll(float angle)
    {
        bool dir = angle > 0;
        float idAngle = transform.rotation.eulerAngles.z + angle;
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
    IEnumerator pitch(float angle)
    {
        bool dir = angle > 0;
        float idAngle = transform.rotation.eulerAngles.x + angle;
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
    IEnumerator yaw(float angle)
    {
        bool dir = angle > 0;
        float idAngle = transform.rotation.eulerAngles.y + angle;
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
    /// Slerps the position toward a point distance units above the start on each fixed update,
    /// looping until the position equals that point.
    /// </summary>
    IEnumerator upDown(float distance)
    {
        Vector3 offset = new Vector3(0, distance, 0);
        Vector3 pos = transform.position + offset;
        while (transform.position != pos)
        {
            transform.position = Vector3.Slerp(transform.position, pos, Time.fixedDeltaTime * angleSpeed);
            yield return new WaitForFixedUpdate();
        }
    }
}
