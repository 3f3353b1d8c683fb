/*
 * Wraps one store Goods entry as a bindable EZData context that the store UI reads. refresh copies
 * the goods fields into observable properties and recomputes the amount and price from the current
 * player state. BuyAction turns a tap into either a confirmation dialog or a platform payment. The
 * private value and cost integers are filled by refresh and then compared by BuyAction and buySafe
 * against the player's Coin balance, so refresh must run before any buy call. Purchases either go
 * through coinBuy or are sent as message 3018 by the buy helpers that the dialogs call back on
 * confirm.
 */
using UnityEngine;
using TorleVan.Net;
using TorleVan.UI;
using TorleVan.Utils;

public class StoreItemData : EZData.Context
{
    /// <summary>
    /// The goods this entry shows. It is replaced on each refresh and read by every buy path for
    /// sid, productId, type and subType.
    /// </summary>
    public Goods item;
    public string productId;
    /// <summary>
    /// Amount granted, as computed by refresh. For resource items it is the shortfall to the cap;
    /// otherwise it is buyValue truncated to int.
    /// </summary>
    private int value;
    /// <summary>
    /// Price in Coin, checked against the player's balance by BuyAction and buySafe. For resource
    /// items refresh recomputes it from the shortfall.
    /// </summary>
    private int cost;

    /// <summary>
    /// Each bindable value uses the same three-part pattern: a private EZData.Property, a public
    /// accessor that exposes it for binding, and a plain wrapper that reads and writes through it.
    /// </summary>
    private readonly EZData.Property<bool> _privateIsDoubleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> IsDoubleProperty { get { return _privateIsDoubleProperty; } }
    public bool IsDouble { get { return _privateIsDoubleProperty.GetValue(); } set { _privateIsDoubleProperty.SetValue(value); } }


    private readonly EZData.Property<bool> _privateLockThisProperty = new EZData.Property<bool>();
    public EZData.Property<bool> LockThisProperty { get { return _privateLockThisProperty; } }
    public bool LockThis { get { return LockThisProperty.GetValue(); } set { LockThisProperty.SetValue(value); } }

    /// <summary>
    /// Sprite name of the price icon. getCostIcon picks it, and refreshSafeTimeCD swaps it to
    /// Icon_stop while a cooldown runs.
    /// </summary>
    private readonly EZData.Property<string> _privateCostTypeProperty = new EZData.Property<string>();
    public EZData.Property<string> CostTypeProperty { get { return _privateCostTypeProperty; } }
    public string CostType { get { return CostTypeProperty.GetValue(); } set { CostTypeProperty.SetValue(value); } }

    private readonly EZData.Property<string> _privateItemIconProperty = new EZData.Property<string>();
    public EZData.Property<string> ItemIconProperty { get { return _privateItemIconProperty; } }
    public string ItemIcon { get { return ItemIconProperty.GetValue(); } set { ItemIconProperty.SetValue(value); } }

    /// <summary>
    /// Display text for the amount. Depending on the item it is a number, a remaining-time string
    /// or a localized label.
    /// </summary>
    private readonly EZData.Property<string> _privateValueProperty = new EZData.Property<string>();
    public EZData.Property<string> ValueProperty { get { return _privateValueProperty; } }
    public string Value { get { return ValueProperty.GetValue(); } set { ValueProperty.SetValue(value); } }

    /// <summary>
    /// Display text for the price. For the account types checked in refresh it comes from
    /// Goods.getPrice instead of costValue.
    /// </summary>
    private readonly EZData.Property<string> _privateCostProperty = new EZData.Property<string>();
    public EZData.Property<string> CostProperty { get { return _privateCostProperty; } }
    public string Cost { get { return CostProperty.GetValue(); } set { CostProperty.SetValue(value); } }

    /// <summary>
    /// Whether the entry is shown. refresh sets it false and returns early when there is nothing to
    /// sell, and sets it true when it reaches its end.
    /// </summary>
    private readonly EZData.Property<bool> _privateVisiableProperty = new EZData.Property<bool>();
    public EZData.Property<bool> VisiableProperty { get { return _privateVisiableProperty; } }
    public bool Visiable { get { return VisiableProperty.GetValue(); } set { VisiableProperty.SetValue(value); } }

