/*
 * UI model that only keeps a reference to its ship info view.
 */
using UnityEngine;
using TorleVan.UI;
public class ShipInfo_Model : UIModel {
    ShipInfo_View view;
    public ShipInfo_Model(ShipInfo_View view)
    {
        this.view = view;
    }
}
