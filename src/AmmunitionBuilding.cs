/*
 * A building that lists the turret types it can produce. They are given as a comma-separated sid
 * string and resolved lazily into Fort entries from SampleFactory.fortSample. The constructor
 * fixes its build location and sort position, and inWorking reports busy while the player has any
 * turret production or upgrade events.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class AmmunitionBuilding : Building
{
    [XmlAttribute("turretSids")]
    public string turretSids;

    [XmlAttribute("turretMaxCount")]
    public int turretMaxCount;

    [XmlIgnore]
    public List<Fort> Turrets = new List<Fort>();

    public AmmunitionBuilding()
    {
        this.buildLocation = 1;
        sortIndex = 20;
    }

    /// <summary>
    /// Returns the first turret with that type, or null. It searches only what initTurrets has
    /// loaded, so getAllBuildTurrets should run first.
    /// </summary>
    public Fort getTurret(byte type)
    {
        foreach (Fort fort in Turrets)
        {
            if (fort.type == type)
            {
                return fort;
            }
        }
        return null;
    }

    public override bool inWorking()
    {
        if (Player.player.TurretProduceEvents.Count > 0)
            return true;
        if (Player.player.TurretUpgradeEvents.Count > 0)
            return true;
        return false;
    }
    /// <summary>
    /// Builds the list on the first call only. If no sid resolves, the list stays empty and every
    /// later call parses again.
    /// </summary>
    public List<Fort> getAllBuildTurrets()
    {
        if (Turrets.Count == 0)
        {
            initTurrets();
        }
        return Turrets;
    }
    public void initTurrets()
    {
        if (string.IsNullOrEmpty(turretSids))
        {
            return;
        }
        // Example: "3,x,7" yields sids 3 and 7. The part that does not parse is skipped, as is any
        // sid with no Fort in the factory.
        string[] fortSids = turretSids.Split(',');
        if (fortSids == null || fortSids.Length == 0)
        {
            return;
        }
        // Clearing first keeps a repeated call from doubling the entries.
        Turrets.Clear();
        foreach (var fortSid in fortSids)
        {
            short sid = 0;
            bool ok = Int16.TryParse(fortSid, out sid);
            if (ok)
            {
                sid = short.Parse(fortSid);
                Fort f = SampleFactory.fortSample.getInstance(sid) as Fort;
                if (f != null)
                {
                    Turrets.Add(f);
                }
            }
        }
    }
}