    private readonly EZData.Property<string> _privateInfoProperty = new EZData.Property<string>();
    public EZData.Property<string> InfoProperty { get { return _privateInfoProperty; } }
    public string Info { get { return InfoProperty.GetValue(); } set { InfoProperty.SetValue(value); } }
    private readonly EZData.Property<bool> _privateInTradeProperty = new EZData.Property<bool>();
    public EZData.Property<bool> InTradeProperty { get { return _privateInTradeProperty; } }
    public bool InTrade { get { return InTradeProperty.GetValue(); } set { InTradeProperty.SetValue(value); } }

    /// <summary>
    /// Card kind for subtypes 14 and 15. It is 1 when the MonthCard sample grants both coins and
    /// merits, 2 for coins only, and 3 otherwise.
    /// </summary>
    private readonly EZData.Property<int> _privateIsCardProperty = new EZData.Property<int>();
    public EZData.Property<int> IsCardProperty { get { return _privateIsCardProperty; } }
    public int IsCard { get { return IsCardProperty.GetValue(); } set { IsCardProperty.SetValue(value); } }


    /// <summary>
    /// Coin and merit amounts read from the MonthCard sample for card items, stored as text.
    /// </summary>
    private readonly EZData.Property<string> _privateCoinsProperty = new EZData.Property<string>();
    public EZData.Property<string> CoinsProperty { get { return _privateCoinsProperty; } }
    public string Coins { get { return CoinsProperty.GetValue(); } set { CoinsProperty.SetValue(value); } }

    private readonly EZData.Property<string> _privateMeritsProperty = new EZData.Property<string>();
    public EZData.Property<string> MeritsProperty { get { return _privateMeritsProperty; } }
    public string Merits { get { return MeritsProperty.GetValue(); } set { MeritsProperty.SetValue(value); } }



