/*
 * Loads the game's static data tables from XML when the component wakes. Awake deserializes each
 * table through LoadFile into a static SampleContext field, then merges the building and tech
 * sub-tables into buildingSample and techSample. Other code can read the tables only after this
 * Awake has run. LoadFile reads a TextAsset from Resources and, on any failure, logs a warning and
 * returns null, which leaves that table null. CreateFile writes an object as XML into the folder
 * the tables come from; the other two loaders read by file path instead of Resources.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

public class SampleFactory : MonoBehaviour 
{
    //---基础数据模块---
    //基础数据模块
    private static SampleFactory instance;
    //技术数据总和
    public static SampleContext<Tech> techSample = new SampleContext<Tech>();
    //建筑数据总和
    public static SampleContext<Building> buildingSample = new SampleContext<Building>();
    /// <summary>
    /// The contexts from here on stay null until Awake assigns them. The two above are created at
    /// once because Awake combines into them instead.
    /// </summary>
    public static SampleContext<Ability> abilitySample;//技能
    public static SampleContext<ColonizeStation> colonizeStation;//军团主战舰
    public static SampleContext<Ship> shipSample;
    public static SampleContext<RefineShip> refineShipSample;
    public static SampleContext<Weapon> weaponSample;
    public static SampleContext<Achievement> achievmentSample;
    public static SampleContext<Mission> missionSample;
    public static SampleContext<FieldStar> fieldStarSample;
    public static SampleContext<Fort> fortSample;
    public static SampleContext<Ammo> ammoSample;
    public static SampleContext<Corps> corpsSample;
    public static SampleContext<CorpsTech> corpsTechSample;
    public static SampleContext<CorpsPosition> corpsPositionSample;
    public static SampleContext<Goods> goodsSample;
    public static SampleContext<MonthCard> monthCardSample;
    public static SampleContext<MilitaryRank> miltaryRank;
    public static SampleContext<WeaponEffect> weaponEffectSample;
    public static SampleContext<DailyAward> dailyAward;
    public static SampleContext<CorpsBase> corpsBaseSample;
    public static SampleContext<ColonizeSkin> colonizeSkinSample;
    public static SampleContext<Buff> buffSample;
    /// <summary>
    /// Built with the platform separator, giving /Game/Res/Sample/Resources/ on Unix-like systems.
    /// The path-based methods append it to Application.dataPath; newLoadFile does not use it.
    /// </summary>
    public static string SAMPLE_FOLDER = Path.DirectorySeparatorChar + "Game" + Path.DirectorySeparatorChar +
        "Res" + Path.DirectorySeparatorChar + "Sample" + Path.DirectorySeparatorChar + "Resources" + Path.DirectorySeparatorChar;

    void Awake()
    {
        instance = this;

        // Each table loads on its own, so one failed file leaves only its own field null and the
        // rest still load.
        abilitySample = (SampleContext<Ability>)LoadFile("sample.ability.xml", typeof(SampleContext<Ability>));
        ammoSample = (SampleContext<Ammo>)LoadFile("sample.ammo.xml", typeof(SampleContext<Ammo>));
        weaponEffectSample = (SampleContext<WeaponEffect>)LoadFile("sample.weaponeffect.xml", typeof(SampleContext<WeaponEffect>));
        weaponSample = (SampleContext<Weapon>)LoadFile("sample.weapon.xml", typeof(SampleContext<Weapon>));
        dailyAward = (SampleContext<DailyAward>)LoadFile("sample.dailyaward.xml", typeof(SampleContext<DailyAward>));
        fieldStarSample = (SampleContext<FieldStar>)LoadFile("sample.fieldstar.xml", typeof(SampleContext<FieldStar>));
        corpsTechSample = (SampleContext<CorpsTech>)LoadFile("sample.corpstech.xml", typeof(SampleContext<CorpsTech>));
        corpsPositionSample = (SampleContext<CorpsPosition>)LoadFile("sample.corpsposition.xml", typeof(SampleContext<CorpsPosition>));
        corpsSample = (SampleContext<Corps>)LoadFile("sample.corps.xml", typeof(SampleContext<Corps>));
        miltaryRank = (SampleContext<MilitaryRank>)LoadFile("sample.militaryrank.xml", typeof(SampleContext<MilitaryRank>));
        goodsSample = (SampleContext<Goods>)LoadFile("sample.goods.xml", typeof(SampleContext<Goods>));
        monthCardSample = (SampleContext<MonthCard>)LoadFile("sample.monthcard.xml", typeof(SampleContext<MonthCard>));
        achievmentSample = (SampleContext<Achievement>)LoadFile("sample.achievement.xml", typeof(SampleContext<Achievement>));
        missionSample = (SampleContext<Mission>)LoadFile("sample.mission.xml", typeof(SampleContext<Mission>));
        buffSample = (SampleContext<Buff>)LoadFile("sample.buff.xml", typeof(SampleContext<Buff>));

        // The ship, fort, station and skin tables below are assigned directly like those above,
        // unlike the sub-tables further down, which only feed Combine.
        shipSample = (SampleContext<Ship>)LoadFile("sample.ship.xml", typeof(SampleContext<Ship>));
        refineShipSample = (SampleContext<RefineShip>)LoadFile("sample.refineship.xml", typeof(SampleContext<RefineShip>));
        fortSample = (SampleContext<Fort>)LoadFile("sample.fort.xml", typeof(SampleContext<Fort>));
        colonizeStation = (SampleContext<ColonizeStation>)LoadFile("sample.colonizestation.xml", typeof(SampleContext<ColonizeStation>));
        corpsBaseSample = (SampleContext<CorpsBase>)LoadFile("sample.corpsbase.xml", typeof(SampleContext<CorpsBase>));
        colonizeSkinSample = (SampleContext<ColonizeSkin>)LoadFile("sample.colonizeskin.xml", typeof(SampleContext<ColonizeSkin>));
        //---科技数据总和---
        SampleContext<ShipTech> shipTech = (SampleContext<ShipTech>)LoadFile("sample.shiptech.xml", typeof(SampleContext<ShipTech>));
        SampleContext<AmmoTech> ammoTech = (SampleContext<AmmoTech>)LoadFile("sample.ammotech.xml", typeof(SampleContext<AmmoTech>));
        SampleContext<FlagShipTech> flagShipTech = (SampleContext<FlagShipTech>)LoadFile("sample.flagshiptech.xml", typeof(SampleContext<FlagShipTech>));

        //---建筑数据总和---
        SampleContext<CenterBuilding> centerBuilding = (SampleContext<CenterBuilding>)LoadFile("sample.centerbuilding.xml", typeof(SampleContext<CenterBuilding>));
        SampleContext<TechBuilding> techBuilding = (SampleContext<TechBuilding>)LoadFile("sample.techbuilding.xml", typeof(SampleContext<TechBuilding>));
        SampleContext<FactoryBuilding> factoryBuilding = (SampleContext<FactoryBuilding>)LoadFile("sample.factorybuilding.xml", typeof(SampleContext<FactoryBuilding>)); ;
        SampleContext<FlagshipBuilding> flagShipBuilding = (SampleContext<FlagshipBuilding>)LoadFile("sample.flagshipbuilding.xml", typeof(SampleContext<FlagshipBuilding>));
        SampleContext<StoreBuilding> storeBuilding = (SampleContext<StoreBuilding>)LoadFile("sample.storebuilding.xml", typeof(SampleContext<StoreBuilding>));
        SampleContext<PortalBuilding> portalBuilding = (SampleContext<PortalBuilding>)LoadFile("sample.portalbuilding.xml", typeof(SampleContext<PortalBuilding>));
        SampleContext<HangarBuilding> hangarBuilding = (SampleContext<HangarBuilding>)LoadFile("sample.hangarbuilding.xml", typeof(SampleContext<HangarBuilding>));
        SampleContext<AmmunitionBuilding> ammoBuilding = (SampleContext<AmmunitionBuilding>)LoadFile("sample.ammunitionbuilding.xml", typeof(SampleContext<AmmunitionBuilding>));
        SampleContext<ColonizeStationBuilding> colonizeStationBuilding = (SampleContext<ColonizeStationBuilding>)LoadFile("sample.colonizestationbuilding.xml", typeof(SampleContext<ColonizeStationBuilding>));
        SampleContext<RefineBuilding> refineBuilding = (SampleContext<RefineBuilding>)LoadFile("sample.refinebuilding.xml", typeof(SampleContext<RefineBuilding>));


        // buildingSample and techSample are static and not reset here, so each Awake calls Combine
        // on them again with freshly loaded sub-tables.
        buildingSample.Combine(centerBuilding);
        buildingSample.Combine(techBuilding);
        buildingSample.Combine(factoryBuilding);
        buildingSample.Combine(flagShipBuilding);
        buildingSample.Combine(storeBuilding);
        buildingSample.Combine(portalBuilding);
        buildingSample.Combine(hangarBuilding);
        buildingSample.Combine(ammoBuilding);
        buildingSample.Combine(colonizeStationBuilding);
        buildingSample.Combine(refineBuilding);

        techSample.Combine(shipTech);
        techSample.Combine(ammoTech);
        techSample.Combine(flagShipTech);
        // The player record (reply 1001) reads levels from the contents table.
        GameContents.initContents();

    }

    /// <summary>
    /// 根据对象生成 Xml 文本文件.
    /// </summary>
    /// <param name="fileName">生成的Xml文本文件名;</param>
    /// <param name="obj"> 想要生产的Xml文件对象; </param>
    public static void CreateFile(string fileName, object obj)
    {
        // Example: sample.ship.xml becomes <dataPath>/Game/Res/Sample/Resources/sample.ship.xml.
        // In the editor that is a Resources folder under Assets, where newLoadFile finds it as
        // sample.ship.
        fileName = Application.dataPath + SAMPLE_FOLDER + fileName;

        // Create truncates an existing file, so only the new XML remains in it.
        using (System.IO.FileStream stream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
        {
            // The serializer is built for the runtime type of obj, not for the declared object
            // type.
            XmlSerializer x = new XmlSerializer(obj.GetType());
            x.Serialize(stream, obj);
        }
    }

    /// <summary>
    /// 加载 Xml 文本文件.
    /// </summary>
    /// <param name="fileName">Xml文本文件名;</param>
    /// <param name="type"> 想要转换的Xml文件类型; </param>
    public static object LoadFile(string fileName, System.Type type)
    {
        // Delegates to the Resources-based loader. Callers cast the result, and a null from a
        // failed load casts to null without an exception.
        return newLoadFile(fileName, type);
    }
    static object newLoadFile(string fileName, System.Type type)
    {

        try
        {
            // Resources.Load takes names without an extension, so sample.ship.xml becomes
            // sample.ship. Replace removes every .xml in the name, not only a trailing one.
            fileName = fileName.Replace(".xml", string.Empty);
            XmlSerializer reader = new XmlSerializer(type);
            TextAsset ta = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
            // If the asset is missing, ta is null and this line throws; the catch below turns that
            // into a warning and a null result.
            StringReader sr = new StringReader(ta.text);
            // Deserialize parses the in-memory text, and its exception on malformed XML is also
            // caught below.
            return reader.Deserialize(sr);
        }
        catch (System.Exception e)
        {
            // Logs the name already stripped of .xml, together with the full exception text.
            Debug.LogWarning("LoadFile Erro:" + fileName + "  ERR:{" + e + "}");
            return null;
        }
    }
    /// <summary>
    /// Coroutine that fetches the file through WWW from the data-path location. The deserialized
    /// table is its final yielded value rather than a return value, and on a request error nothing
    /// more is yielded.
    /// </summary>
    static IEnumerator LoadFileAndroid(string fileName, System.Type type)
    {
        fileName = Application.dataPath + SAMPLE_FOLDER + fileName;
        WWW www = new WWW(fileName);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            XmlSerializer reader = new XmlSerializer(type);
            StringReader sr = new StringReader(www.text);
            // These two reads consume the first two characters before the XmlReader sees the text.
            sr.Read();
            sr.Read();
            XmlReader re = XmlReader.Create(sr);
			
            yield return reader.Deserialize(re);
        }
    }
	

    /// <summary>
    /// Reads straight from the file system under Application.dataPath instead of Resources, with
    /// the same warning-and-null result on failure.
    /// </summary>
    static object LoadFileDefault(string fileName, System.Type type)
    {
        fileName = Application.dataPath + SAMPLE_FOLDER + fileName;

        try
        {
            XmlSerializer reader = new XmlSerializer(type);

            StreamReader sr = new StreamReader(fileName);
            // For sample.ship.xml the stream reads
            // <dataPath>/Game/Res/Sample/Resources/sample.ship.xml, built above.
            return reader.Deserialize(sr);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("LoadFile Erro:" + fileName + "  ERR:{" + e + "}");
            return null;
        }
    }
}
