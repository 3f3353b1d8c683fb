using EZData;

/// <summary>
/// One ammo type in the flagship factory: the player's researched ammo of that type, its metal
/// cost per round and whether the factory level unlocks it.
/// </summary>
public class AmmoButton : Context
{
	public Ammo ammo;

	public AmmoButton(Ammo ammo)
	{
		this.ammo = ammo;
		refresh();
	}

	public byte ammoType
	{
		get { return ammo.ammoType; }
	}

	private readonly Property<string> _privateNameProperty = new Property<string>();
	public Property<string> NameProperty { get { return _privateNameProperty; } }
	public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }

	private readonly Property<string> _privateIconProperty = new Property<string>();
	public Property<string> IconProperty { get { return _privateIconProperty; } }
	public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }

	private readonly Property<int> _privateLevelProperty = new Property<int>();
	public Property<int> LevelProperty { get { return _privateLevelProperty; } }
	public int Level { get { return LevelProperty.GetValue(); } set { LevelProperty.SetValue(value); } }

	private readonly Property<int> _privateCostProperty = new Property<int>();
	public Property<int> CostProperty { get { return _privateCostProperty; } }
	public int Cost { get { return CostProperty.GetValue(); } set { CostProperty.SetValue(value); } }

	private readonly Property<bool> _privateIsLockProperty = new Property<bool>();
	public Property<bool> IsLockProperty { get { return _privateIsLockProperty; } }
	public bool IsLock { get { return IsLockProperty.GetValue(); } set { IsLockProperty.SetValue(value); } }

	private readonly Property<bool> _privateToggleProperty = new Property<bool>();
	public Property<bool> ToggleProperty { get { return _privateToggleProperty; } }
	public bool Toggle { get { return ToggleProperty.GetValue(); } set { ToggleProperty.SetValue(value); } }

	/// <summary>
	/// Shows the ammo held now, e.g. after a tech upgrade replaced it.
	/// </summary>
	public void refresh()
	{
		Name = Localization.Get(ammo.name);
		Icon = ammo.buildIconPath;
		Level = ammo.level;
		Cost = ammo.useMetal;
	}
}
