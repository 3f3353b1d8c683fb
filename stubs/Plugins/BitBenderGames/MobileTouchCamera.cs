// Stand-in for the mobile touch camera plugin's camera (BitBenderGames.MobileTouchCamera): a top-down camera kept
// above the rectangle BoundaryMin..BoundaryMax (x, z). The enums it is set with are in src/BitBenderGames.
using UnityEngine;

namespace BitBenderGames
{
    public class MobileTouchCamera : MonoBehaviour
    {
        public Vector2 BoundaryMin = new Vector2(-10, -10);
        public Vector2 BoundaryMax = new Vector2(10, 10);

        public Camera Cam { get { return GetComponent<Camera>(); } }
        public Transform Transform { get { return transform; } }

        // Puts the camera back inside the boundaries after it was moved by script.
        public void ResetCameraBoundaries()
        {
            Vector3 p = transform.position;
            p.x = Mathf.Clamp(p.x, BoundaryMin.x, BoundaryMax.x);
            p.z = Mathf.Clamp(p.z, BoundaryMin.y, BoundaryMax.y);
            transform.position = p;
        }

        // The tilt follows the zoom; the stand-in screen never pinches, so the zoom and its tilt are unchanged.
        public void ResetZoomTilt()
        {
        }
    }
}
