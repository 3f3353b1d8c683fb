/*
 * Keeps one NGUI panel shown at a time and gives 3D-anchored widgets a parent. Awake stores the
 * instance as the static current one and registers each direct child by name, hooking its
 * fade-over event. switchTo looks panels up by the UiTag name, so child names must match the enum
 * names. addNode parents a widget under the panel for a tag.
 */
using UnityEngine;
using System.Collections.Generic;

//2.从Main入口进行3D和NGUI统一调度

public class DUIManager : MonoBehaviour {
    
    public static DUIManager current = null;
	public enum UiTag {
		None			= 0,
		MainScreen		= 1,
		DefendEdit		= 2,
		TurretFactory	= 3,
		Battle			= 4,
		ColonizeShip	= 5,
		BattleMode		= 6,
		StarMap			= 7,
		Formation		= 8,
        SlgMap          = 9,
	}
    [HideInInspector]
	public GameObject currentUI;
	private Dictionary<string,GameObject> UI = new Dictionary<string,GameObject>();

    void Awake()
    {
        
        current = this;
        
        initUI();
    }
    public static bool initOver = false;
    void initUI() {
        foreach (Transform item in transform) {
            // Add throws if two children have the same name.
            current.UI.Add(item.name, item.gameObject);
            var ui = item.gameObject.GetComponent<TorleVan.UI.UIInterface>();
            ui.onFadeOver += new TorleVan.UI.UIInterface.FadeOver(fadeOverAction);
        }
    }

    void fadeOverAction(string uiName, bool isVisible)
    {
        // Fade-outs are ignored until initOver is true; after that, a panel that finished fading
        // out is deactivated.
        if (!initOver)
            return;
        if (current.UI.ContainsKey(uiName) && current.UI[uiName] != null && !isVisible)
            current.UI[uiName].SetActive(false);
    }

    /// <summary>
    /// 切换UI界面，传入None关闭当前
    /// </summary>
	public static void switchTo(UiTag uiname) {     
        if (uiname.Equals(UiTag.None))
        {
            if (current.currentUI != null)
                current.currentUI.GetComponent<TorleVan.UI.UIInterface>().hide();
            current.currentUI = null;
            return;
        }
		string key=uiname.ToString();
        // A tag with no child of that name returns without switching.
        if (!current.UI.ContainsKey(key) || current.UI[key] == null) return;
		var ui=current.UI[key];
		if (ui != null) {
            // The target is activated before the old panel is hidden. Choosing the panel that is
            // already current leaves it as it is, without calling show again.
            if (!ui.activeSelf)
				ui.SetActive(true);
            var pl = ui.GetComponent<TorleVan.UI.UIInterface>();

			if (current.currentUI != null){
                if (current.currentUI == ui)
                    return;
                var pl2 = current.currentUI.GetComponent<TorleVan.UI.UIInterface>();
                pl2.hide();
			}
			current.currentUI = ui;
            pl.show();
		}
	}


    /// <summary>
    /// Does nothing before Awake has set current, and logs a warning for a tag that has no panel.
    /// </summary>
    public static void addNode(UiTag tag, GameObject uiObj) {
        string key = tag.ToString();
        if(current == null)
            return;
        if (!current.UI.ContainsKey(key) || current.UI[key] == null)
        {
            Debug.LogWarning("Not fund this UI:" + key);
            return;
        }
		GameObject UIParent=current.UI[key];
		uiObj.transform.parent=UIParent.transform;
		// Resetting the local transform puts the widget at the panel's origin with no rotation and
		// unit scale; DUIAdapter then sets its position each frame.
		uiObj.transform.localPosition=Vector3.zero;
		uiObj.transform.localRotation=Quaternion.identity;
		uiObj.transform.localScale=Vector3.one;
	}

}
