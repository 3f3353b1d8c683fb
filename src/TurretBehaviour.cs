using UnityEngine;

/// <summary>
/// Aims a defence turret: its pitch part (the moving part that aircraft lock onto) turns toward
/// the target at the turret's lock speed. rayPos is the muzzle that line-of-fire checks start from.
/// </summary>
public class TurretBehaviour : MonoBehaviour
{
    public Transform target;
    public Transform pitch;
    public Transform rayPos;

    private float lookSpeed = 1f;

    /// <summary>
    /// Speed from the turret's sample (Ship.lockSpeed); higher turns faster.
    /// </summary>
    public void initLookSpeed(float speed)
    {
        lookSpeed = speed;
    }

    void Update()
    {
        if (target == null)
        {
            return;
        }
        Transform head = pitch != null ? pitch : transform;
        Vector3 dir = target.position - head.position;
        if (dir.sqrMagnitude < 0.0001f)
        {
            return;
        }
        head.rotation = Quaternion.Slerp(head.rotation, Quaternion.LookRotation(dir), Mathf.Clamp(lookSpeed * Time.deltaTime, 0f, 1f));
    }
}
