/*
 * Holds one combat slot's uid, position, three location ints and a ship sid byte, with ByteBuffer
 * readers and writers. Only the ShipSid setter raises sidChange; the constructor, exchange and
 * defendBytesRead write the field directly and raise nothing.
 */
using TorleVan.Net;
using UnityEngine;

public class CombatUnit
{
    public int uid;
    public delegate void SidChange();
    public SidChange sidChange;


    public Vector3 Position = Vector3.zero;
    public int H;
    public int L;
    public int W;
    private byte shipSid;
    public byte ShipSid
    {
        get
        {
            return shipSid;
        }
        set
        {
            shipSid = value;
            if (sidChange != null)
                sidChange.Invoke();
        }
    }
    public CombatUnit()
    {

    }
    public CombatUnit(int uid, byte shipType, Vector3 defendLocalPos)
    {
        this.uid = uid;
        shipSid = shipType;
        this.Position = defendLocalPos;
    }
    public void setLocation(int h, int l, int w)
    {
        H = h;
        L = l;
        W = w;
    }
    #region 阵型编辑数据

    /// <summary>
    /// Swaps only the sid bytes, so neither unit's sidChange fires.
    /// </summary>
    public static void exchange(CombatUnit a, CombatUnit b)
    {
        byte temp = a.shipSid;
        a.shipSid = b.shipSid;
        b.shipSid = temp;
    }

    public void bytesWrite(ByteBuffer data)
    {
        data.writeByte_(ShipSid);
    }

    /// <summary>
    /// Reads one byte through the property, so listeners are notified, and returns this for
    /// chaining.
    /// </summary>
    public CombatUnit bytesRead(ByteBuffer data)
    {
        ShipSid = data.readByte_();
        return this;
    }
    #endregion



    #region 攻击方

    /// <summary>
    /// Reads in order an int uid, floats x, y, z, then the sid byte, without notifying listeners.
    /// </summary>
    public void defendBytesRead(ByteBuffer data)
    {
        uid = data.readInt();
        Position.x = data.readFloat();
        Position.y = data.readFloat();
        Position.z = data.readFloat();
        shipSid = data.readByte_();
    }
    #endregion
}
