/*
 * The logged-in player: resources, buildings, ships, colony stations, fleets, ammo, flagships,
 * techs, turrets, missions, mails and shop state, filled from the player record of reply 1001 and
 * from the partial replies that reuse its parts. Player.player is the one instance. Resource and
 * collection properties raise their change delegates when set; the delegates are public fields,
 * since screens also raise some of them by hand.
 *
 * Player record (reply 1001 after its ok flag; also 1006, 1009 and 1014 on failure), in order.
 * u8/i16/i32 little-endian, str = ByteBuffer.writeUTF, n = u8 count:
 *  1 str userId, str roleName, i16 levelSid, i32 exp, i32 coin, i32 metal, i32 crystal,
 *    i32 energy, i32 corpsMerit, i32 slgEnergy, i32 slgEnergyCap, i32 score, i16 honorSid,
 *    u8 scvCount (workers busy), u8 scvMaxCount, bool isAlreadyBuyScv
 *  2 bool; if true SafeTimeEvent (i32 remain, i32 all)
 *  3 EnergyBuyEvent: u8 buyCount, i32 remain, i32 all                     bytesReadEnergyBuyEvent
 *  4 str corpsId; if not empty Corps.bytesReadCorps (i16 sid, Corps.bytesRead)
 *  5 n x (i16 buildingSid, Building.bytesRead)                            bytesReadBuildings
 *  6 n x (i16 stationSid, ColonizeStation.bytesRead)                      bytesReadColonizeStationList
 *  7 n x i16 colonizeSkinSid                                              bytesReadSkinOwned
 *  8 n x i16 shipTechSid                                                  bytesReadShipTechs
 *  9 n x (i16 shipSid, Ship.bytesRead)                                    bytesReadShips
 * 10 n x ShipFactoryPipeline.bytesRead (one per factory building)        bytesReadPipelines
 * 11 n x Formation.bytesRead                                              bytesReadFleets
 * 12 n x (i16 techSid, TechUpgradeEvent.bytesRead)
 * 13 n x i16 ammoTechSid                                                  bytesReadAmmoTechs
 * 14 n x i16 ammoSid (researched ammo, one per ammo type)                 bytesReadAmmos
 * 15 n x (i16 ammoSid, Ammo.bytesRead)                                    bytesReadAmmoList
 * 16 n x (i16 flagshipSid, Ship.flagShipBytesRead)                        bytesReadFlagShip
 * 17 u8 useFlagShipType
 * 18 n x i16 flagShipTechSid                                              bytesReadFlagTechs
 * 19 n x (i16 fortSid, Fort.bytesRead) (one per turret type)
 * 20 n x (i16 fortSid, Fort.bytesRead) (turrets not installed)
 * 21 n x TurretProduceEvent.bytesRead, 22 n x TurretUpgradeEvent.bytesRead
 * 23 n x (i16 missionSid, Mission.bytesRead), 24 n x (i16 achievementSid, Achievement.bytesRead)
 * 25 n x (i16 fieldStarSid, FieldStar.bytesRead), 26 n x SpaceHulk.bytesRead
 * 27 n x Mail.bytesRead                                                   bytesReadMails
 * 28 n x BattleReport.bytesReadShowReport, bool newReport
 * 29 n x SafeTimeCD.bytesRead
 * 30 n x (i16 monthCardSid, i32 days)                                     bytesReadMonthCard
 * 31 n x (i16 dayGiftSid, bool bought)                                    bytesReadDayGift
 */
using System;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

public class Player
{
    public static Player player;

    public delegate void MetalChange(int count);
    public delegate void EnergyChange(int count);
    public delegate void ExpChange(int exp, int maxExp);
    public delegate void LevelChange(int level);
    public delegate void ScoreChange(int score);
    public delegate void HonorLevelChange(short honorSid);
    public delegate void ScvStateChange(int useCount, int maxCount);
    public delegate void BuildingsChange(Dictionary<byte, Building> buildings);
    public delegate void AmmosChange(Dictionary<byte, Ammo> ammos);
    public delegate void AmmoListChange(List<Ammo> ammoList);
    public delegate void FlagShipsChange(Dictionary<byte, Ship> flagships);
    public delegate void UseFlagShipChange(byte shiptype);

