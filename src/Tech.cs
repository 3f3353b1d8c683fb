/*
 * Technology level data filled from XML attributes, with costs, level links and six free-form
 * attribute strings. LevelUpTime turns the stored research time into an int. When the player's
 * corps already has the RESEARCH_08 tech, that tech's increasePer shortens the time.
 */
using System;
using System.Xml.Serialization;

public class Tech : Sample
{
    [XmlAttributeAttribute("icon")]
    public String icon;

    [XmlAttributeAttribute("kind")]
    public byte kind;

    [XmlAttributeAttribute("type")]
    public byte type;

    [XmlAttributeAttribute("needBuildingLevel")]
    public byte needBuildingLevel;

    [XmlAttributeAttribute("level")]
    public byte level;

    [XmlAttributeAttribute("nextLevelSid")]
    public short nextLevelSid;

    [XmlAttributeAttribute("levelUpMetal")]
    public int levelUpMetal;

    [XmlAttributeAttribute("levelUpTime")]
    public float levelUpTime;
    public int LevelUpTime
    {
        get
        {
            // If any link in this chain is missing, the unscaled time is returned.
            if (Player.player != null
                && Player.player.corps != null    //登陆未完成之前
                && Player.player.corps.techMap.ContainsKey((byte)TechType.RESEARCH_08))
            {
                // For example, levelUpTime 600 with increasePer 0.2 gives (int)(600 * 0.8) = 480;
                // the cast truncates any fraction toward zero.
                return  (int)(levelUpTime * (1 - Player.player.corps.techMap[(byte)TechType.RESEARCH_08].increasePer));
            }
            return (int)levelUpTime;
        }
        
    }
    public static int MAX_LEVEL = 10;


    [XmlAttributeAttribute("atr1")]
    public string atr1;

    [XmlAttributeAttribute("atr2")]
    public  string atr2;

    [XmlAttributeAttribute("atr3")]
    public string atr3;

    [XmlAttributeAttribute("atr4")]
    public string atr4;

    [XmlAttributeAttribute("atr5")]
    public string atr5;

    [XmlAttributeAttribute("atr6")]
    public string atr6;

    /// <summary>
    /// XmlSerializer keeps this default when the des attribute is absent.
    /// </summary>
    [XmlAttributeAttribute("des")]
    public string des = "tech_info";
}
