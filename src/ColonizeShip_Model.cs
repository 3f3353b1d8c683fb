/*
 * Backs the colony ship screen and handles its actions: cycling through the player's colony
 * stations, collecting resources and debris, starting an exercise battle and saving a level.
 * Switching ships is a round trip. ChangePre or ChangeNext moves colonizeIndex with wrap-around
 * and starts a camera fade with doChange as its callback. doChange sends the chosen station's uid,
 * and the reply with id 1158 in OnReciveData swaps which station defends home and rebinds the
 * ship. Debris progress lives in static fields shared by every instance, so the static
 * refreshCollectPercent can update the bar, and resetCollectState zeroes those counters.
 */
using UnityEngine;
using System.Collections;

public class ColonizeShip_Model : TorleVan.UI.UIModel
{
    private ColonizeShip_View view;
    /// <summary>
    /// Number of debris pieces collected in the current pass, compared against the debris count to
    /// decide whether collection is finished; being public and static, it is shared by every
    /// instance.
    /// </summary>
    public static int CollectCount;
    private readonly EZData.Property<int> _privateColonizeTypeProperty = new EZData.Property<int>();
    public EZData.Property<int> ColonizeTypeProperty { get { return _privateColonizeTypeProperty; } }
    /// <summary>
    /// Setting the type also re-syncs colonizeIndex to the station with that type, so the next
    /// ChangePre or ChangeNext steps from the ship now shown.
    /// </summary>
    public int ColonizeType { get { return ColonizeTypeProperty.GetValue(); } set { ColonizeTypeProperty.SetValue(value); refreshColonizeSelectIndex(); } }

    private readonly EZData.Property<string> _privateColonizeShipNameProperty = new EZData.Property<string>();
    public EZData.Property<string> ColonizeShipNameProperty { get { return _privateColonizeShipNameProperty; } }
    public string ColonizeShipName { get { return ColonizeShipNameProperty.GetValue(); } set { ColonizeShipNameProperty.SetValue(value); } }

    private readonly EZData.Property<string> _privateShipLevelProperty = new EZData.Property<string>();
    public EZData.Property<string> ShipLevelProperty { get { return _privateShipLevelProperty; } }
    public string ShipLevel { get { return ShipLevelProperty.GetValue(); } set { ShipLevelProperty.SetValue(value); } }

    private readonly EZData.Property<string> _privateSafeTimeProperty = new EZData.Property<string>();
    public EZData.Property<string> SafeTimeProperty { get { return _privateSafeTimeProperty; } }
    public string SafeTime { get { return SafeTimeProperty.GetValue(); } set { SafeTimeProperty.SetValue(value); } }

    private readonly EZData.Property<bool> _privateInSafeModeProperty = new EZData.Property<bool>();
    public EZData.Property<bool> InSafeModeProperty { get { return _privateInSafeModeProperty; } }
    public bool InSafeMode { get { return InSafeModeProperty.GetValue(); } set { InSafeModeProperty.SetValue(value); } }

    private readonly EZData.Property<bool> _privateNewUnitProperty = new EZData.Property<bool>();
    public EZData.Property<bool> NewUnitProperty { get { return _privateNewUnitProperty; } }
    public bool NewUnit { get { return NewUnitProperty.GetValue(); } set { NewUnitProperty.SetValue(value); } }

    public ColonizeShip_Model(ColonizeShip_View view)
    {
        this.view = view;
        // Player.player may be null here; then neither the station list subscription nor the
        // initial collect-state refresh happens, while the network handler below is subscribed in
        // every case.
        if (Player.player != null)
        {
            Player.player.colonizeStationListChange += this.colonizeStationListChange;
            refreshCanCollectState();
        }

        TorleVan.Net.GameTcpClient.onReciveData += OnReciveData;
    }

    private readonly EZData.Property<bool> _privateCanCollectResProperty = new EZData.Property<bool>();
    public EZData.Property<bool> CanCollectResProperty { get { return _privateCanCollectResProperty; } }
    public bool CanCollectRes { get { return CanCollectResProperty.GetValue(); } set { CanCollectResProperty.SetValue(value); } }