    public MetalChange metalChange;
    public Action<int> crystalChange, mineChange, corpsMeritChange, slgEnergyChange;
    public EnergyChange energyChange;
    public ExpChange expChange;
    public LevelChange levelChange;
    public ScoreChange scoreChange;
    public HonorLevelChange honorLevelChange;
    public ScvStateChange scvStateChange;
    public BuildingsChange buildingsChangeEvent;
    public AmmosChange ammosChange;
    public AmmoListChange ammoListChange;
    public FlagShipsChange flagShipsChange;
    public UseFlagShipChange useFlagShipChange;
    public Action<Ship> shipChange;
    public Action<Dictionary<byte, Ship>> shipsChange;
    public Action<List<ColonizeStation>> colonizeStationListChange;
    public Action<Dictionary<byte, ShipFactoryPipeline>> pipelinesChange;
    public Action<List<Formation>> fleetsChange;
    public Action<Dictionary<byte, Fort>> fortsChange;
    public Action<Fort> fortListAdd;
    public Action<Dictionary<short, Mission>> missionsChange;
    public Action<FieldStar> fieldStarRefresh;
    public Action<string> corpsIdChange;

    public string UserId;
    public string roleName;
    public Corps corps;
    public bool isAlreadyBuyScv;
    public bool NewReport;
    public SafeTimeEvent safeTimeEvent;
    public EnergyBuyEvent energyBuyEvent;

    public Dictionary<byte, ShipTech> ShipTechs;
    public Dictionary<byte, AmmoTech> AmmoTechs;
    public Dictionary<byte, FlagShipTech> FlagTechs;
    public Dictionary<byte, TechUpgradeEvent> TechUpgradeEvents;
    public Dictionary<short, ColonizeSkin> SkinOwned;
    public Dictionary<byte, Fort> Forts;
    public List<Fort> FortList;
    public Dictionary<int, TurretProduceEvent> TurretProduceEvents;
    public Dictionary<int, TurretUpgradeEvent> TurretUpgradeEvents;
    public Dictionary<short, Achievement> Achievments;
    public Dictionary<short, FieldStar> fieldStars;
    public List<SpaceHulk> DebrisList;
    public List<Mail> Mails;
    public List<BattleReport> Reports;
    public Dictionary<short, SafeTimeCD> SafeTimeCDMap;
    public Dictionary<short, MonthCard> MonthCards;
    public Dictionary<short, bool> DayGifts;

    public int coin;
    public int score;
    private int metal, crystal, energy, corpsMerit, slgEnergy, slgEnergyCap, exp;
    private short levelSid, honorSid;
    private byte scvCount, scvMaxCount, useFlagShipType;
    private string corpsId;
    private Dictionary<byte, Building> buildings;
    private List<ColonizeStation> colonizeStationList;
    private Dictionary<byte, Ship> ships, flagShips;
    private Dictionary<byte, ShipFactoryPipeline> pipelines;
    private List<Formation> fleets;
    private Dictionary<byte, Ammo> ammos;
    private List<Ammo> ammoList;
    private Dictionary<short, Mission> missions;

    #region resources and state
    public int Coin { get { return coin; } set { coin = value; if (mineChange != null) mineChange(coin); } }
    public int Metal { get { return metal; } set { metal = value; if (metalChange != null) metalChange(metal); } }
    public int Crystal { get { return crystal; } set { crystal = value; if (crystalChange != null) crystalChange(crystal); } }
    public int Energy { get { return energy; } set { energy = value; if (energyChange != null) energyChange(energy); } }
    public int CorpsMerit { get { return corpsMerit; } set { corpsMerit = value; if (corpsMeritChange != null) corpsMeritChange(corpsMerit); } }
    public int SlgEnergy { get { return slgEnergy; } set { slgEnergy = value; if (slgEnergyChange != null) slgEnergyChange(slgEnergy); } }
    public int Score { get { return score; } set { score = value; if (scoreChange != null) scoreChange(score); } }
    public short HonorSid { get { return honorSid; } set { honorSid = value; if (honorLevelChange != null) honorLevelChange(honorSid); } }

    /// <summary>
    /// Level is the level of the contents row for LevelSid, or LevelSid itself while contents.xml
    /// is not loaded.
    /// </summary>
    public int Level { get; private set; }
    public short LevelSid
    {
        get { return levelSid; }
        set
        {
            levelSid = value;
            PlayerLevel pl = GameContents.getPlayerLevel(levelSid);
            Level = pl != null ? pl.level : levelSid;
            if (levelChange != null) levelChange(Level);
        }
    }

