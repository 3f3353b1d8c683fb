// The "universe" scene, battle part (what the scene file holds): the battle scene's orbit view and its
// attack groups, one for each formation a player can send; the skyboxes (home, PvP, PvE); the battle
// screen's special-ammo buttons (one a flagship weapon slot, each with its icon); the home objects the
// battle-mode and replay screens hide while they show.
using UnityEngine;
using TorleVan.Camera;

namespace Host
{
    public static partial class Universe
    {
        static partial void Battle()
        {
            GameObject battle = GameObject.Find("BattleScene");
            TBOrbitAdapter view = battle.AddComponent<TBOrbitAdapter>();
            view.minDistance = 10;
            view.maxDistance = 100;
            BattleSceneBehaviour scene = battle.GetComponent<BattleSceneBehaviour>();
            scene.attackFleets = new GroupBehaviour[3];
            for (int i = 0; i < scene.attackFleets.Length; i++)
            {
                scene.attackFleets[i] = Make("fleet" + i, battle, typeof(GroupBehaviour)).GetComponent<GroupBehaviour>();
                scene.attackFleets[i].fleetIndex = i;
            }
            GameObject.Find("SkyBox").GetComponent<SkyBoxBehaviour>().materials = new[] {
                Resources.Load<Material>("skybox_home"), Resources.Load<Material>("skybox_pvp"), Resources.Load<Material>("skybox_pve") };
            BattleScreen_View screen = uiRoot.GetComponentInChildren<BattleScreen_View>();
            screen.ammosRoot = Make("ammosRoot", screen.gameObject).transform;
            for (int i = 0; i < 3; i++) Make("icon", Make("ammo" + i, screen.ammosRoot.gameObject, typeof(UIButton)), typeof(UISprite));
            BattleMode_View mode = uiRoot.GetComponentInChildren<BattleMode_View>();
            mode.playerHome = station;
            mode.formationRoot = formationRoot;
            BattleReplay_View replay = uiRoot.GetComponentInChildren<BattleReplay_View>();
            replay.playerHome = station;
            replay.formationRoot = formationRoot;
        }
    }
}
