/*
 * Flies toward target, detouring around obstacles by setting rotation directly and pushing with
 * force. Each physics step aims _idealRot at target when the line of sight reaches it and no
 * detour is pending. When a forward ray within scanDistance hits something, it asks RayDetection
 * for an escape turn and remembers the hit in currentObstacleCheckPoint, keeping the detour until
 * that point falls behind. Rotation eases toward _idealRot. Forward force shrinks with the
 * remaining angle and stops once target is visible within range with no detour. init copies tuning
 * from a Ship.
 */
using UnityEngine;

/// <summary>
/// 氏ぬまで回避行動を取り続ける
/// </summary>
public class Airway : MonoBehaviour
{
    public Transform target;
    /// <summary>
    /// Assigning through this property also re-aims _idealRot at the new target; writing the public
    /// field directly does not.
    /// </summary>
    public Transform Target {
        get { return target; }
        set {
            target = value;
            if (target != null) {
                _idealRot = Quaternion.LookRotation(target.position - transform.position);
            }
        }
    }
    /// <summary>
    /// Stopping distance; init clamps it to 1–100, so a ship range of 250 becomes 100 and 0.5
    /// becomes 1.
    /// </summary>
    public float range=1f;
    /// <summary>
    /// Written each physics step and read by inRange.
    /// </summary>
    public float distanceToTarget;
    public float checkRange = 0.1f;
    public float scanDistance=20f;
    public float speed = 2f;
    public float angleSpeed = 10f;
    /// <summary>
    /// Degrees between fan rays in RayDetection; with 1 the fan tries 90 angles (0–89) with four
    /// rays each. Also feeds getShipAngleOffset.
    /// </summary>
    private float angleStep = 1f;

    public float m = 2.5f;
    public float U;
    public float B;

    public Quaternion _idealRot=Quaternion.identity;

    /// <summary>
    /// Zero means no detour; otherwise it holds the obstacle hit that ends the detour once it is
    /// behind.
    /// </summary>
    Vector3 currentObstacleCheckPoint = Vector3.zero;

    Quaternion targetRot=Quaternion.identity;

    public void init(Ship ship) {
        range = Mathf.Clamp(ship.range,1f,100f);
        // Ship speed is scaled by 5 for this force model.
        speed = ship.speed*5;
        angleSpeed = ship.lockSpeed;
    }

    /// <summary>
    /// Compares this object's rotation with target's own rotation, not the direction toward it;
    /// returns 0 without a target.
    /// </summary>
    public float getAngleToTarget() {
        if (target != null) {
            return Mathf.Abs(Quaternion.Angle(transform.rotation, target.rotation));
        }
        return 0;
    }
    void Start() {

        // Without a target, the ideal heading is the current one.
        _idealRot = transform.rotation;
        if (target != null) {
            transform.LookAt(target);
            _idealRot = Quaternion.LookRotation(target.position - transform.position);
        }
        if (gameObject.GetComponent<Collider>() != null) {
            // Bounds size halved, the same scale as AircraftAI's radius.
            checkRange = gameObject.GetComponent<Collider>().bounds.size.magnitude/2 ;
        }

        
    }

