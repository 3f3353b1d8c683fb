/*
 * Holds a port Transform and a ship-name constant; Start and Update are empty.
 */
using UnityEngine;

public class CommandCenterBehaviour : MonoBehaviour {
	private const string shipName="s_ship_01";
	public Transform port;
	void Start () {
	
	}
	
	void Update () {
	
	}
}
