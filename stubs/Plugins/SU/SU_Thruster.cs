// Stand-in for the space art pack's engine flame (SU_Thruster): StartThruster/StopThruster play and stop the
// flame's particle system, where the object has one.
using UnityEngine;

public class SU_Thruster : MonoBehaviour
{
    public void StartThruster()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        if (ps != null) ps.Play();
    }

    public void StopThruster()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        if (ps != null) ps.Stop();
    }
}
