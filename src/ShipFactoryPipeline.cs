/*
 * One ship production line of a factory: a queue of ShipBuildData entries in which only the head
 * is building. shipBuildTimer, run as a coroutine, calls checkBuildOver once a second. Each ship
 * finished there is added to the player and reported to the server, and an entry leaves the queue
 * through removeShipBuildData when its count reaches zero. addShipBuildData and bytesRead fill the
 * queue and grow totalTime, and refreshShipModel keeps one cached ship model on the factory for
 * the head entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TorleVan.Net;

using TorleVan.UI;
public class ShipFactoryPipeline
{
    /// <summary>
    /// 总造船时间
    /// </summary>
    public float totalTime;

    /// <summary>
    /// 从零开始的到当前位置的时间
    /// </summary>
    public float startTime;

    public byte index;
    public byte buildingType;

    /// <summary>
    /// Index 0 is the entry being built. addShipBuildData keeps one entry per ship type.
    /// </summary>
    public List<ShipBuildData> buildbuttons = new List<ShipBuildData>();

    /// <summary>
    /// When null, refreshShipModel only asks the shipyard view to rebuild its yards.
    /// </summary>
    public BuildingBehaviour factory;

    public RemoveBuildData removeBuildDataEvent;

    /// <summary>
    /// Called with this line's index. addShipBuildData invokes it without a null check, so it must
    /// be set first.
    /// </summary>
    public AddBuildData addBuildDataEvent;

    public ShipFactoryPipeline()
    {

    }

    public void clearBuildEvent()
    {
        foreach (var data in buildbuttons)
        {
            if (data == null)
                continue;
        }
    }

    public bool isInBuild(byte shipType)
    {

        foreach (ShipBuildData data in buildbuttons)
        {
            if (data.shipType == shipType)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Population tied up in the queue. For example, 3 queued ships needing 2 each plus 1 needing 5
    /// gives 11. Every queued shipType must exist in Player.player.Ships.
    /// </summary>
    public int getBuildShipCap()
    {
        if (Player.player != null)
        {
            int pop = 0;
            foreach (ShipBuildData data in buildbuttons)
            {
                pop += data.BuildCount * Player.player.Ships[data.shipType].needPop;
            }
            return pop;
        }

        return 0;

    }

    /// <summary>
    /// Sums each entry's own remaining time, and an empty queue gives 0.
    /// </summary>
    public float getLastTime()
    {
        float lastTime = 0;
        foreach (ShipBuildData data in buildbuttons)
        {
            lastTime += data.getLastTime();
        }

        return lastTime;
    }

    /// <summary>
    /// totalTime grows even when the entry merges into an existing one, and startTime is set only
    /// when the queue was empty. A same-type entry is updated in place with copyof, and the
    /// listener hears of the new data either way.
    /// </summary>
    public void addShipBuildData(ShipBuildData button)
    {
        totalTime += button.buildTime;
        if (buildbuttons.Count == 0)
        {
            startTime = Time.realtimeSinceStartup;
        }

        foreach (ShipBuildData data in buildbuttons)
        {
            if (data.shipType == button.shipType)
            {
                addBuildDataEvent(index, button);
                data.copyof(button);

                return;
            }

        }

        addBuildDataEvent(index, button);
        buildbuttons.Add(button);

    }

    public void removeShipBuildData(ShipBuildData button)
    {
        // Unknown entries are ignored, so removing twice raises the event only once. When the head
        // goes, the next entry's clock starts now.
        if (buildbuttons.Contains(button))
        {
            if (buildbuttons.IndexOf(button) == 0 && buildbuttons.Count > 1) buildbuttons[1].CurrentStartTime = Time.realtimeSinceStartup;
            if (removeBuildDataEvent != null)
            {
                removeBuildDataEvent(index, button);
            }

            buildbuttons.Remove(button);

        }
    }

    public void clearShipBuildData()
    {
        buildbuttons.Clear();
    }


    /// <summary>
    /// Tracks the one model shown, so a new model is loaded only when the head's ship path changes.
    /// </summary>
    string _cachePath;

    GameObject _cacheModel;
    public void refreshShipModel(ShipBuildData button)
    {
        //刷新造船表示
        if (factory == null)
        {
            ShipFactory_View.current.initAllShipyads();
            return;
        }
        if (button != null && button.BuildCount > 0)
        {
            string path = Player.player.Ships[button.shipType].path;
            if (string.IsNullOrEmpty(_cachePath) || !path.Equals(_cachePath))
            {
                if (_cacheModel != null)
                {
                    factory.removeChild(_cacheModel);
                    _cacheModel = null;
                    _cachePath = null;
                }
                // The model goes under the factory child "lv8_02" at its origin, with its collider
                // off so raycasts and physics ignore it.
                GameObject go = ResourcesLoader.loadInstance(path, this.factory.transform.position, this.factory.transform.rotation);
                go.GetComponent<Collider>().enabled = false;
                _cachePath = path;
                go.transform.parent = GameObjectExtensionMethods.FindChild(factory.gameObject, "lv8_02").transform;
                go.transform.localPosition = Vector3.zero;
                _cacheModel = go;

            }


        }
        else
        {
            // With no head entry or nothing left to build, the cached model is removed.
            if (_cacheModel != null)
            {
                factory.removeChild(_cacheModel);
                _cacheModel = null;
                _cachePath = null;
            }
        }

    }


    public delegate void AddBuildData(byte lineIndex, ShipBuildData data);

    public delegate void RemoveBuildData(byte lineIndex, ShipBuildData data);

    public IEnumerator shipBuildTimer()
    {
        // Never ends by itself, so stopping the coroutine is the only way to end polling.
        while (true)
        {
            checkBuildOver();
            yield return new WaitForSeconds(1f);
        }
    }

    void checkBuildOver()
    {
        float nowTime = Time.realtimeSinceStartup;
        if (buildbuttons.Count > 0)
        {
            ShipBuildData currentBuildData = buildbuttons.Get(0);
            //刷新造船表示
            refreshShipModel(currentBuildData);
            if (currentBuildData.BuildCount > 0)
            {
                // Seconds since the head's current ship started, measured on the real-time clock.
                float buildProgress = nowTime - currentBuildData.CurrentStartTime;
                if (buildProgress >= currentBuildData.buildTime)
                {
                    currentBuildData.BuildCount--;
                    sendShipBuildOver(currentBuildData.shipType);
                    if (currentBuildData.BuildCount <= 0)
                    {
                        removeShipBuildData(currentBuildData);

                        if (buildbuttons.Count > 0)
                        {
                            ShipBuildData newBuildData = buildbuttons.Get(0);
                            if (newBuildData != null)
                            {
                                // The next entry's clock starts now, not when it was queued.
                                newBuildData.CurrentStartTime = Time.realtimeSinceStartup;
                            }
                        }


                    }
                    // Moving the start forward by one build time and checking again lets one tick
                    // finish several ships. For example, buildTime 10 started at 100 and checked
                    // at 125 finishes two ships (start 110, then 120) and leaves 5 s of progress.
                    currentBuildData.CurrentStartTime += currentBuildData.buildTime;
                    checkBuildOver();
                }
                else if (UIManager.current.currentTag == UiTag.Shipyard)
                {

                    // Progress as a fraction, for example 5 s of a 10 s build gives 0.5. It is
                    // updated only while the shipyard screen is open.
                    currentBuildData.BuildTime = buildProgress / currentBuildData.buildTime;
                }

            }
            else
            {
                // An empty head entry is dropped, and the next entry waits for the following tick.
                removeShipBuildData(currentBuildData);
            }
        }
        else
        {
            // An empty queue resets the running total and removes the displayed model.
            totalTime = 0;
            refreshShipModel(null);
        }
    }


    private void sendShipBuildOver(byte shipType)
    {

        // The ship is counted locally first, then message 3009 carries a 1, this line's index and
        // the ship type.
        Player.player.incrShip(shipType);


        ByteBuffer data = new ByteBuffer();
        data.writeShort(MessageId.MODULE);
        data.writeByte_(1);
        data.writeByte_(index);
        data.writeByte_(shipType);

        GameTcpClient.Send(data);
    }



    /// <summary>
    /// Appends the server's entries to buildbuttons without clearing it, sorted by
    /// ShipBuildDataComparer, and adds each entry's allTime to totalTime. startTime is set to now
    /// only when entries arrived.
    /// </summary>
    public ShipFactoryPipeline bytesRead(ByteBuffer data)
    {
        index = data.readByte_();
        buildingType = data.readByte_();


        byte bsize = data.readByte_();
        if (bsize > 0)
        {
            ShipBuildData[] datas = new ShipBuildData[bsize];
            for (int i = 0; i < bsize; i++)
            {
                datas[i] = ShipBuildData.bytesRead(data);
                totalTime += datas[i].allTime;
            }

            Array.Sort(datas, new ShipBuildDataComparer());

            foreach (ShipBuildData item in datas)
            {

                this.buildbuttons.Add(item);
            }

            startTime = Time.realtimeSinceStartup;
        }

        return this;


    }

}
