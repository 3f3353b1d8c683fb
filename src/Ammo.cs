/*
 * Describes one ammunition type from XML, with uid and count kept outside the XML. BuildTime
 * shortens the configured build time by the player corps' production-speed tech when the player,
 * the corps and that tech entry all exist. bytesRead takes only the uid from a server buffer.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using TorleVan.Net;

/// <summary>
/// 弹药类型定义表
/// </summary>
public class Ammo : Sample
{
	/// <summary>
	/// 唯一UID
	/// </summary>
	[XmlIgnore]
	public int uid;
	
	/// <summary>
	///弹药等级
	/// </summary>
	[XmlAttribute("level")]
	public byte level;
	
	/// <summary>
	/// 规则ID0为膛炮,1为 近炮,2为中炮,3为远炮 全局服务器与客户端使用，弹药对应武器
	/// </summary>
	[XmlAttribute("ammoType")]
	public byte ammoType;
	
	/// <summary>
	/// 解锁所需科技
	/// </summary>
	[XmlAttribute("techType")]
	public byte techType;
	

	/// <summary>
	/// 对应武器 sid
	/// </summary>
	[XmlAttribute("weaponSid")]
	public short weaponSid;
	
	/// <summary>
	/// 解锁需求科技等级
	/// </summary>
	[XmlAttribute("needLevel")]
	public byte needLevel;
	
	/// <summary>
	/// 生产1发消耗金属
	/// </summary>
	[XmlAttribute("useMetal")]
	public int useMetal;
	
	/// <summary>
	/// 生产时间
	/// </summary>
	[XmlAttribute("buildTime")]
	public int buildTime;
	
	/// <summary>
	/// 生产菜单图标
	/// </summary>
	[XmlAttribute("buildIconPath")]
	public string buildIconPath=string.Empty;
	
	/// <summary>
	/// 武器简介
	/// </summary>
	[XmlAttribute("info")]
	public string info=string.Empty;
	
	[XmlIgnore]
	public int count;
	[XmlIgnore]
    private int[] techIdList;
    public int BuildTime
    {
        get
        {
			// Example: buildTime 100 with increasePer 0.2 gives (int)(100*0.8) = 80. The cast
			// truncates toward zero.
			if(Player.player!=null && Player.player.corps!=null && Player.player.corps.techMap.ContainsKey((byte)(TechLandSample.E_TECH_CONFINE_TYPE.VESSEL_PRODUCTION_SPEED))){
				return (int)(buildTime *(1-Player.player.corps.techMap[(byte)(TechLandSample.E_TECH_CONFINE_TYPE.VESSEL_PRODUCTION_SPEED)].increasePer));
			}else{
				return buildTime;
			}
        }
    }
	
	public byte Type{
		get { return ammoType;}
		set {ammoType=value;}
	}
	
	public int Count{
		get { return count;}
		set {count=value;}
	}

    public void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
    }

    /// <summary>
    /// Reads only a four-byte uid; every other field comes from the XML definition.
    /// </summary>
    public Ammo bytesRead(ByteBuffer data)
    {
        uid = data.readInt();
		
        return this;
    }
}
