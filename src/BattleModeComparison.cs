/*
 * Trigger condition that holds when battleMode equals DynGalaxy_View.battleMode, compared as an
 * int.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// 战斗模式
/// </summary>
[Serializable]
public class BattleModeComparison : Condition
{
	public int battleMode;
	
	public BattleModeComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		return (battleMode == (int)DynGalaxy_View.battleMode);
	}
}
