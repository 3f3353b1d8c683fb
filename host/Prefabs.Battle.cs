// The prefab table, battle part (what the prefabs hold): the ships' flight, orbit view and weapon
// mounts, hulls the size of the model with both camp materials, bodies with drag; the refineries' hulls
// (what the ammo hits in battle) and hp bars; the ammo, the hit and
// explosion effects (tagged as effects, cleared with the battle scene); the fleet's jump sound, the
// enemy warning tag, the tutorial war game's raiders and the colony ship's hp bar.
using System;
using System.Linq;
using UnityEngine;
using TorleVan.Camera;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        static void Battle()
        {
            // What the game sets at run time: targets and the hp, info and tag panels.
            Engine.LeftEmpty.UnionWith(new[] { "ShipBehaviour.target", "ShipBehaviour.hpTag", "ShipBehaviour.unitInfo", "ShipBehaviour.battleTag",
                "ShipBehaviour.turretBehaviour", "BuildingBehaviour.hpTag", "ColonizeShipBehaviour.hpTag", "Aircraft.target", "AmmoMissile.target", "AmmoLaserBehaviour.Target" });
            foreach (string path in new[] { "ship_assault", "ship_fighter", "flagship_01", "flagship_02" })
            {
                table[path] = table[path].Concat(new[] { typeof(Aircraft), typeof(TBOrbitAdapter), typeof(SU_Spaceship) }).ToArray();
                Action<GameObject> before;
                values.TryGetValue(path, out before);
                values[path] = go => {
                    before?.Invoke(go);
                    go.GetComponent<BoxCollider>().size = new Vector3(2, 1, 3);
                    go.GetComponent<Rigidbody>().drag = 2;
                    go.GetComponent<MeshRenderer>().sharedMaterials = new[] { Resources.Load<Material>("ship_hull"), Resources.Load<Material>("ship_camp") };
                    foreach (string mount in new[] { "cannon", "laser", "missile" }) Child(go, mount);
                };
            }
            foreach (string path in new[] { "bld_refine_metal", "bld_refine_crystal" })
            {
                if (!table[path].Contains(typeof(BoxCollider))) table[path] = table[path].Concat(new[] { typeof(BoxCollider) }).ToArray();
                Action<GameObject> refinery = values[path];
                values[path] = go => { refinery(go); Hud(go, "bindHpbar", DUIManager.UiTag.Battle, "hud_hpBar"); };
            }
            table["ammo_cannon"] = new[] { typeof(AmmoBulletBehaviour) };
            values["ammo_cannon"] = go => go.GetComponent<AmmoBulletBehaviour>().enemyLayer = ~0;
            table["ammo_missile"] = new[] { typeof(MeshRenderer), typeof(TrailRenderer), typeof(AmmoMissile) };
            values["ammo_missile"] = go => go.GetComponent<AmmoMissile>().layerMask = ~0;
            table["ammo_laser"] = new[] { typeof(LineRenderer), typeof(AudioSource), typeof(AmmoLaserBehaviour) };
            foreach (string name in new[] { "hit_ammo_cannon", "hit_ammo_laser", "hit_ammo_missile", "explode_s", "explode_l", "explode_bld", "jumpIn" })
            {
                table[name] = new[] { typeof(ParticleSystem) };
                values[name] = go => go.tag = Tag.TAG_EFFECT;
            }
            table["ship-jump-l"] = sound;
            values["ship-jump-l"] = go => go.GetComponent<AudioAdapter>().autoDestroy = true;
            table["underAttack"] = new[] { typeof(UISprite) };
            // The tutorial war game: its raiders, each a child named after its ship sid.
            table["wargame01"] = new Type[0];
            values["wargame01"] = go => { for (int i = -1; i <= 1; i++) Child(go, "301").transform.localPosition = new Vector3(6 * i, 0, 0); };
            table["hud_hpBar"] = new[] { typeof(UISprite), typeof(UIProgressBar) };
            Action<GameObject> colony = values["colonize_01"];
            values["colonize_01"] = go => { colony(go); Hud(go, "bindHpbar", DUIManager.UiTag.Battle, "hud_hpBar"); };
        }
    }
}
