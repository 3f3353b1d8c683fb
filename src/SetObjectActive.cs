using TorleVan.Trigger;
using UnityEngine;
using TorleVan.UI;

[System.Serializable]
public class SetObjectActive : Action
{
	[System.NonSerialized]
	public GameObject anchor = null;
	public string ObjectPath;
	public bool isActive;

	/// <summary>
	/// Turns the object at ObjectPath on or off, and sets every DUIAdapter under it to match.
	/// </summary>
	public override void action()
	{
		if (!string.IsNullOrEmpty (ObjectPath)) {
			GameObject go = GameObject.Find(ObjectPath);
			if(go != null){
				go.SetActive(isActive);

				DUIAdapter[] duiArray = go.GetComponentsInChildren<DUIAdapter>();
				if(duiArray != null){
					foreach(DUIAdapter dui in duiArray){
						dui.IsVisiable = isActive;
					}
				}
			}
			// The follow-up still runs when the object is not found, but not when ObjectPath is
			// empty.
			base.action();
		}
	}
}
