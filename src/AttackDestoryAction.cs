/*
 * Defines recorded battle actions for destroyed attacker and defender objects, each tagged with a
 * numeric type code in its constructors. Classes with fields write them to a ByteBuffer after the
 * base ReAction data and read them back in the same order, so a stored record can be rebuilt.
 * replayAction passes the record to BattleSceneBehaviour.destoryRecord.
 */
using System;
using TorleVan.Net;
using UnityEngine;

[Serializable]
public class AttackDestoryAction:ReAction
{	

	public int buildingType;
	public int z;
	public int x;
	public int y;
	public int shipType;
	public AttackDestoryAction ()
	{
		this.type = 4;
	}
	public AttackDestoryAction (int buildingType ,int z ,int x ,int y ,int shipType)
	{
		this.buildingType = buildingType;
		this.z = z;
		this.x = x;
		this.y = y;
		this.shipType = shipType;
		this.type = 4;
	}
	public override void replayAction ()
	{
		BattleSceneBehaviour.destoryRecord (this);
	}
	public override void bytesWrite (ByteBuffer data)
	{
		base.bytesWrite (data);
		// The sbyte casts keep only the low 8 bits, so a value such as 200 is stored as -56;
		// buildingType and the coordinates must fit -128..127 to survive a round trip.
		data.writeByte ((sbyte)this.buildingType);
		data.writeByte ((sbyte)this.z);
		data.writeByte ((sbyte)this.x);
		data.writeByte ((sbyte)this.y);
		// shipType gets 2 bytes, so it may range up to 32767.
		data.writeShort ((short)this.shipType);
	}
	public override ReAction bytesRead (ByteBuffer data)
	{
		// Reads must follow the exact write order: base fields, then buildingType, z, x and y as
		// one byte each, then a 2-byte shipType.
		base.bytesRead (data);
		this.buildingType = data.readByte ();
		this.z = data.readByte ();
		this.x = data.readByte ();
		this.y = data.readByte ();
		this.shipType = data.readShort ();
		return this;

	}
}
/// <summary>
/// def destory action.
/// </summary>
[Serializable]
public class DefDestoryAction:AttackDestoryAction
{
	/// <summary>
	/// Inherits the fields, serialization and replay of the attacker record; only the type code 5
	/// differs.
	/// </summary>
	public DefDestoryAction ()
	{
		this.type = 5;
	}
	public DefDestoryAction (int buildingType ,int z ,int x ,int y ,int shipType)
	{
		this.buildingType = buildingType;
		this.z = z;
		this.x = x;
		this.y = y;
		this.shipType = shipType;
		this.type = 5;
	}
	

}
[Serializable]
public class DefShipDestoryAction:ReAction
{	

	public int uid;
	public DefShipDestoryAction ()
	{
		this.type = 6;
	}
	public DefShipDestoryAction (int uid)
	{
		this.type = 6;
		this.uid = uid;
	}
	public override void replayAction ()
	{
		BattleSceneBehaviour.destoryRecord (this);
	}
	public override void bytesWrite (ByteBuffer data)
	{
		base.bytesWrite (data);
		// uid is written as a full 4-byte int, unlike the byte-sized fields of the other records.
		data.writeInt (this.uid);

	}
	public override ReAction bytesRead (ByteBuffer data)
	{
		base.bytesRead (data);
		this.uid = data.readInt ();
		return this;
	}
}
/// <summary>
/// def destory build action.
/// </summary>
[Serializable]
public class DefBuildDestoryAction:ReAction
{	
	public int buildingType;
	public DefBuildDestoryAction ()
	{
		this.type = 7;
	}
	public DefBuildDestoryAction (int buildingType)
	{
		this.type = 7;
		this.buildingType = buildingType;
	}
	public override void replayAction ()
	{
		BattleSceneBehaviour.destoryRecord (this);
	}
	public override void bytesWrite (ByteBuffer data)
	{
		base.bytesWrite (data);
		data.writeByte ((sbyte)this.buildingType);
	}
	public override ReAction bytesRead (ByteBuffer data)
	{
		base.bytesRead (data);
		this.buildingType = data.readByte ();
		return this;
	}
}
/// <summary>
/// def destory fort action.
/// </summary>
[Serializable]
public class DefFortDestoryAction:ReAction
{	
	public int index;
	public DefFortDestoryAction ()
	{
		this.type = 8;
	}
	public DefFortDestoryAction (int index)
	{
		this.type = 8;
		this.index = index;
	}
	
	public override void replayAction ()
	{
		BattleSceneBehaviour.destoryRecord (this);
	}
	public override void bytesWrite (ByteBuffer data)
	{
		base.bytesWrite (data);
		data.writeByte ((sbyte)this.index);
	}
	public override ReAction bytesRead (ByteBuffer data)
	{
		base.bytesRead (data);
		this.index = data.readByte ();
		return this;
	}
}
/// <summary>
/// def destory col action.
/// </summary>
[Serializable]
public class DefColDestoryAction:ReAction
{	
	/// <summary>
	/// With no fields and no serialization overrides, a type 9 record carries only the base
	/// ReAction data.
	/// </summary>
	public DefColDestoryAction ()
	{
		this.type = 9;
	}

	public override void replayAction ()
	{
		BattleSceneBehaviour.destoryRecord (this);
	}

}
