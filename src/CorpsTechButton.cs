/*
 * Presents one corps technology as a bindable button. refresh derives the lock state, colors,
 * level, experience text and bar fill from the tech and the current corps level. ShowDonate either
 * warns that the tech is locked or hands the tech to Corps_Model to open its donation view. The
 * constructor runs refresh once, and the shown values change only when refresh runs again.
 */
using TorleVan.UI;
using EZData;
using TorleVan.Net;

public class CorpsTechButton : Context
{
    /// <summary>
    /// The tech whose values are shown; refresh does nothing while it is null.
    /// </summary>
    public CorpsTech tech;

    public CorpsTechButton(CorpsTech tech)
    {
        this.tech = tech;
        refresh();
    }

    private readonly Property<bool> _privateIsLockProperty = new Property<bool>();
    public Property<bool> IsLockProperty { get { return _privateIsLockProperty; } }
    public bool IsLock
    {
        get { return IsLockProperty.GetValue(); }
        set { IsLockProperty.SetValue(value); }
    }

    private readonly Property<bool> _privateCanLevelUpProperty = new Property<bool>();
    public Property<bool> CanLevelUpProperty { get { return _privateCanLevelUpProperty; } }
    public bool CanLevelUp
    {
        get { return CanLevelUpProperty.GetValue(); }
        set { CanLevelUpProperty.SetValue(value); }
    }

    private readonly Property<string> _privateIconProperty = new Property<string>();
    public Property<string> IconProperty { get { return _privateIconProperty; } }
    public string Icon
    {
        get { return IconProperty.GetValue(); }
        set { IconProperty.SetValue(value); }
    }

    private readonly Property<int> _privateLevelProperty = new Property<int>();
    public Property<int> LevelProperty { get { return _privateLevelProperty; } }
    public int Level
    {
        get { return LevelProperty.GetValue(); }
        set { LevelProperty.SetValue(value); }
    }

    private readonly Property<string> _privateExpLabelProperty = new Property<string>();
    public Property<string> ExpLabelProperty { get { return _privateExpLabelProperty; } }
    public string ExpLabel
    {
        get { return ExpLabelProperty.GetValue(); }
        set { ExpLabelProperty.SetValue(value); }
    }

    private readonly Property<float> _privateExpPercentProperty = new Property<float>();
    public Property<float> ExpPercentProperty { get { return _privateExpPercentProperty; } }
    public float ExpPercent
    {
        get { return ExpPercentProperty.GetValue(); }
        set { ExpPercentProperty.SetValue(value); }
    }

    private readonly Property<string> _privateInfoProperty = new Property<string>();
    public Property<string> InfoProperty { get { return _privateInfoProperty; } }
    public string Info
    {
        get { return InfoProperty.GetValue(); }
        set { InfoProperty.SetValue(value); }
    }

    private readonly Property<string> _privateDonateColorProperty = new Property<string>();
    public Property<string> DonateColorProperty { get { return _privateDonateColorProperty; } }
    public string DonateColor
    {
        get { return DonateColorProperty.GetValue(); }
        set { DonateColorProperty.SetValue(value); }
    }

    private readonly Property<string> _privateLockInfoProperty = new Property<string>();
    public Property<string> LockInfoProperty { get { return _privateLockInfoProperty; } }
    public string LockInfo
    {
        get { return LockInfoProperty.GetValue(); }
        set { LockInfoProperty.SetValue(value); }
    }

    public void refresh()
    {
        if (tech == null) return;
        // The tech is locked while the corps level is below its requirement, e.g. corps level 3
        // and needCorpsLevel 5 give a locked tech.
        IsLock = Corps_Model.CorpsData.level < tech.needCorpsLevel;
        if (IsLock)
        {
            // The lock text is the localized limit label followed by "LV-" and the required level,
            // e.g. "LV-5". It is only written here, so it keeps the last locked text after the
            // tech unlocks.
            LockInfo = Localization.Get("corpsLevelLimit") + "LV-" + tech.needCorpsLevel.ToString();
            DonateColor = "#696969";
        }
        else
        {
            DonateColor = "#FFFFFF";
        }
        // A zero nextLevelSid means there is no next level to reach.
        CanLevelUp = tech.nextLevelSid != 0;
        Icon = tech.icon;
        Level = tech.level;
        // "N0" formats with group separators and no decimals, e.g. 12345 becomes "12,345" in
        // cultures that use commas.
        ExpLabel = tech.currentExp.ToString("N0") + "/" + tech.levelUpNeedExp.ToString("N0");
        // The bar fill is only recomputed while the corps UI is current with option 0 selected;
        // otherwise the previous fill is kept. For 250 of 1000 exp the fill is 0.25.
        if (UIManager.current.currentTag == UiTag.Corps && Corps_Model.OptionIndex == 0)
            ExpPercent = (float)tech.currentExp / (float)tech.levelUpNeedExp;
        Info = Localization.Get(tech.des);
    }

    public void ShowDonate()
    {
        if (IsLock)
        {
            // A locked tech only shows the warning text built in refresh.
            UIManager.popWarning(LockInfo);
        }
        else
        {
            // Stores this button and sets the donate flag before asking the model to refresh
            // donation info for this tech.
            Corps_Model.currentTechButton = this;
            Corps_Model.InDonate = true;
            Corps_Model.refreshDonateInfo(tech);
        }
    }
}
