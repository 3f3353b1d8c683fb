/*
 * Stores a battle replay as a queue of timed actions. Recording stamps each action with its
 * fixed-time offset from startTime. bytesWrite emits a count followed by each action, and
 * bytesRead consumes them in the same order through ReAction.loadReAction.
 */
using System.Collections.Generic;
using System;
using TorleVan.Net;
using UnityEngine;

/// <summary>
/// 战斗回放数据
/// </summary>
[Serializable]
public class BattleRecord
{
	/// <summary>
	/// Set to true at the start of every bytesRead. loadReAction clears it when the data holds any
	/// of kinds 4 to 9.
	/// </summary>
	public static bool compatible = true;
	public float startTime;
    public Queue<ReAction> actions = new Queue<ReAction>();

    public void addReAction(ReAction reaction)
    {
		// Offsets are measured from startTime, so it needs to hold Time.fixedTime from when
		// recording began.
		reaction.timeOffset = Time.fixedTime - startTime;	
		actions.Enqueue(reaction);
	}
	public void addReAction(ReAction reaction, float offsetTime)
	{
        reaction.timeOffset = Time.fixedTime - startTime;	
		actions.Enqueue(reaction);
	}

    public void bytesWrite(ByteBuffer data)
    {
        data.writeInt(actions.Count);
		
		foreach (ReAction res in actions)
        {
            res.bytesWrite(data);
        }
    }
    public static BattleRecord bytesRead(ByteBuffer data)
    {
		compatible=true;
        BattleRecord record = new BattleRecord();
        int count = data.readInt();
        for (int i = 0; i < count; i++)
        {
            // Actions are restored in written order, so the queue yields the oldest first.
            record.actions.Enqueue(ReAction.loadReAction(data));
        }
        return record;
    }
}
