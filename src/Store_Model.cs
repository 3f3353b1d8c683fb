/*
 * Builds the in-game store from the goods samples, shows one of four tabs through a bindable item
 * list, and carries platform purchases through to the game server. Purchase callbacks from
 * StoreManager become 3007 payment messages sent over GameTcpClient. If a send fails, a coroutine
 * resends the message every second until a matching server reply arrives. OnReciveData reads each
 * reply by message id, updates the player, hides or re-flags the bought item and rebuilds the
 * current tab with switchStore. The tab lists, CurrentIndex and InPay are static and shared across
 * instances, while ItemList belongs to each model.
 */
using System;
using UnityEngine;
using System.Collections;
using TorleVan.UI;
using EZData;
using TorleVan.Net;
using System.Collections.Generic;
using TorleVan.Utils;
/// <summary>
/// Each instance adds its own handlers to the static StoreManager and GameTcpClient events in its
/// constructor. Those handlers then run for every purchase callback and server message raised while
/// they stay subscribed.
/// </summary>
public class Store_Model:UIModel
{
    public const string CACHE_TRANSACTION = "APPLE_TRANSACTION";
    /// <summary>
    /// Used to host the resend coroutines through its StartCoroutine; the other view calls in this
    /// class go through static Store_View members.
    /// </summary>
    Store_View view;

    /// <summary>
    /// Order matters: initStore must fill the four tab lists before switchStore(1) copies the coin
    /// tab into ItemList. initProductIds then publishes the product ids of the goods samples to
    /// Configuration.ProductIdentifiers.
    /// </summary>
    public Store_Model(Store_View view) {
        this.view = view;
        initStore();
        switchStore(1);    
        StoreManager.receiveProductCallBack += HandleReceiveProductCallBack;
        StoreManager.purchaseCallBack += HandlePurchaseCallBack;
        StoreManager.purchaseFailed += HandlePurchaseFailed;
        initProductIds();
        GameTcpClient.onReciveData += OnReciveData;
    }



	/// <summary>
	/// Static, so the selected tab and the pay lock are shared by every Store_Model; the four tab
	/// lists below are static as well and are rebuilt by initStore.
	/// </summary>
	private static readonly Property<int> _privateCurrentIndexProperty = new Property<int>();
    /// <summary>
    /// Per-instance bindable list that switchStore refills with the visible items of the chosen
    /// tab.
    /// </summary>
    private readonly Collection<StoreItemData> _privateItemList = new Collection<StoreItemData>(false);
	private static readonly Property<bool> _privateInPayProperty = new Property<bool>();
    /// <summary>
    /// switchStore maps tab 1 to ucoinStore (type 1 goods), tab 2 to ccoinStore (type 4), tab 3 to
    /// resStore (type 2) and tab 4 to otherStore (selected type 3 subtypes), as initStore fills
    /// them.
    /// </summary>
    private static List<StoreItemData> ucoinStore = new List<StoreItemData>();
    private static List<StoreItemData> resStore = new List<StoreItemData>();
    private static List<StoreItemData> otherStore = new List<StoreItemData>();
    private static List<StoreItemData> ccoinStore = new List<StoreItemData>();

    public static Property<int> CurrentIndexProperty
	{
        get
        {
            return Store_Model._privateCurrentIndexProperty;
        }
    }

    /// <summary>
    /// Setting this only updates the bound property; switchStore sets it and also refills ItemList.
    /// </summary>
    public static int CurrentIndex
	{
        get
        {
            return Store_Model.CurrentIndexProperty.GetValue();
        }
        set
        {
            Store_Model.CurrentIndexProperty.SetValue(value);
           
        }
    }

    public Collection<StoreItemData> ItemList
	{
        get
        {
            return _privateItemList;
        }
    }

    public static Property<bool> InPayProperty
	{
        get
        {
            return Store_Model._privateInPayProperty;
        }
    }

