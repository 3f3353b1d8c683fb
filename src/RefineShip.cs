/*
 * Collector ship template for a refinery, with production, repair and cost values from XML plus a
 * uid and an optional upgrade event from the server. Its two static helpers scan every sample in
 * the refine ship table for the highest production and repair values.
 */
using System.Xml.Serialization;
public class RefineShip : Ship
{
    [XmlIgnore]
    public int uid;

    [XmlAttribute("nextSid")]
    public short nextSid;

    [XmlAttribute("proResource")]
    public int proResource;

    [XmlAttribute("repairValue")]
    public short repairValue;

    [XmlAttribute("needResource")]
    public int needResource;

    [XmlIgnore]
    public RefineShipUpEvent upEvent;

    public RefineShip()
    {

    }

    /// <summary>
    /// Hides Ship.BuildTime, so through a RefineShip reference this is the raw buildTime without
    /// the corps tech reduction.
    /// </summary>
    public new int BuildTime
    {
        get
        {
            return buildTime;
        }
    }

    /// <summary>
    /// Hides Ship.fightBytesRead, so it runs only when called through a RefineShip reference, as
    /// RefineBuilding does.
    /// </summary>
    public new Ship fightBytesRead(TorleVan.Net.ByteBuffer data)
    {
        repairValue = data.readShort();
        return this;
    }

    public override Sample bytesRead(TorleVan.Net.ByteBuffer data)
    {
        uid = data.readInt();
        if (data.readBool())
        {
            upEvent = new RefineShipUpEvent();
            upEvent.bytesRead(data);
        }
        return this;
    }

    /// <summary>
    /// Starts at zero, so an empty table or all non-positive values yield 0.
    /// </summary>
    public static int getMaxProResource()
    {
        int max = 0;
        foreach (RefineShip ship in SampleFactory.refineShipSample)
        {
            if (ship.proResource > max)
            {
                max = ship.proResource;
            }
        }
        return max;
    }

    public static int getMaxrepairValue()
    {
        int max = 0;
        foreach (RefineShip ship in SampleFactory.refineShipSample)
        {
            if (ship.repairValue > max)
            {
                max = ship.repairValue;
            }
        }
        return max;
    }
}
