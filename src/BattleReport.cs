/*
 * Holds one battle's result as received from the server and parses it from a ByteBuffer. Each of
 * three static readers builds a report from a different wire layout: SLG results, regular
 * end-of-battle results with award and refine gains, and a shown report that adds a share flag.
 * Every field is read in a fixed order, so each reader must match its message exactly, and the
 * trailing ship list fills ships. CompareTo lets reports be sorted by leftTime.
 */
using System;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

public class BattleReport : IComparable<BattleReport>
{

	public int uid;

	public bool isAttack;

	public bool canRevenge;
    public bool canShare;

	public bool isWin;

	public byte starLevel;
	public string attackerName;

	public string defenderName;

	public int leftTime;

	public int crystalRefineKill;

	public int metalRefineKill;

	public int CrystalRefineAdd;

	public int MetalRefineAdd;

	public int HonorMetalAdd;

	public int HonorCrystalAdd;

	public int corpsMeritAdd;

	public int contributeAdd;

	
	public Award award;

	public int addScore;

	public float slgScore;

	/// <summary>
	/// Maps a ship sid to a Ship instance whose Count is the reported number; sids the sample
	/// factory does not know are left out.
	/// </summary>
	public Dictionary<short, Ship> ships = new Dictionary<short, Ship>();

	/// <summary>
	/// Returns 0 when leftTime values are equal. Sorting is ascending
	/// by leftTime.
	/// </summary>
	public int CompareTo(BattleReport other)
	{
		return this.leftTime.CompareTo(other.leftTime);
	}

	/// <summary>
	/// Reads the SLG layout: no award, refine or honor fields, but slgScore, merit and contribution
	/// follow the star level.
	/// </summary>
	public static BattleReport slgBytesRead(ByteBuffer data)
	{
		BattleReport report = new BattleReport();

		report.uid = data.readInt();
		report.isAttack = data.readBool();
		report.canRevenge = data.readBool();
		report.leftTime = data.readInt();
		report.attackerName = data.readUTF(false);
		report.defenderName = data.readUTF(false);
		report.isWin = data.readBool();
		report.starLevel = data.readByte_();
		report.slgScore = data.readFloat();

		report.corpsMeritAdd = data.readInt();
		report.contributeAdd = data.readInt();

		// The length is one byte, so at most 255 ship entries, each a short sid followed by a
		// one-byte count.
		byte len = data.readByte_();
		for(int i = 0; i < len; i++)
		{
			short sid = data.readShort();
			Ship ship = SampleFactory.shipSample.getInstance(sid) as Ship;
			// The count byte is read for every ship id, known or not, so later fields stay aligned.
			// The duplicate-id Add would also throw.
			byte count = data.readByte_();
			if(ship != null)
			{
				ship.Count = count;
				report.ships.Add(sid, ship);
			}
		}

		return report;
	}

	public static BattleReport bytesRead(ByteBuffer data)
	{
		BattleReport report = new BattleReport();

		report.uid = data.readInt();
		report.isAttack = data.readBool();
		report.canRevenge = data.readBool();
		report.leftTime = data.readInt();
		report.attackerName = data.readUTF(false);
		report.defenderName = data.readUTF(false);
		report.isWin = data.readBool();
		report.starLevel = data.readByte_();
		report.award = Award.bytesRead(data);

		// Both kill counts arrive as single bytes, and addScore below as a short, all widened into
		// int fields.
		report.crystalRefineKill = data.readByte_();
		report.CrystalRefineAdd = data.readInt();
		report.metalRefineKill = data.readByte_();
		report.MetalRefineAdd = data.readInt();
		report.HonorCrystalAdd = data.readInt();
		report.HonorMetalAdd = data.readInt();
		report.addScore = data.readShort();
		report.corpsMeritAdd = data.readInt();
		report.contributeAdd = data.readInt();

		byte len = data.readByte_();
		for(int i = 0; i < len; i++)
		{
			short sid = data.readShort();
			Ship ship = SampleFactory.shipSample.getInstance(sid) as Ship;
			byte count = data.readByte_();
			if(ship != null)
			{
				ship.Count = count;
				report.ships.Add(sid, ship);
			}else{
				Debug.LogWarning("--->> erro shipSid = "+sid);
			}
		

		}

		return report;
	}

	/// <summary>
	/// Reads the shown-report layout: canShare sits between canRevenge and leftTime, and only award
	/// and addScore follow the star level.
	/// </summary>
	public static BattleReport bytesReadShowReport(ByteBuffer data)
	{
		BattleReport report = new BattleReport();
		
		report.uid = data.readInt();
		report.isAttack = data.readBool();
		report.canRevenge = data.readBool();
		report.canShare = data.readBool();
		report.leftTime = data.readInt();
		report.attackerName = data.readUTF(false);
		report.defenderName = data.readUTF(false);
		report.isWin = data.readBool();
		report.starLevel = data.readByte_();
		report.award = Award.bytesRead(data);
		report.addScore = data.readShort();

		byte len = data.readByte_();
		for(int i = 0; i < len; i++)
		{
			short sid = data.readShort();
			Ship ship = SampleFactory.shipSample.getInstance(sid) as Ship;
			byte count = data.readByte_();
			if(ship != null)
			{
				ship.Count = count;
				report.ships.Add(sid, ship);
			}
			else
			{
				Debug.LogWarning("--->> erro shipSid = "+sid);
			}
		}
		return report;
	}
}
