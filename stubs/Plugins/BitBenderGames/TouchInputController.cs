// Stand-in for the mobile touch camera plugin's input reader (BitBenderGames.TouchInputController): enabled and
// disabled with the map; the stand-in screen sends it no touches.
using UnityEngine;

namespace BitBenderGames
{
    public class TouchInputController : MonoBehaviour
    {
    }
}
