/*
 * Backs the refine-building screen. It turns the refine ships of the building held in the static
 * bld field into bound RefineShipBox rows, aims each row's preview camera at the matching ship
 * object, and ticks their upgrade progress once a second. Incoming TCP messages update coins,
 * resources, the building's speed-up event and single ships, then refresh the affected row.
 * SpeedUp asks for confirmation with the cost filled in, and sendSpeedUp sends the request only if
 * the player can pay.
 */
using System.Collections;

using EZData;

using TorleVan.UI;
using TorleVan.Net;

using UnityEngine;

public class RefineBuilding_Model : UIModel
{
    private RefineBuilding_View view;
    /// <summary>
    /// Set by the view from the building's speedCosts; used both in the confirmation text and in
    /// the coin check.
    /// </summary>
    public int SpeedupCost = 0;
    /// <summary>
    /// Static. RefineBuilding_View.show sets it before calling refreshRefineShips, and the 1131
    /// handler also reads it.
    /// </summary>
    public static RefineBuilding bld = null;

    private readonly Collection<RefineShipBox> _privateRefineShips = new Collection<RefineShipBox>(false);
    public Collection<RefineShipBox> RefineShips {
        get { return _privateRefineShips; }
    }

    private readonly Property<bool> _privateInSpeedUpProperty = new Property<bool>();
    public Property<bool> InSpeedUpProperty { get { return _privateInSpeedUpProperty; } }
    public bool InSpeedUp { get { return InSpeedUpProperty.GetValue(); } set { InSpeedUpProperty.SetValue(value); } }

    private readonly Property<string> _privateSpeedUpTimeProperty = new Property<string>();
    public Property<string> SpeedUpTimeProperty { get { return _privateSpeedUpTimeProperty; } }
    public string SpeedUpTime { get { return SpeedUpTimeProperty.GetValue(); } set { SpeedUpTimeProperty.SetValue(value); } }


    public RefineBuilding_Model(RefineBuilding_View view)
    {
        this.view = view;
        GameTcpClient.onReciveData += OnReciveData;
    }


