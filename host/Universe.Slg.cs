// The "universe" scene, star-map and SLG part (what the scene file holds): the PvE star map's stars
// (named after their field-star sid, each with its label panel and the links to the stars it opens),
// and the SLG map's parts and the SLG screen's pieces its inspector points at.
using UnityEngine;
using TorleVan.UI;

namespace Host
{
    public static partial class Universe
    {
        static partial void Slg()
        {
            GameObject starMap = GameObject.Find("/StarMap");
            StarMapBehaviour map = starMap.GetComponent<StarMapBehaviour>();
            map.stars = Make("stars", starMap);
            map.panCamera = starMap.GetComponentInChildren<TBPan>();
            StarBehaviour last = null;
            for (int sid = 1; sid <= 3; sid++)
            {
                GameObject star = Make(sid.ToString(), map.stars, typeof(StarBehaviour));
                star.transform.localPosition = new Vector3(60 * sid, 0, 20 * sid);
                Panel(star, "BindStarState", DUIManager.UiTag.StarMap, "hud_star");
                if (last != null) last.linkStars = new[] { star.transform };
                last = star.GetComponent<StarBehaviour>();
            }
            uiRoot.GetComponentInChildren<StarMap_View>().starMapRoot = starMap;
            starMap.SetActive(false);

            // The SLG map: its lines and nebulas, a camera high above looking down that picks the planet
            // tapped (the touch camera's pick event calls OnTapPlanet).
            SlgMapBehaviour slg = slgMap.GetComponent<SlgMapBehaviour>();
            slg.stringsRoot = Make("strings", slgMap, typeof(StringsManager)).GetComponent<StringsManager>();
            slg.NebulaRoot = Make("nebulas", slgMap).transform;
            slg.SlgCamera = slgMap.GetComponentInChildren<BitBenderGames.MobileTouchCamera>(true);
            slg.SlgCamera.transform.position = new Vector3(0, 400, 0);
            slg.SlgCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
            slg.SlgCamera.gameObject.AddComponent<TapRecognizer>();
            slg.SlgCamera.gameObject.AddComponent<SlgPicker>();
        }

        // A panel under the DUI root that follows the object; bind names the method that fills it.
        static void Panel(GameObject go, string bind, DUIManager.UiTag root, string prefab)
        {
            DUIAdapter d = go.AddComponent<DUIAdapter>();
            d.bindMethod = bind;
            d.root = root;
            d.defaultActive = true;
            d.uiPerfab = (GameObject)Prefabs.Get(prefab, typeof(GameObject));
        }
    }

    // The touch camera's pick: a tap on a collider under the SLG map reaches SlgMapBehaviour.OnTapPlanet.
    public class SlgPicker : MonoBehaviour
    {
        void OnTap(TapGesture gesture)
        {
            Collider hit = gesture.Selection == null ? null : gesture.Selection.GetComponent<Collider>();
            SlgMapBehaviour map = GetComponentInParent<SlgMapBehaviour>();
            if (hit != null && hit.enabled && hit.GetComponentInParent<SlgMapBehaviour>() == map) map.OnTapPlanet(new RaycastHit { collider = hit });
        }
    }
}
