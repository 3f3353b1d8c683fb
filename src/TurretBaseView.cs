/*
 * Shows the level of the fort installed on this base. The object's name, parsed as a byte, is the
 * slot index into the station's forts.
 */
using UnityEngine;

public class TurretBaseView : MonoBehaviour {
    public UILabel level;
    private byte index;
    void Start()
    {
        index = byte.Parse(transform.name);
        if (Player.player != null && ColonizeShipBehaviour.current.colonizeStation.forts.ContainsKey(index))
        {
            Fort fort = ColonizeShipBehaviour.current.colonizeStation.forts[index];
            level.text = "LV-" + fort.level.ToString();
        }
    }
}
