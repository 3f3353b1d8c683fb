/*
 * Unity component for the tech screen. Awake creates Evolve_Model and binds it, so the model
 * exists before any show. show turns on the model root and opens the tab held in the static
 * ClassIndex, treating 0 as the ship tab. hide turns the root off, and back returns to the main
 * screen. The model calls switchList and refreshModel.
 */
using TorleVan.UI;
using UnityEngine.UI;
using UnityEngine;

public class Evolve_View : UIInterface
{
    /// <summary>
    /// 飞船列表
    /// </summary>
    public GameObject shipList;
    /// <summary>
    /// 炮塔列表
    /// </summary>
    public GameObject turretList;
    /// <summary>
    /// 殖民飞船列表
    /// </summary>
    public GameObject colonizeList;
    /// <summary>
    /// 飞机展示器组件
    /// </summary>
    public TechStageBehaviour stage;
    /// <summary>
    /// 飞船舞台Root对象, 用于控制活动显示
    /// </summary>
    public GameObject modelRoot;
    private Evolve_Model model;
    void Awake()
    {
        model = new Evolve_Model(this);
        initContext(model);      
    }
    /// <summary>
    /// 切换List
    /// </summary>
    /// <param name="index"></param>
    public void switchList(int index)
    {
        // Indices 0 to 2 each show exactly one list; any other index hides all three.
        shipList.SetActive(index==0);
        turretList.SetActive(index == 1);
        colonizeList.SetActive(index == 2);
    }

    void Start()
    {

    }

    void OnDisable()
    {

    }

    void OnEnable()
    {
        
    }

    public void refreshModel(int classIndex,string modelPath1, string modelPath2)
    {
        // A missing stage logs an error rather than throwing, and no model is loaded.
        if (stage != null)
        {
            stage.refreshModel(classIndex,modelPath1, modelPath2);
        }
        else
        {
            Debug.LogError("stage is null");
        }
    }

    public override void show()
    {
        if (modelRoot != null)
        {
            modelRoot.SetActive(true);
        }
        // ClassIndex 0 means no tab has been chosen yet, so the ship tab opens. Because the index
        // is static, later shows reopen the last tab.
        if(Evolve_Model.ClassIndex==0) model.switchShipTech();
        else if(Evolve_Model.ClassIndex==Evolve_Model.INDEX_SHIP) model.switchShipTech();
        else if (Evolve_Model.ClassIndex == Evolve_Model.INDEX_COLONIZE) model.switchColonizeTech();
        else if (Evolve_Model.ClassIndex == Evolve_Model.INDEX_TURRET) model.switchTurretTech();
        base.show();
    }

    public override void hide()
    {
        if(modelRoot!=null)
        {
            modelRoot.SetActive(false);
        }
        base.hide();
    }

    public override void back()
    {
        // Leaving goes through UIManager to the main screen instead of hiding this view directly.
        UIManager.switchTo(UiTag.MainScreen);
    }
}
