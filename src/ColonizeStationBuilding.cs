/*
 * Building that lists the available colonize station kinds.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class ColonizeStationBuilding : Building
{
    public ColonizeStationBuilding()
    {
        this.buildLocation = 1;
        sortIndex = 30;
    }
    /// <summary>
    /// A sample is kept only when its type exceeds the last kept type. With samples sorted by type,
    /// this returns the first sample of each type.
    /// </summary>
    public ArrayList getAllColonizeShip()
    {
        ArrayList shipList = new ArrayList();
        short currentSid = 0;
        foreach (Sample s in SampleFactory.colonizeStation)
        {
            ColonizeStation ship = (ColonizeStation)s;
            if (ship.type > currentSid)
            {
                shipList.Add(ship);
                currentSid = ship.type;
            }
        }
        return shipList;
    }
}
