/*
 * Sets up a nebula effect of four mesh renderers from a text code and a planet sample id. refresh
 * reads the code's first four digits as material and tint indexes, one per renderer, and its fifth
 * digit as a number of quarter turns; the tint palette comes from the planet sample's type.
 */
using UnityEngine;

public class SlgNebulaBehaviour : MonoBehaviour
{
  public Material[] nebulas;
  public Color[] reds;
  public Color[] yellows;
  public Color[] blues;
  public MeshRenderer[] renders;
  // Use this for initialization
  void Start()
  {

  }
  //获取星云的颜色
  //--------------------------------------------------
  private Color[] getColor(byte type)
  {
    // Types 1, 2 and 3 pick the red, yellow and blue palettes; any other type falls back to
    // yellow.
    switch (type)
    {
      case 1:
        return reds;
      case 2:
        return yellows;
      case 3:
        return blues;
      default:
        return yellows;
    }
  }
  //刷新星云的特效
  //--------------------------------------------------
  public void refresh(short planetSid, string nebulaType)
  {
    if (string.IsNullOrEmpty(nebulaType))
    {
      Debug.LogError("nebulaType erro:" + nebulaType);
      return;
    }
    char[] nebulaTypeID = nebulaType.ToCharArray();
    byte[] nebIDs = new byte[4];
    //变化角度
    if (nebulaTypeID.Length < nebIDs.Length + 1)
    {
      Debug.LogError("nebulaType erro:" + nebulaType);
      return;
    }
    for (byte i = 0; i < nebIDs.Length; i++)
    {
      nebIDs[i] = byte.Parse(nebulaTypeID[i].ToString());
    }
    CorpsBase cb = SampleFactory.corpsBaseSample.get(planetSid) as CorpsBase;
    for (byte i = 0; i < 4; i++)
    {
      if (renders[i] == null || renders[i].material == null)
      {
        Debug.LogWarning("renders[" + i + "]erro");
        continue;
      }
      renders[i].material = nebulas[nebIDs[i]];
      renders[i].material.SetColor("_TintColor", getColor(cb.type)[nebIDs[i]]);
    }
    //旋转值
    // A quarter turn a step; this form of RotateAround takes radians.
    transform.RotateAround(Vector3.up, 90 * float.Parse(nebulaTypeID[4].ToString()) * Mathf.Deg2Rad);
  }
}
