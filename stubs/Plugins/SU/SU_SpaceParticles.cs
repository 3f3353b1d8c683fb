// Stand-in for the space art pack's dust/fog particles around the camera (SU_SpaceParticles): pure drawing.
using UnityEngine;

public class SU_SpaceParticles : MonoBehaviour
{
}
