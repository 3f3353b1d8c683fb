/*
 * At start, sets the language to "AR" and collects every key whose translation contains "[". The
 * Next and Up buttons then move a shared index through those keys, wrapping at both ends, and show
 * each key with its text. The Show button looks up whatever key text lableT holds.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 测试相关方法
/// </summary>
public class Tests : MonoBehaviour
{
    public UILabel lable;
    public UILabel lableT;
    public UILabel keylable;
    public GameObject btnNext;
    public GameObject btnUp;
    public GameObject btnShow;
    private int i;
    /// <summary>
    /// Filled once in Start, in the dictionary's enumeration order.
    /// </summary>
    public System.Collections.ArrayList keys=new System.Collections.ArrayList();
	void Start ()
	{
        Localization.language = "AR";
        foreach (string s in Localization.dictionary.Keys)
        {
            string val = Localization.Get(s);
            if (val.IndexOf("[") != -1)
            {
                keys.Add(s);
            }
        }
        

        UIEventListener.Get(btnNext).onClick = nextClick;
        UIEventListener.Get(btnUp).onClick = upClick;
        UIEventListener.Get(btnShow).onClick = show;
        keylable.text = keys[0]+"";
        lable.text =Localization.Get(keys[0] + "");
	}

	void Update ()
	{

	}
    void nextClick(GameObject go)
    {
        i++;

        // Wraps forward: with 5 keys, stepping from 4 gives 5, which resets to 0.
        if (i >= keys.Count)
        {
            i = 0;

        }
        keylable.text = keys[i] + "";
        lable.text = Localization.Get(keys[i] + "");
    }
    void upClick(GameObject go)
    {
        i--;
        // Wraps backward to the last key.
        if (i < 0)
        {
            i = keys.Count-1;
        }
        keylable.text = keys[i] + "";
        lable.text = Localization.Get(keys[i] + "");
    }
    void show(GameObject go)
    {
        // The text of lableT is used as the lookup key.
        lable.text = Localization.Get(lableT.text);
    }
}
