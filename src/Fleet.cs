/*
 * Holds one side of a battle and fills it from a ByteBuffer in one of three layouts: defender,
 * attacker or support. Ships are keyed by their type byte, and formations hold the fleet's units.
 * Each read method consumes fields in a fixed order, so a change to that order shifts every later
 * field in the stream. bytesWrite sends identity, ships and formations back out.
 */
using TorleVan.Net;
using System.Collections.Generic;
using UnityEngine;

public class Fleet
{
    public string userID;
    public string roleName;
    public short level;
    public string CorpsName;
    public short rankSid;
    public int resCrystal;
    public int resMetal;
    public int winHonor;
    public int loseHonor;
    public int resMerit;
    public Dictionary<byte, Ship> ships;
    public Formation[] formations;
    public ColonizeStation guard;
    public Ship flagship;

    public Fleet()
    {
    }

    public Ship getShip(byte shipType)
    {
        // A type of 0 means no ship. Stored ships are handed out as Clone results rather than the
        // dictionary entries themselves.
        if (shipType == 0)
        {
            return null;
        }
        if (ships.ContainsKey(shipType))
        {
            return ships[shipType].Clone() as Ship;
        }
        Debug.LogWarning("No Ship Found:" + shipType);
        return null;
    }

    public int getFleetsShipCount()
    {
        int num = 0;
        // Formations stay null after a defender read, which gives a count of 0. Two formations of
        // 3 and 5 units give 8.
        if (formations != null)
        {
            Formation[] array = formations;
            foreach (Formation formation in array)
            {
                num += formation.getUnitCount();
            }
        }
        return num;
    }

    public Fleet defendBytesRead(ByteBuffer data)
    {
        userID = data.readUTF(false);
        roleName = data.readUTF(false);
        level = data.readShort();
        rankSid = data.readShort();
        resCrystal = data.readInt();
        resMetal = data.readInt();
        ships = bytesReadShips(data);
        short sid = data.readShort();
        guard = SampleFactory.colonizeStation.getInstance(sid) as ColonizeStation;
        // The station's battle data follows in the stream only when the id resolves to a station.
        if (guard != null)
        {
            guard.fightBytesRead(data);
        }
        else
        {
            Debug.LogError("--colonizeStation-->> siderr:" + sid);
        }
        CorpsName = data.readUTF(false);
        return this;
    }

    public Fleet attackBytesRead(ByteBuffer data)
    {
        userID = data.readUTF(false);
        roleName = data.readUTF(false);
        level = data.readShort();
        ships = bytesReadShips(data);
        short sid = data.readShort();
        // An id of 0 or below means no flagship, and then the flagship field keeps its previous
        // value.
        if (sid > 0)
        {
            flagship = SampleFactory.shipSample.getInstance(sid) as Ship;
            flagship.fightBytesRead(data);
            // reset runs after the stats are read, so it starts from the loaded data.
            flagship.reset();
        }
        int num = data.readByte_();
        formations = new Formation[num];
        Formation formation;
        for (int i = 0; i < num; i++)
        {
            formation = new Formation();
            // Each formation's index is its position in the stream, from 0 up to the count minus
            // 1.
            formation.index = i;
            formation.bytesRead(data);
            formations[i] = formation;
        }
        return this;
    }

    public Fleet supportBytesRead(ByteBuffer data)
    {
        ships = bytesReadShips(data);
        int num = data.readByte_();
        formations = new Formation[num];
        Formation formation;
        for (int i = 0; i < num; i++)
        {
            formation = new Formation();
            formation.index = i;
            formation.bytesRead(data);
            formations[i] = formation;
        }
        return this;
    }

    public void bytesWrite(ByteBuffer data)
    {
        data.writeUTF(userID);
        data.writeUTF(roleName);
        data.writeShort(level);
        bytesWriteShips(data);
        // The formation count goes out as one byte, so there can be at most 255 formations.
        data.writeByte_((byte)formations.Length);
        int num = 0;
        while (num < formations.Length)
        {
            formations[num].bytesWrite(data);
            num++;
        }
    }

    public Dictionary<byte, Ship> bytesReadShips(ByteBuffer data)
    {
        Dictionary<byte, Ship> dictionary = new Dictionary<byte, Ship>();
        byte b = data.readByte_();
        // The count is a single byte, so there are at most 255 ships.
        for (int i = 0; i < b; i++)
        {
            short sid = data.readShort();
            Ship ship = SampleFactory.shipSample.getInstance(sid) as Ship;
            if (ship == null)
            {
                Debug.LogError("ship sid err=" + sid + " i=" + i);
                // An unknown id abandons all ships read so far and returns null, leaving the
                // buffer partway through the record.
                return null;
            }
            ship.fightBytesRead(data);
            // Add throws if two ships share a type.
            dictionary.Add(ship.type, ship);
        }
        return dictionary;
    }

    public void bytesWriteShips(ByteBuffer data)
    {
        data.writeByte_((byte)ships.Count);
        foreach (KeyValuePair<byte, Ship> item in ships)
        {
            item.Value.bytesWrite(data);
        }
    }
}
