/*
 * Fires when the current player gains a fort of turretType, or any fort when turretType is 0.
 * Player.player must exist at init.
 */
using UnityEngine;

[System.Serializable]
public class WhenTurretAdd : TorleVan.Trigger.Event {

	public sbyte turretType;

	public override void init ()
	{
		Player.player.fortListAdd += HandleFortListAdd;
	}

	private void HandleFortListAdd (Fort newFort)
	{
		if (turretType == 0 || turretType == newFort.type) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return string.Format ("When Turret["+(turretType==0?"any":turretType.ToString())+"] add");
	}
}