    /// <summary>
    /// True while a platform purchase is in progress. The setter also locks or unlocks the purchase
    /// buttons through setAllCoinButtonLockState, so set InPay rather than the property directly.
    /// </summary>
    public static bool InPay
	{
        get
        {
            return Store_Model.InPayProperty.GetValue();
        }
        set
        {
            
			Store_Model.InPayProperty.SetValue(value);
            setAllCoinButtonLockState(value);
		}
    }
	/// <summary>
	/// Every coin-tab item is locked or unlocked. In the other three tabs, only items with a
	/// productId are touched; items without one keep their own LockThis.
	/// </summary>
	private static void setAllCoinButtonLockState(bool isLock){
        foreach (StoreItemData data in ucoinStore)
        {
            data.LockThis = isLock;
        }
        foreach (StoreItemData data in resStore)
        {
            if (!string.IsNullOrEmpty(data.item.productId))
            {
                data.LockThis = isLock;
            }
        }
        foreach (StoreItemData data in otherStore)
        {
            if (!string.IsNullOrEmpty(data.item.productId))
            {
                data.LockThis = isLock;
            }
        }
        foreach (StoreItemData data in ccoinStore)
        {
            if (!string.IsNullOrEmpty(data.item.productId))
            {
                data.LockThis = isLock;
            }
        }
    }
    /// <summary>
    /// Failure path of a platform purchase: releases the pay lock, calls the view's buyScvEvent and
    /// shows the error text unchanged.
    /// </summary>
    void HandlePurchaseFailed(string erro)
    {
        Store_Model.InPay = false;
        Store_View.buyScvEvent();
        UIManager.popWarning(erro);
    }	
    /// <summary>
    /// Collects every non-empty productId from the goods samples, including goods that initStore
    /// leaves out of the tabs, and stores them in Configuration.ProductIdentifiers; repeated ids
    /// are kept as listed.
    /// </summary>
    void initProductIds()
    {
        List<string> productIds = new List<string>();
        foreach (Goods good in SampleFactory.goodsSample)
        {
            if (!string.IsNullOrEmpty(good.productId))
            {
                productIds.Add(good.productId);
            }
        }
        Configuration.ProductIdentifiers = productIds.ToArray();
    }
    /// <summary>
    /// Sets IsDouble on the coin-tab items whose sid is in the array and clears it on the others.
    /// </summary>
    private void refreshDoubleState(short[] needDoubleItems)
    {
        // With needDoubleItems {3, 7}, coin items with sid 3 or 7 get IsDouble true and all others
        // false. An empty array clears every flag.
        foreach (StoreItemData item in ucoinStore)
        {
            item.IsDouble = Array.IndexOf(needDoubleItems, item.item.sid) >= 0;
        }
    }


