// Plain stand-in for the Unity engine (part 15): namespaces the game imports without using a type
// from them (UnityEngine.UI, UnityEngine.SceneManagement, UnityEditor).
namespace UnityEngine.UI { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SceneManagement { internal static class NamespacePlaceholder { } }
namespace UnityEditor { internal static class NamespacePlaceholder { } }
