/*
 * On a tap that selects this object, hands it to the planet info view as a static value and
 * switches the UI to that panel.
 */
using UnityEngine;

public class PlanetBaseBehaviour : MonoBehaviour {
    
    public int chapterSid;
	
	
	string baseType;
	
	public string BaseType{
		get{return baseType;}
		set{baseType = value;}
	}
	

    void OnTap(TapGesture gesture)
    {
        if (gesture.Selection == this.gameObject)
        {
            PlanetInfo_View.planetBase = this.gameObject;
            TDUIManager.switchTo(TDUIManager.UiTag.PlanetInfo);
        }

    }


}
