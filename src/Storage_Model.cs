/*
 * Holds the bound name and capacities for the storage screen. Storage_View creates it in Awake and
 * calls refreshCap on every show, so the values always come from whichever building
 * Building_Model.CurrentBuilding holds at that moment. Nothing else in this class writes the three
 * properties.
 */
using TorleVan.UI;
using UnityEngine;

public class Storage_Model : UIModel
{
	private Storage_View view;
	private readonly EZData.Property<string> _privateStorageNameProperty = new EZData.Property<string>();
	private readonly EZData.Property<int> _privateCrystalCapProperty = new EZData.Property<int>();
	private readonly EZData.Property<int> _privateMetalCapProperty = new EZData.Property<int>();

	public Storage_Model(Storage_View view)
	{
		this.view = view;
	}

	public EZData.Property<string> StorageNameProperty
	{
		get
		{
			return _privateStorageNameProperty;
		}
	}

	public string StorageName
	{
		get
		{
			return StorageNameProperty.GetValue();
		}
		set
		{
			StorageNameProperty.SetValue(value);
		}
	}

	public EZData.Property<int> CrystalCapProperty
	{
		get
		{
			return _privateCrystalCapProperty;
		}
	}

	public int CrystalCap
	{
		get
		{
			return CrystalCapProperty.GetValue();
		}
		set
		{
			CrystalCapProperty.SetValue(value);
		}
	}

	public EZData.Property<int> MetalCapProperty
	{
		get
		{
			return _privateMetalCapProperty;
		}
	}

	public int MetalCap
	{
		get
		{
			return MetalCapProperty.GetValue();
		}
		set
		{
			MetalCapProperty.SetValue(value);
		}
	}

	public void refreshCap()
	{
		// The current building must be a StoreBuilding, or the cast throws; its name is used as a
		// localization key.
		var cb = (StoreBuilding) Building_Model.CurrentBuilding;

		StorageName = Localization.Get(cb.name);
		CrystalCap = cb.crystalCap;
		MetalCap = cb.metalCap;
	}
}
