// The prefab table, ships part (what the prefabs hold): the shipyards' berth "lv8_02" where the ship
// being built shows, the flagship factory's apron (WeaponFactoryBehaviour), the formation slot (a box
// the size of a ship's place, with its mark), the ships' UNIT tag, the colony ship's mesh, which the
// tech stage frames, the second colony-ship type (colonize_02, made as the first), and the advanced
// models (path + "_0N", advance 1-5) the tech stage shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        static void Ships()
        {
            // What the game sets at run time: the ship a slot holds, the flagship parked on the apron.
            Engine.LeftEmpty.UnionWith(new[] { "CombatUnitBehaviour.unitObject", "WeaponFactoryBehaviour.flagShipModel" });
            foreach (string path in new[] { "bld_shipyard", "bld_shipyard2" })
            {
                Action<GameObject> yard = values[path];
                values[path] = go => { yard(go); Child(go, "lv8_02"); };
            }
            table["bld_flagship"] = table["bld_flagship"].Concat(new[] { typeof(WeaponFactoryBehaviour) }).ToArray();
            table["combatUnit"] = new[] { typeof(BoxCollider), typeof(CombatUnitBehaviour) };
            values["combatUnit"] = go => {
                go.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
                go.GetComponent<CombatUnitBehaviour>().mark = Child(go, "mark", typeof(MeshRenderer));
            };
            // Ships are units: a formation slot's ship is picked by a tap on a UNIT.
            foreach (string path in new[] { "ship_assault", "ship_fighter", "flagship_01", "flagship_02" })
            {
                Action<GameObject> before;
                values.TryGetValue(path, out before);
                values[path] = go => { before?.Invoke(go); go.tag = Tag.TAG_UNIT; };
            }
            if (!table["colonize_01"].Contains(typeof(MeshFilter))) table["colonize_01"] = new[] { typeof(MeshFilter) }.Concat(table["colonize_01"]).ToArray();
            // The second colony-ship type is built as the first.
            table["colonize_02"] = table["colonize_01"];
            values["colonize_02"] = values["colonize_01"];
            foreach (string path in new[] { "ship_assault", "ship_fighter", "flagship_01", "flagship_02", "turret_laser", "turret_missile", "colonize_01", "colonize_02" })
            {
                Type[] comps;
                Action<GameObject> set;
                if (!table.TryGetValue(path, out comps)) continue;
                values.TryGetValue(path, out set);
                for (int n = 1; n <= 5; n++)
                {
                    table[path + "_0" + n] = comps;
                    if (set != null) values[path + "_0" + n] = set;
                }
            }
        }
    }
}