    /// <summary>
    /// Listeners get the exp needed for the current level, so set LevelSid first.
    /// </summary>
    public int Exp
    {
        get { return exp; }
        set
        {
            exp = value;
            if (expChange != null)
            {
                PlayerLevel pl = GameContents.getPlayerLevel(levelSid);
                expChange(exp, pl != null ? pl.needExp : 0);
            }
        }
    }

    public string CorpsId { get { return corpsId; } set { corpsId = value; if (corpsIdChange != null) corpsIdChange(corpsId); } }

    /// <summary>
    /// ScvCount is the number of workers busy; ScvMaxCount the number owned.
    /// </summary>
    public byte ScvCount { get { return scvCount; } set { scvCount = value; if (scvStateChange != null) scvStateChange(scvCount, scvMaxCount); } }
    public byte ScvMaxCount { get { return scvMaxCount; } set { scvMaxCount = value; if (scvStateChange != null) scvStateChange(scvCount, scvMaxCount); } }

    public bool haveSCV()
    {
        return scvCount < scvMaxCount;
    }

    public void sendSCV()
    {
        ScvCount = (byte)(scvCount + 1);
    }

    public void backSCV()
    {
        if (scvCount > 0) ScvCount = (byte)(scvCount - 1);
    }

    /// <summary>
    /// Starts a new protection countdown of that many seconds in place of the running one; 0 ends
    /// protection.
    /// </summary>
    public int RemainSafeTime
    {
        get { return safeTimeEvent == null ? 0 : (int)safeTimeEvent.RemainTime; }
        set
        {
            TimeEventManager.removeTimeEvent(safeTimeEvent);
            safeTimeEvent = null;
            if (value <= 0) return;
            SafeTimeEvent safe = new SafeTimeEvent();
            safe.remainTime = safe.allTime = value;
            safe.timeOverAction = delegate { if (safeTimeEvent == safe) safeTimeEvent = null; };
            safe.startup();
            safeTimeEvent = safe;
        }
    }
    #endregion

    #region caps
    /// <summary>
    /// Metal and crystal caps are the sums over the command center and the store buildings.
    /// </summary>
    public int getMetalCap()
    {
        int cap = 0;
        foreach (Building b in buildings.Values)
        {
            if (b is CenterBuilding) cap += ((CenterBuilding)b).metalCap;
            else if (b is StoreBuilding) cap += ((StoreBuilding)b).metalCap;
        }
        return cap;
    }

    public int getCrystalCap()
    {
        int cap = 0;
        foreach (Building b in buildings.Values)
        {
            if (b is CenterBuilding) cap += ((CenterBuilding)b).crystalCap;
            else if (b is StoreBuilding) cap += ((StoreBuilding)b).crystalCap;
        }
        return cap;
    }

    public int getEnergyCap()
    {
        CenterBuilding center = buildings.ContainsKey(Building.BLD_COMMAND_CENTER) ? buildings[Building.BLD_COMMAND_CENTER] as CenterBuilding : null;
        return center != null ? center.energyCap : 0;
    }

    public int getSlgEnergyCap()
    {
        return slgEnergyCap;
    }

    /// <summary>
    /// Coin price of the energy goods (type 2, sub type 3), once more for every purchase already
    /// made in the current buy period.
    /// </summary>
    public int EnergyFullCost()
    {
        foreach (Goods goods in SampleFactory.goodsSample)
        {
            if (goods.type == Goods.TYPE_RES && goods.subType == Goods.SUB_ENERGE)
            {
                return goods.costValue * (energyBuyEvent.buyCount + 1);
            }
        }
        return 0;
    }

    /// <summary>
    /// Hangar room: the store population of the hangar buildings.
    /// </summary>
    public int getMaxShipCap()
    {
        int cap = 0;
        foreach (Building b in buildings.Values)
        {
            if (b is HangarBuilding) cap += ((HangarBuilding)b).storePop;
        }
        return cap;
    }

