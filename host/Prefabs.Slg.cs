// The prefab table, star-map and SLG part (what the prefabs hold): a star's label panel and the line to
// a star it opens; on the SLG map a sector (100 wide), the corps planets with their name panel and
// animation, the nebula round a sector, a corps member's station with its panel and fire effects, the
// small colony ships, the string, attack and alliance lines, the attack mark and its numbered arrow.
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        static void Slg()
        {
            table["hud_star"] = new[] { typeof(UIWidget), typeof(UIButton) };
            values["hud_star"] = go => {
                Child(go, "TagReoccupy"); Child(go, "selectBox", typeof(UIToggle)); Child(go, "name", typeof(UILabel));
                Child(go, "time", typeof(UILabel)); Child(go, "level", typeof(UIProgressBar));
            };
            table["link"] = new[] { typeof(LineRenderer) };

            // Set at run time by the map and its planets.
            Engine.LeftEmpty.UnionWith(new[] { "MapUnitBehaviour.SlgCamera", "MapUnitBehaviour.CorpsBase", "MapUnitBehaviour.cpb",
                "MapUnitBehaviour.allianceLine", "CorpsPlanetBehaviour.property", "CorpsPlanetBehaviour._tagArrow",
                "CorpsPlanetBehaviour._IndexLabel", "CorpsDataBehaviour.property", "CorpsDataBehaviour.lockTween" });
            values["mapUnit"] = go => go.GetComponent<BoxCollider>().size = new Vector3(100, 30, 100);
            foreach (string planet in new[] { "corps_planet_01", "corps_planet_02" })
            {
                table[planet] = new[] { typeof(MeshRenderer), typeof(SphereCollider), typeof(Animator), typeof(CorpsPlanetBehaviour) };
                values[planet] = go => { go.GetComponent<SphereCollider>().radius = 8; Hud(go, "planetPropertyBind", DUIManager.UiTag.SlgMap, "hud_planet"); };
            }
            table["hud_planet"] = new[] { typeof(UIWidget) };
            values["hud_planet"] = go => { Child(go, "name", typeof(UILabel)); Child(go, "masterName", typeof(UILabel)); };
            table["slg_nebula"] = new[] { typeof(SlgNebulaBehaviour) };
            values["slg_nebula"] = go => {
                SlgNebulaBehaviour n = go.GetComponent<SlgNebulaBehaviour>();
                n.renders = new MeshRenderer[4];
                n.nebulas = new Material[4];
                for (int i = 0; i < 4; i++)
                {
                    n.renders[i] = Child(go, "cloud" + i, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                    n.nebulas[i] = Resources.Load<Material>("slg_nebula_" + i);
                }
                n.reds = new[] { Color.red, new Color(1, 0.3f, 0.3f), new Color(0.8f, 0, 0.2f), new Color(1, 0.5f, 0.4f) };
                n.yellows = new[] { Color.yellow, new Color(1, 0.8f, 0.2f), new Color(0.9f, 0.7f, 0), new Color(1, 1, 0.5f) };
                n.blues = new[] { Color.blue, new Color(0.3f, 0.5f, 1), new Color(0, 0.6f, 0.9f), new Color(0.5f, 0.7f, 1) };
            };
            table["CorpsData"] = new[] { typeof(BoxCollider), typeof(CorpsDataBehaviour) };
            values["CorpsData"] = go => {
                Hud(go, "corpsDataPropertyBind", DUIManager.UiTag.SlgMap, "hud_corpsData");
                go.GetComponent<CorpsDataBehaviour>().fireEffects = new[] { Child(go, "fire0"), Child(go, "fire1"), Child(go, "fire2") };
            };
            table["hud_corpsData"] = new[] { typeof(UIWidget) };
            values["hud_corpsData"] = go => {
                Child(go, "lock"); Child(go, "roleName", typeof(UILabel)); Child(go, "colonizeLevel", typeof(UILabel));
                Child(go, "hpBar", typeof(UIProgressBar)); Child(go, "lockTween", typeof(UIPlayTween));
            };
            foreach (string ship in new[] { "ColonizeShip_01_low", "ColonizeShip_02_low", "ColonizeShip_03_low", "AttackMark" })
                table[ship] = new[] { typeof(MeshRenderer) };
            foreach (string line in new[] { "StarString", "AllianceString" })
            {
                table[line] = new[] { typeof(LineRenderer), typeof(StarStringBehaviour) };
                values[line] = go => go.GetComponent<StarStringBehaviour>().lineRender = go.GetComponent<LineRenderer>();
            }
            table["atkTag"] = new[] { typeof(UIWidget) };
            values["atkTag"] = go => Child(go, "index", typeof(UILabel));
        }
    }
}