    public bool inRange() {
        if (target == null) {
            return false;
        }
        return distanceToTarget < range;
    }
    /// <summary>
    /// Fans rays out in 1-degree steps up to 89 degrees; the first clear ray in the pitch pair and
    /// in the Y-axis pair sets that pair's escape turn, and the pair with the smaller angle wins.
    /// </summary>
    Quaternion RayDetection() {
        Vector3 localPos = transform.position;
        Vector3 fwd = transform.forward;
        Vector3 rayR = fwd;
        Vector3 rayL = fwd;
        Vector3 rayU = fwd;
        Vector3 rayD = fwd;
        Quaternion rotR = Quaternion.identity;
        Quaternion rotL = Quaternion.identity;
        Quaternion rotU = Quaternion.identity;
        Quaternion rotD = Quaternion.identity;
        Quaternion onlyOneN = Quaternion.identity;
        Quaternion onlyOneA = Quaternion.identity;

        // Both start at 90, above any fan angle (at most 89), so the first clear ray in a pair
        // always sets that pair's turn. If neither pair finds a clear ray, both stay 90 and the
        // tie returns identity, meaning no turn.
        float minAngleN = 90;
        float minAngleA = 90;
        float rayAngle;
        bool hitN = false;
        bool hitA = false;
        RaycastHit lastHitN = new RaycastHit();
        RaycastHit lastHitA = new RaycastHit();

        for (float i = 0; i < 90; i += angleStep) {
            rayL = fwd;
            rayR = fwd;
            rayU = fwd;
            rayD = fwd;
            // Yaw rays rotate about world Y, while pitch rays rotate about the object's own right
            // axis.
            rotL = Quaternion.Euler(0, i, 0);
            rotR = Quaternion.Euler(0, -i, 0);
            rotU = Quaternion.AngleAxis(i, transform.right);
            rotD = Quaternion.AngleAxis(-i, transform.right);

            rayR = rotR * rayR;
            rayL = rotL * rayL;
            rayD = rotD * rayD;
            rayU = rotU * rayU;
            RaycastHit ray = new RaycastHit();
            // Until a clear ray is found, each blocked hit is stored in lastHitN, so the offset is
            // computed from the most recent blocked ray in that pair.
            if (!hitN && !Physics.Raycast(localPos, rayU, out ray)) {
                hitN = true;
                rayAngle = Mathf.Abs(i);
                if (rayAngle <= minAngleN) {
                    minAngleN = rayAngle;
                    float aOffset = getShipAngleOffset(lastHitN);
                    // The turn overshoots the first clear angle by the body-size offset, so the
                    // whole body clears the edge, not just the centre ray.
                    onlyOneN = Quaternion.AngleAxis(Mathf.Clamp(i + aOffset,-360,360), transform.right);
                }
            } else {
                lastHitN = ray;
            }

            if (!hitN && !Physics.Raycast(localPos, rayD, out ray)) {
                hitN = true;
                rayAngle = Mathf.Abs(i);
                if (rayAngle <= minAngleN) {
                    minAngleN = rayAngle;
                    float aOffset = getShipAngleOffset(lastHitN);
                    // Mirror of the upward case: both angle and offset are negated for the
                    // downward turn.
                    onlyOneN = Quaternion.AngleAxis(Mathf.Clamp(-i - aOffset,-360,360), transform.right);
                }
            } else {
                lastHitN = ray;
            }

            if (!hitA && !Physics.Raycast(localPos, rayL, out ray)) {
                hitA = true;
                rayAngle = Mathf.Abs(i);
                if (rayAngle <= minAngleA) {
                    minAngleA = rayAngle;
                    float aOffset = getShipAngleOffset(lastHitA);
                    onlyOneA = Quaternion.Euler(0, Mathf.Clamp(i + aOffset, -360, 360), 0);
                }
            } else {
                lastHitA = ray;
            }
            if (!hitA && !Physics.Raycast(localPos, rayR, out ray)) {
                hitA = true;
                rayAngle = Mathf.Abs(i);
                if (rayAngle <= minAngleA) {
                    minAngleA = rayAngle;
                    float aOffset = getShipAngleOffset(lastHitA);
                    onlyOneA = Quaternion.Euler(0, Mathf.Clamp(-i - aOffset, -360, 360), 0);
                }
            } else {
                lastHitA = ray;
            }

        }
        // A tie goes to the pitch turn.
        if (minAngleN <= minAngleA) {
            return onlyOneN;
        }
        return onlyOneA;

    }

