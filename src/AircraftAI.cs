/*
 * Flies a rigidbody toward target every physics step while pushing it away from whatever lies
 * ahead. avoidObstacle runs first: it sphere-casts forward, adds torque that turns the nose away
 * from the hit, and adds a repulsive force U = B / (distance/radius)^m. trackTarget3 then turns
 * the transform toward target. It adds forward thrust unless target is both visible and within
 * attackRange. Start must run before any physics step, because radius, avoidRange and B are
 * derived there from the collider and rigidbody.
 */
using UnityEngine;

public class AircraftAI : MonoBehaviour
{
    public bool intercept;
    public Transform target;
    
    public float U;
    public float B;

    public float attackRange;
    private float radius;
    private Vector3 obPoint = Vector3.zero;
    private float avoidRange;
    private float hight;
    private float width;
    /// <summary>
    /// Falloff exponent of the repulsion: with m = 2.5, halving the distance multiplies U by about
    /// 5.66.
    /// </summary>
    public float m = 2.5f;
    public float speed = 2f;
    public float lockSpeed = 2f;

    void Start () {
        // radius and avoidRange are built from the bounds diagonal length, so
        // they grow linearly with the collider size.
        radius = gameObject.GetComponent<Collider>().bounds.size.magnitude/2;
        // Since radius is half the bounds diagonal, avoidRange always equals 8 × radius; a
        // diagonal of 4 gives radius 2 and a scan reach of 16.
        avoidRange = gameObject.GetComponent<Collider>().bounds.size.magnitude*4f ;
        
        // The collider must be a BoxCollider, or this cast throws.
        hight = ((BoxCollider)GetComponent<Collider>()).size.y;
        // B is twice the thrust that trackTarget3 applies (mass × speed). With mass 1 and speed 2,
        // B = 4 against a thrust of 2, so repulsion equals twice the thrust when the obstacle is
        // one radius away (e = 1).
        B = 2f * GetComponent<Rigidbody>().mass * speed;
	}
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () {
        // Avoidance torque and force are queued before tracking sets rotation and thrust, and both
        // take effect in the same physics step.
        avoidObstacle();
        trackTarget3();
	}


    void blance() {

        // up.x is how far the local up axis leans sideways from world up; the torque about local
        // forward rolls the aircraft against that lean.
        Vector3 up = Vector3.up - transform.up;
        GetComponent<Rigidbody>().AddRelativeTorque(-Vector3.forward * up.x * lockSpeed);
    }
    
