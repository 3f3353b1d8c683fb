/*
 * Tracks the current player's ships. A whole-collection change always fires, whatever shipType is.
 * A single-ship change fires only for shipType, or for any type when shipType is 0.
 */
using UnityEngine;

[System.Serializable]
public class WhenShipCountChange : TorleVan.Trigger.Event{
	
	public sbyte shipType;

	public override void init ()
	{
		Player.player.shipChange += HandleShipChange;
		Player.player.shipsChange += HandleShipsChange;
	}

	private void HandleShipsChange (System.Collections.Generic.Dictionary<byte, Ship> ships)
	{
		callEvent ();
	}

	private void HandleShipChange (Ship ship)
	{

		if (shipType == 0 || ship.type == (byte)shipType) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return string.Format ("When Ship["+shipType+"] Count Change");
	}
}
