/*
 * Trigger action that activates or deactivates a scene object found by hierarchy path, then sets
 * IsVisiable on the DUIAdapters under it to match.
 */
using TorleVan.Trigger;
using UnityEngine;
using UnityEngine.SceneManagement;
using TorleVan.UI;

[System.Serializable]
public class SetObjectActive : Action
{
	[System.NonSerialized]
	public GameObject anchor = null;
	public string ObjectPath;
	public bool isActive;

	public override void action()
	{
		if (!string.IsNullOrEmpty (ObjectPath)) {
			GameObject go = GameObject.Find(ObjectPath);
			// GameObject.Find skips inactive objects, so activating a hidden object needs this
			// fallback.
			if(go == null){
				go = FindIncludingInactive(ObjectPath);
			}
			if(go != null){
				go.SetActive(isActive);

				// After deactivation the whole subtree is inactive, so inactive components must be
				// included to reach any adapters.
				DUIAdapter[] duiArray = go.GetComponentsInChildren<DUIAdapter>(!isActive);
				if(duiArray != null){
					foreach(DUIAdapter dui in duiArray){
						dui.IsVisiable = isActive;
					}
				}
			}
			// Runs even when no object was found; only an empty path stops the callback.
			base.action();
		}
	}

	private static GameObject FindIncludingInactive(string path)
	{
		// "/Canvas/Panel" becomes root "Canvas" and child path "Panel"; Transform.Find also
		// reaches inactive children.
		string trimmed = path.TrimStart('/');
		int slash = trimmed.IndexOf('/');
		string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) {
			if (root.name != rootName) continue;
			if (slash < 0) return root;
			Transform t = root.transform.Find(trimmed.Substring(slash + 1));
			if (t != null) return t.gameObject;
		}
		return null;
	}
}