    /// <summary>
    /// Static, unlike the other properties, so refreshCollectPercent can set the progress label and
    /// bar without an instance; every instance binds to the same values.
    /// </summary>
    private static readonly EZData.Property<string> _privateCollectPercentLabelProperty = new EZData.Property<string>();
    public static EZData.Property<string> CollectPercentLabelProperty { get { return _privateCollectPercentLabelProperty; } }
    public static string CollectPercentLabel { get { return CollectPercentLabelProperty.GetValue(); } set { CollectPercentLabelProperty.SetValue(value); } }

    private static readonly EZData.Property<float> _privateCollectPercentProperty = new EZData.Property<float>();
    public static EZData.Property<float> CollectPercentProperty { get { return _privateCollectPercentProperty; } }
    public static float CollectPercent { get { return CollectPercentProperty.GetValue(); } set { CollectPercentProperty.SetValue(value); } }

    private static readonly EZData.Property<bool> _privateInCollectProperty = new EZData.Property<bool>();
    public static EZData.Property<bool> InCollectProperty { get { return _privateInCollectProperty; } }
    public static bool InCollect { get { return InCollectProperty.GetValue(); } set { InCollectProperty.SetValue(value); } }

    /// <summary>
    /// Scans the list from the start and stops at the first station whose type equals ColonizeType;
    /// if none match, colonizeIndex keeps its old value.
    /// </summary>
    void refreshColonizeSelectIndex()
    {
        for (int i = 0, max = Player.player.ColonizeStationList.Count; i < max; i++)
        {
            ColonizeStation station = Player.player.ColonizeStationList.Get(i);
            if (ColonizeType == station.type)
            {
                colonizeIndex = i;
                break;
            }
        }
    }

    public void MilitaryExercise()
    {
        // sendExerciseFight runs only as the confirm callback of this dialog.
        TorleVan.UI.UIManager.popDialog("Corps_fight_warning", null, sendExerciseFight);
    }

