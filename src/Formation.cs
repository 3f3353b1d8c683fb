/*
 * Holds a fleet formation as a grid of CombatUnit slots indexed [H, L, W], with population checks
 * and binary serialisation. bytesWrite emits bindBldType, useShipType, name, H, L and W, then
 * every unit with H outermost and W innermost. bytesRead reads the same order and reallocates
 * units to the stored dimensions.
 */
using UnityEngine;
using TorleVan.Net;

public class Formation
{
    private const int LENGTH = 3;

    private const int WIDTH = 3;

    private const int HIGHT = 3;

    public static int MAX_SHIP_COUNT = 45;

    public string name = string.Empty;

    public byte L = 3;

    public byte W = 3;

    public byte H = 3;

    /// <summary>
    /// Starts as 3×3×3 null references. The counting loops dereference every cell, so the cells
    /// must be filled first.
    /// </summary>
    public CombatUnit[,,] units = new CombatUnit[3, 3, 3];

    public byte useShipType = 0;

    public byte bindBldType = 0;

    public bool inBattle;

    public int index;

    public int getUnitCount()
    {
        int num = 0;
        for (int i = 0; i < this.H; i++)
        {
            for (int j = 0; j < this.L; j++)
            {
                for (int k = 0; k < this.W; k++)
                {
                    // Only slots whose ShipSid is above 0 count.
                    if (this.units[i, j, k].ShipSid > 0)
                    {
                        num++;
                    }
                }
            }
        }
        return num;
    }

    public int getTotalUnitsPop()
    {
        int num = 0;
        for (int i = 0; i < (int)this.H; i++)
        {
            for (int j = 0; j < (int)this.L; j++)
            {
                for (int k = 0; k < (int)this.W; k++)
                {
                    if (this.units[i, j, k].ShipSid > 0)
                    {
                        // Adds each occupied slot's needPop, looked up in Player.player.Ships.
                        num += Player.player.Ships[this.units[i, j, k].ShipSid].needPop;
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Reports full when the player or the current formation is missing. For example, an existing
    /// pop of 10 plus 3 against a popNum of 12 is full, while against 13 it is not.
    /// </summary>
    public bool checkFull(int addUnitPop)
    {
        if (Player.player == null || FormationBehaviour.current == null)
        {
            return true;
        }
        // Capacity comes from FormationBehaviour.current's bound building, not from this
        // instance's bindBldType.
        PortalBuilding portalBuilding = (PortalBuilding)Player.player.Buildings[(byte)FormationBehaviour.current.bindBldType];
        return this.getTotalUnitsPop() + addUnitPop > (int)portalBuilding.popNum;
    }

    public void bytesWrite(ByteBuffer data)
    {
        data.writeByte_(this.bindBldType);
        data.writeByte_(this.useShipType);
        data.writeUTF(this.name);
        data.writeByte_(this.H);
        data.writeByte_(this.L);
        data.writeByte_(this.W);
        for (int i = 0; i < (int)this.H; i++)
        {
            for (int j = 0; j < (int)this.L; j++)
            {
                for (int k = 0; k < (int)this.W; k++)
                {
                    this.units[i, j, k].bytesWrite(data);
                }
            }
        }
    }

    public Formation bytesRead(ByteBuffer data)
    {
        this.bindBldType = data.readByte_();
        this.useShipType = data.readByte_();
        this.name = data.readUTF(false);
        if (data != null)
        {
            this.H = data.readByte_();
            this.L = data.readByte_();
            this.W = data.readByte_();
        }
        // Any previous grid is replaced with one sized from the stream.
        this.units = new CombatUnit[(int)this.H, (int)this.L, (int)this.W];
        for (int i = 0; i < (int)this.H; i++)
        {
            for (int j = 0; j < (int)this.L; j++)
            {
                for (int k = 0; k < (int)this.W; k++)
                {
                    CombatUnit combatUnit = new CombatUnit();
                    combatUnit.bytesRead(data);
                    this.units[i, j, k] = combatUnit;
                }
            }
        }
        // Returns this so that the call can be chained.
        return this;
    }
}
