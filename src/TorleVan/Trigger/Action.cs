/*
 * Base type for trigger actions: loadAction maps an Actions tag to a new instance, and each action
 * can chain a callback action that runs after its own work.
 */
using System;
using TorleVan.UI;
using UnityEngine;


namespace TorleVan.Trigger
{
	[Serializable]
	public class Action : ICloneable
	{
		[NonSerialized]
		public bool inEdit = false;
		public string comment = null;

		// 回调事件
		public Actions callBackActionTag;
		public Action callBackAction;

		public Action()
		{

		}

		public static Action loadAction(Actions actionTag)
		{
			switch (actionTag) {
			case Actions.ShowGesture:
				return new ShowGesture();
			case Actions.ShowNpcTalk:
				return new ShowNpcTalk();
            case Actions.SetTriggerEnable:
                return new SetTriggerEnable();
			case Actions.SetObjectActive:
				return new SetObjectActive();
			case Actions.ShowCaption:
				return new ShowCaption();
			case Actions.SendColonizeShipHome:
				return new SendColonizeShipHome();
			case Actions.ColonizeShipWarGame:
				return new ColonizeShipWarGame();
			case Actions.SwitchUI:
				return new SwitchUI();
			default:
				// Tags without a mapping yield null.
				return null;
			}
		}

		/// <summary>
		/// Subclasses call this last so the chained callback runs after their own work; a subclass
		/// that returns early stops the chain.
		/// </summary>
		public virtual void action()
		{
			if(callBackAction != null){
				callBackAction.action();
			}
		}

		public virtual object Clone()
		{
			// MemberwiseClone would share the callback, so the whole callback chain is cloned
			// recursively.
			Action action = (Action)MemberwiseClone ();

			if (callBackAction != null)
			{
				action.callBackAction = (Action)callBackAction.Clone();
			}

			return action;
		}
	}
}
