/*
 * Matches the UIRoot's manual height to the screen and scales the 3D camera's field of view by the
 * same ratio to ManualHeight.
 */
using System;
using UnityEngine;

public class AdaptiveScreen3D : MonoBehaviour
{
    public UIRoot uiRoot;
    public Camera camera3d;
    public int ManualWidth = 960;

    public int ManualHeight = 640;

    void Start()
    {
    }
    void AdaptiveUI()
    {
        if (uiRoot != null)
        {
            if ((System.Convert.ToSingle(Screen.height) / Screen.width) > (System.Convert.ToSingle(ManualHeight) / ManualWidth))
            {
                uiRoot.manualHeight = Mathf.RoundToInt(System.Convert.ToSingle(ManualWidth) / Screen.width * Screen.height);

            }
            else
            {
                uiRoot.manualHeight = ManualHeight;
            }
            
            // In the else branch the scale is 1 and the field of view stays 60. With the defaults,
            // a screen 1080 wide and 1920 high gives 1707 / 640 ≈ 2.67, for a field of view of
            // about 160.
            float scale = System.Convert.ToSingle(uiRoot.manualHeight) / ManualHeight;
            camera3d.fieldOfView = 60f * scale;
        }
    }
}
