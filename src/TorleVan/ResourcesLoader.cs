/*
 * Loads prefabs from Resources by name and keeps each one found, so a name is looked up once.
 * loadInstance puts a new copy in the scene. rentObject reuses a copy given back under the same
 * name with returnObjectByName, which keeps it inactive until then, and makes a new one when
 * none is left; copies destroyed in the meantime, by a scene change, are skipped. The global
 * alias lets the callers outside namespace TorleVan name it without the namespace.
 */
global using ResourcesLoader = TorleVan.ResourcesLoader;

using System.Collections.Generic;
using UnityEngine;

namespace TorleVan
{
    public class ResourcesLoader
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Stack<GameObject>> pool = new Dictionary<string, Stack<GameObject>>();

        // Null, with a warning, for a name that has no prefab.
        public static GameObject load(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            GameObject prefab;
            if (!prefabs.TryGetValue(path, out prefab))
            {
                prefab = Resources.Load(path) as GameObject;
                if (prefab == null)
                {
                    Debug.LogWarning("no prefab " + path);
                    return null;
                }
                prefabs.Add(path, prefab);
            }
            return prefab;
        }

        public static GameObject loadInstance(string path)
        {
            GameObject prefab = load(path);
            return prefab == null ? null : (GameObject)GameObject.Instantiate(prefab);
        }

        public static GameObject loadInstance(string path, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = load(path);
            return prefab == null ? null : (GameObject)GameObject.Instantiate(prefab, position, rotation);
        }

        public static GameObject rentObject(string path, Vector3 position, Quaternion rotation)
        {
            Stack<GameObject> copies;
            if (path != null && pool.TryGetValue(path, out copies))
            {
                while (copies.Count > 0)
                {
                    GameObject go = copies.Pop();
                    if (go != null)
                    {
                        go.transform.position = position;
                        go.transform.rotation = rotation;
                        go.SetActive(true);
                        return go;
                    }
                }
            }
            return loadInstance(path, position, rotation);
        }

        public static void returnObjectByName(string path, GameObject go)
        {
            go.SetActive(false);
            Stack<GameObject> copies;
            if (!pool.TryGetValue(path, out copies))
            {
                copies = new Stack<GameObject>();
                pool.Add(path, copies);
            }
            copies.Push(go);
        }
    }
}