    bool isLookTarget(RaycastHit hit) {
        if (hit.transform == target
            || hit.collider.transform == target
            || hit.collider.transform.IsChildOf(target)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A missing target counts as in range.
    /// </summary>
    bool isTargetInRange() {
        if (target == null) {
            return true;
        }
        // Squared lengths avoid a square root: with attackRange 10, any sqrMagnitude below 100 is
        // in range.
        return (target.position-transform.position).sqrMagnitude < attackRange * attackRange;
    }


    void avoidObstacle() {
        Debug.DrawRay(transform.position, transform.forward * avoidRange, Color.red);
        RaycastHit hit=new RaycastHit();
        // The swept sphere matches the body's half-diagonal, so it finds obstacles the body would
        // clip, not just those on the centre line.
        if (Physics.SphereCast(transform.position,radius, transform.forward,out hit, avoidRange)) {
                
                obPoint = hit.point;
                //位置ベクトル取得
                Vector3 ray = transform.InverseTransformPoint(hit.point).normalized;
                // The hit point in local space, normalized: its x drives a yaw torque about local
                // down and its y a pitch torque about local right, each turning the nose away from
                // the hit.
                GetComponent<Rigidbody>().AddRelativeTorque(Vector3.down * ray.x * lockSpeed);
                GetComponent<Rigidbody>().AddRelativeTorque(Vector3.right * ray.y * lockSpeed);
                
                Vector3 sub = transform.position - hit.point;
                Vector3 dir = sub;
                dir.Normalize();
                // e is the distance in body radii. With radius 2, distance 4, m 2.5 and B 4: e =
                // 2, 2^2.5 ≈ 5.66, so U ≈ 0.71.
                float e = sub.magnitude / radius;
                U = B / Mathf.Pow(e, m);
                // The comparison is false only when U is NaN, so a NaN result adds no force.
                if (U == U ) {
                    GetComponent<Rigidbody>().AddForce(U * dir);
                }
                Debug.DrawRay(transform.position, U * dir, Color.cyan);
        } else {
            // Vector3.zero is the "no obstacle" marker that trackTarget tests for.
            obPoint = Vector3.zero;
        }
    }

    void avoidObstacle2() {
        Debug.DrawRay(transform.position, transform.forward * avoidRange, Color.red);
        RaycastHit hit;

        if (Physics.SphereCast(transform.position, radius, transform.forward, out hit, avoidRange)) {
            obPoint = hit.point;
            //位置ベクトル取得
            Vector3 ray = transform.InverseTransformPoint(hit.point).normalized;
            GetComponent<Rigidbody>().AddRelativeTorque(Vector3.down * ray.x * lockSpeed);
            GetComponent<Rigidbody>().AddRelativeTorque(Vector3.right * ray.y * lockSpeed);
            
            Vector3 sub = transform.position - hit.point;
            Vector3 dir = sub;
            dir.Normalize();
            float e = sub.magnitude / radius;
            U = B / Mathf.Pow(e, m);
            if (U == U) {
                GetComponent<Rigidbody>().AddForce(U * dir);
            }
            Debug.DrawRay(transform.position, U * dir, Color.cyan);
        } else {
            obPoint = Vector3.zero;
        }
    }
    void trackTarget3() {
        if (target == null) {
            return;
        }
        
        Vector3 nextPoint = target.position;
        Quaternion r = Quaternion.LookRotation(target.position - transform.position);
        // Uses fixedDeltaTime as it is called from FixedUpdate, so the turn rate follows the
        // physics step.
        transform.rotation = Quaternion.Lerp(transform.rotation, r, Time.fixedDeltaTime * lockSpeed);
        RaycastHit hit;
        // Thrust is withheld only when the line of sight lands on target or one of its children
        // and target is within attackRange; otherwise the aircraft keeps closing.
        if (Physics.Linecast(transform.position, target.position, out hit) && isLookTarget(hit) && isTargetInRange()) {
            return;
        }
        GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * GetComponent<Rigidbody>().mass * speed);
    }

    void trackTarget2() {
        
        Vector3 nextPoint = target.position;
        if (intercept) {
            // Lead aim: time to close = distance / relative speed, and the aim point is target's
            // position advanced by its velocity for that time. Distance 100 with relative speed 20
            // gives 5; a target velocity of (10,0,0) moves the aim point 50 along x.
            Vector3 k = target.GetComponent<Rigidbody>().velocity - GetComponent<Rigidbody>().velocity;
            if (k != Vector3.zero) {
                Vector3 sub = target.transform.position - transform.position;
                float v = sub.magnitude / k.magnitude;
                nextPoint = target.position + target.GetComponent<Rigidbody>().velocity * v;
            }
        }
        
        Vector3 ray = transform.InverseTransformPoint(nextPoint).normalized;
        
        GetComponent<Rigidbody>().AddRelativeTorque(Vector3.up * ray.x * lockSpeed);
        // Pitch is applied as an impulse, while yaw uses the default continuous force mode.
        GetComponent<Rigidbody>().AddRelativeTorque(Vector3.left * ray.y * lockSpeed, ForceMode.Impulse);
        GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * GetComponent<Rigidbody>().mass * speed);
    }
    void trackTarget() {
        if (target == null) {
            return;
        }
        
        float dis = transform.DistanceTo(target.position);

        Vector3 relative = transform.InverseTransformPoint(obPoint);

        // Steering toward the target happens only beyond avoidRange when obPoint lies ahead, or
        // beyond attackRange otherwise, and only if no obstacle is recorded or it is behind. When
        // obPoint is the zero marker, relative is the world origin seen from the aircraft, so that
        // choice follows the origin's side.
        bool maxDiffrence = (relative.z>0 ? dis > avoidRange: dis > attackRange) && (obPoint == Vector3.zero || transform.InverseTransformPoint(obPoint).z < 0);

        if (maxDiffrence) {
            Vector3 nextPoint = target.position;
            if (intercept) {
                Vector3 k = target.GetComponent<Rigidbody>().velocity - GetComponent<Rigidbody>().velocity;
                if (k != Vector3.zero) {
                    Vector3 sub = target.transform.position - transform.position;
                    float v = sub.magnitude / k.magnitude;
                    nextPoint = target.position + target.GetComponent<Rigidbody>().velocity * v;
                }
            }
            //位置ベクトル取得
            Vector3 ray = transform.InverseTransformPoint(nextPoint).normalized;

            GetComponent<Rigidbody>().AddRelativeTorque(Vector3.up * ray.x * lockSpeed);
            GetComponent<Rigidbody>().AddRelativeTorque(Vector3.left * ray.y * lockSpeed, ForceMode.Impulse);
        } 
        // Forward thrust is applied whether or not steering ran.
        GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * GetComponent<Rigidbody>().mass * speed);
    }
}
