/*
 * Trigger action that enables or disables every trigger in triggerGroup; an empty group name does
 * nothing and skips the callback.
 */
using TorleVan.Trigger;

[System.Serializable]
public class SetTriggerEnable : Action
{ 
	// SetTriggerEnable
	public string triggerGroup;
	public bool isEnable;
	
	public SetTriggerEnable()
	{

	}

	public override void action()
	{
		if(string.IsNullOrEmpty(triggerGroup))
			return;

		TriggerManager.setTriggersEnable(triggerGroup, isEnable);

		base.action();
	}

}
