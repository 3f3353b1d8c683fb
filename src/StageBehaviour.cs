/*
 * Holds one model at a time on a stage that spins around itself. Both changeModel overloads
 * destroy the old model and move the new one to layerIndex. They parent it under objectAchor, or
 * under this transform when that is unset, then place it at zero with the parent's rotation.
 * changeModelMaterial swaps the shared material on the current model's root Renderer.
 */
using UnityEngine;

public class StageBehaviour : MonoBehaviour {

	private Transform _cacheTransform;
	private GameObject _cacheModel;
	public bool isRotate=true;

	public Vector3 rotationSpeed = new Vector3(0.0f,1.0f,0.0f);
	public int layerIndex;
	public Transform objectAchor;
	// Use this for initialization
	void Start () 
	{
		// Update spins nothing until this is set in Start.
		_cacheTransform = this.transform;
	}



	public void changeModelMaterial(Material ms)
	{
		if (_cacheModel != null) 
		{
			// This sets the renderer's shared material, and the model root must carry a Renderer.
			_cacheModel.GetComponent<Renderer> ().sharedMaterial = ms;
		}
	}

	public void changeModel(GameObject gameObject)
	{
		if (_cacheModel != null)
		{
			// Destroy runs at the end of the frame, so the old model is still visible for the rest
			// of this frame.
			Destroy(_cacheModel);
		}
		_cacheModel=gameObject;
		ToolKit.ChangeLayers(_cacheModel, layerIndex);
		if (_cacheModel != null)
		{
			_cacheModel.gameObject.hideFlags = HideFlags.None;
			_cacheModel.transform.parent=objectAchor==null?_cacheTransform:objectAchor;
			_cacheModel.transform.localPosition=Vector3.zero;
			// Copying the parent's world rotation leaves the model with an identity local
			// rotation.
			_cacheModel.transform.rotation = _cacheModel.transform.parent.rotation;
		}
	}
	public void changeModel(string modelName)
	{
		if (_cacheModel != null)
		{
			Destroy(_cacheModel);
		}
		// The loaded instance is kept only until the next changeModel call.
		_cacheModel=ResourcesLoader.loadInstance(modelName);
		if(_cacheModel==null)
		{
			UnityEngine.Debug.LogError("loadInstance is null="+modelName);
			return;
		}
		ToolKit.ChangeLayers(_cacheModel, layerIndex);
		if (_cacheModel != null)
		{
			_cacheModel.gameObject.hideFlags = HideFlags.None;
			_cacheModel.transform.parent=objectAchor==null?_cacheTransform:objectAchor;
			_cacheModel.transform.localPosition=Vector3.zero;
			_cacheModel.transform.rotation = _cacheModel.transform.parent.rotation;
		}
		else
		{
			Debug.LogWarning("Turret is null"+modelName);
		}
	}

	
	// Update is called once per frame
	void Update () 
	{
		if(isRotate&&_cacheTransform!=null)
		{
			_cacheTransform.Rotate(rotationSpeed*Time.deltaTime);
		}
	}
}
