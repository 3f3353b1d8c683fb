/*
 * Trigger event that fires on every battleFleetSendOverEvent from BattleScreen_View once init has
 * run.
 */
using System;
using TorleVan.Trigger;
using TorleVan.UI;

[Serializable]
public class WhenAllFleetJump : Event
{
	public WhenAllFleetJump()
	{

	}

    public override void init()
    {
        BattleScreen_View.battleFleetSendOverEvent += HandleEvent;
    }

    private void HandleEvent ()
    {
		callEvent();
    }
}
