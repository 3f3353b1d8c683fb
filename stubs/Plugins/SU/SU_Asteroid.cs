// Stand-in for the space art pack's asteroid (SU_Asteroid): a rock with hit points that dredgers mine down.
using UnityEngine;

public class SU_Asteroid : MonoBehaviour
{
    public int HP = 100;
}
