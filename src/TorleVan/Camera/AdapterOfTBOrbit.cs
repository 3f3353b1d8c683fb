/*
 * Keeps the orbit-camera settings for one view and copies them onto a TBOrbit in init. The start
 * view comes from a named preset in TBOrbit.locations, from a saved state, or from the orbit's
 * current angles plus a distance mode. saveState records the orbit's ideal yaw, pitch, distance
 * and position, so a later init with useLastView can put the camera back through recoverState. The
 * preset key is clonePersetName, or this object's name when that is empty. TBOrbitData is the
 * serializable yaw, pitch and distance snapshot that presets hold.
 */
using UnityEngine;
using TorleVan.Utils; 

namespace TorleVan.Camera{
    /// <summary>
    /// 第三人称相机对象，具有可配置的参数，在初始化时会存储相机最后的位置用于下次开启
    /// </summary>
    public class TBOrbitAdapter : SGT_MonoBehaviour
    {
        /// <summary>
        /// This snapshot's init flag is set only by saveState; init reads it to choose between a
        /// preset and the saved state.
        /// </summary>
        private TBOrbitState state;
        public ViewMode initViewMode;
        /// <summary>
        /// useLastView restores the saved state; usePersetView applies a preset only when the
        /// orbit's useRecoverView is also true.
        /// </summary>
        public bool useLastView = false;
        public bool usePersetView = false;

        public bool allowPanning = false;
        public bool invertPanningDirections = false;

        public Transform panningPlane;
        public bool pan_lockX = false;
        public bool pan_lockY = false;

        public bool clampYawAngle = false;

        public string clonePersetName = string.Empty;

        /// <summary>
        /// Both distances are multiplied by this transform's x scale in init, so a maximum of 20 at
        /// scale 3 becomes 60.
        /// </summary>
        public float minDistance = 1.0F;
        public float maxDistance = 20.0F;

        public bool allowPinchZoom = true;

        public bool allowMotion = true;
        public bool smoothMotion = true;

        public float panningSensitivity = 1f;
        public bool smoothPanning = true;
        public float smoothPanningSpeed = 8f;

        /// <summary>
        /// 水平旋转速度
        /// </summary>
        public float yawSensitivity = 10.0f;
        /// <summary>
        /// 垂直旋转速度
        /// </summary>
        public float pitchSensitivity = 10.0f;
       

        public float pinchZoomSensitivity = 2f;

        public bool clampPitchAngle = true;
        /// <summary>
        /// These limits are copied only when the matching clamp flag is on; otherwise the orbit
        /// keeps its own limits.
        /// </summary>
        public float minYaw = -75f;
        public float maxYaw = 75f;
        public float minPitch = -45f;
        public float maxPitch = 45f;

        public float smoothZoomSpeed = 2.0f;
        public float smoothOrbitSpeed = 4.0f;
        public float smoothFollowSpeed = 10f;

        public Vector3 positionOffset = Vector3.zero;
        // Use this for initialization
        void Awake()
        {
            
        }

        void Start()
        {          

        }

        /// <summary>
        /// Call this before leaving the view so recoverState has data to use; it also marks the
        /// state as initialised.
        /// </summary>
        public void saveState(TBOrbit orbit)
        {
            this.state.init = true;
            this.state.idealYaw = orbit.IdealYaw;
            this.state.idealPitch = orbit.IdealPitch;
            this.state.idealDistance = orbit.IdealDistance;
            this.state.position = orbit.transform.position;          
        }

        /// <summary>
        /// Builds the rotation with pitch on X, yaw on Y and no roll, taken from the saved state.
        /// </summary>
        public Quaternion getRotation()
        {
            return Quaternion.Euler(state.idealPitch, state.idealYaw, 0f);
            
        }
        public Vector3 getPosition()
        {
            return state.position;
        }

        /// <summary>
        /// Sets only the ideal angles and distance, which the orbit moves toward; its position is
        /// left alone.
        /// </summary>
        public void recoverView(TBOrbit orbit, TBOrbitData data)
        {
            orbit.IdealYaw = data.idealYaw;
            orbit.IdealPitch = data.idealPitch;
            orbit.IdealDistance = data.idealDistance;
        }

        /// <summary>
        /// Unlike recoverView, this also moves the orbit's transform to the saved position at once.
        /// </summary>
        public void recoverState(TBOrbit orbit)
        {
            orbit.IdealYaw = state.idealYaw;
            orbit.IdealPitch = state.idealPitch;
            orbit.IdealDistance = state.idealDistance;
            orbit.transform.position = state.position;
        }

