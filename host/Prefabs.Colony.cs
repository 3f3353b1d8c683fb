// The prefab table, colony part (what the prefabs hold): the colony ship's defence range steps and its
// turret bases "1"-"3" with their panel (a toggle button named after the base, tagged TBASE as a drop
// surface, with its level label), the turrets, the refineries' collect bar, the dredgers' laser and flight
// (speed, turn, drag), and the space hulks they collect.
using System;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        static void Colony()
        {
            Action<GameObject> colony = values["colonize_01"];
            values["colonize_01"] = go => {
                colony(go);
                go.GetComponent<ColonizeShipBehaviour>().rangeSteps = new[] { 20, 40, 60, 80 };
                for (int i = 1; i <= 3; i++)
                {
                    GameObject b = Child(go, i.ToString(), typeof(BoxCollider), typeof(TurretBaseBehaviour));
                    b.transform.localPosition = new Vector3(3 * i - 6, 1, 0);
                    Hud(b, "contextBind", DUIManager.UiTag.TurretFactory, "hud_turretBase");
                    b.GetComponent<DUIAdapter>().defaultActive = false;
                }
            };
            table["hud_turretBase"] = new[] { typeof(UIWidget), typeof(UIButton), typeof(UIToggle), typeof(TurretBaseView) };
            values["hud_turretBase"] = go => {
                go.tag = "TBASE";
                go.GetComponent<TurretBaseView>().level = Child(go, "level", typeof(UILabel)).GetComponent<UILabel>();
            };
            foreach (string path in new[] { "turret_laser", "turret_missile" })
            {
                table[path] = new[] { typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(ShipBehaviour), typeof(TurretBehaviour) };
                values[path] = go => go.GetComponent<TurretBehaviour>().pitch = Child(go, "pitch").transform;
            }
            foreach (string path in new[] { "bld_refine_metal", "bld_refine_crystal" })
            {
                Action<GameObject> before = values[path];
                values[path] = go => { before(go); Hud(go, "BindRefinebar", DUIManager.UiTag.ColonizeShip, "hud_refinebar"); };
            }
            table["hud_refinebar"] = new[] { typeof(UIWidget), typeof(UIPlayTween) };
            values["hud_refinebar"] = go => {
                Child(go, "bar", typeof(UIProgressBar)); Child(go, "resIcon", typeof(UISprite)); Child(go, "resCount", typeof(UILabel));
                Child(go, "Count", typeof(UILabel)); Child(go, "collect", typeof(UIButton));
            };
            Action<GameObject> dredger = values["s_ship_01"];
            values["s_ship_01"] = go => {
                dredger(go);
                go.GetComponent<DredgerBehaviour>().laserPrefab = Child(go, "laser", typeof(LineRenderer));
                go.GetComponent<Aircraft>().speed = 10;
                go.GetComponent<Aircraft>().angleSpeed = 500;
                go.GetComponent<Rigidbody>().drag = 2;
            };
            foreach (string path in new[] { "debris_s", "debris_m", "debris_l" })
                table[path] = new[] { typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(DebrisBehaviour) };
        }
    }
}
