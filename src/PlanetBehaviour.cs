/*
 * Controls a planet that spins while idle and, when tapped, brings up the player's colonize ship
 * at it. A tap stores the planet in selectedPlanet, finds the DEFEND_HOME station and calls
 * refreshDefendColonize. That loads a ship when needed and then calls loginColonialShip, which
 * stops the spin, disables the planet's collider, parks the ship, shows the asteroid field there
 * and switches camera and UI. logoutColonialShip undoes part of this and keeps the ship for reuse.
 * initSpaceHulk builds wreckage from the player's data. A static station event destroys the ship,
 * so the next refresh reloads it.
 */
using UnityEngine;
using System.Collections.Generic;
using TorleVan.UI;
using TorleVan.Effect;


public class PlanetBehaviour : MonoBehaviour
{

    public int planetId;

    private string planetType;

    public string PlanetType
    {
        get { return planetType; }
        set { planetType = value; }
    }

    public static PlanetBehaviour selectedPlanet;

    [HideInInspector]
    public ColonizeShipBehaviour playerColonialShip;

    public string colonizePath;

    public static int HomePlanetID = 0;
	
	public DUIAdapter nameTag;



    /// <summary>
    /// 碎片
    /// </summary>
    public List<DebrisBehaviour> debrisList = new List<DebrisBehaviour>();

    /// <summary>
    /// 行星自传
    /// </summary>
	public Vector3 planetRotation ;
    /// <summary>
    /// Cached in Start; until then Update skips the spin.
    /// </summary>
    private Transform _cacheTransform;

    public bool isRotate = true;

	public bool Rotate{
		get{return isRotate;}
		set{isRotate = value;}
	}

    /// <summary>
    /// Destroys the wreckage objects and empties the list; initSpaceHulk adds new entries after
    /// this.
    /// </summary>
    public void clearDebrisList()
    {



        foreach (DebrisBehaviour obj in debrisList)
        {
            if (obj != null)
            {
                Destroy(obj.gameObject);
            }
        }
        debrisList.Clear();
    }

    /// <summary>
    /// Removes the hulk from the player's data, then only the first list entry with that uid. Its
    /// GameObject is not destroyed here.
    /// </summary>
    public void clearDebris(int removeUID)
    {
        Player.player.removeDebris(removeUID);


        for (int i = 0; i < debrisList.Count; i++ )
        {

            DebrisBehaviour o = debrisList.Get(i);
            
            if (o != null && o.hulk.uid  == removeUID)
            {
                debrisList.RemoveAt(i);
                return;
            }
        }
    }

    public void initSpaceHulk(Transform location)
    {
        // Clearing first keeps repeated calls from stacking duplicate wreckage under the ship.
        clearDebrisList();

        if (Player.player.DebrisList.Count > 0)
        {
            foreach (SpaceHulk hulk in Player.player.DebrisList)
            {
                GameObject model =  hulk.getModel();
                if (model != null)
                {
                    hulk.initHP();
                    DebrisBehaviour debris = model.GetComponent<DebrisBehaviour>();

                    debris.gameObject.hideFlags = HideFlags.None;

                    debris.hulk = hulk;

                    // Parenting under the given transform makes the wreckage move with the ship,
                    // and the localPosition below is relative to it.
                    model.transform.parent = location.transform;

                    model.transform.localPosition = hulk.Position;

                    // Integer Random.Range excludes the maximum, so each angle is a whole degree
                    // from -180 to 179.
                    model.transform.rotation = Quaternion.Euler(new Vector3(
                        Random.Range(-180, 180),
                        Random.Range(-180, 180),
                        Random.Range(-180, 180))
                        );

                    debrisList.Add(debris);

                }
            }
        }
    }

	public  void bindPlanetTag( DUIAdapter  adapter)
	{
		nameTag = adapter.GetComponent<DUIAdapter>();
		
		adapter.IsVisiable = true;
		
		
	}



