/*
 * Singleton stage that hides itself on Start; changePlanet activates the planet at the one-based
 * type, so type 1 shows planets[0] and 0 hides all.
 */
using UnityEngine;

public class SlgAwardStageBehaviour : MonoBehaviour {

    public static SlgAwardStageBehaviour instance;

    public GameObject[] planets;


    void Awake()
    {
        // changePlanet reads this static instance, so it can only be called after Awake.
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 切换星球
    /// </summary>
    /// <param name="type"></param>
    public static void changePlanet(int type)
    {
        for (int i=0;i<instance.planets.Length;i++)
        {
            instance.planets[i].SetActive(i + 1 == type);
        }
    }

}
