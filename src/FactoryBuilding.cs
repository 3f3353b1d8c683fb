/*
 * Ship factory building, placed at build location 1, plus a helper that lists every normal-kind
 * battle ship type.
 */
using UnityEngine;
using TorleVan.Net;
using System.Collections.Generic;
using System.Xml.Serialization;

public class FactoryBuilding:Building
{
    public FactoryBuilding()
    {
        buildLocation = 1;
        sortIndex = 40;
    }

    public override bool inWorking()
    {
        // The pipeline is looked up by this building's type; the building counts as working while
        // at least one build button is queued.
        ShipFactoryPipeline pl = Player.player.Pipelines[type];
        if (pl != null)
        {
            return pl.buildbuttons.Count > 0;
        }
        return false;
    }

    public static List<Ship> getAllBattleShips() 
    {
        // Keeps the first sample of each ship type. If the player owns that type, a clone of the
        // player's ship replaces the sample clone, so callers always get copies.
        Dictionary<byte, Ship> SMap = new Dictionary<byte, Ship>();
        foreach (Ship s in SampleFactory.shipSample)
        {
            if (s.kind == Ship.KIND_NORMAL && !SMap.ContainsKey(s.type))
            {
                Ship temp = (Ship)s.Clone();
                if (Player.player.Ships.ContainsKey(temp.type))
                {
                    temp = (Ship)Player.player.Ships[temp.type].Clone();
                }
                SMap.Add(s.type, temp);
            }
        }

        List<Ship> list = new List<Ship>();

        foreach (Ship s in SMap.Values)
        {
            list.Add(s);
        }

        return list;
    }
}
