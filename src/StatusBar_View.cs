/*
 * Drives a top status bar and its bound model. Awake stores the single static instance, builds and
 * binds the model, and sets the shared energy deadline one minute ahead. OnEnable starts a
 * once-per-second loop that adds the command centre's production to the player's energy whenever
 * that deadline passes while energy is below the cap. OnDisable stops every coroutine. A separate
 * loop ticks each ScvBOX timer every second, drops finished entries and hides the list once it is
 * empty.
 */
using System.Collections;
using EZData;
using TorleVan.UI;
using UnityEngine;

public class StatusBar_View : UIInterface
{
    public UIPlayTween RankTipTween;
    public static StatusBar_View statusBar;
    public enum StatusMode
    {
        None,
        MAIN,
        BATTLE
    }

    public UIPlayTween scvListTween;
    private StatusBar_Model model;
    
    public CenterBuilding centerBuilding;

    public static float nextEnergyIncrTime;

    private Coroutine scvRefreshRoutine;
    

    /// <summary>
    /// Reads the instance stored in Awake, so it only works after some StatusBar_View has woken.
    /// Nothing is added once ScvMaxCount reaches 5.
    /// </summary>
    public static void showBuyScv()
    {
        if (Player.player.ScvMaxCount < 5)
        {
            statusBar.model.addScv();
        }
    }

    public void startRefreshScvList()
    {
        scvRefreshRoutine = StartCoroutine(refreshScvInfoPerent());
    }

    public void stopRefreshScvList()
    {
        if (scvRefreshRoutine != null)
        {
            StopCoroutine(scvRefreshRoutine);
            // Clearing the handle makes a second stop call do nothing.
            scvRefreshRoutine = null;
        }
    }

    public IEnumerator refreshScvInfoPerent()
    {
        // The first refresh comes one second after the start, not at once.
        yield return new WaitForSeconds(1f);
        while (model.ScvList.Count > 0)
        {
            for (byte i = 0; i < model.ScvList.Count; i++)
            {
                ScvBOX sb = model.ScvList.GetItem(i);
                if (sb.percentEvent != null && !sb.percentEvent.isOver())
                {
                    sb.refreshPercent();
                }
                else
                {
                    model.ScvList.Remove(sb);
                    i--;
                }
            }
            // Hiding happens in the same pass that removed the last entry, so the list never waits
            // another second while empty.
            if (model.ScvList.Count == 0)
            {
                model.hideScvList();
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    void Awake()
    {
        statusBar = this;

        model = new StatusBar_Model(this);
        
        initContext(model);


        // Static, so every instance shares one deadline; it counts from real time since startup,
        // which keeps running while the game is paused.
        nextEnergyIncrTime = Time.realtimeSinceStartup + 60;
    }

    public void startEnergyIncr()
    {
        if (Player.player != null &&  Player.player.Buildings.ContainsKey(Building.BLD_COMMAND_CENTER))
        {

            // The starting value is the elapsed fraction of the minute before the deadline. For
            // example, at 60 s with a deadline of 90 s it gives 0.5.
            model.EnergyIncrPercent = Mathf.Clamp01(1f - (nextEnergyIncrTime - Time.realtimeSinceStartup) / 60f);

            centerBuilding = (CenterBuilding) Player.player.Buildings[Building.BLD_COMMAND_CENTER];
         
           StartCoroutine(refreshEnergyPercent());
        }
    }


    IEnumerator refreshEnergyPercent(){
      while (true) {
        yield return new WaitForSeconds(1f);
		if (centerBuilding != null) {
              if (Player.player.Energy < centerBuilding.energyCap) {
                  
                  // The bar shows the elapsed fraction of the minute before the deadline, 30 s before it shows 0.5.
                  model.EnergyIncrPercent = Mathf.Clamp01(1f - (nextEnergyIncrTime - Time.realtimeSinceStartup) / 60f);
                  if (Time.realtimeSinceStartup >= nextEnergyIncrTime) {
                      
                      Player.player.Energy += centerBuilding.proEnergy;
                      // The deadline moves forward from the old deadline, not from now. If three
                      // minutes passed while the bar was disabled, the next three ticks each grant
                      // one refill until the deadline catches up.
                      nextEnergyIncrTime = nextEnergyIncrTime + 60f; 
                  }
                  
              }else{
                  model.EnergyIncrPercent = 0;
              }
		}
      }
    }

    // Use this for initialization
    void Start()
    {
        show();
    }

    void OnDisable()
    {
        // This also ends the ScvBOX refresh, and OnEnable restarts only the energy loop.
        StopAllCoroutines();
    }

    void OnEnable()
    {
        startEnergyIncr();

    }

    public void switchStatusMode(StatusMode mode, bool showEnergy = false)
    {
        if (model != null)
        {
            // Stored as its enum index: None 0, MAIN 1, BATTLE 2.
            model.StatusMode = (int) mode;
            model.ShowEnergy = showEnergy;
			if(mode == StatusMode.MAIN)
			{
				model.refreshExpBar();
			}
        }
    }
    public void showBackButton(bool isShow)
    {
        model.ShowBackButton = isShow;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void show()
    {
        model.active = true;
        base.show();
    }

    public override void hide()
    {
        model.active = false;
        base.hide();
    }

    public override void back()
    {
    }
}

/// <summary>
/// Each value pairs an NData Property with a plain accessor, so a SetValue updates the bound UI
/// labels.
/// </summary>
public class ScvBOX : Context
{
    public ScvPerentEvent percentEvent;
    readonly Property<string> _privateInfoProperty = new Property<string>();
    
    public ScvBOX(string name, ScvPerentEvent scvEvent)
    {
        Info = name;
        Time = Player.getRemainTime((int)scvEvent.RemainTime);

        Percent = scvEvent.getPercent(); 
    }

    public Property<string> InfoProperty
    {
        get { return _privateInfoProperty; }
    }

    public string Info
    {
        get
        {
            return InfoProperty.GetValue();
        }
        set
        {
            InfoProperty.SetValue(value);
        }
    }

    readonly Property<string> _privateTimeProperty = new Property<string>();
    public Property<string> TimeProperty
    {
        get { return _privateTimeProperty; }
    }

    public string Time
    {
        get
        {
            return TimeProperty.GetValue();
        }
        set
        {
            TimeProperty.SetValue(value);
        }
    }
    
    readonly Property<float> _privatePercentProperty = new Property<float>();
    public Property<float> PercentProperty
	{
	    get { return _privatePercentProperty; }
	}
	
	public float Percent
	{
		get
		{
		    return PercentProperty.GetValue();
		}
		set
		{
		    PercentProperty.SetValue(value);
		}
	}

    public void refreshPercent()
    {
        if (percentEvent != null)
        {
            Time = Player.getRemainTime((int) percentEvent.RemainTime);
            Percent = percentEvent.getPercent();
        }
    }


    /// <summary>
    /// The name must come first in the buffer, then the event fields. percentEvent is set after the
    /// constructor, which takes its first values from the argument.
    /// </summary>
    public static ScvBOX bytesReadScvBox(TorleVan.Net.ByteBuffer data)
    {
        var name = data.readUTF(false);
        
        var scvEvent = new ScvPerentEvent();
        scvEvent.bytesRead(data);

        return new ScvBOX(name,scvEvent){ percentEvent = scvEvent };
    }
}
