/*
 * Keeps all map lines under one parent object and in one list, so they can be destroyed in bulk,
 * removed by name in set counts, or shown and hidden together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StringsManager : MonoBehaviour
{
  List<StarStringBehaviour>
    strings = new List<StarStringBehaviour>();
  // Use this for initialization
  void Start()
  {

  }
  //清除场景
  //--------------------------------------------------
  public void clearAll()
  {
    // The objects are destroyed but their entries stay in the list; Unity then treats them as
    // null, which is why the loops here skip null entries.
    if (strings.Count > 0)
    {
      foreach (StarStringBehaviour
        ss
        in
        strings)
      {
        if (ss != null)
        {
          UnityEngine.Object.Destroy(ss.gameObject);
        }
      }
    }
  }
  //删除数量线
  //--------------------------------------------------
  public void deleteString(string deletName, byte count)
  {
    // Removes matching lines in list order until count is reached; the i-- keeps the index on the
    // element that shifted down. A count of 0 is never reached, because the counter is already 1
    // after the first removal, so every match is deleted.
    byte countFlag = 0;
    //循环Strings，找出相同名字的地图对象
    for (int i = 0; i < strings.Count; i++)
    {
      if (strings[i] != null && strings[i].gameObject.name.Equals(deletName))
      {
        StarStringBehaviour ss = strings[i];
        strings.RemoveAt(i);
        i--;
        UnityEngine.Object.Destroy(ss.gameObject);
        countFlag++;
        if (countFlag == count)
          return;
      }

    }
  }
  //添加弦线
  //--------------------------------------------------
  public void AddString(StarStringBehaviour ssb)
  {
    ssb.transform.parent = this.transform;
    strings.Add(ssb);
  }
  //--------------------------------------------------
  public void setAllVisiable(bool isVisiable)
  {
    foreach (StarStringBehaviour
      ss
      in
      strings)
    {
      if (ss != null) ss.gameObject.SetActive(isVisiable);
    }
  }
}