    /// <summary>
    /// theta is the incidence angle of the blocked ray against the surface normal, and l is a
    /// lateral distance derived from it and the hit distance. The result is the angle, in degrees,
    /// whose arc on a circle of radius l is as long as the body's bounds diagonal: size 2 with l 20
    /// gives 2/20 rad ≈ 5.73°. Without a collider there is no offset.
    /// </summary>
    float getShipAngleOffset(RaycastHit lastHit) {
        if (transform.GetComponent<Collider>() != null) {
            Vector3 localPos = transform.position;

            Vector3 r = lastHit.point - localPos;
            Vector3 reflect = Vector3.Reflect(r, lastHit.normal);
            
            // Mathf.Sin and Mathf.Cos take radians, so theta is converted from degrees here.
            float theta = (180 - Mathf.Abs(Vector3.Angle(r, reflect))) / 2;
            float m = Mathf.Sin(theta * Mathf.Deg2Rad) * lastHit.distance;
            float l = Mathf.Abs(m / Mathf.Cos(((angleStep + 90) - theta) * Mathf.Deg2Rad));

            float theta2 = transform.GetComponent<Collider>().bounds.size.magnitude * 180 / (Mathf.PI * l);
            return theta2;
        }
        return 0;
    }

    /// <summary>
    /// Derives L (at) and S (angle) from lastHit and angleStep, then applies the same arc formula
    /// as the public overload below, with the bounds diagonal as A, returning the absolute rate.
    /// </summary>
    float getAngleSpeed(RaycastHit lastHit, float angleStep) {
        Vector3 localPos = transform.position;

        Vector3 r = lastHit.point - localPos;
        Vector3 reflect = Vector3.Reflect(r, lastHit.normal);
        float theta = (180 - Mathf.Abs(Vector3.Angle(r, reflect))) / 2;
        float m = Mathf.Sin(theta) * lastHit.distance;
        float l = m / Mathf.Cos((angleStep + 90) - theta);

        float at = Mathf.Sin(angleStep) * l;//辺の長さ

        float angle = (at / Mathf.Tan(angleStep));

        float C = GetComponent<Collider>().bounds.size.magnitude;
        float theta2 = (at + C / 2) / angle;
        float theta3 = Mathf.Atan(theta2);
        float theta4 = theta3 / Mathf.PI * 180;

        float R = (Mathf.Pow(at + C / 2, 2) + Mathf.Pow(angle, 2)) / (2 * (at + C / 2));

        float targetAngle = 180 - 2.0f * (90 - theta4);
        float circumference = 2 * Mathf.PI * R * (theta4 * 2) / 360f;

        float sp = circumference / speed;
        return Mathf.Abs(targetAngle / (sp));
    }
    /// <summary>
    /// Turn rate for an arc that leaves straight ahead and passes a point S ahead and L + A/2
    /// aside. R = (y² + S²) / 2y is that circle's radius, and the turn swept is 2 × theta4. With S
    /// = 10, L + A/2 = 10 and speed 5: theta4 = 45°, R = 10, turn 90°, arc ≈ 15.71, time ≈ 3.14,
    /// rate ≈ 28.6 degrees per unit time.
    /// </summary>
    public float getAngleSpeed(float speed,float S,float L,float A) {
        float theta2 = (L + A / 2) / S;
        float theta3 = Mathf.Atan(theta2);
        float theta4 = theta3 / Mathf.PI * 180;

        float R = (Mathf.Pow(L + A / 2, 2) + Mathf.Pow(S, 2)) / (2 * (L + A / 2));

        float targetAngle = 180 - 2.0f * (90 - theta4);
        float circumference = 2 * Mathf.PI * R * (theta4 * 2) / 360f;

        float sp = circumference / speed;
        return targetAngle / (sp);
    }
    /// <summary>
    /// With a target set, every object except the target itself counts as an obstacle; the tag
    /// check only returns earlier.
    /// </summary>
    bool isObstacle(Transform obj) {
        if (target == null) {
            return false;
        }
        if (obj.CompareTag("TAG_OBSTACLE")) {
            return true;
        } else if (obj != target) {
            return true;
        }
        return false;
    }
    bool IsLookTarget(RaycastHit hit) {
        if (hit.transform == target
            || hit.collider.transform == target
            || hit.collider.transform.IsChildOf(target)) {
            return true;
        }
        return false;
    }

