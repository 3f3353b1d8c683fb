/*
 * Publishes itself statically in Awake and its child formations as a static array in Start.
 */
using UnityEngine;

public class FormationRoot : MonoBehaviour {
	
	public static FormationRoot current;
	
	public static FormationBehaviour[] formations;
	
	void Awake()
	{
		current = this;
	}
	
	void Start()
	{
		formations = GetComponentsInChildren<FormationBehaviour>();
		
	}
	
    void Update () 
	{

		
	}
}
