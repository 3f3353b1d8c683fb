/*
 * Trigger event that fires when a ship build entry is added to one of the player's factory
 * pipelines, filtered by ship type and build count; it also tracks the player's pipeline set as it
 * changes.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenBuildShip : Event
{
	public sbyte shipType;
	public int buildCount;

	public WhenBuildShip()
	{
		
	}
	public override void init()
	{
		// Without a player at init nothing is hooked, and later pipeline changes are not tracked.
		if (Player.player != null) {
			foreach(ShipFactoryPipeline pipeline in Player.player.Pipelines.Values){
				pipeline.addBuildDataEvent += HandleAddBuildData;
			}
			
			Player.player.pipelinesChange += HandlePipelinesChange;
		}
	}
	
	/// <summary>
	/// Hooks every pipeline in the new set, each only once.
	/// </summary>
	private void HandlePipelinesChange (System.Collections.Generic.Dictionary<byte, ShipFactoryPipeline> pipelines)
	{
		foreach(ShipFactoryPipeline pipeline in pipelines.Values){
			// Removing first makes the add idempotent for pipelines already hooked.
			pipeline.addBuildDataEvent -= HandleAddBuildData;
			pipeline.addBuildDataEvent += HandleAddBuildData;
		}

	}

	private void HandleAddBuildData (byte lineIndex, ShipBuildData data)
	{
		// shipType 0 fires for any entry; otherwise the type must match and buildCount must be 0
		// or equal BuildCount, so type 3 with count 5 fires only on a type-3 entry of 5.
		if (shipType == 0 || ((data.shipType == (byte)shipType && buildCount == data.BuildCount) || (data.shipType == (byte)shipType && buildCount == 0))) {
			callEvent();
		}
	}
	
	public override string ToString ()
	{
		return string.Format("When Ship[" + ((shipType == 0)? "any" : shipType.ToString()) + "] Build" + ((buildCount == 0)? "any" : buildCount.ToString()));
	}
}
