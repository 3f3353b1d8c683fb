/*
 * An empty MonoBehaviour whose constructor and Start do nothing.
 */
using UnityEngine;

public class FleetsLayoutBehaviour : MonoBehaviour
{

	public FleetsLayoutBehaviour ()
	{ 
    }
		void Start ()
		{
				
		}
	}
