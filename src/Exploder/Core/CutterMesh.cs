/*
 * Pairs a cutting mesh with its centroid point.
 */
using UnityEngine;

namespace Exploder.Core
{
        public struct CutterMesh
        {
                public Mesh mesh;
                public Vector3 centroid;
        }
}
