/*
 * Wraps one Corps as a bindable row for a list. The constructor copies the corps fields once into
 * Property-backed values that the UI binds to, and each public property reads and writes through
 * its Property so that bound widgets see changes. Later changes to the Corps object are not picked
 * up unless these properties are set again.
 */
using TorleVan.UI;
using TorleVan.Net;
using EZData;

public class CorpsButton : Context
{
    public Corps corps;

    public CorpsButton(Corps corps)
    {
        this.corps = corps;
        // The location value's text form is appended to "lan" to build the localization key for
        // the region name.
        CorpsLang = Localization.Get("lan" + corps.Location.ToString());
        // Converts the stored integer color to a hex string through NGUI, for use as a color value
        // in labels.
        CorpsColor = NGUIMath.DecimalToHex32(corps.CorpsColor);
        // The icon index is cast to int and used to pick from the static icon table, so an index
        // outside that table throws.
        CorpsIcon = Corps.CorpsIcons[(int)corps.CorpsIconIndex];
        CorpsName = corps.corpsName;
        Info = corps.corpsInfo;
        CorpsLevel = corps.level;
        // Shows population as current over maximum, e.g. count 12 and maxNum 30 give "12/30".
        CorpsPop = corps.count.ToString() + "/" + corps.maxNum.ToString();
    }

    private readonly Property<string> _privateCorpsNameProperty = new Property<string>();
    public Property<string> CorpsNameProperty { get { return _privateCorpsNameProperty; } }
    public string CorpsName
    {
        get { return CorpsNameProperty.GetValue(); }
        set { CorpsNameProperty.SetValue(value); }
    }

    private readonly Property<string> _privateCorpsColorProperty = new Property<string>();
    public Property<string> CorpsColorProperty { get { return _privateCorpsColorProperty; } }
    public string CorpsColor
    {
        get { return CorpsColorProperty.GetValue(); }
        set { CorpsColorProperty.SetValue(value); }
    }

    private readonly Property<string> _privateCorpsIconProperty = new Property<string>();
    public Property<string> CorpsIconProperty { get { return _privateCorpsIconProperty; } }
    public string CorpsIcon
    {
        get { return CorpsIconProperty.GetValue(); }
        set { CorpsIconProperty.SetValue(value); }
    }

    private readonly Property<string> _privateCorpsLangProperty = new Property<string>();
    public Property<string> CorpsLangProperty { get { return _privateCorpsLangProperty; } }
    public string CorpsLang
    {
        get { return CorpsLangProperty.GetValue(); }
        set { CorpsLangProperty.SetValue(value); }
    }

    private readonly Property<string> _privateInfoProperty = new Property<string>();
    public Property<string> InfoProperty { get { return _privateInfoProperty; } }
    public string Info
    {
        get { return InfoProperty.GetValue(); }
        set { InfoProperty.SetValue(value); }
    }

    private readonly Property<int> _privateCorpsLevelProperty = new Property<int>();
    public Property<int> CorpsLevelProperty { get { return _privateCorpsLevelProperty; } }
    public int CorpsLevel
    {
        get { return CorpsLevelProperty.GetValue(); }
        set { CorpsLevelProperty.SetValue(value); }
    }

    private readonly Property<string> _privateCorpsPopProperty = new Property<string>();
    public Property<string> CorpsPopProperty { get { return _privateCorpsPopProperty; } }
    public string CorpsPop
    {
        get { return CorpsPopProperty.GetValue(); }
        set { CorpsPopProperty.SetValue(value); }
    }

    /// <summary>
    /// Not set by the constructor, so it holds the Property's initial value until something outside
    /// sets it.
    /// </summary>
    private readonly Property<bool> _privateIsSelectedProperty = new Property<bool>();
    public Property<bool> IsSelectedProperty { get { return _privateIsSelectedProperty; } }
    public bool IsSelected
    {
        get { return IsSelectedProperty.GetValue(); }
        set { IsSelectedProperty.SetValue(value); }
    }
}
