/*
 * Wraps one Ability as a bindable row on the upgrade screen. Each displayed value sits in an
 * EZData Property and is exposed twice: as a plain accessor and as a constant Property for the
 * binding layer. The constructor and refresh copy the ability's icon, labels, current value and
 * next-step value and cost into those properties. UpAbility checks the lock and merit conditions
 * of the current tab, which it reads from Evolve_Model's static fields, and sends a request for
 * that tab. It then stores itself in Evolve_Model.sendUpButton, so only one request is outstanding
 * at a time. The model's response handler later replaces ab, refreshes this button and clears the
 * pending state. CompareTo lets lists of buttons be sorted by required advance level.
 */
using System;
using EZData;
using TorleVan.Net;
using TorleVan.UI;


public class E_AbilityButton : Context, IComparable<E_AbilityButton>
{
    /// <summary>
    /// The ability on display. refresh reads from it and the request methods send its type. After a
    /// successful upgrade, Evolve_Model.OnReciveData replaces it with the matching ability from the
    /// server's updated object.
    /// </summary>
    public Ability ab;
    /// <summary>
    /// Every backing Property is readonly and created inline, so the Property objects handed to
    /// bindings stay the same for the button's lifetime; only their values change.
    /// </summary>
    private readonly Property<string> _privateIconProperty = new Property<string>();
    [DataContext(DisplayName = "headIconPath_Tex", Editor = DataContextEditor.Basic)]
    public string Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> IconProperty
    {
        get { return _privateIconProperty; }
    }


    /// <summary>
    /// Writing IsUnlock also writes AtrColor, using one colour string for true and another for
    /// false. The value colour therefore always follows the last unlock state that was set.
    /// </summary>
    private readonly Property<bool> _privateIsUnlockProperty = new Property<bool>();
    /**
     * 是否解锁
     */
    [DataContext(DisplayName = "IsUnLock", Editor = DataContextEditor.Basic)]
    public bool IsUnlock { get { return IsUnlockProperty.GetValue(); } set { IsUnlockProperty.SetValue(value); if(value) AtrColor = "#E6FF00"; else AtrColor="#FF6F00"; } }
    [DataContext(Constant = true)]
    public Property<bool> IsUnlockProperty
    {
        get { return _privateIsUnlockProperty; }
    }


