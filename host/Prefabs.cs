// The prefab table: what Resources.Load finds for each prefab name the game loads, built once as a
// template and cloned by Instantiate. table gives the components; values sets what the prefab's
// inspector holds beyond the engine's automatic filling.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using TorleVan.Camera;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Shared component lists reused by several entries; Battle and Ships replace an entry with
        /// a new array through Concat rather than changing these. The refinery list has no
        /// BoxCollider, which Battle adds.
        /// </summary>
        static readonly Type[] building = { typeof(MeshRenderer), typeof(BoxCollider), typeof(TBOrbitAdapter), typeof(BuildingBehaviour) };
        static readonly Type[] refinery = { typeof(MeshRenderer), typeof(TBOrbitAdapter), typeof(BuildingBehaviour), typeof(RefineBehaviour) };
        static readonly Type[] ship = { typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(ShipBehaviour) };
        static readonly Type[] sound = { typeof(AudioSource), typeof(AudioAdapter) };
        static readonly Type[] voice = { typeof(AudioSource), typeof(AudioAdapter), typeof(VoiceAdapter) };

        /// <summary>
        /// Built templates by name, so Get builds each prefab at most once while its cached object
        /// is not null.
        /// </summary>
        static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
        /// <summary>
        /// Maps a prefab name to the component types added to it, in this order.
        /// </summary>
        static readonly Dictionary<string, Type[]> table = new Dictionary<string, Type[]> {
            { "colonize_01", new[] { typeof(MeshRenderer), typeof(MeshCollider), typeof(Rigidbody), typeof(Airway), typeof(TBOrbitAdapter), typeof(ColonizeShipBehaviour) } },
            { "s_ship_01", new[] { typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(Aircraft), typeof(TBOrbitAdapter), typeof(DredgerBehaviour) } },
            { "ship_assault", ship }, { "ship_fighter", ship }, { "flagship_01", ship }, { "flagship_02", ship },
            { "ShipRangeMark", new[] { typeof(LineRenderer), typeof(LocationMark) } }, { "ShipAlertMark", new[] { typeof(LineRenderer), typeof(LocationMark) } },
            { "targetLink", new[] { typeof(LineRenderer) } },
            { "mapUnit", new[] { typeof(BoxCollider), typeof(MapUnitBehaviour) } },
        };

        /// <summary>
        /// Maps a prefab name to a setup run after its components exist; the partial files wrap
        /// these actions, calling the earlier one first.
        /// </summary>
        static readonly Dictionary<string, Action<GameObject>> values = new Dictionary<string, Action<GameObject>> {
            { "colonize_01", go => go.GetComponent<ColonizeShipBehaviour>().defendRange = Child(go, "defendRange", typeof(DefendEditBehaviour)).transform },
            { "s_ship_01", go => go.GetComponent<DredgerBehaviour>().hitEffect = Child(go, "hitEffect", typeof(ParticleSystem)) },
        };

        /// <summary>
        /// Runs once before first use. Battle, Slg, Colony and Ships run last and in this order
        /// because they wrap earlier actions: Battle and Colony each wrap colonize_01 and the
        /// refineries in turn, and Ships copies colonize_01 to colonize_02 and all _0N variants
        /// only after every wrap is in place.
        /// </summary>
        static Prefabs()
        {
            // What the game sets at run time (the dredger's targets).
            Engine.LeftEmpty.UnionWith(new[] { "DredgerBehaviour.fixTarget", "DredgerBehaviour.targetHulk", "DredgerBehaviour.asteroid" });
            // Building paths (DATA.md) and the building type each prefab's inspector names.
            foreach ((string path, int type) in new[] { ("bld_center", 1), ("bld_store_crystal", 6), ("bld_store_metal", 7), ("bld_tech", 21),
                ("bld_flagship", 51), ("bld_stargate", 52), ("bld_hangar", 57), ("bld_shipyard", 70), ("bld_shipyard2", 71), ("bld_turret", 72),
                ("bld_colonize", 80), ("bld_refine_metal", 23), ("bld_refine_crystal", 24) })
            {
                // Types 23 and 24 are the two refineries and get the refinery list; every other
                // building gets building.
                table[path] = type == 23 || type == 24 ? refinery : building;
                // Each iteration captures its own path and type, so every building prefab keeps
                // its own buildingType.
                values[path] = go => {
                    go.GetComponent<BuildingBehaviour>().buildingType = type;
                    go.tag = "TAG_BLD";
                    go.GetComponent<BuildingBehaviour>().holo = Resources.Load<Material>("bld_holo");
                    Child(go, "StartPoint");
                    go.GetComponent<TBOrbitAdapter>().usePersetView = true;
                    // hud_unitInfo is added to the table further down, which is fine because this
                    // setup only runs when Get builds the building, after the constructor has
                    // finished.
                    Hud(go, "BindUnitInfo", DUIManager.UiTag.MainScreen, "hud_unitInfo");
                };
            }
            // The stars of the scene file that SceneBehaviour lays out: blank art carrying their StarBehaviour, kept
            // inactive, as StarBehaviour.Awake reads the sid from the object's name, which addStar sets after Instantiate.
            for (int sid = 1; sid <= 3; sid++)
            {
                table["star_" + sid] = new[] { typeof(MeshRenderer), typeof(StarBehaviour) };
                // The template is kept inactive so StarBehaviour.Awake waits until addStar has
                // named the clone.
                values["star_" + sid] = go => go.SetActive(false);
            }
            table["hud_unitInfo"] = new[] { typeof(UIWidget) };
            values["hud_unitInfo"] = go => { Child(go, "name", typeof(UILabel)); Child(go, "level", typeof(UILabel)); };
            foreach (string name in new[] { "ad_centerBuilding", "ad_res_crystal", "ad_res_metal", "ad_shipyad", "ad_stargate", "ad_turretfactory",
                "ad_weaponfactory", "button_back", "button_bld_build", "button_bld_end", "button_bld_inbuild", "button_finish", "button_research",
                "button_ship_produce", "clearAll", "crystal_add", "defend_zoomIn", "defend_zoomOut", "defendtime_add", "effect_colonizeShip_jump",
                "effect_engine_warp_2", "effect_flagship_in", "effect_flagship_out", "flagShip_jump", "installTurret", "metal_add", "newMsg",
                "place_ship", "pve_select", "removeTurret", "remove_ship", "scv_add", "slg_tap_star", "switch_n", "switch_p", "switch_stargate",
                "tap_button_s", "ucoin_add", "voice_man", "window_close", "window_open", "worker", "button_toggle_on", "button_toggle_off",
                "button_reward", "snd_fire", "snd_hit", "snd_jump", "snd_explode" })
            {
                // The adviser's lines carry a voice with two takes.
                table[name] = name.StartsWith("ad_") ? voice : sound;
                // Each sound removes itself after playing; "ad_" names also get two clips, name +
                // "_1" and name + "_2".
                values[name] = go => {
                    go.GetComponent<AudioAdapter>().autoDestroy = true;
                    if (name.StartsWith("ad_")) go.GetComponent<VoiceAdapter>().voiceClip = new[] { Resources.Load<AudioClip>(name + "_1"), Resources.Load<AudioClip>(name + "_2") };
                };
            }
            Battle();
            Slg();
            Colony();
            Ships();
        }

        // A panel under the DUI root that follows the object; bind names the method that fills it.
        static void Hud(GameObject go, string bind, DUIManager.UiTag root, string prefab)
        {
            DUIAdapter d = go.AddComponent<DUIAdapter>();
            d.bindMethod = bind;
            d.root = root;
            d.defaultActive = true;
            // Builds or reuses the panel template; a prefab name missing from the table leaves
            // uiPerfab null.
            d.uiPerfab = (GameObject)Get(prefab, typeof(GameObject));
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return Scenes.Make(name, parent, components);
        }

        public static UnityEngine.Object Get(string name, Type type)
        {
            GameObject go;
            // A cached template that has become null falls through and is rebuilt.
            if (made.TryGetValue(name, out go) && go != null) return go;
            Type[] comps;
            // The type argument is not used; lookup is by name only, and unknown names give null.
            if (!table.TryGetValue(name, out comps)) return null;
            go = new GameObject(name);
            foreach (Type t in comps) go.AddComponent(t);
            Action<GameObject> set;
            // The setup runs after all components are added, because it reads them with
            // GetComponent.
            if (values.TryGetValue(name, out set)) set(go);
            // Registered with the engine after setup, so later clones carry the configured values.
            Engine.MakePrefab(go);
            made[name] = go;
            return go;
        }
    }
}
