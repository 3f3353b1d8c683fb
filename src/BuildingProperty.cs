/*
 * Holds one line of a building's stats for binding: the constructor copies icon, localized name,
 * current and next percentages, a value and an offset from a BuildingInfo, and ToString dumps
 * every property object and value for logging.
 */
using UnityEngine;

public class BuildingProperty : EZData.Context
{
    private readonly EZData.Property<string> _privateIconProperty = new EZData.Property<string>();

    private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();

    private readonly EZData.Property<float> _privateValueProperty = new EZData.Property<float>();

    private readonly EZData.Property<float> _privateNextValueProperty = new EZData.Property<float>();

    private readonly EZData.Property<int> _privateValueOffsetProperty = new EZData.Property<int>();

    private readonly EZData.Property<int> _privateCurrentValueProperty = new EZData.Property<int>();

    public BuildingProperty(BuildingInfo info)
    {
        Icon = info.icon;
        Name = Localization.Get(info.name);
        // Percent and NextPercent are stored in the properties named ValueProperty and
        // NextValueProperty, so bindings use those names rather than the public property names.
        Percent = info.percent;
        NextPercent = info.nextPercent;
        // CurrentValue and ValueOffset are ints copied as they are; no field gets any percent
        // conversion.
        CurrentValue = info.value;
        ValueOffset = info.offset;
    }

    /// <summary>
    /// Each ...Property accessor returns the backing object for binding; the plain property of the
    /// same meaning reads and writes through it.
    /// </summary>
    public EZData.Property<string> IconProperty
    {
        get
        {
            return this._privateIconProperty;
        }
    }

    public string Icon
    {
        get
        {
            return this.IconProperty.GetValue();
        }
        set
        {
            this.IconProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Name is already localized at construction, so bound text shows the translated string rather
    /// than the key.
    /// </summary>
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

    public EZData.Property<float> ValueProperty
    {
        get
        {
            return this._privateValueProperty;
        }
    }

    public float Percent
    {
        get
        {
            return this.ValueProperty.GetValue();
        }
        set
        {
            this.ValueProperty.SetValue(value);
        }
    }

    public EZData.Property<float> NextValueProperty
    {
        get
        {
            return this._privateNextValueProperty;
        }
    }

    public float NextPercent
    {
        get
        {
            return this.NextValueProperty.GetValue();
        }
        set
        {
            this.NextValueProperty.SetValue(value);
        }
    }

    public EZData.Property<int> ValueOffsetProperty
    {
        get
        {
            return this._privateValueOffsetProperty;
        }
    }

    public int ValueOffset
    {
        get
        {
            return this.ValueOffsetProperty.GetValue();
        }
        set
        {
            this.ValueOffsetProperty.SetValue(value);
        }
    }

    public EZData.Property<int> CurrentValueProperty
    {
        get
        {
            return this._privateCurrentValueProperty;
        }
    }

    public int CurrentValue
    {
        get
        {
            return this.CurrentValueProperty.GetValue();
        }
        set
        {
            this.CurrentValueProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Formats twelve slots, pairing each Property object with the value read from it, so the
    /// output shows both the object's own ToString and its current value.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[BuildingProperty: IconProperty={0}, Icon={1}, NameProperty={2}, Name={3}, ValueProperty={4}, Percent={5}, NextValueProperty={6}, NextPercent={7}, ValueOffsetProperty={8}, ValueOffset={9}, CurrentValueProperty={10}, CurrentValue={11}]", IconProperty, Icon, NameProperty, Name, ValueProperty, Percent, NextValueProperty, NextPercent, ValueOffsetProperty, ValueOffset, CurrentValueProperty, CurrentValue);
    }


}
