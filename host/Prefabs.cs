// The prefab table: what Resources.Load finds for each prefab name the game loads, built once as a
// template and cloned by Instantiate.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Prefabs
    {
        static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type[]> table = new Dictionary<string, Type[]> {
        };

        public static UnityEngine.Object Get(string name, Type type)
        {
            GameObject go;
            if (made.TryGetValue(name, out go)) return go;
            Type[] comps;
            if (!table.TryGetValue(name, out comps)) return null;
            go = new GameObject(name);
            foreach (Type t in comps) go.AddComponent(t);
            Engine.MakePrefab(go);
            made[name] = go;
            return go;
        }
    }
}
