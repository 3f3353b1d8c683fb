/*
 * Debris object read from the server as a uid, a size level and a position. The size level
 * (tonsLevel 1 to 3) chooses both a random starting HP and which debris prefab to load; any other
 * level gets HP 1 and no model.
 */
using UnityEngine;
using TorleVan.Net;

public class SpaceHulk
{
	public int uid;
	public byte tonsLevel;
	public int HP;
	public float x;
	public float y;
	public float z;
	public SpaceHulk ()
	{
	}

	public Vector3 Position {
		get {
			return new Vector3(x,y,z);
		}
	}
	public void initHP ()
	{
		switch (tonsLevel) {
		case (byte)1:
			// Unity's integer Random.Range excludes the max, so level 1 gives HP 1 or 2, and level
			// 3 gives 15 to 19.
			HP = Random.Range(1,3);
			break;
		case (byte)2:
			HP = Random.Range(5,10);
			break;
		case (byte)3:
			HP = Random.Range(15,20);
			break;
		default:
			HP = 1;
			break;
		}

	}
	
	/// <summary>
	/// HP is not part of the data and stays 0 until initHP runs.
	/// </summary>
	public static SpaceHulk bytesRead(ByteBuffer data)
	{
		SpaceHulk hulk = new SpaceHulk ();
		hulk.uid = data.readInt ();
		hulk.tonsLevel = data.readByte_ ();
		hulk.x = data.readFloat ();
		hulk.y = data.readFloat ();
		hulk.z = data.readFloat ();
		return hulk;
	}

	public GameObject getModel ()
	{
		switch (tonsLevel) {
		case (byte)1:
			return ResourcesLoader.loadInstance ("debris_s");
		case (byte)2:
			return ResourcesLoader.loadInstance ("debris_m");
		case (byte)3:
			return ResourcesLoader.loadInstance ("debris_l");
		default:
			return null;
		}
	}
   
}
