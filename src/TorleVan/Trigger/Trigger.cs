/*
 * Ties events, conditions and actions together: init hooks checkCondition onto each event, and
 * when one fires every condition must pass before the actions run in list order, provided the
 * trigger is enabled.
 */
using System;
using System.Collections.Generic;
using TorleVan.UI;
using UnityEngine;

namespace TorleVan.Trigger
{
	/// <summary>
	/// Trigger.
	/// </summary>
	[Serializable]
	public class Trigger : ICloneable
	{
		public string group;
        public string nodeName;
		
		/// <summary>
		/// Private, but still serialized with the trigger, so a saved enable state survives
		/// loading.
		/// </summary>
		private bool isEnable = true; //default
		public bool IsEnable{
			get{ return this.isEnable;}
			set{
				this.isEnable = value;
                // Enabling re-runs the check at once, so actions can fire without any event;
                // disabling runs nothing.
                if(isEnable){
                    checkCondition();
                }
			}
		}

        public List<Event> events = new List<Event>();
		public List<Condition> conditions = new List<Condition>();
		public List<Action> actions = new List<Action>();

        public void init()
        {
			foreach(Event eve in events){
				eve.init();
				eve.triggedEvent += new Event.TriggedEvent (checkCondition);
			}
		}
		
		private void checkCondition(){
			// Stops at the first failing condition; an empty list passes.
			foreach(Condition consion in conditions){
				if(!consion.checkCondition())
					return;
			}
			// if all Condition succ do Action
			if(IsEnable){
				foreach(Action action in actions){
					action.action();
				}
			}
		}
		
		public virtual object Clone()
		{
			// MemberwiseClone shares the lists, so fresh ones are filled with clones.
			Trigger t = (MemberwiseClone () as Trigger);
			t.events = new List<Event>();
			t.conditions = new List<Condition>();
			t.actions = new List<Action>();
			
			foreach(Event ev in events){
				Event ce = (Event)ev.Clone();
				// The cloned event still points at this trigger's checkCondition; removing it
				// stops the copy firing the original. The copy still needs init.
				ce.triggedEvent -= new Event.TriggedEvent (checkCondition);
				t.events.Add(ce);
			}
			
			foreach(Condition co in conditions){
				t.conditions.Add((Condition)co.Clone());
			}
			
			foreach(Action ac in actions){
				t.actions.Add((Action)ac.Clone());
			}
			
			return t;
		}
	}
}
