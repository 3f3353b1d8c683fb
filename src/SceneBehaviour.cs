/*
 * Rebuilds a set of star objects under this transform from a binary-serialized list of Star
 * records, and writes the current children back to the same file. Off Android, ToolKit reads the
 * list synchronously and initScene creates one prefab instance per record. On Android a coroutine
 * reads the file from streaming assets and calls initScene itself. updateScene goes the other way,
 * saving each child's name, sid, position and uniform scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SceneBehaviour : SGT_MonoBehaviour
{
    public List<Star> stars;
    public string fileName = "scene";
    // Use this for initialization
    void Start()
    {
        loadFile();
        // On Android loadFile only starts the coroutine, so the list is not ready yet; the
        // platform check leaves instantiation to loadStars.
        if (null != stars && Application.platform != RuntimePlatform.Android)
        {
            initScene();
        }
    }
    /// <summary>
    /// Same sequence as Start. On Android the list is filled by a coroutine, which calls initScene
    /// once the file has been read.
    /// </summary>
    private void load()
    {
        loadFile();
        if (null != stars && Application.platform != RuntimePlatform.Android)
        {
            initScene();
        }
    }

    public void updateScene()
    {
        // This local list shadows the stars field, so saving leaves the loaded list untouched.
        List<Star> stars = new List<Star>();
        StarBehaviour tmpStarBehaviour;
        Star tmpStar;
        foreach (Transform child in transform)
        {
            tmpStarBehaviour = child.GetComponent<StarBehaviour>();
            tmpStar = new Star();
            tmpStar.name = child.gameObject.name;
            tmpStar.sid = tmpStarBehaviour.sid;
            tmpStar.initTransform(child);
            stars.Add(tmpStar);
        }

        ToolKit.saveFile(stars, fileName);
    }
    public void addStar(Star star)
    {
        // The prefab resource name comes from the sid, so sid 3 loads "star_3"; a missing resource
        // skips that star without a log.
        GameObject instObject = ResourcesLoader.load("star_" + star.sid);
        if (instObject == null)
        {
            return;
        }
        // Position and scale come from the record, but rotation is taken from the prefab.
        instObject = (GameObject)GameObject.Instantiate(instObject, star.getPosition(), instObject.transform.rotation);
        instObject.name = star.name;
        instObject.transform.localScale = star.getScale();
        instObject.transform.parent = transform;
        StarBehaviour sb = instObject.GetComponent<StarBehaviour>();
        sb.sid = star.sid;
    }
    public void initScene()
    {
        // stars must be non-null; every caller checks before calling.
        foreach (Star star in stars)
        {
            addStar(star);
        }
    }


    public void loadFile()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            StartCoroutine(loadStars());
        }
        else
        {
            // The cast requires the file to hold a List<Star>.
            stars = (List<Star>)ToolKit.ObjectUnSerializableByFile(fileName);
        } 
    }

    IEnumerator loadStars()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);
        WWW www = new WWW(filePath);
        yield return www;
        // On a load error nothing is instantiated and the scene stays empty.
        if (string.IsNullOrEmpty(www.error))
        {
            MemoryStream ms = new MemoryStream(www.bytes);
            BinaryFormatter bf = new BinaryFormatter();
            stars = (List<Star>)(bf.Deserialize(ms));
            if (null != stars)
            {
                initScene();
            }
        }
    }
}
