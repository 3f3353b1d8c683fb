// Stand-in for the Exploder plugin's fragment pool (Exploder.FragmentPool): holds the fragments of exploded
// objects (one blank piece per object, nothing to draw) until they are deactivated or destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace Exploder
{
    public class FragmentPool : MonoBehaviour
    {
        public static FragmentPool Instance;
        readonly List<GameObject> fragments = new List<GameObject>();

        internal static FragmentPool Get()
        {
            if (Instance == null)
                Instance = new GameObject("FragmentRoot").AddComponent<FragmentPool>();
            return Instance;
        }

        internal void Add(GameObject source)
        {
            GameObject f = new GameObject(source.name + "_fragment");
            f.transform.parent = transform;
            f.transform.position = source.transform.position;
            f.transform.rotation = source.transform.rotation;
            fragments.Add(f);
        }

        public void DeactivateFragments()
        {
            foreach (GameObject f in fragments)
                if (f != null) f.SetActive(false);
        }

        public void DestroyFragments()
        {
            foreach (GameObject f in fragments)
                if (f != null) Destroy(f);
            fragments.Clear();
        }
    }
}
