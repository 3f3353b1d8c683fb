/*
 * Flagship building at build location 1, with XML lists of unlocked flagships and weapons. Its
 * static helpers merge the sample data with the player's own ammo and flagships into one entry per
 * type. It counts as working while any owned flagship has an unfinished repair.
 */
using UnityEngine;
using System.Collections.Generic;
using TorleVan.Net;
using System.Xml.Serialization;

public class FlagshipBuilding:Building
{
    [XmlAttribute("unLockFlagShips")]
    public string unLockFlagShips;

    [XmlAttribute("unLockUseWeapons")]
    public string unLockUseWeapons;

    [XmlAttribute("weaponAmount")]
    public int weaponAmount;

    [XmlIgnore]
    public short[] unlockAmmos;

    [XmlIgnore]
    public short[] unlockFlagShips;

    public FlagshipBuilding()
    {
        buildLocation = 1;
        sortIndex = 41;
    }



    public static List<Ammo> getAllAmmos()
    {
        // One entry per ammo type. The first sample of each type is cloned, and that clone is
        // replaced by a clone of the player's ammo when the player owns the type, so the list
        // holds copies.
        Dictionary<byte, Ammo> SMap = new Dictionary<byte, Ammo>();
        foreach (Ammo am in SampleFactory.ammoSample)
        {
            if (!SMap.ContainsKey(am.ammoType))
            {
                Ammo temp = (Ammo)am.Clone();
                if (Player.player.Ammos.ContainsKey(temp.ammoType))
                {
                    temp = (Ammo)Player.player.Ammos[temp.ammoType].Clone();
                }
                SMap.Add(am.ammoType, temp);
            }
        }

        List<Ammo> list = new List<Ammo>();

        foreach (Ammo am in SMap.Values)
        {
            list.Add(am);
        }

        return list;
    }

    //返回舰队所有星舰
    public static List<Ship> getAllStarShips() 
    {
        Dictionary<byte, Ship> SMap = new Dictionary<byte, Ship>();
        foreach (Ship s in SampleFactory.shipSample)
        {
            // Owned flagships are added as the player's own instances, not clones, so changes to
            // the returned ships reach player state. Types the player does not own get a sample
            // clone.
            if (s.kind == Ship.KIND_FLAG && !SMap.ContainsKey(s.type))
            {

                if (Player.player.FlagShips.ContainsKey(s.type))
                {
                    SMap.Add(s.type, Player.player.FlagShips[s.type]);
                }
                else
                {
                    SMap.Add(s.type, (Ship)s.Clone());
                }
            }
        }

        List<Ship> list = new List<Ship>();

        foreach (Ship s in SMap.Values)
        {
            list.Add(s);
        }

        return list;
    }

    public override bool inWorking()
    {
        foreach(Ship ship in Player.player.FlagShips.Values)
        {
            // Ships with a null repair event are skipped; only a repair that is still running
            // makes the building busy.
            if (ship.repairEvent != null && !ship.repairEvent.isOver())
            {
                return true;
            }
        }

        return false;
    }

}
