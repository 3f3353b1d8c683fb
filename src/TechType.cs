/*
 * Types of the corps technologies, the byte keys of Corps.techMap and the type column of
 * sample.corpstech.xml: RESEARCH_08 cuts research times, VESSEL_PRODUCTION_SPEED ship build
 * times, each by the tech's increasePer.
 */
public enum TechType : byte
{
    RESEARCH_08 = 8,
}

public class TechLandSample
{
    public enum E_TECH_CONFINE_TYPE : byte
    {
        VESSEL_PRODUCTION_SPEED = 7,
    }
}
