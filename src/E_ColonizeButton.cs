/*
 * Presents one colonize station as a list entry through bindable EZData properties. Each public
 * property hands out a readonly backing Property object, and the plain accessor beside it reads or
 * writes that object's value. The constructor records the station and its type, then refresh
 * copies the icon, localized name and level name from the station into the bindings.
 */
using UnityEngine;

public class E_ColonizeButton : E_ListButton
{
	public ColonizeStation colonize;
	public E_ColonizeButton(ColonizeStation cs)
	{
		colonize = cs;
		// Field initializers have already created the backing Property objects by this point, so
		// setting bound values inside the constructor is valid.
		ColonizeType = cs.type;

		refresh ();
	}

	[EZData.Property]
	public EZData.Property<bool> ColonizeToggleProperty
	{
		//must be exactly same with  method name
		get { return _privateColonizeToggleProperty; }
	}

	public bool ColonizeToggle
	{
		get { return ColonizeToggleProperty.GetValue(); }
		set { ColonizeToggleProperty.SetValue(value); }
	}


	[EZData.Property]
	public EZData.Property<int> ColonizeTypeProperty
	{
		//must be exactly same with  method name
		get { return _privateColonizeTypeProperty; }
	}

	public int ColonizeType
	{
		get { return ColonizeTypeProperty.GetValue(); }
		set { ColonizeTypeProperty.SetValue(value); }
	}

	[EZData.Property]
	public EZData.Property<string> LevelNameProperty
	{
		//must be exactly same with  method name
		get { return _privateLevelNameProperty; }
	}
	
	public string LevelName
	{
		get { return LevelNameProperty.GetValue(); }
		set { LevelNameProperty.SetValue(value); }
	}

	[EZData.Property]
	public EZData.Property<string> NameProperty
	{
		//must be exactly same with  method name
		get { return _privateNameProperty; }
	}
	
	public string Name
	{
		get { return NameProperty.GetValue(); }
		set { NameProperty.SetValue(value); }
	}
	
	[EZData.Property]
	public EZData.Property<bool> IsLockProperty
	{
		get { return _privateIsLockProperty; }
	}
	
	public bool IsLock
	{
		get { return IsLockProperty.GetValue(); }
		set { IsLockProperty.SetValue(value); }
	}

	private readonly EZData.Property<bool> _privateColonizeToggleProperty = new EZData.Property<bool>();
	private readonly EZData.Property<int> _privateColonizeTypeProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privateLevelNameProperty = new EZData.Property<string>();
	private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
	private readonly EZData.Property<bool> _privateIsLockProperty = new EZData.Property<bool>();

	/// <summary>
	/// Can be called again after the station changes to bring the bindings back in step with it;
	/// each call also resets the toggle to false, so any selection shown by this entry is cleared.
	/// </summary>
	public void refresh()
	{		
		this.Icon = colonize.buildIcon;
		Name = Localization.Get(colonize.name);
		LevelName = colonize.getLevelName();
		ColonizeToggle = false;
	}




}