    private readonly Property<string> _privateNeedLevelLabelProperty = new Property<string>();
    /**
     * 解锁文字
     */
    [DataContext(DisplayName = "NeedLevelLabel", Editor = DataContextEditor.Basic)]
    public string NeedLevelLabel { get { return NeedLevelLabelProperty.GetValue(); } set { NeedLevelLabelProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> NeedLevelLabelProperty
    {
        get { return _privateNeedLevelLabelProperty; }
    }


    private readonly Property<string> _privateCurrentValueProperty = new Property<string>();
    /**
     * 当前值
     */
    [DataContext(DisplayName = "ValueLabel", Editor = DataContextEditor.Basic)]
    public string CurrentValue { get { return CurrentValueProperty.GetValue(); } set { CurrentValueProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> CurrentValueProperty
    {
        get { return _privateCurrentValueProperty; }
    }


    /// <summary>
    /// Copied as-is from ab.getLevelPercent() in refresh, with no scaling.
    /// </summary>
    private readonly Property<float> _privateLevelPercentProperty = new Property<float>();
    /**
     * 当前等级百分比
     */
    [DataContext(DisplayName = "ProgressLabel", Editor = DataContextEditor.Basic)]
    public float LevelPercent { get { return LevelPercentProperty.GetValue(); } set { LevelPercentProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<float> LevelPercentProperty
    {
        get { return _privateLevelPercentProperty; }
    }
    private readonly Property<string> _privateTipProperty = new Property<string>();
    [DataContext(DisplayName = "tipText_Label", Editor = DataContextEditor.Basic)]
    public string Tip { get { return TipProperty.GetValue(); } set { TipProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> TipProperty
    {
        get { return _privateTipProperty; }
    }


    private readonly Property<string> _privateStepLabelProperty = new Property<string>();
    /**
     * 每次增加的数值
     */
    [DataContext(DisplayName = "StepLabel", Editor = DataContextEditor.Basic)]
    public string StepLabel { get { return StepLabelProperty.GetValue(); } set { StepLabelProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> StepLabelProperty
    {
        get { return _privateStepLabelProperty; }
    }

    /// <summary>
    /// Merit cost of the next level, taken from the next ability's levelUpNeedMerit. UpAbility
    /// compares it with Player.player.CorpsMerit. When there is no next ability, refresh leaves it
    /// at its previous value.
    /// </summary>
    private readonly Property<int> _privateC_CoinCostProperty = new Property<int>();
    /**
     * 提升的花费
     */
    [DataContext(DisplayName = "C_CoinCost", Editor = DataContextEditor.Basic)]
    public int C_CoinCost { get { return C_CoinCostProperty.GetValue(); } set { C_CoinCostProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<int> C_CoinCostProperty
    {
        get { return _privateC_CoinCostProperty; }
    }

    private readonly Property<string> _privateAtrColorProperty = new Property<string>();
    /**
     * 当前参数颜色
     */
    [DataContext(DisplayName = "atrColor", Editor = DataContextEditor.Basic)]
    public string AtrColor { get { return AtrColorProperty.GetValue(); } set { AtrColorProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<string> AtrColorProperty
    {
        get { return _privateAtrColorProperty; }
    }

    /// <summary>
    /// Set true by UpAbility after a request is sent, and set back to false by
    /// Evolve_Model.OnReciveData when the reply arrives, whether it succeeded or not.
    /// </summary>
    private readonly Property<bool> _privateIsSendProperty = new Property<bool>();
    /**
     * 是否可以发送请求
     */
    [DataContext(DisplayName = "IsSend", Editor = DataContextEditor.Basic)]
    public bool IsSend { get { return IsSendProperty.GetValue(); } set { IsSendProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<bool> IsSendProperty
    {
        get { return _privateIsSendProperty; }
    }

    /// <summary>
    /// refresh only ever sets this to true and never clears it, so once a button shows max it stays
    /// that way until the button is replaced.
    /// </summary>
    private readonly Property<bool> _privateIsMaxProperty = new Property<bool>();
    /**
     * 当前是否已经满级
     */
    [DataContext(DisplayName = "IsMax", Editor = DataContextEditor.Basic)]
    public bool IsMax { get { return IsMaxProperty.GetValue(); } set { IsMaxProperty.SetValue(value); } }
    [DataContext(Constant = true)]
    public Property<bool> IsMaxProperty
    {
        get { return _privateIsMaxProperty; }
    }
    /// <summary>
    /// refresh runs at once, so a new button already shows its values when it is added to a list.
    /// With a null ability, every property keeps its default.
    /// </summary>
    public E_AbilityButton(Ability ab)
    {
        this.ab = ab;
        refresh();
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void refresh()
    {
        // A null ability leaves every bound property unchanged.
        if (ab != null)
        {
            Icon = ab.icon;
            // Tip starts from the current level's label. If that localises to empty and a next
            // ability exists, it falls back to the next level's label further down.
            Tip = Localization.Get(ab.getCurrentLabel());
            string needstr = Localization.Get("Tech_NeedLevelLabel");
            // The required advance level is appended to the key prefix. For example,
            // needAdvanceLevel 3 gives key "advanced_name_03", and the localised text of that key
            // replaces the placeholder in the template.
            needstr = needstr.Replace("#needAdvanceLevel#", Localization.Get("advanced_name_0"+ab.needAdvanceLevel.ToString()));
            NeedLevelLabel = needstr;
            // Percent abilities are scaled by 100 and given a "%" suffix, so a value of 0.5 shows
            // as "50%". A non-percent value of 20 shows as "20".
            CurrentValue = (ab.getCurrentValue() * (ab.isPercent() ? 100 : 1)).ToString() + (ab.isPercent() ? "%" : string.Empty);
            LevelPercent = ab.getLevelPercent();
            if (ab.isMax())
            {
                IsMax = true;
            }
            // The next ability drives the tip fallback, the cost and the step label. When it is
            // null the step label is cleared, while C_CoinCost keeps its old value.
            Ability nextab =ab.getNextAbility();
            if (nextab != null)
            {
                if (string.IsNullOrEmpty(Tip))
                {
                    Tip = Localization.Get(nextab.getCurrentLabel());
                }
                C_CoinCost = nextab.levelUpNeedMerit;
                // Same formatting as CurrentValue but prefixed with "->". For example, a next
                // percent value of 0.5 gives "->50%".
                StepLabel  ="->"+ (nextab.getCurrentValue() * (nextab.isPercent() ? 100 : 1)).ToString() + (nextab.isPercent() ? "%" : string.Empty);
            }
            else
            {
                StepLabel = string.Empty;
            }
        }
    }
    /// <summary>
    /// 升级参数
    /// </summary>
    public void UpAbility()
    {
        // While any button is waiting for a reply (sendUpButton is set), every upgrade click on
        // every button is ignored.
        if (Evolve_Model.sendUpButton != null) return;
        if(Evolve_Model.ClassIndex == Evolve_Model.INDEX_SHIP)
        {
            // A locked ship sends nothing and only warns. If the player does not own the ship
            // type, the warning gives the required level. Otherwise the lock comes from the tech
            // building level (see E_ShipButton.refresh), so the warning names that level instead.
            if(Evolve_Model.selectShip.IsLock)
            {
                if(!Player.player.Ships.ContainsKey(Evolve_Model.selectShip.ship.type))
                {
                    // For the "AR" language the number goes before the localised text, separated
                    // by a space; for every other language it is appended after the text.
                    if (Localization.language == "AR")
                    {
                        UIManager.popWarning(Evolve_Model.selectShip.ship.needLevel.ToString() + " " + Localization.Get("unlock_ship_level"));
                    }
                    else
                    {
                        UIManager.popWarning(Localization.Get("unlock_ship_level") + Evolve_Model.selectShip.ship.needLevel.ToString());
                    }
                    return;
                }
                else
                {
                    // For example, needTechBuildingLevel 3 produces the localised prefix followed
                    // by "LV-3".
                    string popstr = Localization.Get("need_techBuilding_level") + "LV-" + Evolve_Model.selectShip.ship.needTechBuildingLevel.ToString();
                    UIManager.popWarning(popstr);
                    return;
                }
            }
            else
            {
                // Unlocked ships still need enough merit. The warning call is given the key string
                // itself rather than a localised text.
                if (Player.player.CorpsMerit < C_CoinCost)
                {
                    UIManager.popWarning("not_enough_merit");
                    return;
                }
                ShipUpAbility();
            }
        }
        else if(Evolve_Model.ClassIndex == Evolve_Model.INDEX_COLONIZE)
        {
            // The colonize tab has no lock check; only merit is tested before sending.
            if (Player.player.CorpsMerit < C_CoinCost)
            {
                UIManager.popWarning("not_enough_merit");
                return;
            }
            ColonizeUpAbility();
        }
        else if(Evolve_Model.ClassIndex == Evolve_Model.INDEX_TURRET)
        {
            // Same lock handling as the ship branch, using the selected turret's type, needLevel
            // and needTechBuildingLevel.
            if (Evolve_Model.selectTurret.IsLock)
            {
                if(!Player.player.Forts.ContainsKey(Evolve_Model.selectTurret.turret.type))
                {
                    if (Localization.language == "AR")
                    {
                        UIManager.popWarning(Evolve_Model.selectTurret.turret.needLevel.ToString() + " " + Localization.Get("unlock_turret_level"));
                    }
                    else
                    {
                        UIManager.popWarning(Localization.Get("unlock_turret_level") + Evolve_Model.selectTurret.turret.needLevel.ToString());
                    }
                    return;
                }
                else
                {
                    string popstr = Localization.Get("need_techBuilding_level") +"LV-"+ Evolve_Model.selectTurret.turret.needTechBuildingLevel.ToString();
                    UIManager.popWarning(popstr);
                    return;
                }
            }

            // Reached only for an unlocked turret, because both locked paths return above.
            if (Player.player.CorpsMerit < C_CoinCost)
            {
                UIManager.popWarning("not_enough_merit");
                return;
            }
            TurretUpAbility();
        }
        // Marks this button as pending only after a send path has run. Evolve_Model.OnReciveData
        // resets IsSend and clears sendUpButton when the reply arrives.
        IsSend = true;
        Evolve_Model.sendUpButton = this;
    }
    /// <summary>
    /// 添加参数
    /// </summary>
    private void ShipUpAbility()
    {
        // Every request writes a short id, a byte, the target identifier and then the ability type
        // as an int. The write order must match what the server reads.
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3003);
        data.writeByte_(10);
        data.writeByte_(Evolve_Model.selectShip.ship.type);
        data.writeInt(ab.type);
        GameTcpClient.Send(data);
    }
    /// <summary>
    /// 炮塔升级
    /// </summary>
    private void TurretUpAbility()
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3011);
        data.writeByte_(5);
        data.writeByte_(Evolve_Model.selectTurret.turret.type);
        // Debug logging only; it sits between two writes but adds nothing to the payload.
        UnityEngine.Debug.Log("TurretUpAbility[" +Evolve_Model.selectTurret.turret.sid+"]AdvanceLevel="+ Evolve_Model.selectTurret.turret.AdvanceLevel);
        data.writeInt(ab.type);
        GameTcpClient.Send(data);
    }
    /// <summary>
    /// 运输艇升级
    /// </summary>
    private void ColonizeUpAbility()
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3012);
        data.writeByte_(20);
        // Colonize stations are addressed by their int uid rather than a type byte, matching the
        // uid lookup in the model's response handler.
        data.writeInt(Evolve_Model.selectColonize.colonize.uid);
        data.writeInt(ab.type);
        GameTcpClient.Send(data);
    }

    /// <summary>
    /// Orders by the advance level needed; equal stages compare as 0.
    /// </summary>
    public int CompareTo(E_AbilityButton other)
    {
        // Sorts in ascending order of needAdvanceLevel. Because List.Sort is not stable, buttons
        // that need the same level may end up in any order relative to each other.
        if (ab.needAdvanceLevel < other.ab.needAdvanceLevel)
        {
            return -1;
        }
        if (ab.needAdvanceLevel > other.ab.needAdvanceLevel)
        {
            return 1;
        }
        return 0;
    }
}
