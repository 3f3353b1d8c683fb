using UnityEngine;
using TorleVan.UI;

public class ShipyadBehaviour : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnTap(TapGesture gesture) {
        // Reacts only when the tap hits this shipyard, then points the orbit camera at its parent
        // and opens the shipyard screen.
        if (gesture.Selection == gameObject) {

            TBOrbit.mainOrbit.Target = gameObject.transform.parent;

            UIManager.switchTo(UiTag.Shipyard);
        }
    }
}
