/*
 * Wraps one Formation as a selectable button. The constructor looks up the player's ship of the
 * fleet's type to fill the icon, localized name and unit count. setState switches the displayed
 * color and, when disabling, clears the selection.
 */
using UnityEngine;

public class FleetButton : EZData.Context
{
    /// <summary>
    /// Held for the lifetime of the button; nothing in this class changes it.
    /// </summary>
    public Formation fleet;
    private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();

    private readonly EZData.Property<string> _privateShipIconProperty = new EZData.Property<string>();

    private readonly EZData.Property<int> _privateFleetCountProperty = new EZData.Property<int>();

    private readonly EZData.Property<bool> _privateSelectedToggleProperty = new EZData.Property<bool>();

  

    private readonly EZData.Property<bool> _privateIsMasterModeProperty = new EZData.Property<bool>();

    private readonly EZData.Property<string> _privateColorProperty = new EZData.Property<string>();

    public FleetButton( Formation fleet)
    {
        this.fleet = fleet;
        // If the player has no ship of this type, an error is logged and the constructor stops,
        // leaving name, icon, count, toggle and color at their defaults.
        if (!Player.player.Ships.ContainsKey(fleet.useShipType))
        {
            Debug.LogError("-Player.player.Ships no key:-->>> fleet.useShipType=" + fleet.useShipType);
            return;
        }

        Ship Information = Player.player.Ships[fleet.useShipType];
        ShipIcon = Information.buildIconPath;
        Name = Localization.Get(Information.name);
        // The count is read once here and is not updated if the formation changes later.
        FleetCount = fleet.getUnitCount();
        SelectedToggle = false;
        // Starts enabled: the enabled color string is set and the toggle stays off.
        setState(false);
    }

    public EZData.Property<string> NameProperty
    {
        get
        {
            return this._privateNameProperty;
        }
    }

    public string Name
    {
        get
        {
            return this.NameProperty.GetValue();
        }
        set
        {
            this.NameProperty.SetValue(value);
        }
    }

    public EZData.Property<string> ShipIconProperty
    {
        get
        {
            return this._privateShipIconProperty;
        }
    }

    public string ShipIcon
    {
        get
        {
            return this.ShipIconProperty.GetValue();
        }
        set
        {
            this.ShipIconProperty.SetValue(value);
        }
    }

    public EZData.Property<int> FleetCountProperty
    {
        get
        {
            return this._privateFleetCountProperty;
        }
    }

    public int FleetCount
    {
        get
        {
            return this.FleetCountProperty.GetValue();
        }
        set
        {
            this.FleetCountProperty.SetValue(value);
        }
    }

    public EZData.Property<bool> SelectedToggleProperty
    {
        get
        {
            return this._privateSelectedToggleProperty;
        }
    }

    public bool SelectedToggle
    {
        get
        {
            return this.SelectedToggleProperty.GetValue();
        }
        set
        {
            this.SelectedToggleProperty.SetValue(value);
        }
    }



    public EZData.Property<bool> IsMasterModeProperty
    {
        get
        {
            return this._privateIsMasterModeProperty;
        }
    }

    /// <summary>
    /// Not set anywhere in this class, so its value comes from callers or the property's default.
    /// </summary>
    public bool IsMasterMode
    {
        get
        {
            return this.IsMasterModeProperty.GetValue();
        }
        set
        {
            this.IsMasterModeProperty.SetValue(value);
        }
    }

    public EZData.Property<string> ColorProperty
    {
        get
        {
            return this._privateColorProperty;
        }
    }

    /// <summary>
    /// Holds a color string written as "#" plus eight hex digits, chosen by setState.
    /// </summary>
    public string Color
    {
        get
        {
            return this.ColorProperty.GetValue();
        }
        set
        {
            this.ColorProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Disabling also forces SelectedToggle off, so this call never leaves a disabled button
    /// selected; enabling only resets the color and leaves the toggle as it was.
    /// </summary>
    public void setState(bool isDisable)
    {
        if (isDisable)
        {
            Color = "#C34445FF";
        }
        else
        {
            Color = "#FFFFFFFF";
        }

        if (isDisable)
        {
            SelectedToggle = false;
        }
    }

}
