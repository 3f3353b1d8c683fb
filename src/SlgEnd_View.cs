/*
 * End screen shown after a battle. `Awake` registers the single static instance and its model.
 * `show` switches the status bar to battle mode, hides the orbit camera, starts a black alpha fade
 * and turns on the background; `hide` restores the camera and turns the background off. `back`
 * flags the gift icon on the main screen when the reward has not been taken, then returns there.
 */
using UnityEngine;
using System;
using TorleVan.UI;
using TorleVan.Effect;

public class SlgEnd_View : UIInterface {
    public static SlgEnd_View instance;
    public GameObject bg;
    SlgEnd_Model model;
    SlgNebulaBehaviour[] nebulas;
    public UIGrid boxGrid;
    public GameObject winMaster;
    private short[] sids = { 1, 21, 41 };
    void Awake() {
        instance = this;
        model = new SlgEnd_Model(this);
        initContext(model);
    }
	// Use this for initialization
	void Start () {
        nebulas = bg.GetComponentsInChildren<SlgNebulaBehaviour>();
    }

    /// <summary>
    /// With `b` false, the win marker is detached before Destroy. Destroy only finishes at the end
    /// of the frame, so detaching first lets `Reposition` lay out the remaining boxes without the
    /// marker.
    /// </summary>
    public void checkNeedMaster(bool b)
    {
        if (!b&&winMaster!=null)
        {
            winMaster.transform.parent = null;
            UnityEngine.Object.Destroy(winMaster.gameObject);
        }
        boxGrid.Reposition();
    }
    void OnDisable()
    {
    }

    void OnEnable()
    {
    }
	
    /// <summary>
    /// Four random digits from 0 to 3 followed by 0, for example 21300. Random.Range with integers
    /// excludes the upper bound.
    /// </summary>
    string getNebulaString()
    {
        string str = string.Empty;
        for (byte i = 0; i < 4; i++)
        {
            str += UnityEngine.Random.Range(0, 4).ToString();
        }
        str += "0";
        return str;
    }

    /// <summary>
    /// Each nebula gets a random entry from `sids` and its own newly generated string.
    /// </summary>
    void refreshNebula()
    {
        if (nebulas != null)
        {
            foreach (SlgNebulaBehaviour slgnb in nebulas)
            {
                if (slgnb != null)
                {
                    slgnb.refresh(sids[UnityEngine.Random.Range(0, sids.Length)], getNebulaString());
                }
            }
        }
    }

    public override void show()
    {
        if (StatusBar_View.statusBar != null)
        {
            StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.BATTLE);
            StatusBar_View.statusBar.show();
        }
        TBOrbit.mainOrbit.gameObject.SetActive(false);
        CameraFade.StartAlphaFade(Color.black, true, 1f, 0f);
        bg.SetActive(true);
        base.show();
    }
    public override void hide()
    {
        TBOrbit.mainOrbit.gameObject.SetActive(true);
        bg.SetActive(false);
        base.hide();
    }

    public override void back()
    {
        Debug.Log("SlgEnd_Model.IsGet=>>>"+SlgEnd_Model.IsGet);
        if (!SlgEnd_Model.IsGet)
        {
            MainScreen_Model.ShowSlgGiftIcon = true;
        }
        TorleVan.UI.UIManager.switchTo(UiTag.MainScreen);
    }
}
