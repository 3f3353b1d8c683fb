/*
 * Fires when the star map selects the star whose sid equals fieldStarSid, or any star when
 * fieldStarSid is 0. init subscribes, then runs the base init.
 */
using UnityEngine;

[System.Serializable]
public class WhenSelectStar : TorleVan.Trigger.Event
{
	public short fieldStarSid;

	public override void init ()
	{
		StarMap_Model.selectStarEvent +=  HandleSelectStarEvent;
		base.init ();
	}

	private void HandleSelectStarEvent (FieldStar star)
	{
		if (fieldStarSid == 0 || star.sid == fieldStarSid) {
			callEvent();
		}
	}

	public override string ToString ()
	{
		return "WhenSelectStar["+(fieldStarSid==0?"any":fieldStarSid.ToString())+"]";
	}
}
