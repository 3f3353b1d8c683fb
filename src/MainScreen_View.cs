/*
 * Runs the main screen around the player's space station. Awake builds MainScreen_Model and
 * subscribes to store events that refresh the month card. show turns on the home objects, sets the
 * status bar and camera, and starts two coroutines: one waits for the space station before
 * switching the DUI, and the other updates safe-mode state every second. OnEnable starts a
 * sixty-second resource refresh, and both hide and OnDisable stop every coroutine, including that
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using TorleVan;
using TorleVan.Net;
using TorleVan.UI;
using TorleVan.Utils;
using SimpleJSON;
using EZData;

public class MainScreen_View : UIInterface
{
	public UIGrid giftBox;

	public Transform loginTransfrom;
	
	public Transform scvTransfrom;
	public UIGrid chatList;	// 聊天信息列表
    public UIGrid corpsChatList;    // 军团聊天信息列表
    public UIGrid localChatList;    // 本地聊天信息列表
    public UIPlayTween ChatTween;	// 聊天动画效果
	
	public GameObject playerHome;
	public GameObject HomePlanet;
	
	private MainScreen_Model model;
	private IEnumerator awardTimeRoutine;

	public MainScreen_View()
	{
	}
	
	/// <summary>
	/// Static, so it carries over between instances; it is cleared only once initCameraView has
	/// found the orbit and the player station.
	/// </summary>
	private static bool isFirstLogin = true;

	void Awake()
    {
        model = new MainScreen_Model(this);
        initContext(model);
		Store_View.buyScvEvent += HandleBuyScvSuccess;
		Store_View.refushGoodsEvent += HandleRefushGoods;
    }

	void OnDestroy()
	{
		Store_View.buyScvEvent -= HandleBuyScvSuccess;
		Store_View.refushGoodsEvent -= HandleRefushGoods;
	}

	void HandleBuyScvSuccess ()
	{
		model.initMonthCard ();
	}

	void HandleRefushGoods ()
	{
		model.initMonthCard ();
	}
    
    void Start()
    {
        // All three chat grids sort their children by parsing their names as integers.
        chatList.onCustomSort = ChatSort;
        corpsChatList.onCustomSort = ChatSort;
        localChatList.onCustomSort = ChatSort;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
    
    void OnEnable()
    {
        // Restarts on every enable; both OnDisable and hide stop it, and hide does not start it
        // again.
        StartCoroutine(refreshRes());
    }

	public void refreshScvGiftBox()
	{
		if (Player.player.isAlreadyBuyScv && scvTransfrom != null)
		{
			// Once Unity has destroyed the object, the null check on scvTransfrom fails, so later
			// calls do nothing.
			Destroy(scvTransfrom.gameObject);
		}
	}

	/// <summary>
	/// 检测 控制用户不要弹出每月领取礼包中的天数礼包
	/// </summary>
	public void refreshLoginGiftBox()
	{
		if (model.ShowGiftIcon && loginTransfrom != null)
		{
			// Destroy takes effect only at the end of the frame, so the item is detached first to
			// keep Reposition from laying it out.
			loginTransfrom.parent = null;
			Destroy(loginTransfrom.gameObject);
		}
		giftBox.Reposition();
	}
	
    public static int ChatSort(Transform a, Transform b)
    {
        // int.Parse throws if a child's name is not an integer, so every chat item needs a numeric
        // name; names 12 and 3 sort 3 first, unlike a string compare.
        int temp = int.Parse(a.name);
        int temp1 = int.Parse(b.name);
        return temp.CompareTo(temp1);
    }
    
    private IEnumerator refreshRes()
    {
        while(true)
        {
            yield return new WaitForSeconds(60);
            // Only a station in DEFEND_HOME asks for a resource refresh; if none is found, nothing
            // is sent that round.
            ColonizeStation station = Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME);
            if (station != null)
            {
                station.sendRefreshRes();
            }
        }
    }
    
    /// <summary>
    /// 初始化镜头显示
    /// </summary>
    IEnumerator initCameraView()
    {
		yield return new WaitForSeconds(2);
        // If any of the three is missing after the two-second wait, isFirstLogin stays true and
        // the next show on Android tries again.
        if (TBOrbit.locations != null && TBOrbit.mainOrbit != null && SpaceStationBehaviour.playerStation != null)
        {
            TBOrbit.mainOrbit.Target = SpaceStationBehaviour.playerStation.transform;
            TBOrbit.mainOrbit.smoothLookAt = false;
            isFirstLogin = false;
        }
    }
	
    public override void show()
    {
        playerHome.SetActive(true);
        // The planet can be clicked only while some station is in DEFEND_HOME.
        HomePlanet.gameObject.GetComponent<Collider>().enabled = Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) != null;
        
        // 初始化状态栏和镜头
        if (StatusBar_View.statusBar != null)
        {
            StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.MAIN, false);
            StatusBar_View.statusBar.showBackButton(false);
        }

        if (isFirstLogin && Application.platform == RuntimePlatform.Android)
        {
            StartCoroutine(initCameraView());
        }
		else if(TBOrbit.locations != null && TBOrbit.mainOrbit != null && SpaceStationBehaviour.playerStation != null)
		{
			TBOrbit.mainOrbit.Target = SpaceStationBehaviour.playerStation.transform;
			TBOrbit.mainOrbit.smoothLookAt = false;
		}
		MainScreen_Model.refreshMissionAlertState();
		MainScreen_Model.refreshComanderAlert();

        BGMManager.switchBGM(BGMManager.BgmTag.mainBGM);
		
		base.show();			
        StartCoroutine(showDui());
		refreshScvGiftBox();
		model.initMonthCard ();

		// The coroutine is started by name so that StopCoroutine with the same name can stop an
		// earlier run, which leaves one safe-time loop per show.
		StopCoroutine("refreshSafeTime");
		StartCoroutine("refreshSafeTime");
    }
	
	public void startRefreshAwardTime()
	{
        awardTimeRoutine = model.refreshAwardTime();
        StartCoroutine(awardTimeRoutine);
    }
    
	public void endRefreshAwardTime()
	{
		// Stops the enumerator that startRefreshAwardTime started.
		if (awardTimeRoutine != null)
		{
			StopCoroutine(awardTimeRoutine);
			awardTimeRoutine = null;
		}
	}
	
	public IEnumerator refreshSafeTime()
	{
	    while (true)
	    {
			model.InSafeMode = Player.player.safeTimeEvent != null && !Player.player.safeTimeEvent.isOver();
			if (model.InSafeMode)
			{
                // SafeTime is updated only in safe mode, so it keeps its last value after safe
                // mode ends.
                model.SafeTime = Player.getRemainTime((int)Player.player.safeTimeEvent.RemainTime);
            }

            yield return new WaitForSeconds(1);
	    }
	}
    
    IEnumerator showDui()
    {
        // 等到Station构造完成之后再刷新DUI
        while (true)
        {
            // Polls every half second until the space station exists, then refreshes the
            // buildings, switches the DUI once and stops.
            yield return new WaitForSeconds(0.5f);
            // 保证能正常显示。
            if (SpaceStationBehaviour.spaceStation != null)
            {
                SpaceStationBehaviour.spaceStation.refreshAllUnlockBuildings();
				DUIManager.switchTo(DUIManager.UiTag.MainScreen);
                break;
            }
        }
    }
	
	public override void hide()
	{
        HomePlanet.GetComponent<Collider>().enabled = false;
		DUIManager.switchTo(DUIManager.UiTag.None);
		StatusBar_View.statusBar.showBackButton(true);

		// Stops the resource refresh along with the safe-time and DUI coroutines.
		StopAllCoroutines();
		base.hide();
	}
    
    public override void back()
    {
        TBOrbit.mainOrbit.Target = SpaceStationBehaviour.playerStation.transform;
    }

    public void SendChart()
    {
        model.ChatSend();
    }

    public void OnInputChange()
    {
        if (string.IsNullOrEmpty(UIInput.current.value))
        {
            // CanSend is static, so every model instance shares the same value.
            MainScreen_Model.CanSend = false;
        }
        else
        {
            MainScreen_Model.CanSend = true;
        }
    }
}
