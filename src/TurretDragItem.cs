/*
 * Drag handler for one turret entry in the factory list. Starting a drag freezes the orbit camera,
 * hides the UI root and places the drag icon at the touch point. A drop on an unlocked, empty base
 * tagged TBASE, with enough station population left, installs the turret locally, tells the server
 * and destroys this list entry. Any other drop passes a null surface to the base class.
 */
using UnityEngine;

public class TurretDragItem : UIDragDropItem {

    public GameObject uiroot;
    public Transform dragIcon;
    private UISprite turretIcon;
    private Camera _uicamera;

    /// <summary>
    /// The camera is found from uiroot's layer, so ScreenToWorldPoint later uses the UI camera
    /// rather than the scene camera.
    /// </summary>
    protected override void Start()
    {
        _uicamera = NGUITools.FindCameraForLayer(uiroot.layer);
        base.Start();
    }


    protected override void OnDragDropStart()
    {

        TBOrbit.mainOrbit.allowMotion = false;

        uiroot.SetActive(false);
        // The touch position in screen pixels, with z 0, is converted to world space on the UI
        // camera.
        Vector3 pos = new Vector3(mTouch.pos.x, mTouch.pos.y, 0);

        dragIcon.position = _uicamera.ScreenToWorldPoint(pos);
        base.OnDragDropStart();
    }

    protected override void OnDragDropEnd()
    {
        uiroot.SetActive(true);
        base.OnDragDropEnd();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        // Camera motion is re-enabled on every release, including rejected drops.
        TBOrbit.mainOrbit.allowMotion = true;

        // The list index comes from this object's name. Entries with BldEvent or UpEvent set
        // cannot be placed.
        int index = int.Parse(transform.name);
        TurretListButton listButton = TurretFactory_Model.turretList.GetItem(index);
        if (listButton == null || listButton.BldEvent != null || listButton.UpEvent != null )
        {
            surface = null;
            base.OnDragDropRelease(surface);
            return;
        }

        if (surface != null && surface.tag.Equals("TBASE"))
        {

            byte baseIndex = byte.Parse(surface.name);
            if (Player.player != null)
            {
                ColonizeStation station = ColonizeShipBehaviour.current.colonizeStation;
                if (!station.checkTurretUnlock(baseIndex))
                {
                    surface = null;
                }
                else if(!ColonizeShipBehaviour.current.colonizeStation.forts.ContainsKey(baseIndex))
                {
                    // Rejects the drop when current population plus this turret's needPop exceeds
                    // FortPopNum. Example: 8 used plus 3 needed against a limit of 10 is refused.
                    if (station.getTurretPop() + listButton.turret.needPop > station.FortPopNum)
                    {
                        TorleVan.UI.UIManager.popWarning(Localization.Get("not_enough_energy"));
                        surface = null;
                    }
                    else
                    {
                        surface.GetComponent<TurretBaseView>().level.text = "LV-" + listButton.turret.level;
                        // The list entry is destroyed and the station is updated before the
                        // install message is sent.
                        NGUITools.Destroy(gameObject);
                        ColonizeShipBehaviour.current.colonizeStation.installTurret(baseIndex, listButton.turret);
                        sendInstallTurret(listButton.uid, baseIndex);
                        SoundKit.playSound("installTurret");
                        Debug.Log("---add turret and send---" + baseIndex+",listButton.uid="+listButton.turret.uid);
                    }
                }
                else {
                    surface = null;
                }
            }
            else
                surface = null;
        }
        
        base.OnDragDropRelease(surface);
    }

    /// <summary>
    /// 安装炮台，index从0开始
    /// </summary>
    /// <param name="index"></param>
    private void sendInstallTurret(int uid, byte index)
    {
        TorleVan.Net.ByteBuffer bytes = new TorleVan.Net.ByteBuffer();
        bytes.writeShort(3012);
        bytes.writeByte_((byte)1);
        bytes.writeInt(ColonizeShipBehaviour.current.colonizeStation.uid);
        bytes.writeInt(uid);
        bytes.writeByte_(index);
        Debug.Log("sendInstallTurret ---->>> index=" + index + ",uid=" + uid);
        TorleVan.Net.GameTcpClient.Send(bytes);
    }
}
