/*
 * Keeps only the planets entry at the given index active; an out-of-range index hides all of them,
 * and Start selects index 0.
 */
using UnityEngine;

public class PlanetStageBehaviour : MonoBehaviour {

    public GameObject[] planets;

    public void switchPlanet(int index) {
        if (planets != null) {
            for (int i = 0; i < planets.Length; i++) {
                planets[i].SetActive(i == index);
            }
        }
    }
    
    // Use this for initialization
    void Start ()
    {
        switchPlanet(0);
    }
	
}