        /// <summary>
        /// Settings are copied in groups. A group's detail values are written only when its flag is
        /// on, so a disabled feature keeps whatever values the orbit already had.
        /// </summary>
        public void init(TBOrbit orbit)
        {
            orbit.minDistance = this.minDistance * transform.localScale.x;
            orbit.maxDistance = this.maxDistance * transform.localScale.x;
            orbit.positionOffset = this.positionOffset;

            orbit.clampYawAngle = clampYawAngle;
            if (orbit.clampYawAngle)
            {
                orbit.minYaw = this.minYaw;
                orbit.maxYaw = this.maxYaw;
            }
            orbit.clampPitchAngle = this.clampPitchAngle;
            if (orbit.clampPitchAngle)
            {
                orbit.minPitch = this.minPitch;
                orbit.maxPitch = this.maxPitch;
            }

            orbit.allowPinchZoom = allowPinchZoom;
            if (orbit.allowPinchZoom)
            {
                orbit.pinchZoomSensitivity = pinchZoomSensitivity;
            }

            orbit.allowMotion = allowMotion;
            if (orbit.allowMotion)
            {
                orbit.smoothMotion = this.smoothMotion;
                // Sensitivities and smoothing speeds are applied only when smooth motion is on as
                // well.
                if (orbit.smoothMotion)
                {
                    orbit.yawSensitivity = this.yawSensitivity;
                    orbit.pitchSensitivity = this.pitchSensitivity;

                    orbit.smoothOrbitSpeed = this.smoothOrbitSpeed;
                    orbit.smoothFollowSpeed = this.smoothFollowSpeed;
                }
            }

            orbit.allowPanning = allowPanning;
            if (orbit.allowPanning)
            {
                orbit.panningSensitivity = this.panningSensitivity;
                orbit.panningPlane = this.panningPlane;
                orbit.pan_lockX = pan_lockX;

                orbit.pan_lockY = pan_lockY;
                orbit.invertPanningDirections = invertPanningDirections;

                orbit.smoothPanning = this.smoothPanning;
                orbit.smoothPanningSpeed = smoothPanningSpeed;
            }

            // The preset branch wins when the orbit allows recovery, presets are enabled here, and
            // the key exists. If the key is missing, control falls through to the branches below.
            if (orbit.useRecoverView && usePersetView && TBOrbit.locations.ContainsKey(string.IsNullOrEmpty(clonePersetName) ? gameObject.name : clonePersetName))
            {
                recoverView(orbit, TBOrbit.locations[string.IsNullOrEmpty(clonePersetName)?gameObject.name:clonePersetName]);
            }
            else if (this.useLastView && (this.state.init || TBOrbit.locations.ContainsKey(string.IsNullOrEmpty(clonePersetName) ? gameObject.name : clonePersetName)))
            {
                // On a first visit with no saved state, the preset is used if one exists;
                // otherwise the saved state is restored.
                if (!this.state.init && TBOrbit.locations.ContainsKey(string.IsNullOrEmpty(clonePersetName) ? gameObject.name : clonePersetName))
                {
                    recoverView(orbit, TBOrbit.locations[string.IsNullOrEmpty(clonePersetName) ? gameObject.name : clonePersetName]);
                }
                else
                {
                    recoverState(orbit);
                }
            }
            else
            {

                // Starting from the current angles keeps the camera from jumping; after this only
                // the distance is chosen.
                orbit.IdealYaw = orbit.Yaw;
                orbit.IdealPitch = orbit.Pitch;
                orbit.IdealDistance = orbit.Distance;

                // Example with min 1, max 20 and a current distance of 35: NEAR gives 1, FAR gives
                // 20, and AUTO or any other mode clamps to 20.
                switch (initViewMode)
                {
                    case ViewMode.NEAR_MODE:
                        orbit.IdealDistance = orbit.minDistance;
                        break;
                    case ViewMode.FAR_MODE:
                        orbit.IdealDistance = orbit.maxDistance;
                        break;
                    case ViewMode.AUTO_MODE:
                        orbit.IdealDistance = Mathf.Clamp(orbit.Distance, orbit.minDistance, orbit.maxDistance);
                        break;
                    default:
                        orbit.IdealDistance = Mathf.Clamp(orbit.Distance, orbit.minDistance, orbit.maxDistance);
                        break;
                }
            }
        }
    }
}

[System.Serializable]
public class TBOrbitData
{
    /// <summary>
    /// 目标角度 - 水平
    /// </summary>
    public float idealYaw;
    /// <summary>
    /// 目标角度 - 垂直
    /// </summary>
    public float idealPitch;
    /// <summary>
    /// 目标距离
    /// </summary>
    public float idealDistance;

    /// <summary>
    /// Copies the orbit's current ideal values so they can be stored as a preset.
    /// </summary>
    public void init(TBOrbit orbit)
    {
        this.idealYaw = orbit.IdealYaw;
        this.idealPitch = orbit.IdealPitch;
        this.idealDistance = orbit.IdealDistance;
    }
}
