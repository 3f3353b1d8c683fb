// Stand-in for NGUI's EventDelegate: a callback kept in a widget's event list and run when the event fires.
// A callback on a component is also kept as target and method name, so a copied object's list (Instantiate
// copies serialized fields) calls the copy's component, as the inspector-set lists do.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call.Target as MonoBehaviour;
		mMethodName = call.Method.Name;
	}

	public void Execute()
	{
		if (mCallback == null && mTarget != null)
		{
			MethodInfo method = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
		}
		if (mCallback != null) mCallback();
	}

	// Adds the callback once; adding the same one again returns the entry already there.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list)
			if (d.mCallback == callback || (d.mTarget != null && ReferenceEquals(d.mTarget, callback.Target) && d.mMethodName == callback.Method.Name)) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}