    /// <summary>
    /// Room taken: ships in the hangar plus ships queued in the factory pipelines.
    /// </summary>
    public int getCurrentShipCap()
    {
        int pop = 0;
        foreach (Ship ship in ships.Values)
        {
            pop += ship.Count * ship.needPop;
        }
        foreach (ShipFactoryPipeline pipeline in pipelines.Values)
        {
            pop += pipeline.getBuildShipCap();
        }
        return pop;
    }
    #endregion

    #region buildings, stations and ships
    public Dictionary<byte, Building> Buildings
    {
        get { return buildings; }
        set { buildings = value; if (buildingsChangeEvent != null) buildingsChangeEvent(buildings); }
    }

    public List<ColonizeStation> ColonizeStationList
    {
        get { return colonizeStationList; }
        set { colonizeStationList = value; if (colonizeStationListChange != null) colonizeStationListChange(colonizeStationList); }
    }

    public ColonizeStation getColonizeStationByUID(int uid)
    {
        foreach (ColonizeStation station in colonizeStationList)
        {
            if (station.uid == uid) return station;
        }
        return null;
    }

    public ColonizeStation getColonizeStationByState(ColonizeStation.State state)
    {
        foreach (ColonizeStation station in colonizeStationList)
        {
            if (station.state == state) return station;
        }
        return null;
    }

    /// <summary>
    /// add and remove raise no event; their callers refresh their own rows.
    /// </summary>
    public void addColonizeStation(ColonizeStation station)
    {
        colonizeStationList.Add(station);
    }

    public void removeColonizeStation(int uid)
    {
        colonizeStationList.RemoveAll(delegate(ColonizeStation station) { return station.uid == uid; });
    }

    public Dictionary<byte, Ship> Ships
    {
        get { return ships; }
        set { ships = value; if (shipsChange != null) shipsChange(ships); }
    }

    public void setShip(byte shipType, short count)
    {
        if (!ships.ContainsKey(shipType)) return;
        ships[shipType].Count = count;
        if (shipChange != null) shipChange(ships[shipType]);
    }

    public void incrShip(byte shipType)
    {
        if (ships.ContainsKey(shipType)) setShip(shipType, (short)(ships[shipType].Count + 1));
    }

    public void decrShip(byte shipType)
    {
        if (ships.ContainsKey(shipType)) setShip(shipType, (short)(ships[shipType].Count - 1));
    }

    public Dictionary<byte, ShipFactoryPipeline> Pipelines
    {
        get { return pipelines; }
        set { pipelines = value; if (pipelinesChange != null) pipelinesChange(pipelines); }
    }

    /// <summary>
    /// Puts the pipeline under its factory's building type, replacing the one there.
    /// </summary>
    public void incrPipeline(ShipFactoryPipeline pipeline)
    {
        pipelines[pipeline.buildingType] = pipeline;
        if (pipelinesChange != null) pipelinesChange(pipelines);
    }

    public List<Formation> Fleets
    {
        get { return fleets; }
        set { fleets = value; if (fleetsChange != null) fleetsChange(fleets); }
    }

    public Formation getFormation(byte bindBldType)
    {
        foreach (Formation formation in fleets)
        {
            if (formation.bindBldType == bindBldType) return formation;
        }
        return null;
    }

    /// <summary>
    /// The player's own side for a battle: every formation, the ships and the flagship in use.
    /// </summary>
    public Fleet getBattleFleet()
    {
        Fleet fleet = new Fleet();
        fleet.userID = UserId;
        fleet.roleName = roleName;
        fleet.level = (short)Level;
        fleet.ships = ships;
        fleet.formations = fleets.ToArray();
        if (flagShips.ContainsKey(useFlagShipType)) fleet.flagship = flagShips[useFlagShipType];
        return fleet;
    }
    #endregion

    #region ammo and flagships
    public Dictionary<byte, Ammo> Ammos
    {
        get { return ammos; }
        set { ammos = value; if (ammosChange != null) ammosChange(ammos); }
    }

    public List<Ammo> AmmoList
    {
        get { return ammoList; }
        set { ammoList = value; if (ammoListChange != null) ammoListChange(ammoList); }
    }

    public Ammo getAmmo(int uid)
    {
        return ammoList.Find(delegate(Ammo ammo) { return ammo.uid == uid; });
    }

    public void decrAmmo(int uid)
    {
        ammoList.RemoveAll(delegate(Ammo ammo) { return ammo.uid == uid; });
        if (ammoListChange != null) ammoListChange(ammoList);
    }

