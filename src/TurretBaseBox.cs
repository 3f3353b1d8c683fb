/*
 * Bindable context holding one lock flag set by the constructor; LockTag reads and writes through
 * LockTagProperty, so bound UI sees each change.
 */
using UnityEngine;
using EZData;

public class TurretBaseBox : Context
{
	readonly Property<bool> _privateLockTagProperty = new Property<bool>();

	public TurretBaseBox(bool isLock)
	{
		LockTag = isLock;
	}

	public Property<bool> LockTagProperty
	{
		get { return _privateLockTagProperty; }
	}

	public bool LockTag
	{
		get { return LockTagProperty.GetValue(); }
		set { LockTagProperty.SetValue(value); }
	}
}
