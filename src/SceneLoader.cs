/*
 * Counts the activation of each object in gameComponents as one load step and raises the static
 * sceneLoadOverEvent when all are done. Start fades in from black, sets the step total, and runs
 * two coroutines: one activates an object per frame and increments loadStep, the other polls every
 * 0.1 s.
 */
using UnityEngine;
using System.Collections;

//场景加载器

public class SceneLoader : MonoBehaviour
{
    public delegate void SceneLoadOverEvent();
    public static SceneLoadOverEvent sceneLoadOverEvent;

    public GameObject[] gameComponents; //需要在初始化时添加的组件

    /// <summary>
    /// Static and never reset here, so a later loader continues from the old count.
    /// </summary>
    public static int loadStep = 0;

    /// <summary>
    /// Until Start sets the total, isLoadOver stays false; with no gameComponents array it never
    /// becomes true.
    /// </summary>
    private static int totalStep = int.MaxValue;

    public static bool isLoadOver
    {
        get
        {
            return loadStep >= totalStep;
        }
    }

    void Start()
    {
        TorleVan.Effect.CameraFade.StartAlphaFade(Color.black, true, 3.0f, 0.0f, false);


        //组件数组存在时，设置要加载的数目
        if (null != gameComponents)
        {
            totalStep = gameComponents.Length;
        }


        StartCoroutine(loadComponents());
        StartCoroutine(checkLoadOver());
    }

    IEnumerator checkLoadOver()
    {
        while (true)
        {
            if (isLoadOver)
            {
                //回调
                if (null != sceneLoadOverEvent)
                {
                    // Subscribers are invoked once; polling then stops.
                    sceneLoadOverEvent();
                }
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

    }


    IEnumerator loadComponents()
    {
        foreach (GameObject com in gameComponents)
        {
            com.SetActive(true);
            //完成一个加载，计数+1
            loadStep++;
            yield return 0;
        }
        yield return 0;
    }
}