    public Dictionary<byte, Ship> FlagShips
    {
        get { return flagShips; }
        set { flagShips = value; if (flagShipsChange != null) flagShipsChange(flagShips); }
    }

    public byte UseFlagShipType
    {
        get { return useFlagShipType; }
        set { useFlagShipType = value; if (useFlagShipChange != null) useFlagShipChange(useFlagShipType); }
    }
    #endregion

    #region missions, stars, mails, shop
    public Dictionary<short, Mission> Missions
    {
        get { return missions; }
        set { missions = value; if (missionsChange != null) missionsChange(missions); }
    }

    public void refreshFieldStars(FieldStar star)
    {
        fieldStars[star.sid] = star;
        if (fieldStarRefresh != null) fieldStarRefresh(star);
    }

    public void removeDebris(int uid)
    {
        DebrisList.RemoveAll(delegate(SpaceHulk hulk) { return hulk.uid == uid; });
    }

    public void incrMail(Mail mail)
    {
        Mails.Add(mail);
    }

    public void addReport(BattleReport report)
    {
        Reports.Add(report);
        NewReport = true;
    }

    public MonthCard getMonthCard(short sid)
    {
        return MonthCards.ContainsKey(sid) ? MonthCards[sid] : null;
    }

    /// <summary>
    /// True while the day gift can still be bought, i.e. it is not marked bought.
    /// </summary>
    public bool checkDayGifyBuy(short sid)
    {
        return !(DayGifts.ContainsKey(sid) && DayGifts[sid]);
    }
    #endregion

