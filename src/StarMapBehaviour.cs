/*
 * Keeps static handles to the map and its mapCamera TBPan, and caches every StarBehaviour under
 * stars. resetCamera pans to the owned star with the highest sid found while scanning. It stops
 * early at the first such star marked reoccupy, and falls back to the first star when none are
 * owned.
 */
using UnityEngine;

public class StarMapBehaviour : MonoBehaviour
{
    public GameObject stars;
    public TBPan panCamera;
    public static StarMapBehaviour StarMap;
    public static TBPan starmapCamera;
    StarBehaviour[] allStars=null;
    void Awake()
    {
        starmapCamera = this.gameObject.FindChild("mapCamera").GetComponent<TBPan>();
        StarMap = this;
        if (allStars == null || allStars.Length == 0)
        {
            allStars = stars.GetComponentsInChildren<StarBehaviour>();
        }
    }

    void OnEnable()
    {
        if (allStars == null || allStars.Length == 0)
        {
            allStars = stars.GetComponentsInChildren<StarBehaviour>();
        }
    }
    public static void resetCamera()
    {
        if (StarMap.allStars!= null&&StarMap.allStars.Length>0)
        {
            StarBehaviour LastPlayerStar=StarMap.allStars[0];
            // A star can replace the fallback only with a sid above 0.
            short lastSid=0;
            foreach (StarBehaviour starB in StarMap.allStars)
            {
                // Player.player must be loaded before calling.
                if (!Player.player.fieldStars.ContainsKey(starB.sid))
                {
                    continue;
                }
                if (starB.sid > lastSid)
                {
                    lastSid = starB.sid;
                    LastPlayerStar = starB;
                    if (starB.starContext.reoccupy)
                    {
                        // Child order decides which reoccupy star stops the scan.
                        break;
                    }
                }
            }
            StarMap.panCamera.FlyTo(LastPlayerStar.transform.position);
        }
    }
}
