/*
 * Wraps one Buff as a bindable list entry. The constructor copies the buff's localized name, icon,
 * percentage text and cost into EZData properties. BuyAction checks the lock flag and the player's
 * CorpsMerit, then hides the buff table and sends a purchase packet carrying the shared buff index
 * and this buff's sid.
 */
using UnityEngine;

public class BattleBuffItem : EZData.Context
{
    /// <summary>
    /// Kept so BuyAction can read the sid when the player buys.
    /// </summary>
    public Buff buff;

    private readonly EZData.Property<string> _privateTitleProperty = new EZData.Property<string>();

    private readonly EZData.Property<string> _privateIconProperty = new EZData.Property<string>();

    private readonly EZData.Property<string> _privateIncrCountProperty = new EZData.Property<string>();

    private readonly EZData.Property<int> _privateCostProperty = new EZData.Property<int>();

    private readonly EZData.Property<bool> _privateIsLockProperty = new EZData.Property<bool>();

    public BattleBuffItem( Buff buff)
    {
        this.buff = buff;
        IsLock = false;
        Title = Localization.Get(buff.name);
        Icon = buff.icon;
        // Shows the fraction as a percentage, e.g. a percent of 0.5 becomes "50%".
        IncrCount = (buff.percent * 100).ToString() + "%";
        Cost = (int)buff.cost;

    }

    /// <summary>
    /// Each ...Property accessor returns the backing object that a view binds to, and the matching
    /// plain property reads and writes through that same object.
    /// </summary>
    public EZData.Property<string> TitleProperty
    {
        get
        {
            return this._privateTitleProperty;
        }
    }

    public string Title
    {
        get
        {
            return this.TitleProperty.GetValue();
        }
        set
        {
            this.TitleProperty.SetValue(value);
        }
    }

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

    public EZData.Property<string> IncrCountProperty
    {
        get
        {
            return this._privateIncrCountProperty;
        }
    }

    public string IncrCount
    {
        get
        {
            return this.IncrCountProperty.GetValue();
        }
        set
        {
            this.IncrCountProperty.SetValue(value);
        }
    }

    public EZData.Property<int> CostProperty
    {
        get
        {
            return this._privateCostProperty;
        }
    }

    public int Cost
    {
        get
        {
            return this.CostProperty.GetValue();
        }
        set
        {
            this.CostProperty.SetValue(value);
        }
    }

    public EZData.Property<bool> IsLockProperty
    {
        get
        {
            return this._privateIsLockProperty;
        }
    }

    public bool IsLock
    {
        get
        {
            return this.IsLockProperty.GetValue();
        }
        set
        {
            this.IsLockProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Merit is only compared here, not deducted: with Cost 100 and 99 merit the warning pops up
    /// and nothing is sent.
    /// </summary>
    public void BuyAction()
    {
        if (IsLock)
        {
            return;
        }

        if (Player.player.CorpsMerit < Cost)
        {
            TorleVan.UI.UIManager.popWarning("not_enough_merit");
            return;
        }

        // The table is hidden before the packet goes out, so it closes without waiting for any
        // reply.
        BattleScreen_Model.ShowBuffTable = false;

        // The packet is written in this order: a short, a byte, the shared buff index as a byte,
        // then the buff's sid as a short.
        TorleVan.Net.ByteBuffer sendByteBuf = new TorleVan.Net.ByteBuffer();
        sendByteBuf.writeShort(3006);
        sendByteBuf.writeByte_(16);
        sendByteBuf.writeByte_(BattleScreen_Model.BattleBuffIndex);
        sendByteBuf.writeShort(this.buff.sid);
        TorleVan.Net.GameTcpClient.Send(sendByteBuf);

    }
}
