/*
 * Camera view modes and the state record used by an orbiting camera.
 */
using TorleVan.Trigger;
using TorleVan.Utils;
using System;
using UnityEngine;
using SysObj = System.Object;

namespace TorleVan.Camera
{
    #region Mode
    public enum ViewMode
    {
        NONE,
        NEAR_MODE,
        FAR_MODE,
        AUTO_MODE
    }

    /// <summary>
    /// Holds target yaw, pitch and distance plus a position, with a flag that marks whether the
    /// state has been set.
    /// </summary>
    struct TBOrbitState
    {
        public bool init;
        public float idealYaw;
        public float idealPitch;
        public float idealDistance;
        public Vector3 position;
    }
    #endregion
}
