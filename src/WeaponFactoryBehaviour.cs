/*
 * Parks the player's selected flagship model on the apron when UseFlagShipType is nonzero. It does
 * this on Start and again each time a FlagshipBuilding finishes. refreshFlagShipModel returns the
 * old model to the pool under its remembered path, then rents one for the new ship's path.
 */
using UnityEngine;

public class WeaponFactoryBehaviour : MonoBehaviour
{
    public Transform apron;

    public GameObject flagShipModel = null;

    /// <summary>
    /// The path the current model was rented under, so it can be returned under the same name.
    /// </summary>
    private string modelPath;

    void Start()
    {

        if (Player.player != null && Player.player.UseFlagShipType != 0)
        {
            refreshFlagShipModel(Player.player.FlagShips[Player.player.UseFlagShipType]);
        }
        Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(buildOverEvent);
    }

    void OnDestroy()
    {
        Building_Model.buidOverEvent -= new Building_Model.BuildOverEvent(buildOverEvent);
    }

    void buildOverEvent(Building newBld)
    {
        if (newBld.GetType().Equals(typeof(FlagshipBuilding)) && Player.player != null && Player.player.UseFlagShipType != 0)
        {
            refreshFlagShipModel(Player.player.FlagShips[Player.player.UseFlagShipType]);
        }
    }

    public void refreshFlagShipModel(Ship ship)
    {
        if (flagShipModel != null)
        {
            TorleVan.ResourcesLoader.returnObjectByName(modelPath, flagShipModel);
            flagShipModel = null;
        }
        // A null ship only releases the current model.
        if (ship == null)
            return;
        modelPath = ship.path;
        flagShipModel = TorleVan.ResourcesLoader.rentObject(modelPath, Vector3.zero, Quaternion.identity);
        if (flagShipModel == null)
        {
            // If renting fails, an error is logged and nothing is parked.
            Debug.LogError("need add in ResourcesPreloader path=" + ship.path);
            return;
        }
        flagShipModel.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        flagShipModel.transform.parent = apron;
        flagShipModel.transform.localPosition = Vector3.zero;
    }
}
