/*
 * UI model for the ship state view, holding a back reference and a plain hit-point percentage.
 */
using UnityEngine;
using TorleVan.UI;
public class ShipState_Model : UIModel
{
    ShipState_View view;
    int shipHpPercent;
    public ShipState_Model(ShipState_View view)
    {
        this.view = view;
    }
    public int ShipHpPercent
    {
        get { return shipHpPercent; }
        set { shipHpPercent = value; }
    }
}
