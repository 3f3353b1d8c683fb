/*
 * Defines replay actions: a base class holding a kind byte and a time offset, and subclasses that
 * each replay one event through the battle scene. loadReAction reads the kind byte, builds the
 * matching subclass and lets it read the rest. Each subclass's bytesRead must therefore consume
 * exactly what its bytesWrite emits, starting with the base offset. Kinds 4 to 9 also mark the
 * record as not compatible.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TorleVan.Net;

[System.Serializable]
public class ReAction
{
	public byte type;
	public float timeOffset;
	// Kinds of the destroy actions in AttackDestoryAction.cs, as their constructors set them.
	public static class Type
	{
		public const byte ATTACK_DESTORY = 4, DEF_DESTORY = 5, DEF_SHIP_DESTORY = 6, DEF_BLD_DESTORY = 7, DEF_FORT_DESTORY = 8, DEF_STATION_DESTORY = 9;
	}
	
	public static ReAction loadReAction(ByteBuffer data)
	{
		ReAction reaction;
		// Any kind without a case returns null without reading further.
		byte tp =data.readByte_();
		switch(tp)
        {
			case 1://回放结束
				reaction = new ReplayEnd();
				break;
			case 2://舰队
				reaction = new FleetJumpReAction();
				break;
			case 3://集火
                reaction = new PointFireReAction();
				break;
            case 4://全部消灭
				BattleRecord.compatible=false;
                reaction = new AttackDestoryAction();
                break;
            case 5://全部消灭
				BattleRecord.compatible=false;
                reaction = new DefDestoryAction();
                break;
            case 6://消灭部分
				BattleRecord.compatible=false;
                reaction = new DefShipDestoryAction();
                break;
            case 7://消灭部分
				BattleRecord.compatible=false;
				reaction = new DefBuildDestoryAction();
                break;
            case 8://消灭部分
				BattleRecord.compatible=false;
				reaction = new DefFortDestoryAction();
                break;
			
			case 9://消灭部分
				BattleRecord.compatible=false;
                reaction = new DefColDestoryAction();
                break;
            default:
                return null;
		}
        reaction.bytesRead(data);
        return reaction;
	}
	public virtual void replayAction()
	{
		
    }
	/// <summary>
	/// Writes the kind, then the offset. loadReAction reads the kind itself, so bytesRead starts at
	/// the offset.
	/// </summary>
	public virtual void bytesWrite(ByteBuffer data)
    {
		data.writeByte_(type);
		data.writeFloat(timeOffset);
	}
    public virtual ReAction bytesRead(ByteBuffer data)
    {
		timeOffset=data.readFloat();
        return this;
    }
}

/// <summary>
/// 战斗结束
/// </summary>

[System.Serializable]
public class ReplayEnd : ReAction
{
	public ReplayEnd()
	{
		// Must match case 1 in loadReAction so a written record loads back as the same class.
		type = 1;
	}
	/// <summary>
	/// Replaying the end closes the battle screen.
	/// </summary>
	public override void replayAction()
	{
		BattleScreen_View.QuitBattleScreen();
	}
	public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
	}
    public override ReAction bytesRead(ByteBuffer data)
    {
        return base.bytesRead(data);
    }
}

/// <summary>
/// 舰队跳跃
/// </summary>
[System.Serializable]
public class FleetJumpReAction : ReAction
{
	public int fleetIndex;
	public bool isMaster;
	public float x;
	public float y;
	public float z;

	public FleetJumpReAction()
	{
		type = 2;
	}
	
	public Vector3 jumpPosition
	{
		get
		{
			return new Vector3(x, y, z);
		}
		set
		{
			x = value.x;
			y = value.y;
			z = value.z;
		}
	}
	
	public override void replayAction()
    {
		// The master fleet is placed by initAttackerOneByOne and the others by initAttacker, both
		// at the recorded position.
		if (isMaster)
        {
			BattleSceneBehaviour.current.initAttackerOneByOne(fleetIndex, jumpPosition);
		} else {
			BattleSceneBehaviour.current.initAttacker(fleetIndex, jumpPosition);
		}
	}
    public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
		data.writeBool(isMaster);
		// fleetIndex is written as one byte, so only 0–255 round-trip. Example: 300 comes back as
		// 44.
		data.writeByte_((byte)fleetIndex);
		data.writeFloat(x);
		data.writeFloat(y);
		data.writeFloat(z);
	}
    /// <summary>
    /// Reads in the order written: offset, isMaster, fleetIndex, then x, y, z.
    /// </summary>
    public override ReAction bytesRead(ByteBuffer data)
    {
		base.bytesRead(data);
		isMaster=data.readBool();
		fleetIndex=data.readByte_();
		x=data.readFloat();
		y=data.readFloat();
		z=data.readFloat();
		return this;
    }
}

/// <summary>
/// 集火
/// </summary>
[System.Serializable]
public class PointFireReAction : ReAction 
{
	public int targetUid;

	public PointFireReAction()
	{
		// Must match case 3 in loadReAction.
		type = 3;
	}
	
	public override void replayAction()
	{
        BattleSceneBehaviour.pointFireTarget(targetUid);
	}

	public override void bytesWrite(ByteBuffer data)
    {
        base.bytesWrite(data);
		
		// Only the target's uid is stored, and it is what replayAction passes on.
		data.writeInt(targetUid);
	}
    public override ReAction bytesRead(ByteBuffer data)
    {
		base.bytesRead(data);
		
		targetUid=data.readInt();
		return this;
    }
}
