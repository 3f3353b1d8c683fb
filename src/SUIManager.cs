/*
 * Spawns UI prefabs by name, parents them under the manager's own transform and binds each one's
 * SUIAdapter to a scene transform.
 */
using UnityEngine;

public class SUIManager : MonoBehaviour
{
    public static GameObject addUI(string name, Transform sceneTransform)
    {
        if (sceneTransform == null || string.IsNullOrEmpty(name)) return null;

        GameObject prefab = ResourcesLoader.load(name);
        if (prefab != null)
        {
            GameObject tempUI = (GameObject)GameObject.Instantiate(prefab);
            SUIAdapter adapter = tempUI.GetComponent<SUIAdapter>();
            if (adapter == null) Debug.LogWarning("did you miss bind SUIAdapter on perfab:" + name);
            // The parent is the transform cached in Start, so a SUIManager must have started
            // before addUI is called.
            tempUI.transform.parent = _cacheTransform;
            if (adapter != null) adapter.Target = sceneTransform;

            return tempUI;
        }


        Debug.LogWarning("Not Fund uiperfab by name:" + name);
        return null;
    }

    private static Transform _cacheTransform;

    // Use this for initialization
    void Start()
    {
        _cacheTransform = transform;
    }

    void Update()
    {
    }
}
