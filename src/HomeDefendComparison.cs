/*
 * Trigger condition testing whether the player has a colonize station in the DEFEND_HOME state;
 * boolCompar true asks for one, false asks for none.
 */
using System;
using TorleVan.Trigger;

/// <summary>
/// Home defend.
/// </summary>
[Serializable]
public class HomeDefendComparison : Condition
{
	public bool boolCompar = true; // true表示 == 或者 false表示 !=

	public HomeDefendComparison()
	{
		
	}
	
	public override bool checkCondition()
	{
		// Without a player it fails for both settings of boolCompar.
		if (Player.player == null)
			return false;

		if(boolCompar){
			return (Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) != null);
		}else{
			return (Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) == null);
		}
	}
}
