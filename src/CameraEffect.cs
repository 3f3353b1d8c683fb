/*
 * Publishes itself as the static mainCameraEffect in Start and hides the space particle and fog
 * objects at launch. makeJumpInEffect spawns a rented jump-in effect under the jumpInPos anchor.
 */
using UnityEngine;
using TorleVan.Utils;

public class CameraEffect : MonoBehaviour {
	
	public static CameraEffect mainCameraEffect;
	public SU_SpaceParticles spaceParticles;
	public SU_SpaceParticles spaceFog;
	public Transform jumpInPos;
	
	private Vector3 jumpInEffectPos = new Vector3(0,0,-20);
	public Vector3 shackLevel1 = new Vector3(0,0.01f,0);
	public Vector3 shackLevel2 = new Vector3(0,0.06f,0);
	public Vector3 shackLevel3 = new Vector3(0,0.1f,0);
	
	void Start () {
		mainCameraEffect = this;
		if(spaceParticles != null){
			spaceParticles.gameObject.SetActive(false);
		}
		if(spaceFog != null){
			spaceFog.gameObject.SetActive(false);
		}
	}
	
	public void makeShack (int level)
	{
	}
	
	public void makeJumpInEffect ()
	{
		// The rented object is reparented to jumpInPos and zeroed locally, so it sits on and turns
		// with that anchor.
		GameObject core = ResourcesLoader.rentObject("jumpIn",Vector3.zero,Quaternion.identity);
		core.transform.parent = jumpInPos;
		core.transform.localPosition = Vector3.zero;
		core.transform.localRotation = Quaternion.identity;
	}
	
}
