/*
 * Empty model that only keeps its view; DynPlanetScene_View binds it in Awake.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;

public class DynPlanetScene_Model : UIModel
{
    private DynPlanetScene_View view;

    public DynPlanetScene_Model(DynPlanetScene_View view)
    {
        this.view = view;
    }
}
