/*
 * Drives the shop screen. Awake sets the static instance and model, loads prices for the running
 * platform, and hooks player loading so unconfirmed purchases are resent on the home scene. show
 * sends the double-reward request, keeps the screen awake, reopens the current tab and starts a
 * 1.5 second loop that reconnects the client while a payment is in progress. hide restores sleep
 * and stops all coroutines, which ends that loop and the cooldown loop.
 */
using UnityEngine;
using System.Collections;
using TorleVan.Utils;
using TorleVan.Net;
using TorleVan.UI;
public class Store_View : UIInterface
{
	public static Store_Model model;
	public static Store_View current;
	public static BuyScvSuccess buyScvEvent;
	public static RefushGoods refushGoodsEvent;
	public delegate void BuyScvSuccess();
	public delegate void RefushGoods ();

	private IEnumerator safeCDRoutine;
	
	void Awake ()
	{
		current = this;
		// The model must exist before resetLoadPrice, because on Android it passes products to
		// model.HandleReceiveProductCallBack.
		Store_View.model = new Store_Model (this);
		resetLoadPrice();
		initContext(Store_View.model);
		Client.playerLoadedEvent+=HandlePlayerLoaded;
	}
	// Use this for initialization
	void Start ()
	{
		Application.runInBackground = true;
		model.reSendCachePurchaseOrder();
	}

	void OnDestroy ()
	{
		Client.playerLoadedEvent-=HandlePlayerLoaded;
	}

	void HandlePlayerLoaded (Player player)
	{
		if(Application.loadedLevelName.Equals(Scene.HOME))
		{
			model.reSendCachePurchaseOrder();
		}
	}
	
	public override void show ()
	{
		getDoubleState ();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		model.switchStore (Store_Model.CurrentIndex);
		StartCoroutine (holdCenterConnect ());
		base.show();
		// This retries loading on every show until StoreManager.loadStoreState is true.
		if(!StoreManager.loadStoreState)
			resetLoadPrice();
	}

	public static void resetLoadPrice()
	{
		if(Application.platform==RuntimePlatform.IPhonePlayer)
		{
			if(GameComponent.PLATFORM_TYPE==AccountType.agame)
				Goods.resetPrice();
			else
				StoreManager.instance.LoadStore();
		}
		else if(Application.platform==RuntimePlatform.Android)
		{
			if(GameComponent.PLATFORM_TYPE==AccountType.googlePlay)
			{
				StoreProduct[] products =StoreManager.instance.ListProducts();
				// A null list leaves loadStoreState false, so the next show tries again.
				if(products!=null)
				{
					StoreManager.loadStoreState=true;
					foreach(StoreProduct p in products)
					{
						if(p==null)continue;
						model.HandleReceiveProductCallBack(p);
					}
				}
			}
			else
			{
				Goods.resetPrice();
			}
		}
		else
		{
			Goods.resetPrice();
		}

	}

	IEnumerator holdCenterConnect ()
	{
		while (true) {
			if (Store_Model.InPay) {
				Debug.Log("check Client.isConnected ?="+Client.isConnected());
				if(!Client.isConnected())
				{
					Client.ReConnectNow();
				}
			}
			yield return new WaitForSeconds (1.5f);
		}
	}
	
	public override void hide ()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		DUIManager.switchTo (DUIManager.UiTag.None);
		this.StopAllCoroutines ();
		base.hide();
	}
	
	
	
	
	public void switchStoreTo (int index)
	{
		model.switchStore (index);
	}
	
	public void switchStore ()
	{
		if (UIButton.current==null) {
			return;
		}
		int tmp;
		// TryParse keeps int.Parse below from throwing; a button named "4" selects tab 4.
		if(!int.TryParse(UIButton.current.name, out tmp))
		{
			Debug.LogError("store switch button name Erro!!must be number");
			return;
		}
		model.switchStore (int.Parse(UIButton.current.name));
		if (Store_Model.CurrentIndex == 4) {
			// Stopping the old routine first keeps only one refresh loop running when tab 4 is
			// pressed twice.
			if (safeCDRoutine != null)
				StopCoroutine (safeCDRoutine);
			safeCDRoutine = refeshSafeCD ();
			StartCoroutine (safeCDRoutine);
		} else if (safeCDRoutine != null) {
			StopCoroutine(safeCDRoutine);
			safeCDRoutine = null;
		}
	}
	
	IEnumerator refeshSafeCD ()
	{
		while (true) {
			foreach (StoreItemData safeCard in model.ItemList.Items) {
				// Only items of type 3 with subtype 10 have their cooldown refreshed, once a
				// second.
				if (safeCard.item.type == 3 && safeCard.item.subType == 10)
					safeCard.refreshSafeTimeCD ();
			}
			yield return new WaitForSeconds (1f);
		}
	}
	
	public override void back ()
	{
		UIManager.backPrev();
	}
	void getDoubleState ()
	{
		ByteBuffer buffer = new ByteBuffer ();
		buffer.writeShort (3018);
		buffer.writeByte_ (13);
		GameTcpClient.Send (buffer);
	}
}
