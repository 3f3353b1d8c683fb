/*
 * Holds the move path, look path and follow target that a CameraPath reads. In the editor it draws
 * them as gizmos: the move path in magenta, the look path in cyan, and a black line from the main
 * camera to the target.
 */
using UnityEngine;

public class CameraPathData : MonoBehaviour
{
    public Transform followTarget;
    public Transform[] movePath;
    public Transform[] lookPath;
    private void OnDrawGizmos()
    {
        if (movePath != null) {
            iTween.DrawPath(this.movePath,Color.magenta);    
        }
        if (lookPath != null)
        {
            iTween.DrawPath(this.lookPath, Color.cyan);
        }
        if(followTarget != null){
            Gizmos.color = Color.black;
            Gizmos.DrawLine(Camera.main.transform.position, this.followTarget.position);
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
