/*
 * Extension methods the scripts call as if they were members: FindChild looks for a descendant
 * of a GameObject by name (children before their children, inactive ones too) and gives null when there is none;
 * DistanceTo measures from a Transform to a point; Get and GetRandom read an item of a List.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensionMethods
{
    public static GameObject FindChild(this GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
        }
        foreach (Transform child in go.transform)
        {
            GameObject found = FindChild(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}

public static class ExtensionMethods
{
    public static float DistanceTo(this Transform transform, Vector3 point)
    {
        return Vector3.Distance(transform.position, point);
    }

    public static T Get<T>(this List<T> list, int index)
    {
        return list[index];
    }

    public static T GetRandom<T>(this List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
