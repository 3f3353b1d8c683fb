// Stand-in for the Exploder plugin's scene-wide exploder (Exploder.Utils.ExploderSingleton): the scene's
// ExploderObject, made when the scene has none.
using UnityEngine;

namespace Exploder.Utils
{
    public static class ExploderSingleton
    {
        static ExploderObject instance;

        public static ExploderObject ExploderInstance
        {
            get
            {
                if (instance == null)
                    instance = Object.FindObjectOfType<ExploderObject>();
                if (instance == null)
                    instance = new GameObject("Exploder").AddComponent<ExploderObject>();
                return instance;
            }
        }
    }
}