    void FixedUpdate() {
        if (!gameObject.activeSelf) {
            return;
        }
        if (target == null) {
            return;
        }
        targetRot = Quaternion.LookRotation(target.position - transform.position);

        //次ターゲットへ直線できる範囲に入る場合は
        if (currentObstacleCheckPoint != Vector3.zero) {
            // A local z of zero or less means the detour point is level with or behind the object,
            // so the detour ends and aim returns to target.
            float relative = transform.InverseTransformPoint(currentObstacleCheckPoint).z;
            if (relative <= 0f) {
                currentObstacleCheckPoint = Vector3.zero;
                _idealRot = targetRot;
            }
        }
        bool isLookTarget = false;
        RaycastHit hit;
        isLookTarget = Physics.Linecast(transform.position, target.position, out hit) && IsLookTarget(hit);


        if (currentObstacleCheckPoint == Vector3.zero && isLookTarget) {
            _idealRot = targetRot;
        } else if (Physics.Raycast(transform.position, transform.forward, out hit, scanDistance) && currentObstacleCheckPoint == Vector3.zero) {
            Quaternion rayResult = RayDetection();
            // The escape turn is a world-space delta applied on top of the current heading.
            _idealRot = rayResult * transform.rotation;

            currentObstacleCheckPoint = hit.point;
        } else if (currentObstacleCheckPoint == Vector3.zero) {
            _idealRot = targetRot;
        }

        float angleN = 0;

        // The lerp fraction per step is fixedDeltaTime × angleSpeed × 0.1; with 0.02 and 10 that
        // is 0.02, or 2% of the remaining turn.
        Quaternion fixedRot = Quaternion.Lerp(transform.rotation, _idealRot, Time.fixedDeltaTime * angleSpeed*0.1f);
        // Unity's quaternion equality tests the dot product, which fails for NaN components, so a
        // NaN result snaps straight to _idealRot.
        if (fixedRot == fixedRot) {
            transform.rotation = fixedRot;
        } else {
            transform.rotation = _idealRot;
        }
        angleN = Quaternion.Angle(transform.rotation, _idealRot);

        // When the forward scan ran, hit holds its result instead of the line-of-sight one; either
        // way, the hit point is used only when it is the target itself.
        if (hit.transform != null) {
            if (hit.transform == target) {
                distanceToTarget = transform.DistanceTo(hit.point);
            } else {
                distanceToTarget = transform.DistanceTo(target.position);
            }
        } else {
            distanceToTarget = transform.DistanceTo(target.position);
        }
        // Thrust scales with alignment: 90° still to turn gives 0.5, and 180° gives 0.
        float speedTweak = 1 - Mathf.Abs(angleN) / 180f;

        Vector3 forwardForce = transform.forward * GetComponent<Rigidbody>().mass * speed * speedTweak;

        Vector3 backForce = Vector3.zero;
        if (!isLookTarget && angleN > 0) {

            if (gameObject.GetComponent<Rigidbody>().velocity.sqrMagnitude > 0) {
                // Braking is mass × speedTweak, without speed, so with speed 10 the net push is 9
                // × mass × speedTweak.
                backForce = -transform.forward * GetComponent<Rigidbody>().mass * speedTweak;
            }
        }
        Vector3 finalForce = forwardForce + backForce;
        // Force is skipped only when target is within range, visible, and no detour is pending.
        if (distanceToTarget>range|| !isLookTarget || currentObstacleCheckPoint != Vector3.zero) {
            GetComponent<Rigidbody>().AddForce(finalForce);
        }

    }
}
