// The "universe" scene, ships part (what the scene file holds): the shipyard screen's station (whose
// factories it lists), and the formation root with one formation object per stargate, each cloning
// its slots from the combat unit prefab, which the formation screen shows.
using UnityEngine;

namespace Host
{
    public static partial class Universe
    {
        static partial void Ships()
        {
            uiRoot.GetComponentInChildren<ShipFactory_View>().playerStation = station;
            uiRoot.GetComponentInChildren<Formation_View>().formationRoot = formationRoot;
            FormationBehaviour stargate = Make("formation_52", formationRoot, typeof(FormationBehaviour)).GetComponent<FormationBehaviour>();
            stargate.bindBldType = Building.BLD_STARGATE;
            stargate.combatUnitBehaviour = (GameObject)Prefabs.Get("combatUnit", typeof(GameObject));
        }
    }
}
