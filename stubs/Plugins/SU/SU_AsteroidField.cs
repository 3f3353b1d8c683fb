// Stand-in for the space art pack's asteroid field (SU_AsteroidField): its asteroids are the SU_Asteroid objects
// below it; getNearestAsteroid picks the active one closest to a point.
using UnityEngine;

public class SU_AsteroidField : MonoBehaviour
{
    public Transform getNearestAsteroid(Vector3 pos)
    {
        Transform nearest = null;
        float best = float.MaxValue;
        foreach (SU_Asteroid a in GetComponentsInChildren<SU_Asteroid>())
        {
            float d = Vector3.Distance(pos, a.transform.position);
            if (d < best)
            {
                best = d;
                nearest = a.transform;
            }
        }
        return nearest;
    }
}
