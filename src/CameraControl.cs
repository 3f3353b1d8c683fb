/*
 * On Start, fetches the orbit, pan, pinch-zoom and follow components from this object into
 * statics. switchViewMode then enables exactly one set: orbit alone, pan with pinch zoom, or
 * follow. Because these are statics, Start must have run before switchViewMode is called.
 */
using UnityEngine;
using TorleVan;

public class CameraControl : MonoBehaviour
{
    public enum CameraMode
    {
        ORBIT_VIEW = 0,
        BATTLE_PAN_VIEW,
        BATTLE_STARSHIP_VIEW,
    }
    public static TBOrbit mainOrbit;
    public static TBPan battleTBPan;
    public static TBPinchZoom battlePitch;
    public static SU_CameraFollow starShipFollow;

    /// <summary>
    /// Fixed Euler angles for the pan view: 60 degrees about x and 130 about y.
    /// </summary>
    private static Vector3 panCameraEuler = new Vector3(60, 130, 0);
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        mainOrbit = this.GetComponent<TBOrbit>();
        battleTBPan = this.GetComponent<TBPan>();
        battlePitch = this.GetComponent<TBPinchZoom>();
        starShipFollow = this.GetComponent<SU_CameraFollow>();
    }


    public static void switchViewMode(CameraMode mode)
    {
        if (mode == CameraMode.ORBIT_VIEW)
        {
            battlePitch.enabled = battleTBPan.enabled = false;
            starShipFollow.enabled = false;
            mainOrbit.enabled = true;
        }
        else if (mode == CameraMode.BATTLE_PAN_VIEW)
        {
            mainOrbit.enabled = false;
            starShipFollow.enabled = false;
            battlePitch.enabled = battleTBPan.enabled = true;
            // The fixed rotation is applied before FlyTo, so the pan flight starts at that angle
            // and heads for the pan target's position.
            battleTBPan.transform.rotation = Quaternion.Euler(panCameraEuler);
            battleTBPan.FlyTo(battleTBPan.target.position);
        }
        else if (mode == CameraMode.BATTLE_STARSHIP_VIEW)
        {
            mainOrbit.enabled = false;
            battlePitch.enabled = battleTBPan.enabled = false;
            starShipFollow.enabled = true;
        }
    }
}
