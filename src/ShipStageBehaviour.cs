/*
 * Shows one ship model on a spinning stage and aims a CameraLookAt at it. refreshModel destroys
 * the previous model and loads a new instance. It strips every MonoBehaviour except ShipBehaviour,
 * parents the model under ShipStage with a reset local transform, and moves it to the STAGE layer.
 * It then points the camera at the model, with a distance based on the mesh size. Update spins
 * ShipStage, and changeStatge shows the stage root only for index 1.
 */
using UnityEngine;

public class ShipStageBehaviour : MonoBehaviour
{
    public GameObject[] effects;
    public CameraLookAt camera;
	public GameObject ShipStageRoot;
	public Transform ShipStage;
    private GameObject model;

	public bool isShipRotate=true;
	public Vector3 rotationSpeed=Vector3.zero;

    public void setFlyEffects(bool isActive)
    {
        if (effects != null)
        {
            foreach (GameObject e in effects)
            {
                e.SetActive(isActive);
            }
        }
    }

    private void resetCamera()
    {
        camera.transform.localPosition = Vector3.zero;
        camera.transform.localRotation = Quaternion.identity;
        camera.transform.localScale = Vector3.zero;
    }

	public void changeStatge(int index)
	{
		Debug.Log ("changeStatge="+index);
		if (ShipStageRoot != null) 
		{
			Debug.Log("is INDEX_SHIP?"+(index==1));
			// Every index other than 1 hides the whole stage root.
			ShipStageRoot.SetActive (index==1);
		}
	}
	public void refreshModel(string modelPath)
	{
		if (model != null)
		{
			Destroy(model);
		}
		model =ResourcesLoader.loadInstance(modelPath);
		if(model != null)
		{
			MonoBehaviour[] scripts=model.GetComponentsInChildren<MonoBehaviour>();
			foreach(MonoBehaviour s in scripts)
			{
				if(s is ShipBehaviour)
				{
					continue;
				}
				// Stripping the other scripts leaves a display-only model that keeps only its
				// ShipBehaviour.
				Destroy(s);
			}
			model.transform.parent = ShipStage;
			model.transform.localPosition = Vector3.zero;
			model.transform.localRotation = Quaternion.identity;
			model.transform.localScale = Vector3.one;
			model.hideFlags = HideFlags.None;
			ToolKit.ChangeLayers(model, LayerMask.NameToLayer("STAGE"));
			camera.openSmooth = true;
			// The model root must have a MeshFilter. A mesh 3 units deep at scale x 1 gives a
			// distance of 6.
			camera.IdealDistance = 2.0f * model.GetComponent<MeshFilter> ().sharedMesh.bounds.size.z * model.transform.localScale.x;
			camera.Target = model.transform;
		}
		else
		{
			Debug.LogError("leftModelPath not loaded:"+modelPath);
		}
	}
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
		if(isShipRotate&&ShipStage!=null)
		{
			// rotationSpeed is in degrees per second; the default of zero leaves the stage still.
			ShipStage.Rotate(rotationSpeed*Time.deltaTime);
		}
    }
}
