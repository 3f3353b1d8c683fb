// Plain stand-in for the Unity engine: namespaces the game imports without using a type
// from them (UnityEngine.UI, UnityEditor), and the active scene's root objects.
namespace UnityEngine.UI { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects()
        {
            var roots = new System.Collections.Generic.List<GameObject>();
            foreach (GameObject go in UnityEngine.StandIn.Engine.Live()) if (go.transform.parent == null) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(); }
    }
}
namespace UnityEditor { internal static class NamespacePlaceholder { } }
