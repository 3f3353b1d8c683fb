/// <summary>
/// Exposes one ship type as a bindable list entry with toggle, count, name, icon and energy cost.
/// Each EZData property returns a readonly backing Property, and the plain accessor beside it reads
/// or writes that value. The constructor fills the name through localization, along with the icon
/// path and the ship's needPop as text. It takes the count from the player's ship collection for
/// that type, or 0 when the player has none. refreshShipCount lets callers overwrite the count
/// later without touching the other fields. selectMe passes the stored ShipType to
/// Formation_Model.selectShip, so ShipType is what ties this entry back to the model.
/// </summary>
public class ShipListButton : EZData.Context
{
	[EZData.Property]
	public EZData.Property<bool> ToggleProperty
	{
		get { return _privateToggleProperty; }
	}
	public bool Toggle
	{
		get { return ToggleProperty.GetValue(); }
		set { ToggleProperty.SetValue (value); }
	}

	[EZData.Property]
	public EZData.Property<int> shipCountProperty
	{ //must be exactly same with  method name
		get { return _privateshipCountProperty; }
	}
	public int shipCount
	{ 
		get { return shipCountProperty.GetValue(); } 
		set { shipCountProperty.SetValue (value); } 
	}

	[EZData.Property]
	public EZData.Property<string> shipNameProperty
	{ //must be exactly same with  method name
		get { return _privateshipNameProperty; }
	}
	public string shipName
	{ 
		get { return shipNameProperty.GetValue(); } 
		set { shipNameProperty.SetValue (value); } 
	}

	[EZData.Property]
	public EZData.Property<string> ShipIconProperty
	{
		get { return _privateShipIconProperty; }
	}
	
	public string ShipIcon
	{
		get { return ShipIconProperty.GetValue(); }
		set { ShipIconProperty.SetValue(value); }
	}

	[EZData.Property]
	public EZData.Property<string> EnergyCostProperty
	{ //must be exactly same with  method name
		get { return _privateEnergyCostProperty; }
	}
	public string EnergyCost
	{ 
		get { return EnergyCostProperty.GetValue(); } 
		set { EnergyCostProperty.SetValue (value); } 
	}


	private readonly EZData.Property<bool> _privateToggleProperty = new EZData.Property<bool>();
	private readonly EZData.Property<int> _privateshipCountProperty = new EZData.Property<int>();
	private readonly EZData.Property<string> _privateshipNameProperty = new EZData.Property<string>();
	private readonly EZData.Property<string> _privateShipIconProperty = new EZData.Property<string>();
	private readonly EZData.Property<string> _privateEnergyCostProperty = new EZData.Property<string>();


	public byte ShipType;

	public ShipListButton(Ship ship)
	{
		ShipType = ship.type;

		shipName = Localization.Get(ship.name);
		ShipIcon = ship.buildIconPath;
		EnergyCost = ship.needPop + "";

		if (Player.player.Ships.ContainsKey(ShipType))
		{
			shipCount = Player.player.Ships[ShipType].Count;

		}
		else {
			shipCount = 0;
		}
	}


	public void refreshShipCount(int newCount)
	{
		shipCount = newCount;
	
	}
	public void selectMe()
	{
		Formation_Model.selectShip (ShipType);
	}


}