    void OnTap(TapGesture gesture)
    {
        if (gesture.Selection == this.gameObject)
        {

            PlanetBehaviour.selectedPlanet = this;

            ColonizeStation shipStation = Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME);

            // Does nothing if no station is in the DEFEND_HOME state.
            refreshDefendColonize(shipStation);
        }
    }



    /// <summary>
    /// 切换军团主战舰数据;
    /// </summary>
    /// <param name="shipStation"></param>
    public void refreshDefendColonize(ColonizeStation shipStation)
    {
        if (shipStation != null)
        {
            // A new ship is loaded when none exists, or it shows another station or model path.
            if (playerColonialShip == null)
            {
                shipStation.setRefineDredgerVisiable(true);

                loadColonialShip(shipStation);

                colonizePath = shipStation.getPath();
            }
            else if (!shipStation.getPath().Equals(colonizePath) || playerColonialShip.colonizeStation != shipStation)
            {
                GameObject.Destroy(playerColonialShip.gameObject);
                playerColonialShip = null;

                shipStation.setRefineDredgerVisiable(true);

                loadColonialShip(shipStation);

                colonizePath = shipStation.getPath();
            }
            // Runs whether the ship was just loaded or reused, so a ship must exist by this point.
            loginColonialShip();
        }
    }


    public void loginColonialShip()
    {

        playerColonialShip.transform.rotation = Quaternion.identity;

        isRotate = false;

        ColonizeShipBehaviour.current = playerColonialShip;

        playerColonialShip.gameObject.SetActive(true);

        // With the collider off, further taps on the planet cannot restart this until
        // logoutColonialShip turns it back on.
        this.gameObject.GetComponent<Collider>().enabled = false;

        playerColonialShip.startThruster(false);


        // Must come before resetAsteroidField, which copies the ship's position to the field.
        playerColonialShip.transform.position = getOrbitPoint();

        resetAsteroidField();

        playerColonialShip.refreshTurrets();

        playerColonialShip.transform.parent = SpaceStationBehaviour.playerStation.transform.parent;

        // FreezeAll keeps physics from moving or turning the parked ship.
        playerColonialShip.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        playerColonialShip.airWay.Target = null;

        TBOrbit.mainOrbit.Target = playerColonialShip.transform;

        UIManager.switchTo(UiTag.ColonizeShip);

        CameraFade.StartAlphaFade(Color.black, true, 3f, 0f, false);
		
		
		if (ColonizeShip_Model._fadeObj != null)
        {
            Destroy(ColonizeShip_Model._fadeObj);
        }
    }

    public Vector3 getOrbitPoint()
    {
        // Fixed world coordinates, the same for every planet and independent of this planet's
        // transform.
        return new Vector3(4193.659f, -274.6528f, -20153.27f);
    }


    /// <summary>
    /// 玩家创建军团主战舰
    /// </summary>
    /// <returns></returns>
    public ColonizeShipBehaviour loadColonialShip(ColonizeStation colonizeStation)
    {

        Debug.Log("--------loadColonialShip----1---");

        // Spawned at the origin; loginColonialShip later moves it to the orbit point.
        GameObject colonizeObj = ResourcesLoader.loadInstance(colonizeStation.getPath(), Vector3.zero, Quaternion.identity);
        colonizeObj.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        
        colonizeObj.hideFlags = HideFlags.None;
        
        ColonizeShipBehaviour cs = colonizeObj.GetComponent<ColonizeShipBehaviour>();

        ColonizeShipBehaviour.current = cs;

        cs.init(colonizeStation);

        playerColonialShip = cs;

        // Any earlier subscription is removed first, so the handler runs once for each event.
        ColonizeStation.colonizeAdvanceUpEvent -= HandleColonizeAdvanceUpEvent;
        ColonizeStation.colonizeAdvanceUpEvent += HandleColonizeAdvanceUpEvent;

        // Wreckage is parented under the new ship, so destroying the ship also removes it.
        initSpaceHulk(colonizeObj.transform);

        return cs;
        
    }

    private void HandleColonizeAdvanceUpEvent(int colonizeUID, byte advanceLevel)
    {
        if(playerColonialShip != null)
        {
            // Only the current ship's station counts. Clearing the field makes the next
            // refreshDefendColonize take its load branch.
            if(colonizeUID == playerColonialShip.colonizeStation.uid)
            {
                GameObject.Destroy(playerColonialShip.gameObject);
                playerColonialShip = null;
                return;
            }
        }
    }

    public void resetAsteroidField()
    {
        if (AsteroidFieldInstance.planetAsteroidField != null && playerColonialShip != null )
        {
            AsteroidFieldInstance.planetAsteroidField.transform.position = playerColonialShip.transform.position;

            AsteroidFieldInstance.planetAsteroidField.gameObject.SetActive(true);
        }
    }

    public void logoutColonialShip()
    {
        isRotate = true;
        // The ship is only hidden and stays referenced, so a later login with the same station and
        // path reuses it.
        playerColonialShip.gameObject.SetActive(false);
        this.gameObject.GetComponent<Collider>().enabled = true;
        AsteroidFieldInstance.planetAsteroidField.gameObject.SetActive(false);

        ColonizeShipBehaviour.current = null;
    }

    void OnDestroy()
    {
        // The event is static, so without this it would keep calling into a destroyed planet.
        ColonizeStation.colonizeAdvanceUpEvent -= HandleColonizeAdvanceUpEvent;
    }

    // Use this for initialization
    void Start()
    {
        if (AsteroidFieldInstance.planetAsteroidField != null)
        {
            // Hides the field until a ship logs in. It relies on AsteroidFieldInstance having run
            // its Awake first.
            AsteroidFieldInstance.planetAsteroidField.gameObject.SetActive(false);
        }

        _cacheTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        

        if (isRotate) 
        {
            if (_cacheTransform != null)
            {
				// planetRotation is in degrees per second about the local axes: (0, 10, 0) turns
				// the planet 10 degrees around y each second.
				_cacheTransform.Rotate(planetRotation * Time.deltaTime);
            }
            
        }
    }
}
