/*
 * Replays a recorded battle. show fades to black and then calls replayBattle, which hides the home
 * scene, sets up the defender, fills the name and rank labels and locks the camera. After a second
 * fade, startReplay starts the elapsed-time clock and sets StartReplay. From then on, FixedUpdate
 * plays queued recorded actions whenever their time offset has passed since the start. hide and
 * back unlock the camera and stop the clock coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using EZData;
using TorleVan.UI;
using TorleVan.Effect;

public class BattleReplay_View : UIInterface {

	public GameObject playerHome;
	public GameObject formationRoot;

	private BattleReplay_Model model;

	private static bool isStartReplay = false;
	/// <summary>
	/// Setting true records the current fixed time as the replay origin, and setting false clears
	/// the origin to 0.
	/// </summary>
	public static bool StartReplay
	{
		set
		{ 
			isStartReplay = value;
			startTime = isStartReplay?Time.fixedTime:0;
		}
		get{ return isStartReplay; }
	}

	private static float startTime;
	private float time;

	private void Awake()
	{
		model = new BattleReplay_Model(this);

		initContext(model);
	}

	public override void show(){
		CameraFade.StartAlphaFade (Color.black, false, 1f, 0f, new System.Action(replayBattle), false);

		base.show();
	}
	
	public override void hide(){
		TBOrbit.mainOrbit.IsLockCamera = false;
		isStartReplay = false;
		StopAllCoroutines();
		base.hide();
	}

	void FixedUpdate()
	{
		// Replay only runs once an origin has been recorded; a startTime of 0 holds playback.
		if (isStartReplay&&startTime>0)
		{
			if(BattleSceneBehaviour.record!=null && BattleSceneBehaviour.record.actions.Count>0)
			{
				// Seconds since the replay started, compared against each action's recorded
				// offset; for example, an action at offset 2.5 plays on the first fixed step at
				// least 2.5 s after start.
				float offest = Time.fixedTime - startTime;
				// Only the head of the queue is checked and at most one action is dequeued per
				// fixed step, so actions due at the same moment play on successive steps. A head
				// that is not a ReAction is never removed.
				ReAction a = BattleSceneBehaviour.record.actions.Peek() as ReAction;
				if (a!=null)
				{
					if (offest>=a.timeOffset)
					{
						Debug.Log("replay [" + offest + "]" +a.GetType().ToString());
						(BattleSceneBehaviour.record.actions.Dequeue() as ReAction).replayAction();
					}
				}
			}
		}
	}

	public override void back(){
		TBOrbit.mainOrbit.IsLockCamera = false;

		StopAllCoroutines();
	}
	public void startBattleClock()
	{
		model.resetBattleTime ();	
		StartCoroutine (model.refreshBattleClock ());
	}
	void replayBattle()
	{	
		if (StatusBar_View.statusBar!=null)
		{
			StatusBar_View.statusBar.hide();
		}
		formationRoot.SetActive (false);
		SkyBoxBehaviour.setSkybox (1);
		playerHome.SetActive (false);
		BattleSceneBehaviour.current.initDefender ();
		TBOrbit.mainOrbit.Target = BattleSceneBehaviour.current.transform;
		model.DefendName =  BattleSceneBehaviour.current.defender.roleName;

		// Falls back to a fixed default icon when the defender's rank id has no MilitaryRank
		// entry.
		MilitaryRank mr = SampleFactory.miltaryRank.get (BattleSceneBehaviour.current.defender.rankSid) as MilitaryRank;
		if(mr!=null)
		{
			model.RankIcon = mr.rankIcon;
		}
		else
		{
			model.RankIcon = "Icon_Honor_01";
		}
		TBOrbit.mainOrbit.IsLockCamera = true;
		
		// The replay clock and playback start only when this fade-in finishes.
		CameraFade.StartAlphaFade (Color.black, true, 1.5f, 0f, new System.Action(startReplay), false);
	}
	
	void startReplay()
	{
		time = Time.fixedTime;
		
		startBattleClock ();
		BattleReplay_View.StartReplay = true;
	}
	
}

public class BattleReplay_Model:UIModel
{
	BattleReplay_View view;
	private float battleRemainTime;
	
	private readonly EZData.Property<string> _privateDefendNameProperty = new EZData.Property<string>();
	public EZData.Property<string> DefendNameProperty { get { return this._privateDefendNameProperty; } }
	
	public string DefendName { get
		{ return DefendNameProperty.GetValue(); } set
		{ DefendNameProperty.SetValue(value); }
	}
	

	private readonly EZData.Property<string> _privateRankIconProperty = new EZData.Property<string>();
	public EZData.Property<string> RankIconProperty { get { return this._privateRankIconProperty; } }
	
	public string RankIcon { get
		{ return RankIconProperty.GetValue(); } set
		{ RankIconProperty.SetValue(value); }
	}

	private readonly EZData.Property<bool> _privateInRECProperty = new EZData.Property<bool>();
	public EZData.Property<bool> InRECProperty { get { return this._privateInRECProperty; } }
	
	public bool InREC { get
		{ return InRECProperty.GetValue(); } set
		{ InRECProperty.SetValue(value); }
	}

	private readonly EZData.Property<string> _privateTimeLastProperty = new EZData.Property<string>();
	public EZData.Property<string> TimeLastProperty { get { return this._privateTimeLastProperty; } }
	
	public string TimeLast { get
		{ return TimeLastProperty.GetValue(); } set
		{ TimeLastProperty.SetValue(value); }
	}


	public void endBattle()
	{
		BattleScreen_View.QuitBattleScreen ();
	}
	
	public void RECAction()
	{
		
	}
	
	public void resetBattleTime()
	{
		// The clock counts elapsed seconds upward from zero, despite the field's name.
		battleRemainTime = 0;
		TimeLast = Player.getRemainTime ((int)battleRemainTime);
	}
	public IEnumerator refreshBattleClock()
	{
		// StartCoroutine runs this up to the first yield at once, so the label jumps from 0 to 1
		// immediately and then adds one each second. The loop never ends on its own and relies on
		// StopAllCoroutines in the view.
		while (true) {
			battleRemainTime++;
			TimeLast = Player.getRemainTime ((int)battleRemainTime);
			yield return new WaitForSeconds (1f);
		}
	}

	public BattleReplay_Model(BattleReplay_View view)
	{
		this.view = view;
	}
}
