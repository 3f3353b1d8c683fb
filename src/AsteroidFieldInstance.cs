/*
 * Awake publishes the first two inspector-assigned asteroid fields as static references, so the
 * array needs at least two entries.
 */
using UnityEngine;

public class AsteroidFieldInstance : MonoBehaviour {
    public static SU_AsteroidField planetAsteroidField;
    public static SU_AsteroidField spaceStationField;

    public SU_AsteroidField[] asteroidFields;


	// Use this for initialization
	void Awake () {

        if (asteroidFields!= null )
        {
            planetAsteroidField = asteroidFields[0];
            spaceStationField =asteroidFields[1];

        }
	}
}
