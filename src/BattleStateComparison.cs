/*
 * Trigger condition that holds only while BattleScene.sceneState equals the configured state, read
 * fresh on every check.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// Battle State.
/// </summary>
[Serializable]
public class BattleStateComparison : Condition
{
	public BattleScene.BattleState state;
	
	public BattleStateComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		return (state == BattleScene.sceneState);
	}
}
