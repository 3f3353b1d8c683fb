/*
 * Shows the name-entry screen over the home planet and builds the Login_Model that holds its
 * logic. show locks the camera orbit, stops the loading music and disables the planet collider,
 * and hide restores the orbit flags. sendClientLogin sends two requests and counts its calls; once
 * that count is at least one, each playerLoadedEvent sends the requests again. ColonialShipJump
 * places a colonize ship near the camera and pushes it toward the space station with physics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;
using EZData;
using TorleVan;
using TorleVan.Net;
using TorleVan.UI;
using TorleVan.Utils;
using TorleVan.Effect;

public class Login_View : UIInterface
{
	public UIInput inputBox;	// 输名称入框	
	public AudioAdapter loadingBgm;
	public Transform HomePlanet;						// 主星
	public PlanetBehaviour homeplanetBe;
	
	private Login_Model model;
    /// <summary>
    /// OnInput flags the name as illegal if it holds any of these characters.
    /// </summary>
    private string limitWords = "\\;:~`!@#%&()={}|'<>,/$^*+?\"[]，。、？：；”“";
    
    public static int LOGIN_COUNT = 0;
    
	void Awake()
    {
        model = new Login_Model(this);
        initContext(model);
    }

	public void OnInput()
	{
        // The error is cleared first and set again if any character is restricted; an empty input
        // skips both steps, so an earlier message stays.
        if (!string.IsNullOrEmpty(inputBox.value))
        {
            model.ErroMsg = string.Empty;
            foreach (char c in inputBox.value)
            {
                if (limitWords.Contains(c.ToString()))
                	model.ErroMsg = Localization.Get("IllegalCharacter");
            }
        }
	}
	
	public void closeInput()
	{
		inputBox.RemoveFocus();
		inputBox.enabled = false;
	}
	
	public override void show()
	{
		TBOrbit.mainOrbit.IsLockCamera = true;
		
		GameObject go = GameObject.Find("loading");
		if (go != null)
		{
			loadingBgm = go.GetComponent<AudioAdapter>();
			loadingBgm.stopAudio(true);
		}
		else
		{
			Debug.LogError("no find bgm loading...");
		}
		
		StatusBar_View.statusBar.switchStatusMode(StatusBar_View.StatusMode.None, false);
		
		// viewPlanet runs before base.show, so the planet collider and camera movement are already
		// off when the screen appears.
		viewPlanet();
		
		base.show();
	}
	
	public static void sendClientLogin()
	{
		// The count goes up on every call, including the repeats made from HandlePlayerLoaded.
		LOGIN_COUNT++;
        ByteBuffer by = new ByteBuffer();
        by.writeShort(3015);
        by.writeByte_(4);
        GameTcpClient.Send(by);

		ByteBuffer by2 = new ByteBuffer();
		by2.writeShort(3015);
		by2.writeByte_(13);
		by2.writeShort((byte)GameComponent.LOAD_PLATFORM_TYPE);
		GameTcpClient.Send(by2);
	}
	
	public override void hide()
	{
		TBOrbit.mainOrbit.IsLockCamera = false;
		TBOrbit.mainOrbit.allowPinchZoom = true;
		TBOrbit.mainOrbit.allowMotion = true;
		base.hide();
	}
	
	public override void back()
	{
		// Calls base.hide directly, so the orbit flags that hide restores stay as show left them.
		base.hide();
	}

    void Start()
    {
        Client.playerLoadedEvent += HandlePlayerLoaded;
    }

    void OnDestroy()
    {
        Client.playerLoadedEvent -= HandlePlayerLoaded;
    }

    void HandlePlayerLoaded(Player player)
    {
        // Repeats the login requests only after sendClientLogin has run at least once.
        if (LOGIN_COUNT >= 1)
        {
            sendClientLogin();
        }
    }

    private void shakeCamera()
    {
        TBOrbit.mainOrbit.enabled = false;
        Vector3 p = new Vector3(0, 100, 0);
        // Shakes the orbit object by up to 100 units on y over 10 seconds, with the orbit
        // component disabled first.
        iTween.ShakePosition(TBOrbit.mainOrbit.gameObject, p, 10);
    }
    
	public void viewPlanet()
    {
        HomePlanet.gameObject.GetComponent<Collider>().enabled = false;
        TBOrbit.mainOrbit.allowPinchZoom = false;
        TBOrbit.mainOrbit.allowMotion = false;
    }
	
	public void ColonialShipJump(ColonizeStation colonizeStation)
	{
		ColonizeShipBehaviour colonizeShip = SpaceStationBehaviour.spaceStation.freeColonialShip;
        
        if (colonizeShip == null)
        {
			// Uses the station's free ship, or builds one from the port when there is none.
			colonizeShip = SpaceStationBehaviour.spaceStation.initColonizeShipPort(colonizeStation);
        }
		
		colonizeShip.hideFlags = 0 ;
		// Unity requires a MeshCollider on a non-kinematic Rigidbody to be convex, so convex is
		// set before isKinematic is turned off.
		colonizeShip.gameObject.GetComponent<MeshCollider>().convex = true;
        colonizeShip.gameObject.GetComponent<Rigidbody>().isKinematic = false;
        colonizeShip.gameObject.SetActive(true);
        colonizeShip.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        colonizeShip.transform.position = TBOrbit.mainOrbit.transform.position;
        // Translate works in the ship's own axes here, so -Vector3.back is forward and
        // -Vector3.left is right: 4 forward, 2 down and 2 right of the camera position.
        colonizeShip.transform.Translate(-Vector3.back * 4); // 脱离视野
        colonizeShip.transform.Translate(Vector3.down * 2);	// 调整到正好看见空间站
        colonizeShip.transform.Translate(-Vector3.left * 2);	// 调整到正好看见空间站
        colonizeShip.hideFlags = 0 ;
        colonizeShip.setColliderEnable(false);
        colonizeShip.airWay.Target = SpaceStationBehaviour.spaceStation.transform;
        colonizeShip.airWay.speed = 8;
        colonizeShip.transform.LookAt(SpaceStationBehaviour.spaceStation.transform);
        colonizeShip.startThruster(true);
        
        // The force is scaled by mass, so every ship gets the same acceleration whatever its mass.
        colonizeShip.GetComponent<Rigidbody>().AddForce(colonizeShip.transform.forward * colonizeShip.GetComponent<Rigidbody>().mass * 100, ForceMode.Force);

        GameObject sfx = SoundKit.playSound("effect_colonizeShip_jump");
        // Parenting the sound to the ship makes it follow the ship as it moves.
        sfx.transform.parent = colonizeShip.transform;
	}
}
