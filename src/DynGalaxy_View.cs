using UnityEngine;
using System.Collections;
using TorleVan.UI;
using TorleVan.Effect;
using UnityEngine.SceneManagement;

public class DynGalaxy_View : UIInterface
{
	public enum BattleMode
	{
		none,
		pve,
		pvp,
		slg,
		revenge,
		corpsFight,
		exercise
	};

	/// <summary>
	/// Static, so it keeps the last chosen mode. Show resets it to none.
	/// </summary>
	public static BattleMode battleMode	= BattleMode.none; 
	private	DynGalaxy_Model	model;
	
	public Transform pve;
	public Transform pvp;
	public Transform slg;

	public static SlgTimeEvent slgTimeEvent;

	private CameraFade fadeOutObject;
	
	void Awake()
	{	
		model = new DynGalaxy_Model(this);
		initContext (model);
	}
	
	public void selectMode(BattleMode mode)
	{
		battleMode = mode;
		switch (battleMode) {
		case BattleMode.pve:
			DUIManager.switchTo(DUIManager.UiTag.None);
			UIManager.switchTo(UiTag.StarMap);
			break;
		case BattleMode.pvp:
			// If metal is short, the purchase prompt is offered for exactly the missing amount.
			// Example: cost 500 with 320 held asks for 180.
			if(Player.player.Metal < model.PVPCost)
			{
				StatusBar_Model.popCoinBuyRes(0,model.PVPCost - Player.player.Metal);
				return ;
			}
			// During safe time the player must confirm first, because attacking goes through
			// pvpBattle. pvpBattle repeats the empty-fleet check below on that path.
			if(Player.player.safeTimeEvent != null)
			{
				UIManager.popDialog("attck_alert",null,pvpBattle);
			}
			else
			{
				if(Player.player.getBattleFleet().getFleetsShipCount() == 0)
				{
					UIManager.popWarning("no_battle_fleets");
					return ;
				}
				BattleScene.pvpRequest();
				enterBattle();
			}		
			break;
		case BattleMode.slg:
			if(model.CanEnter)
			{
				// Fades to black over 0.5 seconds, then loads the map.
				fadeOutObject = CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0f,loadSlgMap,true);
			}
			else
			{
				if(slgTimeEvent != null)
				{
					UIManager.popWarning(Localization.Get("notopenyet"));
				}
				else
				{
					UIManager.popWarning(model.ErroMsg);
				}
				return ;
			}
			break;
		}
	}

	void loadSlgMap()
	{
		Slg_View.instance.slgMapRoot.SetActive (true);
		Slg_View.instance.mapBehaviour.sendMapUnitsReq ();
		waiteSec = 0;
		StartCoroutine (waiteMapLoadOver ());
	}

	int waiteSec	= 0;

	/// <summary>
	/// Polls once per second. Since waiteSec starts at 0 and only counts up, it gives up after
	/// about 6 seconds. The counter is reset before each load, so every try has the same time.
	/// </summary>
	IEnumerator waiteMapLoadOver()
	{		
		while (true) 
		{
			if(!Slg_View.instance.mapBehaviour.mapLoadOver)
			{
				if(waiteSec > 5f)
				{
					UIManager.popWarning("map load erro,try again later...");
					back ();
					break;
				}
				yield return new WaitForSeconds(1f);
				waiteSec ++ ;
			}
			else
			{
				enterSLG();
				break;
			}
		}
	}

	void enterSLG()
	{
		Destroy (fadeOutObject);
		DUIManager.switchTo(DUIManager.UiTag.None);
		UIManager.switchTo(UiTag.SLG);
	}

	void pvpBattle()
	{
		if(Player.player.getBattleFleet().getFleetsShipCount() == 0)
		{
			UIManager.popWarning("no_battle_fleets");
			return ;
		}
		BattleScene.pvpRequest();
		enterBattle();
	}
	
	void enterBattle()
	{
		DUIManager.switchTo(DUIManager.UiTag.None);
		UIManager.switchTo(UiTag.Battle);
	}

	/// <summary>
	/// Ticks every second while shown. After the countdown ends it shows "..." while a request is
	/// pending, or otherwise adds one to slgBattleTime each tick.
	/// </summary>
	IEnumerator refreshTimeEvent()
	{
		while (true) 
		{
			yield return new WaitForSeconds(1f);
			if(slgTimeEvent != null && !slgTimeEvent.isOver())
			{
				model.SlgTimeRemain = Player.getRemainTime((int)slgTimeEvent.RemainTime);
			}
			else
			{
				if(DynGalaxy_Model.InSlgReq)
				{
					model.SlgTimeRemain = "...";
				}
				else
				{
					DynGalaxy_Model.slgBattleTime ++;
					model.SlgTimeRemain = Player.getRemainTime(DynGalaxy_Model.slgBattleTime);
				}
			}
		}
	}

	public override void show ()
	{
		battleMode = BattleMode.none;
		model.refreshPVPCost ();
		model.sendCorpsBattleTime ();
		StartCoroutine (refreshTimeEvent ());
		base.show ();
	}

	public override void hide()
	{
		// Stops both the countdown and the map-load polling.
		StopAllCoroutines ();
		base.hide ();
	}

	public override void back()
	{
		if(fadeOutObject != null)
		{
			Destroy(fadeOutObject);
		}
		switch (battleMode) {
		case BattleMode.pve:
			TBOrbit.mainOrbit.gameObject.SetActive(true);
			StarMapBehaviour.StarMap.gameObject.SetActive(false);
			break;
		case BattleMode.pvp:
			break;
		case BattleMode.slg:
			break;
		}
	}
}
