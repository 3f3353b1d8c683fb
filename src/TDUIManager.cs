/*
 * Keeps a table of this object's direct children by name and shows one of them at a time. On Start
 * it fills the static UI table from the child names, then switches to the inspector-chosen entry
 * tag. switchTo looks up a child by the enum member's name, hides the shown one through its
 * UIInterface and shows the new one. The table and current UI are static, so a later Start on
 * another instance replaces them.
 */
using UnityEngine;
using System.Collections;

public class TDUIManager : MonoBehaviour
{
    private static Transform _cacheTransform;
    public UiTag entry;

    public enum UiTag
    {
        None = 0,               //无UI
        PlanetInfo,             //星球信息
        BuildingInfo,           //建筑信息
        BuildingUpgrade,        //建筑升级
        BattleResult,            //战斗结算
    }

    public static GameObject currentUI = null;
    /// <summary>
    /// Maps a child object's name to its GameObject. A key must match a UiTag name for switchTo to
    /// find it.
    /// </summary>
    public static Hashtable UI = new Hashtable();

    /// <summary>
    /// Returns true when name equals any UiTag member name, compared case-sensitively.
    /// </summary>
    private bool checkUiName(string name)
    {
        System.Type tp = typeof(UiTag);
        System.Array ar = System.Enum.GetValues(tp);
        foreach (object ar_item in ar)
        {
            if (name.Equals(ar_item.ToString())) return true;
        }
        return false;
    }
    /// <summary>
    /// 查找组件内所有UiObject并记录，控制器自动调用
    /// </summary>
    private void initUI()
    {
        _cacheTransform = transform;

        UI.Clear();

        // Hashtable.Add throws on a duplicate key, so two children with the same name stop
        // initialization partway.
        foreach (Transform item in transform)
        {
            UI.Add(item.name, item.gameObject);
        }
    }
    /// <summary>
    /// 切换当前UI显示
    /// </summary>
    public static void switchTo(UiTag uiname)
    {
        if (uiname.Equals(UiTag.None))
        {
            if (currentUI != null)
            {
                currentUI.GetComponent<TorleVan.UI.UIInterface>().hide();
            }
            currentUI = null;
        }
        string name = uiname.ToString();

        // The Hashtable indexer returns null for a missing key. So a tag with no matching child,
        // including None after hiding unless a child is named None, stops here.
        if (UI[name] == null)
        {
            return;
        }

        if (name != null && UI[name] != null)
        {
            GameObject newUi = (GameObject)UI[name];

            TorleVan.UI.UIInterface newUc = newUi.GetComponent<TorleVan.UI.UIInterface>();

            if (currentUI != null)
            {
                // Choosing the UI that is already shown does nothing, so it is not hidden and
                // shown again.
                if (currentUI == newUi)
                {
                    return;
                }

                TorleVan.UI.UIInterface ui = currentUI.GetComponent<TorleVan.UI.UIInterface>();
                ui.hide();
                Debug.Log("[" + ui.name + "]hide");
            }

            currentUI = newUi;
            newUc.show();
        }
    }
    void Start()
    {
        initUI();
        switchTo(entry);
    }
}
