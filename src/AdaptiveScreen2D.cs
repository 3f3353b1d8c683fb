    /*
     * Sets the UIRoot's manual height from the screen's height-to-width ratio against a 640 and
     * 960 reference.
     */
    using System;
    using UnityEngine;

    public class AdaptiveScreen2D : MonoBehaviour
    {
        public UIRoot uiRoot;

        void Start()
        {
        }
        void AdaptiveUI()
        { 
            int initHeight = 960;
            int initWidth = 640;
            if (uiRoot != null)
            {
                // The values are cast to float so the division is not integer division. A screen
                // 1080 wide and 1920 high gives 1.78, which is above 0.667, so it gets round(960 /
                // 1080 * 1920) = 1707. A screen 1920 wide and 1080 high falls through to 640.
                if ((System.Convert.ToSingle(Screen.height) / Screen.width) > (System.Convert.ToSingle(initWidth) / initHeight))
                {
                    uiRoot.manualHeight = Mathf.RoundToInt(System.Convert.ToSingle(initHeight) / Screen.width * Screen.height);
                }
                else
                {
                    uiRoot.manualHeight = initWidth;
                }
            }
        }
    }
