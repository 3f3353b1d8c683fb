// The "universe" scene, space part (what the scene file holds): the main camera with its orbit (made
// first: the screens' Start reads TBOrbit.mainOrbit), the player's space station with a building base
// for each building type, the home planet, the asteroid fields, the battle, star-map, SLG map and
// formation roots, and the "loading" music.
using UnityEngine;
using TorleVan.Camera;

namespace Host
{
    public static partial class Universe
    {
        // Building types the station has a base for (DATA.md).
        static readonly int[] baseTypes = { 1, 6, 7, 21, 51, 52, 57, 70, 71, 72, 80 };
        static GameObject station, planet, formationRoot, slgMap;

        static partial void Space()
        {
            GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(Skybox), typeof(TapRecognizer), typeof(TBOrbit), typeof(CameraControl),
                typeof(TBPan), typeof(TBPinchZoom), typeof(SU_CameraFollow), typeof(CameraEffect));
            cam.tag = "MainCamera";

            station = Make("SpaceStation", null, typeof(TBOrbitAdapter), typeof(SpaceStationBehaviour));
            station.GetComponent<TBOrbitAdapter>().usePersetView = true;
            for (int i = 0; i < baseTypes.Length; i++)
            {
                GameObject b = Make("base_" + baseTypes[i], station, typeof(BoxCollider), typeof(TBOrbitAdapter), typeof(BuildingBaseBehaviour));
                b.transform.localPosition = new Vector3(4 * i - 20, 0, 0);
                b.GetComponent<BuildingBaseBehaviour>().bindType = baseTypes[i];
                // The slot's name panel, shown once the command centre's level unlocks the slot.
                DUIAdapter hud = b.AddComponent<DUIAdapter>();
                hud.bindMethod = "BindBldInfo";
                hud.root = DUIManager.UiTag.MainScreen;
                hud.uiPerfab = (GameObject)Prefabs.Get("hud_unitInfo", typeof(GameObject));
            }
            cam.GetComponent<TBOrbit>().target = station.transform;
            // The colony ship's port, and the point it launches toward, which faces back at the port.
            SpaceStationBehaviour ssb = station.GetComponent<SpaceStationBehaviour>();
            ssb.colonizeShipPort = Make("colonizeShipPort", station).transform;
            ssb.colonizeShipPort.localPosition = new Vector3(0, 0, 15);
            ssb.colonizePoint = Make("colonizePoint", station).transform;
            ssb.colonizePoint.localPosition = new Vector3(3, 0, 60);
            ssb.colonizePoint.rotation = Quaternion.LookRotation(ssb.colonizeShipPort.position - ssb.colonizePoint.position);

            planet = Make("HomePlanet", null, typeof(SphereCollider), typeof(TBOrbitAdapter), typeof(PlanetBehaviour));
            planet.transform.position = new Vector3(0, -60, 120);

            GameObject fields = Make("AsteroidFields", null, typeof(AsteroidFieldInstance));
            fields.GetComponent<AsteroidFieldInstance>().asteroidFields = new[] {
                Make("planetField", fields, typeof(SU_AsteroidField)).GetComponent<SU_AsteroidField>(),
                Make("stationField", fields, typeof(SU_AsteroidField)).GetComponent<SU_AsteroidField>() };

            Make("SkyBox", null, typeof(SkyBoxBehaviour));
            Make("BattleScene", null, typeof(BattleSceneBehaviour));
            formationRoot = Make("FormationRoot", null, typeof(FormationRoot));
            Make("UnityMonoBehaviour", null, typeof(UnityMonoBehaviour));
            GameObject starMap = Make("StarMap", null, typeof(StarMapBehaviour));
            Make("mapCamera", starMap, typeof(Camera), typeof(TBPan));
            slgMap = Make("SlgMap", null, typeof(SlgMapBehaviour));
            Make("SlgCamera", slgMap, typeof(Camera), typeof(BitBenderGames.MobileTouchCamera), typeof(BitBenderGames.TouchInputController));
            slgMap.SetActive(false);
            Make("loading", null, typeof(AudioSource), typeof(AudioAdapter)).GetComponent<AudioAdapter>().isMusic = true;
        }
    }
}
