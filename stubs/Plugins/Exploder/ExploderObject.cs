// Stand-in for the Exploder plugin's exploder (Exploder.ExploderObject): Crack takes the Explodable objects
// within Radius of the exploder; ExplodeCracked replaces each with its fragments (kept in the FragmentPool).
using System.Collections.Generic;
using UnityEngine;

namespace Exploder
{
    public class ExploderObject : MonoBehaviour
    {
        public enum ExplosionState
        {
            ExplosionStarted
        }

        public float Radius = 10f;
        readonly List<GameObject> cracked = new List<GameObject>();

        public void Crack()
        {
            cracked.Clear();
            foreach (Explodable e in Object.FindObjectsOfType<Explodable>())
            {
                if (Vector3.Distance(e.transform.position, transform.position) <= Radius)
                    cracked.Add(e.gameObject);
            }
        }

        public void ExplodeCracked()
        {
            foreach (GameObject go in cracked)
            {
                if (go == null) continue;
                FragmentPool.Get().Add(go);
                go.SetActive(false);
            }
            cracked.Clear();
        }
    }
}
