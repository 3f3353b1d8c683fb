/*
 * Runs a refinery building in the scene: it spawns a dredger for each refine ship, binds and
 * updates the collect bar, plays the work animations while speed-up is on, and sends a collect
 * request. Start caches the children's animations, the start point and the building data. Outside
 * battle it also subscribes to the refinery's speed-up and resource events and to the
 * building-finished event; OnDestroy unsubscribes. Dredgers are named "Dredger_" plus the ship uid
 * and are found again by that name. OnDisable hides them, and OnEnable re-initialises the building
 * when the client has reloaded, rebuilds the dredgers, and reapplies the speed-up and collect-bar
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using TorleVan.Net;
using TorleVan.UI;

/// <summary>
/// 提炼厂Mod层
/// </summary>
public class RefineBehaviour : MonoBehaviour {

    /// <summary>
    /// Set to the refinery most recently tapped.
    /// </summary>
    public static RefineBehaviour currentSelect;

    private Transform dredgerStartPoint;
    private BuildingBehaviour bldBehaviour;
    /// <summary>
    /// Holds only the dredgers created by refreshDredgers; clearDredgers destroys them and empties
    /// the list.
    /// </summary>
    private List<DredgerBehaviour> dredgers = new List<DredgerBehaviour>();
    public RefineBuilding refine;
    //开始执行动画
    private Animation[] workEffects;

    /// <summary>
    /// 收矿Bar界面
    /// </summary>
    [HideInInspector]
    public DUIAdapter refinebar;
    
    //BUI界面的动态值
    private UIPlayTween tweener;
    private UIProgressBar resPercent;
    private UISprite resIcon;
    private UILabel resCount;
    private UIButton collectButton;
    private UILabel countEffect;
    /// <summary>
    /// Compared with Client.reloadCount in OnEnable, so the building is re-initialised at most once
    /// per reload.
    /// </summary>
    public int reloadCount;  //上次加载的年代
    void Start() {
        workEffects = gameObject.GetComponentsInChildren<Animation>();

        dredgerStartPoint = transform.FindChild("StartPoint");
        bldBehaviour = GetComponent<BuildingBehaviour>();

        refine = (RefineBuilding)bldBehaviour.building;

        if (refine != null) {
            // Going through the property applies the animations at once.
            InSpeedUp = refine.InSpeedUp;
        }

        refreshDredgers();

        // Battle copies do not listen for refinery or building-finished events.
        if (!BattleScene.InBattle) {
            refine.speedUpChange += speedUpChange;
            refine.resCountChange += new RefineBuilding.ResCountChange(HandleResCountChange);
            Building_Model.buidOverEvent += new Building_Model.BuildOverEvent(buidOverEvent);
        }

        gameObject.hideFlags = HideFlags.None;
        Client.playerLoadedEvent += HandlePlayerLoaded;
    }

    void HandlePlayerLoaded(Player player) {
        refreshDredgers();
    }

    void FixedUpdate() {
        if (!gameObject.activeSelf) {
            return;
        }
    }
    //是否开启了动画
    private bool inSpeedUp;
    public bool InSpeedUp {
        get { return inSpeedUp; }
        
        // Every assignment immediately plays or stops all cached animations.
        set {
            inSpeedUp = value;
            refreshSpeedUpEffect();
        }
    }

    public void refreshSpeedUpEffect() {
        if (workEffects != null) {
            if (inSpeedUp) {
                foreach (Animation anim in workEffects) {
                    anim.Play();
                }
            } else {
                foreach (Animation anim in workEffects) {
                    anim.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Returns the first non-null dredger whose name matches, or null.
    /// </summary>
    public DredgerBehaviour getDredgerByUID(int uid) {
        foreach (DredgerBehaviour item in dredgers) {
            if (item == null) { continue; }

            // Matches the exact name, as getRefineShipObj does.
            if (item.gameObject.name.Equals("Dredger_" + uid)) {
                return item;
            }
        }
        return null;
    }

    public void clearDredgers() {
        foreach (DredgerBehaviour item in dredgers) {

            if (item != null) {
                Destroy(item.gameObject);
            }
        }
        dredgers.Clear();
    }

    public void refreshDredgers() {
        //不需要矿船
        if (refine != null && refine.noDredger) {
            return;
        }

        if(bldBehaviour == null){
            return;
        }

        // Because the list was just cleared, the lookup below only finds a dredger created earlier
        // in this loop, so a repeated uid still gets one dredger.
        clearDredgers();

        foreach (RefineShip refineShip in refine.refineShips) {
            if (refineShip == null) { continue; }

            // In battle or battle-ready, ships whose repairValue is 0 get no dredger.
            if ((BattleScene.InBattle || BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY) && refineShip.repairValue == 0) {
                continue;
            }
            
            DredgerBehaviour bld = getDredgerByUID(refineShip.uid);
            if (bld == null) {
                DredgerBehaviour dredgerBehaviour = DredgerBehaviour.loadDredger(dredgerStartPoint);

                if (BattleScene.InBattle || BattleScene.sceneState == BattleScene.BattleState.BATTLE_READY) {
                    //战斗中单位不能动,不能被选中播放声音
                    TorleVan.Camera.TBOrbitAdapter tBOrbitAdapter = dredgerBehaviour.gameObject.GetComponent<TorleVan.Camera.TBOrbitAdapter>();
                    if (tBOrbitAdapter != null) {
                        Destroy(tBOrbitAdapter);
                    }
                }

                dredgerBehaviour.fixCountPerSec = refineShip.repairValue;
                dredgerBehaviour.gameObject.name = "Dredger_" + refineShip.uid;

                dredgerBehaviour.setEngineEffect(false);

                dredgerBehaviour.hideFlags = HideFlags.None;
                //设为父节点，这样可以查看树状关系
                dredgerBehaviour.transform.parent = transform;

                // Every new dredger starts at the StartPoint child.
                dredgerBehaviour.transform.position = dredgerStartPoint.transform.position;

                if (ColonizeShip_Model.InCollect) {
                    dredgerBehaviour.CollectHulkMode = true;
                }

                dredgers.Add(dredgerBehaviour);
            }
        }
        // Outside battle the collect bar is resynced after the rebuild.
        if (!BattleScene.InBattle) {
            refreshCollectTag();
        }
        
    }

    /// <summary>
    /// 绑定收矿Bar
    /// </summary>
    public void BindRefinebar(DUIAdapter adapter) {
        refinebar = adapter;

        // Expects children named bar, resIcon, resCount, Count and collect under the bar object.
        tweener = adapter.uiObj.GetComponent<UIPlayTween>();
        
        resPercent = adapter.uiObj.FindChild("bar").GetComponent<UIProgressBar>();
        resIcon = adapter.uiObj.FindChild("resIcon").GetComponent<UISprite>();
        resCount = adapter.uiObj.FindChild("resCount").GetComponent<UILabel>();
        countEffect = adapter.uiObj.FindChild("Count").GetComponent<UILabel>();
        collectButton = adapter.uiObj.FindChild("collect").GetComponent<UIButton>();

        // The bar's collect button runs the same collect path as tapping the building.
        EventDelegate.Add(collectButton.onClick, new EventDelegate.Callback(collect));

        // Starts hidden; refreshCollectTag shows it when the refinery needs collecting.
        refinebar.IsVisiable = false;
    }

    /// <summary>
    /// 清空收矿Bar,从后台打开黑屏会导致收矿栏消失,因为BUI析构了
    /// </summary>
    public void clearRefineBar() {
        if (refinebar != null) {
            Destroy(refinebar.uiObj);
        } else {
            // When no bar has been bound, the adapters that bind one are removed from this object
            // instead.
            DUIAdapter[] ts = GetComponents<DUIAdapter>();
            if (ts != null) {
                for (int i = 0; i < ts.Length; i++) {
                    if (ts[i].bindMethod.Equals("BindRefinebar")) {
                        Destroy(ts[i]);
                    }
                }
            }
        }
    }

    private void refreshRefineBar(string resIcon, int resCount, float resPercent) {
        if (countEffect != null) {
            // The "+N" text from a previous collect is cleared whenever the bar values change.
            countEffect.text = string.Empty;
        }
        if (this.resIcon != null) {
            this.resIcon.spriteName = resIcon;
        }
        if (this.resCount != null) {
            this.resCount.text = resCount.ToString();
        }
        if (this.resPercent != null) {
            this.resPercent.value = resPercent;
        }
    }

    public GameObject getRefineShipObj(int uid) {
        foreach (DredgerBehaviour item in dredgers) {
            if (item == null) { continue; }

            if (item.gameObject.name.Equals("Dredger_" + uid)) {
                return item.gameObject;
            }
        }
        return null;
    }

    void OnTap(TapGesture gesture) {
        // Nothing happens when nothing is hit or when the refinery data is missing.
        if (gesture == null || gesture.Selection == null || refine == null) {
            return;
        }

        // Taps do nothing while the ship edit UI is open.
        if (UIManager.current.currentTag == UiTag.ShipEdit) {
            return;
        }

        currentSelect = this;

        collect();
    }

    public void collectSpaceHulk() {
        // Every non-null dredger is shown, put into hulk collect mode, and plays a sound at its
        // own position.
        foreach (DredgerBehaviour dredger in dredgers) {
            if (dredger != null) {
                dredger.gameObject.SetActive(true);
                dredger.CollectHulkMode = true;
                SoundKit.playSound(dredger.transform.position,"worker");
            }
        }
    }
    public void collect() {
        // Collecting works only while the bar is shown. A full crystal store (type 1) or metal
        // store (type 2) shows a warning and sends nothing.
        if (refinebar != null && refinebar.IsVisiable) {
            bool full = false;
            
            if (refine.refineType == 1) {
                if (Player.player.Crystal >= Player.player.getCrystalCap()) {
                    UIManager.popWarning("CrystalFull");
                    full = true;
                }
            }
            if (refine.refineType == 2) {
                if (Player.player.Metal >= Player.player.getMetalCap()) {
                    UIManager.popWarning("MetalFull");
                    full = true;
                }
            }

            if (!full) {
                collectEffect(refine.ResCount);

                ByteBuffer byteBuffer = new ByteBuffer();
                // Message 3010 with subcommand byte 12, followed by the station uid and the
                // refinery's type.
                byteBuffer.writeShort(3010);
                byteBuffer.writeByte_(12);
                byteBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);

                byteBuffer.writeByte_(refine.type);

                GameTcpClient.Send(byteBuffer);
            }
        }
    }

    public void collectEffect(int collectCount) {
        if (transform == null || refine == null) {
            return;
        }

        // The count label is set even when the count is 0, but the sound and effect need a
        // positive count; the tween always plays.
        countEffect.text = "+" + collectCount;

        Vector3 pos = Vector3.zero;

        pos = transform.position;

        if (refine.refineType == 1) {
            if (collectCount > 0) {
                SoundKit.playSound("crystal_add");
                ResourcesLoader.loadInstance("crystal_add_effect", pos, Quaternion.identity);
            }
        } else {
            if (collectCount > 0) {
                SoundKit.playSound("metal_add");
                ResourcesLoader.loadInstance("metal_add_effect", pos, Quaternion.identity);
            }
        }
        tweener.Play(true);
    }

    public void OnDestroy() {
        // Unsubscribes from the building data held by the BuildingBehaviour.
        if (bldBehaviour != null && bldBehaviour.building != null) {
            ((RefineBuilding)bldBehaviour.building).speedUpChange -= this.speedUpChange;
            ((RefineBuilding)bldBehaviour.building).resCountChange -= HandleResCountChange;
            Building_Model.buidOverEvent -= buidOverEvent;
        }
        Client.playerLoadedEvent -= HandlePlayerLoaded;
    }

    public void OnDisable() {
        if (dredgers != null) {
            foreach (DredgerBehaviour item in dredgers) {
                // Dredgers are only hidden here; OnEnable shows them again.
                if (item != null && item.gameObject != null && item.gameObject.activeSelf) {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnEnable() {
        // Re-initialises the building once after each client reload.
        if (bldBehaviour != null && Client.reloadCount != reloadCount) {
            bldBehaviour.initBuilding(bldBehaviour.building);
            reloadCount = Client.reloadCount;
        }
        if (refine != null && !refine.noDredger) {
            refreshDredgers();
            if (dredgers != null) {
                foreach (DredgerBehaviour item in dredgers) {
                    if (item == null) { continue; }
                    
                    item.gameObject.SetActive(true);
                }
            }
        }
        refreshSpeedUpEffect();
        refreshCollectTag();
    }
    public void refreshCollectTag() {
        if (refine != null && refinebar != null) {
            // The bar is shown when the refinery needs collecting, and camera orbiting on this
            // object is disabled while it is shown.
            refinebar.IsVisiable = refine.needCollect();
            GetComponent<TorleVan.Camera.TBOrbitAdapter>().enabled = !refinebar.IsVisiable;
        }
    }
    void HandleResCountChange(int resCount) {
        // Float division; for example, 150 of a 300 cap gives 0.5 for the progress bar.
        float percent = (float)resCount / refine.getCap();

        refreshRefineBar(refine.getResIcon(), resCount, percent);

        refreshCollectTag();
    }

    void speedUpChange(bool inSpeedUp) {
        // Changes that arrive while this object is inactive or disabled are dropped.
        if (gameObject.activeSelf && this.enabled) {
            InSpeedUp = inSpeedUp;
        }
    }

    void buidOverEvent(Building bld) {
        if (bldBehaviour == null) { return; }
        // Only a finished building of this refinery's type replaces the refine object, listens to
        // it and rebuilds its dredgers.
        if (bld.type == refine.type) {
            Debug.Log("----refreshDredgers---" + bld.type);
            refine = (RefineBuilding)bld;
            refine.speedUpChange += speedUpChange;
            refine.resCountChange += HandleResCountChange;
            refreshDredgers();
        }
    }
}
