/*
 * Mineral building that only sets its build location to 2.
 */
using UnityEngine;
using TorleVan.Net;
using System.Xml.Serialization;

public class MineralsBuilding:Building
{
    public MineralsBuilding()
    {
        buildLocation = 2;
    }
}