    /// <summary>
    /// All state is filled by refresh, so the entry can be bound as soon as it is built.
    /// </summary>
    public StoreItemData(Goods item)
    {
        refresh(item);
    }
    /// <summary>
    /// Picks the price icon from the goods type and subtype. For type 3 subtype 10 it shows
    /// Icon_stop while the player's SafeTimeCDMap holds this sid. Any combination not listed gets
    /// an empty name.
    /// </summary>
    private string getCostIcon(Goods item)
    {
        switch (item.type)
        {
            case 1: return "Icon_card_01";
            case 2: return "Icon_resources_u_02";
            case 4: return "Icon_resources_u_02";
            case 3:
                if (item.subType == 10)
                {
                    if (Player.player.SafeTimeCDMap.ContainsKey(item.sid))
                    {
                        return "Icon_stop";
                    }
                    else
                    {
                        return "Icon_resources_u_02";
                    }
                }
                else if (item.subType == 11)
                {
                    return "Icon_card_01";
                }
                else if (item.subType == 17)
                {
                    return "Icon_resources_u_02";
                }

                return string.Empty;

            default: return string.Empty;
        }
    }
    /// <summary>
    /// Updates only the price icon and text of the cooldown item, without a full refresh. While
    /// SafeTimeCDMap holds the sid, Cost is the remaining time formatted by Player.getRemainTime;
    /// otherwise it goes back to costValue. It needs item to have been set by refresh.
    /// </summary>
    public void refreshSafeTimeCD()
    {
        if (Player.player.SafeTimeCDMap.ContainsKey(item.sid))
        {
            CostType = "Icon_stop";
            // RemainTime is cast to int before formatting, so any fractional part is dropped.
            Cost = Player.getRemainTime((int)Player.player.SafeTimeCDMap[item.sid].RemainTime);
        }
        else
        {
            CostType = "Icon_resources_u_02";
            Cost = item.costValue.ToString();
        }
    }
    /// <summary>
    /// Rebuilds the display properties from the goods and the live player state. Each path either
    /// sets Value and Cost and falls through to Visiable = true, or hides the entry and returns
    /// early. An early return leaves properties from an earlier refresh unchanged.
    /// </summary>
    public void refresh(Goods item)
    {
        this.item = item;

        CostType = getCostIcon(item);
        productId = item.productId;
        
        ItemIcon = item.path;
        // An empty or null name shows a placeholder instead of looking up an empty localization
        // key.
        Info = string.IsNullOrEmpty(this.item.name) ? "...goods info null..." : Localization.Get(this.item.name);
        // Defaults taken from the goods. They are used by the catch-all branch and by any branch
        // that does not replace them.
        value = (int)item.buyValue;
        cost = item.costValue;
        if (this.item.type == 2)
        {
            if (this.item.subType == 1)
            {
                // Sells only the shortfall up to a fraction of the cap. Example: cap 10000,
                // buyValue 0.5 and 3000 metal held gives value 5000 - 3000 = 2000, and the cost is
                // then priced from 2000. A player at or above the target has the entry hidden.
                value = (int)(Player.player.getMetalCap() * this.item.buyValue - Player.player.Metal);
                if (value <= 0)
                {
                    Visiable = false; return;
                }
                // Resource price is derived from the amount actually sold, not taken from
                // costValue.
                cost = GameContents.getResCost(value);
            }
            else if (this.item.subType == 2)
            {
                value = (int)(Player.player.getCrystalCap() * this.item.buyValue - Player.player.Crystal);
                if (value <= 0)
                {
                    Visiable = false; return;
                }
                cost = GameContents.getResCost(value);
            }
            // Energy uses the same shortfall formula, but its price comes from EnergyFullCost
            // instead of getResCost.
            if (this.item.subType == 3)
            {
                value = (int)(Player.player.getEnergyCap() * this.item.buyValue - Player.player.Energy);
                if (value <= 0)
                {
                    Visiable = false; return;
                }
                cost = Player.player.EnergyFullCost();
            }
            // Written after the subtype branches so the text shows the recomputed shortfall and
            // price.
            Value = value.ToString();
            Cost = cost.ToString();
        }
        else if (this.item.type == 3)
        {
            if (this.item.subType == 10)
            {
                // For this subtype value is treated as a duration and shown as a remaining-time
                // string.
                Value = Player.getRemainTime(value);
                Cost = cost.ToString();
            }
            else if (this.item.subType == 11)
            {
                Value = value.ToString();
                // For these account types the price text is the store price looked up by
                // productId.
                if (GameComponent.PLATFORM_TYPE == AccountType.wechat || GameComponent.PLATFORM_TYPE == AccountType.agame)
                {
                    Cost = Goods.getPrice(item.productId);
                }

                // Hidden once the player has already bought it. The check runs after Value and
                // Cost are set.
                if (Player.player.isAlreadyBuyScv)
                {
                    Visiable = false; return;
                }
            }
            else if (this.item.subType == 17)
            {
				// Shown only while StatusBar_Model.getScvCost is positive. The price text is that
				// cost, not costValue.
				Visiable = StatusBar_Model.getScvCost() > 0;
				if (Visiable)
                {
                    Value = value.ToString();
                    
                    Cost = StatusBar_Model.getScvCost().ToString();
					Debug.Log("this.Cost="+Cost);
                }
                else
                {
                    // Returns before the final Visiable = true, which would otherwise undo the
                    // false set above.
                    return;
                }
                
            }
        }
        else if (this.item.type == 1)
        {
            Value = value.ToString();
            if (GameComponent.PLATFORM_TYPE == AccountType.wechat || GameComponent.PLATFORM_TYPE == AccountType.agame)
            {
                Cost = Goods.getPrice(item.productId);
            }

            
            // Subtype 14 replaces the numeric Value with a localized label. It reads the coin and
            // merit amounts from the MonthCard sample whose id is directSid parsed as a short.
            if (this.item.subType == 14)
            {
                Value = Localization.Get("mooncard_day");
                // short.Parse throws if directSid is not a valid 16-bit number; the same applies
                // in the subtype 15 branch.
                var sample = (MonthCard)SampleFactory.monthCardSample.get(short.Parse(this.item.directSid));
                Coins = sample.coins + "";
                Merits = sample.merits + "";
				if(sample.coins>0 && sample.merits>0){
					IsCard = 1;
				}else if(sample.coins>0){
					IsCard = 2;
				}else{
					IsCard = 3;
				}

            }
            else if (this.item.subType == 15)
            {
                // Subtype 15 is hidden when checkDayGifyBuy returns false for this sample id.
                // Otherwise it fills the same card fields as subtype 14 but keeps the numeric
                // Value.
                if (!Player.player.checkDayGifyBuy(short.Parse(item.directSid)))
                {
                    Visiable = false;
                    return;
                }
                var sample = (MonthCard)SampleFactory.monthCardSample.get(short.Parse(this.item.directSid));
                Coins = sample.coins + "";
                Merits = sample.merits + "";
				if(sample.coins>0 && sample.merits>0){
					IsCard = 1;
				}else if(sample.coins>0){
					IsCard = 2;
				}else{
					IsCard = 3;
				}
            }
        }
        else
        {
            Value = value.ToString();
            Cost = cost.ToString();
        }
        // Reached only by paths that did not hide the entry and return early.
        Visiable = true;
    }


