/*
 * Pairs a UI view with a model that exposes one bindable SelectState flag. Awake creates the model
 * with a back reference to the view and registers it through initContext, so the binding exists
 * before Start runs.
 */
using UnityEngine;
using TorleVan.UI;
using EZData;
public class TurretBase_View : UIInterface {
    private TurretBase_Model model;
    void Awake() {
        model = new TurretBase_Model(this);
        this.initContext(model);
    }

    public override void back()
    {
    }
    public void isSelected(bool isSelected) {

    }
    void Start()
    {

    }
}
public class TurretBase_Model : UIModel
{
    TurretBase_View view;
    public TurretBase_Model(TurretBase_View view) {
        this.view = view;
    }
    private readonly EZData.Property<bool> _privateSelectStateProperty = new EZData.Property<bool>();
    public EZData.Property<bool> SelectStateProperty { get { return _privateSelectStateProperty; } }
    public bool SelectState { get { return SelectStateProperty.GetValue(); } set { SelectStateProperty.SetValue(value); } }
}
