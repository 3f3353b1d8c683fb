/*
 * Creates and binds its model in Awake; Start and back do nothing.
 */
using UnityEngine;
using TorleVan.UI;

public class DynPlanetScene_View : UIInterface
{
    private DynPlanetScene_Model model;

    void Awake()
    {
        model = new DynPlanetScene_Model(this);
        initContext(model);
    }

    void Start()
    {

    }
    public override void back()
    {
    }
}