    /// <summary>
    /// Handles a tap according to goods type. Platform-paid items (type 1, and type 3 subtype 11)
    /// go to coinBuy unless a payment is already open. Coin-paid items first check cost against the
    /// balance, then show a localized confirmation with $buyCount$ replaced by Value and the
    /// matching buy helper as the confirm callback. Types and subtypes not listed do nothing.
    /// </summary>
    public void BuyAction()
    {
        switch (item.type)
        {
            case 1:
            {
                // Store_Model.InPay stops a second platform payment from starting while one is
                // still open.
                if (Store_Model.InPay)
                {
                    UIManager.popWarning("in_purchase_progress");
                    return;
                }
                coinBuy();
                break;
            }
            case 2:
            {
                string desc;
                if (this.item.subType == 3)
                {
                    // Uses the cost computed by refresh. If the player cannot pay, the dialog
                    // offers StatusBar_Model.toStore instead of the purchase.
                    if (Player.player.Coin < cost)
                    {
                        UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
                        return;
                    }
                    desc = Localization.Get("energy_order");
                    desc = desc.Replace("$buyCount$", Value);
                    // The purchase is sent only if the player confirms the dialog, which then
                    // calls buyEnergy.
                    UIManager.popDialog(desc, null, buyEnergy);
                }
                else if (this.item.subType == 1)
                {
                    if (Player.player.Coin < cost)
                    {
                        UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
                        return;
                    }
                    desc = Localization.Get("metal_order");
                    desc = desc.Replace("$buyCount$", Value);
                    UIManager.popDialog(desc, null, buyRes);
                }
                else if (this.item.subType == 2)
                {
                    if (Player.player.Coin < cost)
                    {
                        UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
                        return;
                    }
                    desc = Localization.Get("crystal_order");
                    desc = desc.Replace("$buyCount$", Value);
                    UIManager.popDialog(desc, null, buyRes);
                }
                break;
            }
            case 3:
            {
                // Does nothing while a cooldown for this sid is running. The Coin check for this
                // item is made later, in buySafe.
                if (this.item.subType == 10)
                {
                    if (Player.player.SafeTimeCDMap != null && Player.player.SafeTimeCDMap.ContainsKey(this.item.sid))
                    {
                        return;
                    }
                    string desc = Localization.Get("safe_order");
                    desc = desc.Replace("$buyCount$", Value);
                    UIManager.popDialog(desc, null, buySafe);
                }
                else if (this.item.subType == 11)
                {
                    if (Store_Model.InPay)
                    {
                        UIManager.popWarning("in_purchase_progress");
                        return;
                    }
                    coinBuy();
                }

                break;
            }
            case 4:
            {
                if (Player.player.Coin < cost)
                {
                    UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
                    return;
                }
                string desc = Localization.Get("merit_order");
                desc = desc.Replace("$buyCount$", Value);
                UIManager.popDialog(desc, null, buyCCoin);
                break;
            }
            default:
            break;
        }
    }