    /// <summary>
    /// Linear search over the bound rows; returns null when no row holds that ship uid, and callers
    /// check for that.
    /// </summary>
    public RefineShipBox getRefineShipBox(int uid)
    {
        foreach (RefineShipBox shipBox in RefineShips.Items)
        {
            if (shipBox.ship.uid == uid)
            {
                return shipBox;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds every row, so cached viewPort references are lost; openRefineShipCamera must run
    /// afterwards to find and aim the cameras again.
    /// </summary>
    public void refreshRefineShips()
    {
        RefineShips.Clear();
        if (bld != null)
        {
            foreach (RefineShip ship in bld.refineShips)
            {
                RefineShipBox shipBox = new RefineShipBox(ship);
                RefineShips.Add(shipBox);
            }
        }
    }

    public void closeRefineShipCamera()
    {
        foreach (RefineShipBox shipBox in RefineShips.Items)
        {
            if (shipBox.viewPort != null)
            {
                shipBox.viewPort.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Each row's ViewPortCamera is found once and cached; a row without one only logs an error.
    /// Targets are looked up through RefineBehaviour.currentSelect by ship uid, and a ship with no
    /// scene object keeps the camera's previous target.
    /// </summary>
    public void openRefineShipCamera()
    {
        foreach (RefineShipBox shipBox in RefineShips.Items)
        {
            if (shipBox.viewPort == null)
            {
                shipBox.viewPort = shipBox.itemObject.GetComponentInChildren<ViewPortCamera>();
            }
            if (shipBox.viewPort != null)
            {
                shipBox.viewPort.gameObject.SetActive(true);
                if (shipBox.ship != null)
                {
                    GameObject obj = RefineBehaviour.currentSelect.getRefineShipObj(shipBox.ship.uid);
                    if (obj != null)
                    {
                        shipBox.viewPort.Target = obj.transform;
                    }
                }
            }
            else 
            {
                Debug.LogError("shipBox.viewPort is null");
            }
        }
    }


    /// <summary>
    /// The buffer is consumed sequentially, so reads must follow the server's field order.
    /// </summary>
    public void OnReciveData(short id, ByteBuffer data)
    {
        // A destroyed view compares equal to null; this model stops listening once its view is gone.
        if (view == null)
        {
            GameTcpClient.onReciveData -= OnReciveData;
            return;
        }
        if (id == 1054)
        {
            if (data.readBool())
            {
                // On success the new coin total comes first, then the station uid and the speed-up
                // event. The event is stored on the building and handed to the view, whose timer
                // coroutine starts showing it.
                Player.player.Coin = data.readInt();
                int stationUID = data.readInt();
                RefineSpeedUpEvent event1 = new RefineSpeedUpEvent();
                event1.bytesRead(data);

                ColonizeStation station = Player.player.getColonizeStationByUID(stationUID);
                RefineBuilding building = (RefineBuilding)station.buildings[event1.buildingType];
                building.SpeedupEvent = event1;
				view._cacheEvent = event1;
                InSpeedUp = true;
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
                // Even on failure the reply ends with the current coin total.
                Player.player.Coin = data.readInt();
            }
        }
        else if (id == 1131)
        {
            if (data.readBool())
            {
                int shipUID = data.readInt();
                // The ship's new data and the crystal and metal totals are read only when the ship
                // is found.
                RefineShip ship = bld.getRefineShip(shipUID);
                if (ship != null)
                {
                    Debug.Log("REFINE_UP_RSP uid=" + shipUID);
                    ship.bytesRead(data);
                    RefineShipBox refineShipBox = getRefineShipBox(shipUID);
                    if (refineShipBox != null)
                    {
                        refineShipBox.ship = ship;
                        refineShipBox.refresh();
                    }
                    else
                    {
                        Debug.LogError("no find RefineShipBox:" + shipUID);
                    }

                    Player.player.Crystal = data.readInt();
                    Player.player.Metal = data.readInt();
                }
                else
                {
                    UIManager.popWarning("Refine Ship UID ERR:" + shipUID);
                }
            }
            else
            {
                // The builder robot Up sent out comes back.
                Player.player.backSCV();
                UIManager.popWarning(data.readUTF(false));
            }
        }
        else if (id == 1134)
        {
            // Completed refine; the new ship replaces the old one in the home station's building
            // of the given type, and the old one's upgrade timer stops.
            if (data.readBool())
            {
                SoundKit.playSound("button_finish");
                Player.player.backSCV();
                Player.player.Coin = data.readInt();
                byte type = data.readByte_();
                short sampleId = data.readShort();
                // The sample id picks the ship template to create before its fields are read from
                // the buffer.
                RefineShip ship = SampleFactory.refineShipSample.getInstance(sampleId) as RefineShip;
                ship.bytesRead(data);
                ColonizeStation station = Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME);
                RefineBuilding building = (RefineBuilding)station.buildings[type];
                RefineShip old = building.getRefineShip(ship.uid);
                if (old != null)
                    TimeEventManager.removeTimeEvent(old.upEvent);
                building.replaceRefineShip(ship);

                RefineShipBox refineShipBox = getRefineShipBox(ship.uid);
                if (refineShipBox != null)
                {
                    refineShipBox.ship = ship;
                    refineShipBox.refresh();
                }
            }
            else
            {
                UIManager.popWarning(data.readUTF(false));
            }
        }
    }

    /// <summary>
    /// Waits first, then updates every row's progress once a second. The view starts it in
    /// OnEnable, and StopAllCoroutines ends it in OnDisable.
    /// </summary>
    public IEnumerator refreshUpProgress()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            foreach (RefineShipBox shipBox in RefineShips.Items)
            {
                shipBox.refreshUpProgress();
            }
        }
    }

    public void SpeedUp()
    {
        string msg = Localization.Get("refineSpeedUp");
        // The localized text holds a $cost$ placeholder that receives the cost; confirming the
        // dialog runs sendSpeedUp.
        msg = msg.Replace("$cost$", SpeedupCost.ToString());
        UIManager.popDialog(msg, null, new Dialog_View.DialogAction(sendSpeedUp));
    }

    public void sendSpeedUp()
    {
        // When coins fall short, a dialog that offers the store is shown instead of sending the
        // request.
        if (Player.player.Coin < SpeedupCost)
        {
            UIManager.popDialog("not_enough_ucoin", null, new Dialog_View.DialogAction(StatusBar_Model.toStore));
            return;
        }
        // Message 3010 with sub-type 7, followed by the current station uid and the building type.
        ByteBuffer obuff = new ByteBuffer();
        obuff.writeShort(3010);
        obuff.writeByte_(7);
        obuff.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
        obuff.writeByte_(Building_Model.CurrentBuilding.type);
        GameTcpClient.Send(obuff);
    }

    
}
