// Stand-in for the space art pack's spaceship script (SU_Spaceship): enabled when the flagship flies; its engine
// effects are drawn by SU_Thruster, so it has nothing of its own to do.
using UnityEngine;

public class SU_Spaceship : MonoBehaviour
{
}