    /// <summary>
    /// Starts a real-money purchase for productId, choosing the route by runtime platform and
    /// account type. Store_Model.InPay is set before each request so that BuyAction blocks repeats.
    /// Only the first iOS branch clears InPay itself, right after its call.
    /// </summary>
    private void coinBuy()
    {
        // Shows a warning and sets no flag until StoreManager.loadStoreState reports that store
        // data has loaded.
        if (!StoreManager.loadStoreState)
        {
            UIManager.popWarning("item_price_loaded");
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Store_Model.InPay = true;
            if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.ZIFANG_IOS)
            {
                // This branch hands the purchase to TalkingManager._payComm with the user id and
                // productId.
                TalkingManager._payComm(Player.player.UserId,item.productId);
                Store_Model.InPay = false;
            }

            else if (GameComponent.PLATFORM_TYPE == AccountType.agame)
            {
                Store_Model.InPay = true;
                // Server-side order request: message 3007 with a type byte, productId, item.free
                // and the load platform type. The Android branch below sends the same layout with
                // a different type byte.
                ByteBuffer bb = new ByteBuffer();
                bb.writeShort(3007); //包ID
                bb.writeByte(7); //类型
                bb.writeUTF(item.productId); //内容
                bb.writeInt(item.free);
                bb.writeInt((byte)GameComponent.LOAD_PLATFORM_TYPE);
                GameTcpClient.Send(bb);
                
            }
            else
            {
                // Remaining iOS account types buy directly through StoreBinding.
                StoreBinding.PurchaseProduct(item.productId);
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            if (GameComponent.PLATFORM_TYPE == AccountType.googlePlay)
            {
                Store_Model.InPay = true;
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//得到相应的UnityPlayer类
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//得到Android的activity

                jo.Call("buyProduct",item.productId); //调用安卓activity中的buyProduct方法
            }
            else if(GameComponent.PLATFORM_TYPE == AccountType.wechat)
            {
                Store_Model.InPay = true;

                ByteBuffer bb = new ByteBuffer();
                bb.writeShort(3007); //包ID
                bb.writeByte(6); //类型
                bb.writeUTF(item.productId); //内容
                bb.writeInt(item.free);
                bb.writeInt((byte)GameComponent.LOAD_PLATFORM_TYPE);
                GameTcpClient.Send(bb);
            }
            
        }
    }
    /// <summary>
    /// Confirm callback for metal and crystal. It sends 3018 with sub-type 1 and the goods sid; the
    /// computed value is not sent.
    /// </summary>
    private void buyRes()
    {
        ByteBuffer bytes = new ByteBuffer();
        bytes.writeShort(3018);
        bytes.writeByte_((byte)1);
        bytes.writeShort(item.sid);
        GameTcpClient.Send(bytes);
    }
    /// <summary>
    /// Uses no instance state. It sends 3018 with sub-type 12 and no sid.
    /// </summary>
    public static void buyEnergy()
    {
        ByteBuffer bytes = new ByteBuffer();
        bytes.writeShort(3018);
        bytes.writeByte_((byte)12);
        GameTcpClient.Send(bytes);
    }

    /// <summary>
    /// Confirm callback for type 4 items: 3018 with sub-type 15 followed by the sid.
    /// </summary>
    public void buyCCoin()
    {
        ByteBuffer bytes = new ByteBuffer();
        bytes.writeShort(3018);
        bytes.writeByte_(15);
        bytes.writeShort(item.sid);
        GameTcpClient.Send(bytes);
    }
    /// <summary>
    /// Confirm callback for the cooldown item. It checks Coin against cost here, because BuyAction
    /// skips that check for this subtype.
    /// </summary>
    private void buySafe()
    {
        if (Player.player.Coin < cost)
        {
            UIManager.popDialog("not_enough_ucoin", null, StatusBar_Model.toStore);
            return;
        }
        ByteBuffer bytes = new ByteBuffer();
        bytes.writeShort(3018);
        bytes.writeByte_((byte)4);
        bytes.writeShort(item.sid);
        GameTcpClient.Send(bytes);
    }
}
