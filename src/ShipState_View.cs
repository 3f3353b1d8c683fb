using UnityEngine;
using TorleVan.UI;

/// <summary>
/// HP status panel; binding is set up in Awake, back does nothing.
/// </summary>
public class ShipState_View : UIInterface {
    ShipState_Model model;
    // Use this for initialization
    void Awake()
    {
        model = new ShipState_Model(this);
        initContext(model);
    }
    public override void back()
    {
    }
    void Start() {

    }

	// Update is called once per frame
	void Update () {
	
	}
}
