/*
 * Serializable snapshot of a transform. initTransform copies world position, the rotation
 * quaternion and one scale value into plain floats, and the getters rebuild Unity values from
 * them.
 */
using UnityEngine;


[System.Serializable]
public class PlanetBase
{
    public string name;
	
	string baseType;

    public int chapterSid;

    public float x;

    public float y;

    public float z;

    //scale
          
    public float r;

    public float rx ;

    public float ry ;

    public float rz ;

    public float rw ;

	
	public string BaseType{
		get{return baseType;}
		set{baseType = value;}
	}
	
    public void initTransform(Transform starObject)
    {

        this.x = starObject.transform.position.x;

        this.y = starObject.transform.position.y;

        this.z = starObject.transform.position.z;

        //scale
   
        this.r = starObject.transform.localScale.x;

        this.rx = starObject.transform.rotation.x;

        this.ry = starObject.transform.rotation.y;

        this.rz = starObject.transform.rotation.z;

        this.rw = starObject.transform.rotation.w;
    }

    public Vector3 getPosition()
    {
        return new Vector3(x, y, z);
    }


    public Quaternion getRotation()
    {
        return new Quaternion(rx, ry, rz, rw);
    }

    /// <summary>
    /// Only localScale.x is stored, so the rebuilt scale is uniform: a source scale of (2, 3, 4)
    /// comes back as (2, 2, 2).
    /// </summary>
    public Vector3 getScale()
    {
        return new Vector3(r, r, r);
    }
}
