// Stand-in for the Space Graphics Toolkit base behaviour (SGT_MonoBehaviour) that some game scripts derive from;
// they use nothing of it beyond MonoBehaviour. The toolkit's enums are in src/SGT_PackerEnums.cs and src/SGT_RenderEnums.cs.
using UnityEngine;

public class SGT_MonoBehaviour : MonoBehaviour
{
}
