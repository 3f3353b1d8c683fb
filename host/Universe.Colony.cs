// The "universe" scene, colony part (what the scene file holds): the turret factory's list of the
// turrets held, each item a drag-and-drop item named by its index; the refinery screen's collector-ship
// boxes, each with its viewport camera; the home objects the colonize-ship editor hides.
using System;
using EZData;
using UnityEngine;

namespace Host
{
    public static partial class Universe
    {
        static partial void Colony()
        {
            TurretFactory_View factory = uiRoot.GetComponentInChildren<TurretFactory_View>();
            GameObject turrets = Make("turretGrid", factory.gameObject);
            Transform icon = Make("dragIcon", factory.gameObject).transform;
            ItemsSource(TurretFactory_Model.turretList, turrets, (item, i) => {
                TurretDragItem drag = item.AddComponent<TurretDragItem>();
                drag.uiroot = turrets;
                drag.dragIcon = icon;
            });
            uiRoot.GetComponentInChildren<ShipEdit_View>().HomeRoot = station;
            GameObject refinery = uiRoot.GetComponentInChildren<RefineBuilding_View>().gameObject;
            GameObject boxes = Make("shipGrid", refinery);
            App.Post(() => {
                Collection<RefineShipBox> ships = ((RefineBuilding_Model)refinery.GetComponent<NguiRootContext>().Context).RefineShips;
                ItemsSource(ships, boxes, (item, i) => {
                    Make("viewPort", item, typeof(Camera), typeof(ViewPortCamera));
                    ships.GetItem(i).itemObject = item;
                });
            });
        }

        // NData's items source on a grid: one item object per item of the list, named by its index and
        // set up by fill as the item template would be, made again whenever the list changes.
        static void ItemsSource(Collection list, GameObject grid, Action<GameObject, int> fill)
        {
            Action rebuild = () => {
                if (grid == null) return;
                for (int i = grid.transform.childCount - 1; i >= 0; i--) UnityEngine.Object.DestroyImmediate(grid.transform.GetChild(i).gameObject);
                for (int i = 0; i < list.Count; i++) fill(Make(i.ToString(), grid), i);
            };
            list.OnItemInsert += (position, item) => rebuild();
            list.OnItemRemove += position => rebuild();
            list.OnItemsClear += () => rebuild();
            rebuild();
        }
    }
}