    void sendExerciseFight()
    {
        // The battle state is set to requested before the packet goes out; then the player station
        // is shown, the galaxy view is put in exercise mode and the UI switches to the battle
        // screen.
        BattleScene.sceneState = BattleScene.BattleState.BATTLE_REQ;
        TorleVan.Net.ByteBuffer sendData = new TorleVan.Net.ByteBuffer();
        sendData.writeShort(3006);
        sendData.writeByte_(18);//exercise
        sendData.writeUTF(Player.player.UserId);
        TorleVan.Net.GameTcpClient.Send(sendData);

        SpaceStationBehaviour.playerStation.SetActive(true);
        DynGalaxy_View.battleMode = DynGalaxy_View.BattleMode.exercise;

        DUIManager.switchTo(DUIManager.UiTag.None);//隐藏DUI按钮
        TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.Battle);
    }

    /// <summary>
    /// Position in Player.player.ColonizeStationList of the station to request next; moved by
    /// ChangePre and ChangeNext and re-synced whenever ColonizeType is set.
    /// </summary>
    int colonizeIndex = 0;
    public void ChangePre()
    {
        // With a single station there is nothing to switch to, and while debris collection runs,
        // switching is refused with a warning.
        if (Player.player.ColonizeStationList.Count == 1)
        {
            return;
        }
        if (InCollect)
        {
            TorleVan.UI.UIManager.popWarning("ColonizeShip_CollectHulk");
            return;
        }
        // Steps forward and wraps: with 3 stations, index 2 becomes 3, which is not below the
        // count, so it resets to 0.
        colonizeIndex += 1;
        if (colonizeIndex >= Player.player.ColonizeStationList.Count)
        {
            colonizeIndex = 0;
        }
        _fadeObj = TorleVan.Effect.CameraFade.StartAlphaFade(Color.black, false, 1.0f, 0.0f, doChange, true);
    }

    public static TorleVan.Effect.CameraFade _fadeObj;

    /// <summary>
    /// Reads the station at colonizeIndex when the fade callback runs and sends its uid; the shown
    /// ship only changes when the reply with id 1158 arrives.
    /// </summary>
    void doChange()
    {
        ColonizeStation station = Player.player.ColonizeStationList.Get(colonizeIndex);
        TorleVan.Net.ByteBuffer sendData = new TorleVan.Net.ByteBuffer();
        sendData.writeShort(3012);
        sendData.writeByte_(17);
        sendData.writeInt(station.uid);
        TorleVan.Net.GameTcpClient.Send(sendData);
    }

    public void ChangeNext()
    {
        if (Player.player.ColonizeStationList.Count == 1)
        {
            return;
        }
        if (InCollect)
        {
            TorleVan.UI.UIManager.popWarning("ColonizeShip_CollectHulk");
            return;
        }
        // Steps backward and wraps: with 3 stations, index 0 becomes -1 and resets to 2.
        colonizeIndex -= 1;
        if (colonizeIndex < 0)
        {
            colonizeIndex = Player.player.ColonizeStationList.Count - 1;
        }
        _fadeObj = TorleVan.Effect.CameraFade.StartAlphaFade(Color.black, false, 1.0f, 0.0f, doChange, true);
    }

    /// <summary>
    /// Running totals of metal and coin gained from debris, summed in OnReciveData and reported
    /// once when collection finishes.
    /// </summary>
    static int collectSumMetal = 0;
    static int collectSumCoin = 0;
    /// <summary>
    /// Snapshot of the debris list size taken in refreshCanCollectState and used as the denominator
    /// of the progress bar.
    /// </summary>
    static int DebrisCount = 0;
    public void refreshCanCollectState()
    {
        // While a collection is running it is continued and the collect button stays off, instead
        // of the flag being recomputed.
        if (InCollect)
        {
            checkCollectHulks();
            CanCollectRes = false;
        }
        else if (Player.player != null && ColonizeShipBehaviour.current != null)
        {
            // Collection is offered when the ship reports it needs collecting or when debris
            // remain uncollected: 5 debris with CollectCount 2 gives true, while 5 with
            // CollectCount 5 gives false unless needCollect is true.
            CanCollectRes = ColonizeShipBehaviour.current.needCollect() || (Player.player.DebrisList.Count > 0 && CollectCount < Player.player.DebrisList.Count);
            DebrisCount = Player.player.DebrisList.Count;
            if (CanCollectRes)
            {
                ColonizeShip_View.setCollectBarActive(false);
            }
        }
    }

    /// <summary>
    /// 从残骸中收集材料15min以内
    /// </summary>
    public void CollectAllRes()
    {
        if (ColonizeShipBehaviour.current != null)
        {
            // Crystal is checked before metal, so at most one warning shows and nothing is
            // collected while either is at its cap.
            if (Player.player.Crystal >= Player.player.getCrystalCap())
            {
                TorleVan.UI.UIManager.popWarning("CrystalFull");
                return;
            }
            if (Player.player.Metal >= Player.player.getMetalCap())
            {
                TorleVan.UI.UIManager.popWarning("MetalFull");
                return;
            }
            ColonizeShipBehaviour.current.collectAllRes();
            CanCollectRes = false;
            // After the ship collects resources, debris collection starts at once if any debris
            // exist.
            checkCollectHulks();
        }
    }

    public void checkCollectHulks()
    {
        // Set from whether any debris exist at all, regardless of CollectCount;
        // refreshCollectPercent later narrows it to CollectCount below DebrisCount.
        InCollect = (Player.player.DebrisList.Count > 0);
        Debug.Log("有残骸，并且当前的收集数量不足 InCollect=" + InCollect);
        if (InCollect)
        {
             CollectHulks();
        }
    }

    public void resetCollectState()
    {
        // Resets only the counters; InCollect and the debris list are left as they are.
        CollectCount = 0;
        collectSumMetal = 0;
        collectSumCoin = 0;
        DebrisCount = 0;
    }

    public void CollectHulks()
    {
        // The bar is updated before the ship starts collecting, so it shows the current count from
        // the start.
        refreshCollectPercent();
        ColonizeShip_View.setCollectBarActive(true);
        ColonizeShipBehaviour.current.collectAllHulk();
    }

    public static void refreshCollectPercent()
    {
        ColonizeShip_View.setCollectBarActive(true);
        // With 2 of 5 collected the label reads "2/5", the bar is 0.4 and InCollect stays true.
        CollectPercentLabel = CollectCount.ToString() + "/" + DebrisCount.ToString();
        CollectPercent = (1.0f * CollectCount) / (1.0f * DebrisCount);
        InCollect = (CollectCount < DebrisCount);
        // Once CollectCount reaches DebrisCount, the bar is hidden, debris are cleared on both the
        // player and the selected planet, and one message is posted per resource with a positive
        // total, with #count# replaced in the localized text; the totals are not reset here.
        if (!InCollect)
        {
            ColonizeShip_View.setCollectBarActive(false);
            Player.player.DebrisList.Clear();
            PlanetBehaviour.selectedPlanet.clearDebrisList();
            if (collectSumMetal > 0)
            {
                string content = Localization.Get("add_res_metal");
                content = content.Replace("#count#", collectSumMetal.ToString());
                MainScreen_Model.addMessage("Icon_resources_03", content);
            }
            if (collectSumCoin > 0)
            {
                string content = Localization.Get("add_res_coin");
                content = content.Replace("#count#", collectSumCoin.ToString());
                MainScreen_Model.addMessage("Icon_resources_u_02", content);
            }
        }
    }

    public void OnReciveData(short id, TorleVan.Net.ByteBuffer data)
    {
        // The buffer is consumed in sequence, so the reads in each branch must follow the field
        // order of the incoming message exactly.
        if (id == 1101)//收取材料
        {
            //OnCollectRes recive
            byte startIndex = data.readByte_();
            // After the index and a length come the new crystal and metal totals, which replace
            // the player's values; the building stored under that index is cast to RefineBuilding
            // and its stored amount cleared.
            int length = data.readInt();
            Player.player.Crystal = data.readInt();
            Player.player.Metal = data.readInt();
            RefineBuilding refine = (RefineBuilding)colonizeShip.colonizeStation.buildings[startIndex];
            refine.ResCount = 0;
        }
        else if (id == 1111)//收取残骸
        {
            //OnCollectHulk recive
            int metalDelta = data.readInt();
            Player.player.Metal = data.readInt();
            if (metalDelta > 0)
            {
                collectSumMetal += metalDelta;
            }
            int coinDelta = data.readInt();
            Player.player.Coin = data.readInt();
            if (coinDelta > 0)
            {
                collectSumCoin += coinDelta;
            }
        }
        else if (id == 1158)
        {
            //OnSpacestationSelect
            bool result = data.readBool();
            // On success the station defending home becomes FREE, the station with the received
            // uid is updated from the rest of the buffer and becomes DEFEND_HOME, and setting
            // ColonizeType re-syncs colonizeIndex.
            if (result)
            {
                ColonizeStation station = Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME);
                station.state = ColonizeStation.State.FREE;
                int uid = data.readInt();
                ColonizeStation showStation = Player.player.getColonizeStationByUID(uid);
                showStation.bytesRead(data);
                ColonizeType = showStation.type; //刷新ColonizeShip.ColonizeTypeLabel show.
                showStation.state = ColonizeStation.State.DEFEND_HOME;
                PlanetBehaviour.selectedPlanet.refreshDefendColonize(showStation);

                // The screen is already shown, so switchTo does not set it up again: it is set up
                // here for the ship now loaded.
                initColonizeStation(ColonizeShipBehaviour.current);
            }
            else
            {
                // On failure the buffer holds a warning text followed by the full station list,
                // which replaces the player's list.
                TorleVan.UI.UIManager.popWarning(data.readUTF(false));
                Player.player.ColonizeStationList = Player.player.bytesReadColonizeStationList(data);
            }
        }
    }

    public IEnumerator refreshSafeTime()
    {
        // Never finishes on its own: once per second it recomputes InSafeMode and, only while safe
        // mode holds, the remaining-time text, so SafeTime keeps its last value after safe mode
        // ends.
        while (true)
        {
            InSafeMode = (Player.player.safeTimeEvent != null && !Player.player.safeTimeEvent.isOver());
            if (InSafeMode)
            {
                SafeTime = Player.getRemainTime((int)Player.player.safeTimeEvent.RemainTime);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void refreshNewUnittag()
    {
        // With no current ship NewUnit keeps its value; otherwise it is true if any building sits
        // at the origin, and Unity's approximate Vector3 equality also counts positions within a
        // tiny distance of zero.
        if (ColonizeShipBehaviour.current != null)
        {
            foreach (var item in ColonizeShipBehaviour.current.colonizeStation.buildings)
            {
                if (item.Value.position == Vector3.zero)
                {
                    NewUnit = true;
                    return;
                }
            }
            NewUnit = false;
        }
    }

    void colonizeStationListChange(System.Collections.Generic.List<ColonizeStation> colonizeStationList)
    {
        // Acts only while the colony ship screen is current and initColonizeStation has bound a
        // ship; the ship is re-inited with the station whose uid matches, and nothing happens when
        // no uid matches.
        if (TorleVan.UI.UIManager.current.currentTag != TorleVan.UI.UiTag.ColonizeShip)
        {
            return;
        }

        if (colonizeShip == null)
        {
            return;
        }

        for (int i = 0; i < colonizeStationList.Count; i++)
        {
            ColonizeStation station = colonizeStationList.Get(i);
            if (station.uid == colonizeShip.colonizeStation.uid)
            {
                colonizeShip.init(station);
                refreshShipInfo(colonizeShip.colonizeStation);
                break;
            }
        }
    }

    ColonizeShipBehaviour colonizeShip;

    public void initColonizeStation(ColonizeShipBehaviour colonizeShip)
    {
        // The ship is bound first because every following step reads it; OnReciveData also calls
        // this after a successful switch.
        this.colonizeShip = colonizeShip;
        this.colonizeShip.refreshAllUnlockBuildings();
        this.colonizeShip.resetALlShipPosition();
        refreshShipInfo(this.colonizeShip.colonizeStation);
        refreshNewUnittag();
        refreshCanCollectState();
    }

    public void structures()
    {
        // Ignored during BATTLE_WARGAME, like ShipEdit, Resource and Planet; otherwise the view
        // enters build mode.
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)//战逃
        {
            return;
        }
        view.buildMode(true);
    }

    public void ShipEdit()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)//战逃
        {
            return;
        }
        // PlanetMode is set before the switch, so it is already on when the ship editor opens.
        ShipEdit_Model.PlanetMode = true;
        TorleVan.UI.UIManager.switchTo(TorleVan.UI.UiTag.ShipEdit);
    }

    public void Resource()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)//战逃
        {
            return;
        }
    }

    public void Planet()
    {
        if (BattleScene.sceneState == BattleScene.BattleState.BATTLE_WARGAME)//战逃
        {
            return;
        }
    }

    public bool sendSave(string context)
    {
        short level = 0;
        // Rejects null, empty and anything short.TryParse refuses, such as "abc" or "40000", which
        // is above 32767, with a warning and false; on success the level is sent and true
        // returned.
        if (string.IsNullOrEmpty(context) || !short.TryParse(context, out level))
        {
            TorleVan.UI.UIManager.popWarning("Input sid erro");
            return false;
        }
        TorleVan.Net.ByteBuffer versionData = new TorleVan.Net.ByteBuffer();
        versionData.writeShort(3004);
        versionData.writeByte_(2);//save to 
        level = short.Parse(context);
        versionData.writeShort(level);
        TorleVan.Net.GameTcpClient.Send(versionData);
        return true;
    }

    public void SaveTo()
    {
        // The entered text reaches sendSave as the dialog's callback.
        TorleVan.UI.UIManager.popInput("Save PVE Level", "input level sid here...", "Save", sendSave);
    }

    public void refreshShipInfo(ColonizeStation ship)
    {
        // Level 3 shows as "LV-3", and the name is looked up as a localization key.
        ShipLevel = "LV-" + ship.Level;
        ColonizeShipName = Localization.Get(ship.name);
    }
}
