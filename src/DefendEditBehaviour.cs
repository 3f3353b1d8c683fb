/*
 * Lets the player lay out defending ships, and at most one building per type, around the current
 * colonize station, and mirrors each change to the server. Placed ships are kept in ShipUnits by
 * uid and buildings in BuildUnits by type byte. fleetsChange rebuilds the ships from a saved fleet
 * list, OnTap places units (edit mode 1) or moves the selected one (mode 3), and removeSelected
 * takes the selected ship out. EditEnd destroys the removed objects, clears the selection and
 * sends the whole layout. The selection, population total and uid counter are static, so every
 * instance shares them, and refreshNowPopnum recomputes the total and notifies popnumChange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TorleVan.Net;
using TorleVan.UI;

public class DefendEditBehaviour : MonoBehaviour {
    
    /// <summary>
    /// 单位deploy时事件
    /// </summary>
    public delegate void DefendUnitDeployed(DefendUnitButton unitButton);

    /// <summary>
    /// Invoked from OnTap in mode 1 before the full and count checks, so it fires even when the
    /// placement is then refused.
    /// </summary>
    public static DefendUnitDeployed defendUnitDeployed;

    /// <summary>
    /// The unit the player has selected: removeSelected removes it, a mode 3 tap moves it, and
    /// clearUnitMark hides its marks and sets it back to null.
    /// </summary>
    public static GameObject selectUnit;

    //布置时消耗的人口
    public static int nowPopnum = 0;

    /// <summary>
    /// Called with the new total after each recompute, only when something has subscribed.
    /// </summary>
    public static PopnumChange popnumChange;

    private static int nextUid;

    /// <summary>
    /// Every read increments before returning, including reads inside comparisons, so after setting
    /// it to 0 the first read yields 1 and each read uses up a value.
    /// </summary>
    public static int NextUid {
        get { return nextUid = nextUid + 1; }
        set { nextUid = value; }
    }

    /// <summary>
    /// Removed ships are parked here rather than destroyed at once; clearRemoveList destroys them
    /// when editing ends.
    /// </summary>
    private static List<GameObject> removeList = new List<GameObject>();

    /// <summary>
    /// Keyed by CombatUnit uid; Dictionary.Add throws on a repeated key, so every uid added here
    /// must be unique.
    /// </summary>
    public Dictionary<int, ShipBehaviour> ShipUnits = new Dictionary<int, ShipBehaviour>();
    /// <summary>
    /// Keyed by building type, which is what limits the layout to one building of each type.
    /// </summary>
    public Dictionary<byte, BuildingBehaviour> BuildUnits = new Dictionary<byte, BuildingBehaviour>();
   
    private void clearRemoveList() {
        foreach (GameObject g in removeList) {
            Destroy(g);
        }
        removeList.Clear();
    }

    public delegate void PopnumChange(int nowPop);
    
    public void refreshShipModel(byte shipType) {
    }
    /// <summary>
    /// 刷新当前布置的人口集合
    /// </summary>
    public void refreshNowPopnum() {
        // Sums needPop over the placed ships; for example, ships needing 3 and 5 give a total of
        // 8.
        int num = 0;
        foreach (ShipBehaviour shipBehaviour in ShipUnits.Values) {
            num += shipBehaviour.ship.needPop;
        }
        nowPopnum = num;
        if (popnumChange != null) {
            popnumChange.Invoke(nowPopnum);
        }
    }
    
    /// <summary>
    /// 当舰队改变时(进入编辑等)
    /// </summary>
    public void fleetsChange(ArrayList fleets) {

        // Rebuilds nothing while this object is inactive.
        if (gameObject == null || !transform.gameObject.activeSelf) {
            return;
        }

        //销毁之前实例化的
        foreach (ShipBehaviour shipBehaviour in ShipUnits.Values) {
            // Only active ship objects are handed back to the pool by their path; the dictionary
            // is cleared below either way.
            if (shipBehaviour != null && shipBehaviour.gameObject.activeSelf) {
                ResourcesLoader.returnObjectByName(shipBehaviour.ship.getPath(), shipBehaviour.gameObject);
            }
        }

        ShipUnits.Clear();

        // Restarts the counter so that it can be raised to the loaded uids below.
        NextUid = 0;

        //从防御单位加载实例化
        foreach (CombatUnit unit in fleets) {
            // The ship definition is looked up in the player's ship table by the unit's ShipSid.
            ShipBehaviour shipBehaviour = ShipBehaviour.loadShipObject(Player.player.Ships[unit.ShipSid]);
            
            TorleVan.Camera.TBOrbitAdapter tBOrbitAdapter = shipBehaviour.gameObject.GetComponent<TorleVan.Camera.TBOrbitAdapter>();
            if (tBOrbitAdapter != null) {
                Destroy(tBOrbitAdapter);
            }

            // Strips every UI adapter except the one bound to shipPropertyBind.
            DUIAdapter[] ts = shipBehaviour.gameObject.GetComponents<DUIAdapter>();
            if (ts != null) {
                for (int i = 0, j = ts.Length; i < j; i++) {
                    if (!ts[i].bindMethod.Equals("shipPropertyBind")) {
                        Destroy(ts[i]);
                    }
                }
            }

            shipBehaviour.gameObject.tag = "UNIT";

            shipBehaviour.formationUnit = unit;
            
            // Keeps the counter at or above the largest loaded uid so new placements get fresh
            // ones. Trace from 0: uid 5 reads 1, so the counter is set to 5; a later uid 2 reads 6
            // and leaves it at 6.
            if (shipBehaviour.formationUnit.uid > NextUid) {
                NextUid = shipBehaviour.formationUnit.uid;
            }
             
            // Ships share this object's parent, so the saved positions are local to that parent.
            shipBehaviour.transform.parent = transform.parent;
            shipBehaviour.transform.localPosition = unit.Position;
            shipBehaviour.lastPosition = shipBehaviour.transform.position;

            // Freezes the rigidbody so that physics cannot move the laid-out ships.
            shipBehaviour.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

            shipBehaviour.setEngineEffect(false);

            ShipUnits.Add(unit.uid, shipBehaviour);
        }

        refreshNowPopnum();
    }
    //编辑中清除所有放下的单位
    public void clearAll() {
        // Each ship is returned to the available count in the view before it is destroyed. Only
        // ships are cleared; BuildUnits keeps its entries.
        foreach (ShipBehaviour shipBehaviour in ShipUnits.Values) {
            DefendEdit_View.current.incrShipCount(shipBehaviour.ship);
            Destroy(shipBehaviour.gameObject);
        }
        ShipUnits.Clear();
        NextUid = 0;

        refreshNowPopnum();
    }
    //得到舰队中对应型号的船的数目
    public int getDeployShipCount(byte shipType) {
        int num = 0;
        foreach (ShipBehaviour shipBehaviour in ShipUnits.Values) {
            // Counts by ship type byte; with no ships placed the result is 0.
            if (shipBehaviour.ship.type == shipType) {
                num++;
            }
        }

        return num;
    }

    public void removeSelected() {

        // Only a ship is removed; if the selection is a building, it is just deselected by
        // clearUnitMark.
        if (selectUnit != null) {
            ShipBehaviour shipBehaviour = selectUnit.GetComponent<ShipBehaviour>();
            if (shipBehaviour != null) {
                SoundKit.playSound("remove_ship");

                // The ship leaves the dictionary right away, so the population total and later
                // saves no longer include it.
                ShipUnits.Remove(shipBehaviour.formationUnit.uid);

                //返还舰船数量
                DefendEdit_View.current.incrShipCount(shipBehaviour.ship);
                

                //放到库存释放点,因为destroy可能最后一帧调用
                selectUnit.transform.position = Vector3.zero;

                removeList.Add(selectUnit);

                refreshNowPopnum();

                // Message 3012 with subcommand byte 6, followed by the station uid and the removed
                // unit's uid.
                ByteBuffer byteBuffer = new ByteBuffer();
                byteBuffer.writeShort(3012);
                byteBuffer.writeByte_(6);
                byteBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
                byteBuffer.writeInt(shipBehaviour.formationUnit.uid);
                GameTcpClient.Send(byteBuffer);
            }

            clearUnitMark();
        }
    }
    //检查舰队单位是否布置有效
    public bool checkValid() {
        
        // Ships are checked before buildings. The first unit showing its warning effect is put
        // back into edit mode and the check fails; with no units at all it passes.
        foreach (ShipBehaviour shipBehaviour in ShipUnits.Values) {
            if (shipBehaviour.PlayWarningEffect) {
                shipBehaviour.enterEditMode();
                return false;
            }
        }

        foreach (BuildingBehaviour buildingBehaviour in BuildUnits.Values) {
            if (buildingBehaviour.PlayWarningEffect) {
                buildingBehaviour.enterEditMode();
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 清空选择标志
    /// </summary>
    public static void clearUnitMark() {
        // Both component types are checked because the selection may be a ship or a building.
        if (selectUnit != null) {
            ShipBehaviour shipBehaviour = selectUnit.GetComponent<ShipBehaviour>();
            if (shipBehaviour != null) {
                shipBehaviour.setShipInfoVisible(false);
            }

            BuildingBehaviour buildingBehaviour = selectUnit.GetComponent<BuildingBehaviour>();
            if (buildingBehaviour != null) {
                buildingBehaviour.setBuildRangeVisible(false);
            }
        }

        selectUnit = null;
    }

    /// <summary>
    /// Order: destroy the parked ships, drop the selected button, deselect, and only then send the
    /// full layout.
    /// </summary>
    public void EditEnd() {
        clearRemoveList();

        DefendEdit_Model.lastSelected = null;

        clearUnitMark();

        sendSaveAll();
    }

    /// <summary>
    /// Layout: short 3012, byte 3, station uid, building count as a byte, then type and x, y, z for
    /// each building, then the ship count as a short, then uid, type and x, y, z for each ship.
    /// </summary>
    public void sendSaveAll() {
        ByteBuffer byteBuffer = new ByteBuffer();
        byteBuffer.writeShort(3012);
        byteBuffer.writeByte_(3);
        byteBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
        
        byteBuffer.writeByte_((byte)BuildUnits.Count);
        foreach (BuildingBehaviour buildingBehaviour in BuildUnits.Values) {
            buildingBehaviour.gameObject.tag = "TAG_BLD";
            // The building's data takes its current local position before it is written out.
            buildingBehaviour.building.position = buildingBehaviour.transform.localPosition;
            byteBuffer.writeByte_(buildingBehaviour.building.type);
            byteBuffer.writeFloat(buildingBehaviour.building.position.x);
            byteBuffer.writeFloat(buildingBehaviour.building.position.y);
            byteBuffer.writeFloat(buildingBehaviour.building.position.z);
        }

        byteBuffer.writeShort((short)ShipUnits.Values.Count);

        // The station's fleet list is rebuilt from the scene, so it ends up holding exactly the
        // ships that were sent.
        ColonizeShipBehaviour.current.colonizeStation.fleets.Clear();
        foreach (ShipBehaviour shipBehaviour in ShipUnits.Values) {
            if (shipBehaviour == null) { continue; }
            
            // The current local position is copied back into the unit before it is stored and
            // sent.
            shipBehaviour.formationUnit.Position = shipBehaviour.transform.localPosition;
            
            ColonizeShipBehaviour.current.colonizeStation.fleets.Add(shipBehaviour.formationUnit);
            
            byteBuffer.writeInt(shipBehaviour.formationUnit.uid);
            byteBuffer.writeByte_(shipBehaviour.ship.type);
            byteBuffer.writeFloat(shipBehaviour.formationUnit.Position.x);
            byteBuffer.writeFloat(shipBehaviour.formationUnit.Position.y);
            byteBuffer.writeFloat(shipBehaviour.formationUnit.Position.z);
        }
        GameTcpClient.Send(byteBuffer);
    }

    /// <summary>
    /// Subcommand 5: station uid, unit uid, ship sid and local position.
    /// </summary>
    private void sendAddShip(CombatUnit unit) {
        ByteBuffer byteBuffer = new ByteBuffer();
        byteBuffer.writeShort(3012);
        byteBuffer.writeByte_(5);
        byteBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
        
        byteBuffer.writeInt(unit.uid);
        byteBuffer.writeByte_(unit.ShipSid);
        byteBuffer.writeFloat(unit.Position.x);
        byteBuffer.writeFloat(unit.Position.y);
        byteBuffer.writeFloat(unit.Position.z);


        GameTcpClient.Send(byteBuffer);
    }

    /// <summary>
    /// Same layout as sendAddShip but with subcommand 12; used after a ship is moved.
    /// </summary>
    private void sendRefreshShip(CombatUnit unit) {
        ByteBuffer byteBuffer = new ByteBuffer();
        byteBuffer.writeShort(3012);
        byteBuffer.writeByte_(12);
        byteBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
     
        byteBuffer.writeInt(unit.uid);
        byteBuffer.writeByte_(unit.ShipSid);
        byteBuffer.writeFloat(unit.Position.x);
        byteBuffer.writeFloat(unit.Position.y);
        byteBuffer.writeFloat(unit.Position.z);

        GameTcpClient.Send(byteBuffer);
    }

    /// <summary>
    /// Subcommand 11 carries no uid, because a building is identified by its type.
    /// </summary>
    private void sendAddBuilding(byte type, Vector3 pos) {
        ByteBuffer byteBuffer = new ByteBuffer();
        byteBuffer.writeShort(3012);
        byteBuffer.writeByte_(11);
        byteBuffer.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);

        byteBuffer.writeByte_(type);
        byteBuffer.writeFloat(pos.x);
        byteBuffer.writeFloat(pos.y);
        byteBuffer.writeFloat(pos.z);

        GameTcpClient.Send(byteBuffer);
    }
    //当前单位是否到上限了
    private bool checkFull() {
        
        // Only ships are limited. For example, a total of 8 plus needPop 3 is 11, which exceeds a
        // PopNum of 10, so the ship is refused; a sum equal to PopNum is allowed. The caller has
        // already checked that lastSelected is non-null.
        if (DefendEdit_Model.lastSelected.buttonClass == DefendUnitType.ship) {
            Ship ship = DefendEdit_Model.lastSelected.ship;
            return nowPopnum + ship.needPop > ColonizeShipBehaviour.current.colonizeStation.PopNum;
        } else {
            return false;
        }
    }

    void OnTap(TapGesture gesture) {
        // Taps are ignored while the colonize ship camera is moving.
        if (ColonizeShipBehaviour.inLerp) {
            Debug.Log("-------ColonizeShipBehaviour.inLerp------");
            return;
        }

        if (DefendEdit_Model.EditModeIndex == 1) {
            // Placing needs both a hit object and a chosen unit button.
            if (gesture.Selection == null || DefendEdit_Model.lastSelected == null) {
                return;
            }

            //显示消息
            if (defendUnitDeployed != null) {
                defendUnitDeployed.Invoke(DefendEdit_Model.lastSelected);
            }

            if (DefendEdit_Model.lastSelected.buttonClass == DefendUnitType.ship) {
                //检查是否已经满了
                if (checkFull()) {
                    UIManager.popWarning("defend_units_full");
                    return;
                }

                // A button with no stock left places nothing, though the deployed event above has
                // already fired.
                if (DefendEdit_Model.lastSelected.Count <= 0) {
                    return;
                }
                SoundKit.playSound("place_ship");

                ShipBehaviour newUnit = ShipBehaviour.loadShipObject(DefendEdit_Model.lastSelected.ship);

                //防御编辑状态下的单位不能动,不能被选中播放声音
                TorleVan.Camera.TBOrbitAdapter tBOrbitAdapter = newUnit.gameObject.GetComponent<TorleVan.Camera.TBOrbitAdapter>();
                if (tBOrbitAdapter != null) {
                    Destroy(tBOrbitAdapter);
                }

                // Newly placed ships keep only the shipPropertyBind adapter, as in fleetsChange.
                DUIAdapter[] ts = newUnit.GetComponents<DUIAdapter>();
                if (ts != null) {
                    for (int i = 0, j = ts.Length; i < j; i++) {
                        if (!ts[i].bindMethod.Equals("shipPropertyBind")) {
                            Destroy(ts[i]);
                        }
                    }
                }

                newUnit.gameObject.tag = "UNIT";

                // A trigger collider has no physical contact response, so placed units can overlap
                // without pushing each other.
                newUnit.gameObject.GetComponent<Collider>().isTrigger = true;

                newUnit.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

                // The world position is set first; reparenting through the parent property keeps
                // it, so the localPosition read below is relative to the shared parent.
                newUnit.transform.position = gesture.Hit.point;

                
                newUnit.transform.parent = transform.parent;
                
                // Uses up one unit of the button's stock; removeSelected and clearAll give it
                // back.
                DefendEdit_Model.lastSelected.Decr();

                // Takes the next uid from the counter.
                CombatUnit formationUnit = new CombatUnit(NextUid, newUnit.ship.type, newUnit.transform.localPosition);
                newUnit.formationUnit = formationUnit;
                
                ShipUnits.Add(formationUnit.uid, newUnit);
                sendAddShip(formationUnit);

                refreshNowPopnum();
            } else if (DefendEdit_Model.lastSelected.buttonClass == DefendUnitType.building) {
                Building building = DefendEdit_Model.lastSelected.building;

                // A second building of the same type is ignored.
                if (BuildUnits.ContainsKey(building.type)) {
                    return;
                }
                
                GameObject buildingObj = ResourcesLoader.loadInstance(building.path);

                DUIAdapter[] ts = buildingObj.GetComponents<DUIAdapter>();
                if (ts != null) {
                    for (int i = 0, j = ts.Length; i < j; i++) {
                        // Buildings keep only the adapter that binds the refinery collect bar.
                        if (!ts[i].bindMethod.Equals("BindRefinebar")) {
                            Destroy(ts[i]);
                        }
                    }
                }

                buildingObj.tag = "UNIT";

                buildingObj.GetComponent<Collider>().isTrigger = true;

                // An extra BoxCollider is added as a trigger alongside the existing collider.
                var collider = buildingObj.AddComponent<BoxCollider>();

                collider.isTrigger = true;

                BuildingBehaviour buildingBehaviour = buildingObj.GetComponent<BuildingBehaviour>();
                buildingBehaviour.initBuilding(building);

                buildingObj.transform.position = gesture.Hit.point;
                buildingObj.transform.parent = transform.parent;

                // The local position is stored on the button's building, which is the object
                // passed to sendAddBuilding below.
                DefendEdit_Model.lastSelected.building.position = buildingObj.transform.localPosition;

                DefendEdit_Model.lastSelected.Decr();

                BuildUnits.Add(building.type, buildingBehaviour);
                sendAddBuilding(building.type, building.position);
            }

        } else if (DefendEdit_Model.EditModeIndex == 3) {
            // Moving needs a current selection.
            if (selectUnit == null) {
                return;
            }

            ShipBehaviour shipBehaviour = selectUnit.GetComponent<ShipBehaviour>();
            BuildingBehaviour buildingBehaviour = selectUnit.GetComponent<BuildingBehaviour>();
            if (shipBehaviour != null) {
                shipBehaviour.playJumpInEffect(shipBehaviour.transform.position, gesture.Hit.point);
                // The ship's new position is stored relative to the shared parent and sent at
                // once. A building sends nothing here; sendSaveAll later reads its transform.
                shipBehaviour.formationUnit.Position = transform.parent.InverseTransformPoint(gesture.Hit.point);
                sendRefreshShip(shipBehaviour.formationUnit);

            } else if (buildingBehaviour != null) {
                buildingBehaviour.playJumpInEffect(buildingBehaviour.transform.position, gesture.Hit.point);
            }


            // Runs after a move of either kind.
            DefendEdit_Model.Cancel();
        }
    }
}