    #region static helpers
    /// <summary>
    /// Seconds as "hh:mm:ss", with "Nd " in front from one day on; e.g. 3725 gives "01:02:05".
    /// </summary>
    public static string getRemainTime(int seconds)
    {
        if (seconds < 0) seconds = 0;
        string time = string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600 % 24, seconds / 60 % 60, seconds % 60);
        return seconds >= 86400 ? (seconds / 86400) + "d " + time : time;
    }

    /// <summary>
    /// Coins to finish a countdown of that many seconds now, from the contents.xml brackets.
    /// </summary>
    public static int getTimeCost(float remainTime)
    {
        return GameContents.getTimeCost(remainTime);
    }

    /// <summary>
    /// Icon of a military rank sid; the first medal when the sid is unknown.
    /// </summary>
    public static string getHornorIcon(int honorSid)
    {
        MilitaryRank rank = SampleFactory.miltaryRank.get((short)honorSid) as MilitaryRank;
        return rank != null ? rank.rankIcon : "Icon_Medal_01";
    }
    #endregion

    #region record
    static T check<T>(T sample, short sid) where T : class
    {
        if (sample == null) Debug.LogError("Player record: no sample for sid " + sid + " (" + typeof(T).Name + ")");
        return sample;
    }

    /// <summary>
    /// Reads the whole player record (layout at the top of this file) into this instance, so the
    /// listeners already hooked see every part change, and returns it.
    /// </summary>
    public Player bytesRead(ByteBuffer data)
    {
        UserId = data.readUTF(false);
        roleName = data.readUTF(false);
        LevelSid = data.readShort();
        Exp = data.readInt();
        Coin = data.readInt();
        Metal = data.readInt();
        Crystal = data.readInt();
        Energy = data.readInt();
        CorpsMerit = data.readInt();
        SlgEnergy = data.readInt();
        slgEnergyCap = data.readInt();
        Score = data.readInt();
        HonorSid = data.readShort();
        ScvCount = data.readByte_();
        ScvMaxCount = data.readByte_();
        isAlreadyBuyScv = data.readBool();
        TimeEventManager.removeTimeEvent(safeTimeEvent);
        safeTimeEvent = data.readBool() ? (SafeTimeEvent)new SafeTimeEvent().bytesRead(data) : null;
        energyBuyEvent = bytesReadEnergyBuyEvent(data);
        string id = data.readUTF(false);
        corps = string.IsNullOrEmpty(id) ? null : Corps.bytesReadCorps(data);
        CorpsId = id;

        Buildings = bytesReadBuildings(data);
        ColonizeStationList = bytesReadColonizeStationList(data);
        SkinOwned = bytesReadSkinOwned(data);
        ShipTechs = bytesReadShipTechs(data);
        Ships = bytesReadShips(data);
        Pipelines = bytesReadPipelines(data);
        Fleets = bytesReadFleets(data);
        TechUpgradeEvents = new Dictionary<byte, TechUpgradeEvent>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            TechUpgradeEvent upgrade = new TechUpgradeEvent(data.readShort());
            upgrade.bytesRead(data);
            TechUpgradeEvents[upgrade.techType] = upgrade;
        }

        AmmoTechs = bytesReadAmmoTechs(data);
        Ammos = bytesReadAmmos(data);
        AmmoList = bytesReadAmmoList(data);
        FlagShips = bytesReadFlagShip(data);
        UseFlagShipType = data.readByte_();
        FlagTechs = bytesReadFlagTechs(data);

        Forts = new Dictionary<byte, Fort>();
        foreach (Fort fort in bytesReadForts(data)) Forts[fort.type] = fort;
        if (fortsChange != null) fortsChange(Forts);
        FortList = bytesReadForts(data);
        TurretProduceEvents = new Dictionary<int, TurretProduceEvent>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            TurretProduceEvent produce = new TurretProduceEvent();
            produce.bytesRead(data);
            TurretProduceEvents[produce.fortUid] = produce;
        }
        TurretUpgradeEvents = new Dictionary<int, TurretUpgradeEvent>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            TurretUpgradeEvent upgrade = new TurretUpgradeEvent();
            upgrade.bytesRead(data);
            TurretUpgradeEvents[upgrade.fortUid] = upgrade;
        }

        Dictionary<short, Mission> missionMap = new Dictionary<short, Mission>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Mission mission = check(SampleFactory.missionSample.getInstance(sid) as Mission, sid);
            mission.bytesRead(data);
            missionMap[sid] = mission;
        }
        Missions = missionMap;
        Achievments = new Dictionary<short, Achievement>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Achievement achievement = check(SampleFactory.achievmentSample.getInstance(sid) as Achievement, sid);
            achievement.bytesRead(data);
            Achievments[sid] = achievement;
        }
        fieldStars = new Dictionary<short, FieldStar>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            FieldStar star = check(SampleFactory.fieldStarSample.getInstance(sid) as FieldStar, sid);
            star.bytesRead(data);
            fieldStars[sid] = star;
        }
        DebrisList = new List<SpaceHulk>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            DebrisList.Add(SpaceHulk.bytesRead(data));
        }

        Mails = bytesReadMails(data);
        Reports = new List<BattleReport>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            Reports.Add(BattleReport.bytesReadShowReport(data));
        }
        NewReport = data.readBool();
        SafeTimeCDMap = new Dictionary<short, SafeTimeCD>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            SafeTimeCD cd = new SafeTimeCD();
            cd.bytesRead(data);
            SafeTimeCDMap[cd.sid] = cd;
        }
        MonthCards = bytesReadMonthCard(data);
        DayGifts = bytesReadDayGift(data);
        return this;
    }

    public EnergyBuyEvent bytesReadEnergyBuyEvent(ByteBuffer data)
    {
        EnergyBuyEvent buy = new EnergyBuyEvent();
        buy.bytesRead(data);
        return buy;
    }

    public Dictionary<byte, Building> bytesReadBuildings(ByteBuffer data)
    {
        Dictionary<byte, Building> map = new Dictionary<byte, Building>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Building building = check(SampleFactory.buildingSample.getInstance(sid) as Building, sid);
            building.bytesRead(data);
            map[building.type] = building;
        }
        return map;
    }

    public List<ColonizeStation> bytesReadColonizeStationList(ByteBuffer data)
    {
        List<ColonizeStation> list = new List<ColonizeStation>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            ColonizeStation station = check(SampleFactory.colonizeStation.getInstance(sid) as ColonizeStation, sid);
            station.bytesRead(data);
            list.Add(station);
        }
        return list;
    }

    public Dictionary<short, ColonizeSkin> bytesReadSkinOwned(ByteBuffer data)
    {
        Dictionary<short, ColonizeSkin> map = new Dictionary<short, ColonizeSkin>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            map[sid] = check(SampleFactory.colonizeSkinSample.getInstance(sid) as ColonizeSkin, sid);
        }
        return map;
    }

    /// <summary>
    /// Tech maps are keyed by the tech's type (the ship, ammo or flagship type it belongs to).
    /// </summary>
    static Dictionary<byte, T> bytesReadTechs<T>(ByteBuffer data) where T : Tech
    {
        Dictionary<byte, T> map = new Dictionary<byte, T>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            T tech = check(SampleFactory.techSample.getInstance(sid) as T, sid);
            map[tech.type] = tech;
        }
        return map;
    }

    public Dictionary<byte, ShipTech> bytesReadShipTechs(ByteBuffer data)
    {
        return bytesReadTechs<ShipTech>(data);
    }

    public Dictionary<byte, AmmoTech> bytesReadAmmoTechs(ByteBuffer data)
    {
        return bytesReadTechs<AmmoTech>(data);
    }

    public Dictionary<byte, FlagShipTech> bytesReadFlagTechs(ByteBuffer data)
    {
        return bytesReadTechs<FlagShipTech>(data);
    }

    public Dictionary<byte, Ship> bytesReadShips(ByteBuffer data)
    {
        Dictionary<byte, Ship> map = new Dictionary<byte, Ship>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Ship ship = check(SampleFactory.shipSample.getInstance(sid) as Ship, sid);
            ship.bytesRead(data);
            map[ship.type] = ship;
        }
        return map;
    }

    public Dictionary<byte, ShipFactoryPipeline> bytesReadPipelines(ByteBuffer data)
    {
        Dictionary<byte, ShipFactoryPipeline> map = new Dictionary<byte, ShipFactoryPipeline>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            ShipFactoryPipeline pipeline = new ShipFactoryPipeline().bytesRead(data);
            map[pipeline.buildingType] = pipeline;
        }
        return map;
    }

    public List<Formation> bytesReadFleets(ByteBuffer data)
    {
        List<Formation> list = new List<Formation>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            list.Add(new Formation().bytesRead(data));
        }
        return list;
    }

    /// <summary>
    /// Researched ammo: one sample per ammo type, the template new ammo is cloned from.
    /// </summary>
    public Dictionary<byte, Ammo> bytesReadAmmos(ByteBuffer data)
    {
        Dictionary<byte, Ammo> map = new Dictionary<byte, Ammo>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Ammo ammo = check(SampleFactory.ammoSample.getInstance(sid) as Ammo, sid);
            map[ammo.Type] = ammo;
        }
        return map;
    }

    public List<Ammo> bytesReadAmmoList(ByteBuffer data)
    {
        List<Ammo> list = new List<Ammo>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            list.Add(check(SampleFactory.ammoSample.getInstance(sid) as Ammo, sid).bytesRead(data));
        }
        return list;
    }

    public Dictionary<byte, Ship> bytesReadFlagShip(ByteBuffer data)
    {
        Dictionary<byte, Ship> map = new Dictionary<byte, Ship>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Ship ship = check(SampleFactory.shipSample.getInstance(sid) as Ship, sid);
            ship.flagShipBytesRead(data);
            map[ship.type] = ship;
        }
        return map;
    }

    List<Fort> bytesReadForts(ByteBuffer data)
    {
        List<Fort> list = new List<Fort>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            Fort fort = check(SampleFactory.fortSample.getInstance(sid) as Fort, sid);
            fort.bytesRead(data);
            list.Add(fort);
        }
        return list;
    }

    public List<Mail> bytesReadMails(ByteBuffer data)
    {
        List<Mail> list = new List<Mail>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            list.Add(Mail.bytesRead(data));
        }
        return list;
    }

    public Dictionary<short, MonthCard> bytesReadMonthCard(ByteBuffer data)
    {
        Dictionary<short, MonthCard> map = new Dictionary<short, MonthCard>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            MonthCard card = check(SampleFactory.monthCardSample.getInstance(sid) as MonthCard, sid);
            card.days = data.readInt();
            map[sid] = card;
        }
        return map;
    }

    public Dictionary<short, bool> bytesReadDayGift(ByteBuffer data)
    {
        Dictionary<short, bool> map = new Dictionary<short, bool>();
        for (int i = 0, n = data.readByte_(); i < n; i++)
        {
            short sid = data.readShort();
            map[sid] = data.readBool();
        }
        return map;
    }
    #endregion
}
