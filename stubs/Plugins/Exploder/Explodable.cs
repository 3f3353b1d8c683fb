// Stand-in for the Exploder plugin's marker component (Exploder.Explodable): objects carrying it can be cracked.
using UnityEngine;

namespace Exploder
{
    public class Explodable : MonoBehaviour
    {
    }
}