    /// <summary>
    /// Searches coin, resource, other and then the type 4 tab, and returns the first item whose
    /// productId matches exactly. Null or empty input, or no match, yields null. Hidden items are
    /// still found because the tab lists are searched, not ItemList.
    /// </summary>
    StoreItemData getBuyItem(string productId)
    {
        if (string.IsNullOrEmpty(productId))
        {
            return null;
        }
        foreach (StoreItemData item in ucoinStore)
        {
            if (item.productId!=null&&item.productId.Equals(productId))
            {
                return item;
            }
        }
        foreach (StoreItemData item in resStore)
        {
            if (item.productId != null && item.productId.Equals(productId))
            {
                return item;
            }
        }
        foreach (StoreItemData item in otherStore)
        {
            if (item.productId != null && item.productId.Equals(productId))
            {
                return item;
            }
        }

        foreach (StoreItemData item in ccoinStore)
        {
            if (item.productId != null && item.productId.Equals(productId))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Replays purchases saved under StoreManager.CACHE_PURCHASE_ORDER, one per '&amp;'-separated
    /// part, each passed to HandlePurchaseCallBack as if just reported. A value of "x&amp;" splits
    /// into "x" and an empty part; on iOS and Google Play Android the empty part leads to the
    /// Purchase Failed warning. Entries are removed later by OnReciveData through
    /// deleteCachePurchaseOrder.
    /// </summary>
    public void reSendCachePurchaseOrder()
    {
        if (PlayerPrefs.HasKey(StoreManager.CACHE_PURCHASE_ORDER))
        {
            string value = PlayerPrefs.GetString(StoreManager.CACHE_PURCHASE_ORDER);
            if (string.IsNullOrEmpty(value))
            {

                return;
            }
            string[] sessions = value.Split('&');
            if (sessions != null)
            {
                foreach (string s in sessions)
                {
                    HandlePurchaseCallBack(s);
                }
            }
        }
    }
    /// <summary>
    /// Shared by every reSend coroutine of this model; OnReciveData sets it when a 1011, 1188,
    /// 2056 or 2058 reply arrives.
    /// </summary>
    bool isPaymentSuccess = false;
    /// <summary>
    /// Sends the same buffer every second until isPaymentSuccess is true. Only a 1011, 1188, 2056
    /// or 2058 reply sets it, so any other reply leaves the loop running. Each new coroutine resets the flag, and all
    /// coroutines share this one field.
    /// </summary>
    IEnumerator reSend(ByteBuffer paymentData)
    {
        isPaymentSuccess = false;
        while (!isPaymentSuccess)
        {
            GameTcpClient.Send(paymentData);
            yield return new WaitForSeconds(1);
        }

    }
    /// <summary>
    /// Handles a finished platform purchase, called from StoreManager.purchaseCallBack or from
    /// reSendCachePurchaseOrder. It always clears InPay first. Then it either empties the cache for
    /// the RALLETO_IOS load platform, or builds and sends a 3007 payment message on iPhone or
    /// Google Play Android. Any other platform sends nothing.
    /// </summary>
    void HandlePurchaseCallBack(string receiptWithPid)
    {
        Debug.Log("--->>>>>> HandlePurchaseCallBack=" + receiptWithPid);
        Store_Model.InPay = false;
        Store_View.buyScvEvent();
        
        if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.RALLETO_IOS)
        {
            // This empties the whole cached order string, not only this receipt, and nothing is
            // sent to the server.
            PlayerPrefs.SetString(StoreManager.CACHE_PURCHASE_ORDER, string.Empty);
            return;
        }
		
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (!string.IsNullOrEmpty(receiptWithPid))
            {
                // The payload is the product id, an underscore and the receipt; splitting at the
                // last underscore lets product ids contain underscores. For "pack_a_R1" the
                // product id is "pack_a" and the receipt is "R1".
                int index = receiptWithPid.LastIndexOf('_');
                string _productId = receiptWithPid.Substring(0, index);
                string _iosReceiptBase64 = receiptWithPid.Substring(index + 1, receiptWithPid.Length - (index + 1));
                StoreItemData buyItem = getBuyItem(_productId);
                // An unknown product id sends nothing and shows no warning.
                if (buyItem != null)
                {
                    ByteBuffer paymentData = new ByteBuffer();
                    // Layout: short 3007, byte 4 for this iOS path, short goods sid, product id,
                    // receipt text, then the load platform type as an int.
                    paymentData.writeShort(3007);
                    paymentData.writeByte_(4);
                    paymentData.writeShort(buyItem.item.sid);

                    paymentData.writeUTF(buyItem.item.productId);
                    paymentData.writeUTF(_iosReceiptBase64);
                    // The platform type is cut to one byte before widening to int, so only its low
                    // eight bits are written; a value of 3 is sent as 3.
                    paymentData.writeInt((int)(byte)GameComponent.LOAD_PLATFORM_TYPE);
                    // When the immediate send fails, the same buffer goes to reSend on the view
                    // and is sent again each second until a payment reply sets isPaymentSuccess.
                    if (!GameTcpClient.Send(paymentData))
                    {
                        view.StartCoroutine(reSend( paymentData ));
                    }
                }
            }
            else
            {
                UIManager.popWarning("Purchase Failed");
            }
        }
        else if (Application.platform == RuntimePlatform.Android && GameComponent.PLATFORM_TYPE == AccountType.googlePlay)
    	{
    		// An empty payload sends nothing and shows the Purchase Failed warning, as on iOS.
    		if(!string.IsNullOrEmpty(receiptWithPid)){
                // The Google payload holds the purchase JSON and a second text separated by '#'.
                // GoogleReceipt reads the product id from the JSON part, and both parts are sent
                // unchanged.
                string[] receiptText = receiptWithPid.Split('#');

                GoogleReceipt goo = GoogleReceipt.readFromJSON(receiptText[0]);
                StoreItemData buyItem = getBuyItem(goo.productId);
                
                if (buyItem != null)
                {
                    Debug.Log("send google product:" + buyItem.item.productId);
                    ByteBuffer paymentData = new ByteBuffer();
                    paymentData.writeShort(3007);
                    // Same layout as the iOS message, except for the byte 5 and the two Google
                    // strings that take the place of the single receipt.
                    paymentData.writeByte_(5);
                    paymentData.writeShort(buyItem.item.sid);
            
                    paymentData.writeUTF(buyItem.item.productId);
                    paymentData.writeUTF(receiptText[0]);
                    paymentData.writeUTF(receiptText[1]);
                    paymentData.writeInt((int)(byte)GameComponent.LOAD_PLATFORM_TYPE);
                    if (!GameTcpClient.Send(paymentData))
                    {
                        view.StartCoroutine(reSend(paymentData));
                    }
                }
            }
            else
            {
                UIManager.popWarning("Purchase Failed");
            }
    	}

    }
    /// <summary>
    /// Splits the text on commas, then each piece on colons, and returns the part after the first
    /// key that is exactly productId; "productId:p1,x:2" gives "p1". Keys keep any quotes or spaces
    /// they have in the text, and no match returns an empty string.
    /// </summary>
    private string getGoogleProductID(string purchaseJson)
    {
        string[] key_values = purchaseJson.Split(',');
        for (int i = 0; i < key_values.Length; i++)
        {
            string[] pair = key_values[i].Split(':');
            if (pair[0].Equals("productId"))
            {
                return pair[1];
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Coin-tab items take the price only while their Cost is empty, so the first reported price
    /// wins there; other-tab items are overwritten every time. Resource and type 4 items are not
    /// priced here. Goods.addPrice records the price by product id, and the view refresh fires even
    /// when nothing matched.
    /// </summary>
    public void HandleReceiveProductCallBack(StoreProduct product)
    {
        
        if (product == null)
        {
            return;
        }
        
        Debug.Log("HandleReceiveProductCallBack=" + product.ProductIdentifier + ",Price=" + product.Price);
        foreach (StoreItemData data in ucoinStore)
        {
            if (data == null)
            {
                continue;
            }
            if (data.productId!=null&&data.productId.Equals(product.ProductIdentifier) && string.IsNullOrEmpty(data.Cost))
            {
                data.Cost = product.Price;
                Goods.addPrice(data.productId, product.Price);
                
            }
            
        }

        foreach (StoreItemData data in otherStore)
        {
            if (data == null)
            {
                continue;
            }
            if (data.productId != null && data.productId.Equals(product.ProductIdentifier))
            {
                data.Cost = product.Price;
                Goods.addPrice(data.productId, product.Price);
            }
        }
        Store_View.refushGoodsEvent();
    }

    /// <summary>
    /// Dispatches server messages by id. Each branch must read fields in exactly the order the
    /// server writes them, since ByteBuffer reads are sequential. Ids not listed are ignored.
    /// </summary>
    void OnReciveData(short id, ByteBuffer data)
    {
        if (id == 1188)
        {
            bool isSucess = data.readBool();
            // Any 1188 reply, success or not, stops the resend loop. It also removes the cached
            // order named by backPid before the rest of the message is read.
            isPaymentSuccess = true;
            Debug.Log("STORE_BUY_SCV_RSP suc=" + isSucess);
            string backPid=data.readUTF(false);
            StoreManager.instance.deleteCachePurchaseOrder(backPid);
            if (isSucess)
            {

                string productId=data.readUTF(false);
                
                Debug.Log("GET STORE=" + isSucess);
                Player.player.ScvMaxCount = data.readByte_();
                Player.player.ScvCount = data.readByte_();
                Player.player.isAlreadyBuyScv = data.readBool();
                SoundKit.playSound("scv_add");
                
                StoreItemData buyItem = getBuyItem(productId);
                if (buyItem!=null)
                {
                    // The bought item is hidden in its tab list and drops out of ItemList when
                    // switchStore rebuilds the current tab.
                    buyItem.Visiable = false;
                }
                else
                {
                    Debug.Log("Not Find scvItem,read productId=" + productId);
                }
                
                switchStore(CurrentIndex);
                Store_View.buyScvEvent();
                UIManager.popDialog("buy_scv_sucess");
            }
            else
            {
                // On failure the warning text comes before the counts, so the read order differs
                // from the success branch.
                UIManager.popWarning(data.readUTF(false));
                Player.player.ScvMaxCount = data.readByte_();
                Player.player.ScvCount = data.readByte_();
                Player.player.isAlreadyBuyScv = data.readBool();
            }
            return;
        }
        if (id == 2056)
        {
            bool isSucess = data.readBool();
            isPaymentSuccess = true;
            string backPid = data.readUTF(false);
            StoreManager.instance.deleteCachePurchaseOrder(backPid);
            if (isSucess)
            {

                string productId = data.readUTF(false);

                StoreItemData buyItem = getBuyItem(productId);                
                 
                // The localized text's %C% marker is replaced with the item's localized name.
                string popMsg = Localization.Get("buy_mooncard_sucess");
                // The item name is filled in only when the item is found in the tabs.
                if (buyItem != null)
                    popMsg = popMsg.Replace("%C%", Localization.Get(buyItem.item.name));
                UIManager.popDialog(popMsg);
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
            return;
        }
        if (id == 2058)
        {
            bool isSucess = data.readBool();
            isPaymentSuccess = true;
            string backPid = data.readUTF(false);
            StoreManager.instance.deleteCachePurchaseOrder(backPid);
            if (isSucess)
            {
                // Success layout: coin, corps merit, the day gift sid, then the product id.
                Player.player.coin = data.readInt();
                Player.player.CorpsMerit = data.readInt();
                short buyDayGiftSid = data.readShort();
                string productId = data.readUTF(false);
                SoundKit.playSound("ucoin_add");                
                
                // Marks the day gift as bought whether or not the player's map already had the
                // sid.
                if (Player.player.DayGifts.ContainsKey(buyDayGiftSid))
                {
                    Player.player.DayGifts[buyDayGiftSid] = true;
                }
                else
                {
                    Player.player.DayGifts.Add(buyDayGiftSid,true);
                }
                
                StoreItemData buyItem = getBuyItem(productId);
                if (buyItem != null)
                {
                    buyItem.Visiable = false;
                }
                else
                {
                    Debug.Log("Not Find daygiftItem,read productId=" + productId + ":" + Player.player.DayGifts[buyDayGiftSid]+":"+buyDayGiftSid);
                }
                Debug.Log("Not Find daygiftItem,read productId=" + productId + ":" + Player.player.DayGifts[buyDayGiftSid] + ":" + buyDayGiftSid);
                switchStore(CurrentIndex);
                Store_View.refushGoodsEvent();
                UIManager.popDialog("buy_daysgift_sucess");
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
            return;
        }
        if (id == 1186)
        {
            // The count is one byte read as a length, so at most 255 sids follow. A count of 0
            // gives an empty array and clears every IsDouble flag in the coin tab.
            byte leng= data.readByte_();
            short[] needDoubleItems=new short[leng];
            for (int i = 0; i < leng;i++ )
            {
                needDoubleItems[i] = data.readShort();
            }
            
            refreshDoubleState(needDoubleItems);

            return;
        }
		
        if (id == 1011)
        {
			bool isSucess = data.readBool();
            isPaymentSuccess = true;
            string backPid = data.readUTF(false);
            StoreManager.instance.deleteCachePurchaseOrder(backPid);
            if (isSucess)
            {
                
                string productId = data.readUTF(false);
                
                StoreItemData buyItem = getBuyItem(productId);
        
                if (buyItem != null)
                {
                    // The bought coin item loses its double flag before the tab is rebuilt; a
                    // later 1186 message can set it again.
                    buyItem.IsDouble = false;
                }
                Player.player.Coin = data.readInt();
                SoundKit.playSound("ucoin_add");
                switchStore(CurrentIndex);
                string popMsg = Localization.Get("buy_coin_sucess");
                if (buyItem != null)
                    popMsg = popMsg.Replace("%C%", buyItem.item.buyValue.ToString());
                UIManager.popDialog(popMsg);
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
            return;
        }
		
        if (id == 1073)
        {
            bool isSucess = data.readBool();
            if (isSucess)
            {
                
                int readCoin = data.readInt();
                // Only positive amounts overwrite the player's values, so a zero leaves the
                // current coin, metal or crystal unchanged. Sounds play only for metal and
                // crystal.
                if (readCoin > 0)
                {
                    Player.player.Coin = readCoin;
                }
                int readMetal = data.readInt();
                if (readMetal > 0)
                {
                    Player.player.Metal = readMetal;
                    SoundKit.playSound("metal_add");
                }
                int readCrystal = data.readInt();
                if (readCrystal > 0)
                {
                    Player.player.Crystal = readCrystal;
                    SoundKit.playSound("crystal_add");
                }               
                
                switchStore(CurrentIndex);
            }
            else
            {
                // Here the failure text is used as a localization key through Localization.Get.
                // The payment replies show their text as it arrives.
                UIManager.popWarning(Localization.Get(data.readUTF(false)));
                Player.player.Coin = data.readInt();
            }
            return;
        }

        if (id == 1094)
        {
            bool isSucess = data.readBool();
            if (isSucess)
            {
                
                Player.player.Energy = data.readInt();
                Player.player.Coin = data.readInt();
                // A true flag means a new energy buy event follows in the buffer. False keeps the
                // current event and raises its buyCount by one locally.
                if (data.readBool())
                {
                    Player.player.energyBuyEvent = Player.player.bytesReadEnergyBuyEvent(data);
                }
                else
                {
                    Player.player.energyBuyEvent.buyCount++;
                }
                switchStore(CurrentIndex);
            }
            else
            {
                UIManager.popWarning(Localization.Get(data.readUTF(false)));
                Player.player.Energy = data.readInt();
                Player.player.Coin = data.readInt();
            }
            return;
        }

        if (id == 1224)
        {
            bool isSucess = data.readBool();
            if (isSucess)
            {

                Player.player.CorpsMerit = data.readInt();
                Player.player.Coin = data.readInt();
                switchStore(CurrentIndex);
            }
            else
            {
                UIManager.popWarning(Localization.Get(data.readUTF(false)));
                Player.player.CorpsMerit = data.readInt();
                Player.player.Coin = data.readInt();
            }
            return;
        }

        if (id == 1051)
        {
            bool isSucess=data.readBool();
            if (isSucess)
            {
                
                Player.player.Coin=data.readInt();
                int remainSafeTime = data.readInt();
                // The sound plays only when safe time remains, but RemainSafeTime is set either
                // way, zero included. A SafeTimeCD record follows in the buffer and is added to
                // the player's map under its sid.
                if (remainSafeTime > 0)
                {
                    SoundKit.playSound("defendtime_add");
                }
                Player.player.RemainSafeTime = remainSafeTime;
                SafeTimeCD newSafeTimeCD=new SafeTimeCD();
                newSafeTimeCD.bytesRead(data);

                Player.player.SafeTimeCDMap.Add(newSafeTimeCD.sid,newSafeTimeCD);
                
                switchStore(CurrentIndex);

            }
            else
            {
                UIManager.popWarning(Localization.Get(data.readUTF(false)));
            }
            return;
        }
        if (id == 2053)
        {
            // The 2053 and 2054 replies release the pay lock at once and do not touch
            // isPaymentSuccess or the cached orders, unlike the payment replies above.
            InPay = false;
            Store_View.buyScvEvent();
            bool isSucess = data.readBool();
            if (isSucess)
            {
                // Hands the signed string read below to the Java method wechatPay on Unity's
                // current Android activity; AndroidJavaClass works only in an Android player.
                AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
                string signBD = data.readUTF(false);
                playerActivity.Call("wechatPay", new object[] {signBD});
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
            return;
        }
        if (id == 2054)
        {
            InPay = false;
            Store_View.buyScvEvent();
            bool isSucess = data.readBool();
            if (isSucess)
            {

                // Six strings are read in this fixed order and passed straight to
                // TalkingManager._payChina.
                string input_charset = data.readUTF(false);
                string notify_url = data.readUTF(false);
                string partner = data.readUTF(false);
                string out_trade_no = data.readUTF(false);
                string sign = data.readUTF(false);
                string subject = data.readUTF(false);
                TalkingManager._payChina(input_charset, notify_url, partner, out_trade_no, sign, subject);
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
            return;
        }
        if (id == 2057)
        {
            // Month cards are read before day gifts to match the buffer, and both collections are
            // replaced rather than merged.
            Player.player.MonthCards = Player.player.bytesReadMonthCard(data);
            Player.player.DayGifts = Player.player.bytesReadDayGift(data);
            Store_View.refushGoodsEvent();
            return;
        }

    }

    /// <summary>
    /// Clears and rebuilds the four static tab lists from SampleFactory.goodsSample, so it can run
    /// again when the player's purchases change. Goods of types other than 1 to 4 are left out. So
    /// are type 3 goods with subtypes other than 10, 11 and 17.
    /// </summary>
    public void initStore() {
        ucoinStore.Clear();
        resStore.Clear();
        otherStore.Clear();
        ccoinStore.Clear();
        foreach (Goods good in SampleFactory.goodsSample)
        {
            StoreItemData item;

            if (good.type == 1)
            {
                if (string.IsNullOrEmpty(good.productId))
                {
                    continue;
                }
                if (good.subType == 15)
                {
                    // A subtype 15 item is listed only when checkDayGifyBuy returns true for its
                    // directSid parsed as a short; a directSid that is not a number makes
                    // short.Parse throw.
                    if (!Player.player.checkDayGifyBuy(short.Parse(good.directSid)))
                    {
                        continue;
                    }
                }                
                item = new StoreItemData(good);
                ucoinStore.Add(item);
                continue;
            }
            if (good.type == 2)
            {                
                item = new StoreItemData(good);
                resStore.Add(item);
                continue;
            }
            if (good.type == 4)
            {                
                item = new StoreItemData(good);
                ccoinStore.Add(item);
                continue;
            }
            if (good.type == 3)
            {
                if (good.subType == 10)
                {
                    item = new StoreItemData(good);
                    otherStore.Add(item);
                }
                
                // Subtype 11 is listed only while the player has not bought it yet and it has a
                // productId; subtypes 10 and 17 are listed without these checks.
                if (good.subType == 11 && !Player.player.isAlreadyBuyScv&&!string.IsNullOrEmpty(good.productId))
                {
                    item = new StoreItemData(good);
                    otherStore.Add(item);
                } 
                
                if (good.subType == 17)
                {                   
                    item = new StoreItemData(good);
                    otherStore.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// CurrentIndex is set before the index is checked, so an index outside 1 to 4 changes
    /// CurrentIndex but leaves ItemList as it was.
    /// </summary>
    public void switchStore(int index) {
        CurrentIndex = index;
        List<StoreItemData> items = null;
        switch (index) {
            case 1:
                items = ucoinStore;
                break;
            case 2:
                items = ccoinStore;
                break;
            case 3:
                items = resStore;
                break;
            case 4:
                items = otherStore;
                break;
           
            default: break;
        }
        if (items == null) {
            return;
        }
        // ItemList is cleared and refilled on each call. Each item is refreshed from its Goods
        // record before the Visiable check, so hidden items are refreshed too.
        ItemList.Clear();
        foreach (StoreItemData item in items)
        {
            if (item==null)
            {
                continue;
            }
            if (item.item!=null)
            {
                item.refresh(item.item);
            }
            if (item.Visiable==false)
            {
                continue;
            }
            ItemList.Add(item);
        }
    }
}
