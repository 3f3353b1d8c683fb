/*
 * Draws a line between two map points with a LineRenderer, either straight or as an arch that can
 * be tilted about its own axis. Instances come from two prefabs, and initName names each line
 * after its type and both ends, so StringsManager.deleteString can later find lines by that name.
 */
using UnityEngine;
public class StarStringBehaviour : MonoBehaviour
{
  public Vector3 startPos = new Vector3();
  public Vector3 endPos = new Vector3();
  public LineRenderer lineRender;
  /// <summary>
  /// The curve uses SEGMENT_COUNT + 1 points, with t running from 0 to 1 in steps of 1/20.
  /// </summary>
  private int SEGMENT_COUNT = 20;

  public static StarStringBehaviour loadInstance()
  {
    GameObject go = ResourcesLoader.loadInstance("StarString", Vector3.zero, Quaternion.identity);
    go.hideFlags = HideFlags.None;
    go.name = "string";
    return go.GetComponent<StarStringBehaviour>();
  }

  public static StarStringBehaviour loadAllianceInstance()
  {
    GameObject go = ResourcesLoader.loadInstance("AllianceString", Vector3.zero, Quaternion.identity);
    go.hideFlags = HideFlags.None;
    go.name = "string";
    return go.GetComponent<StarStringBehaviour>();
  }

  /// <summary>
  /// Tiling repeats the texture along the line. A height of zero draws a straight two-point line;
  /// any other height draws the curve. Nothing happens without a LineRenderer.
  /// </summary>
  public void Draw(Vector3 start, Vector3 end, int high, Color color, int angle, float Tiling)
  {
    if (lineRender != null)
    {
      lineRender.material.SetTextureScale("_MainTex", new Vector2(Tiling, 1));
      lineRender.material.SetColor("_TintColor", color);

      if (high != 0)
      {
        DrawCurve(start, end, high, angle);
      }
      else
      {
        lineRender.SetVertexCount(2);
        lineRender.SetPosition(0, start);
        lineRender.SetPosition(1, end);
      }
    }
  }

  // Use this for initialization
  void Start()
  {
    startPos = endPos = Vector3.zero;
    if (lineRender == null)
    {
      lineRender = GetComponent<LineRenderer>();
    }
  }

  public void initName(string startCorpsID, string endCorpsID, bool isAttack)
  {
    // For example, an attack line from A to B is named "1_A-B".
    gameObject.name = (isAttack == true ? "1" : "0") + ("_") + (startCorpsID) + ("-") + (endCorpsID);
  }
	
	// Update is called once per frame
  void Update()
  {

  }

  public void DrawCurve(Vector3 p1, Vector3 p2, int high, int angle = 0)
  {
    if (!lineRender)
    {
      lineRender = GetComponent<LineRenderer>();
    }
    // The control point sits above the midpoint at y = high, an absolute height. Since the curve
    // is quadratic, its peak reaches the average of the ends' heights and high, e.g. 5 for ends at
    // 0 and high 10.
    Vector3 p0 = (p1 + p2) * 0.5f;
    Vector3 pControl = new Vector3(p0.x, high, p0.z);
    float num_angle = 0.017453292f * angle;
    float cos = Mathf.Cos(num_angle);
    float sin = Mathf.Sin(num_angle);
    Vector3 o = Vector3.Normalize(p2 - p1);

    Vector3 diff = Vector3.zero;
    for (int i = 1; i <= SEGMENT_COUNT + 1; i++)
    {
      float t = (float)(i - 1) / SEGMENT_COUNT;
      Vector3 point = CalculateCubicBezierPoint(t, p1, pControl, p2);
      // Rotation about o runs through the origin, so the whole curve is shifted back by the first
      // point's offset. That makes it turn about the line from p1 along o, leaving both ends in
      // place; 0 and 360 degrees skip the rotation.
      if (angle != 0 && angle != 360)
      {
        Vector3 rotatedPoint = RotateAroundVector(point, o, cos, sin);
        if (i == 1)
        {
          diff = rotatedPoint - point;
        }
        point = rotatedPoint - diff;
      }
      lineRender.SetVertexCount(i);
      lineRender.SetPosition(i - 1, point);

    }
  }

  //向量旋转处理：绕向量o，旋转点p
  public static Vector3 RotateAroundVector(Vector3 p, Vector3 o, float c, float s)
  {
    // Rodrigues' rotation formula
    Vector3 point = Vector3.zero;
    // o must be a unit vector, and c and s are the cosine and sine of the angle.
    point.x = ((((o.x * o.x) * (1f - c)) + c) * p.x) + ((((o.x * o.y) * (1f - c)) - (o.z * s)) * p.y)
      + ((((o.x * o.z) * (1f - c)) + (o.y * s)) * p.z);
    point.y = ((((o.y * o.x) * (1f - c)) + (o.z * s)) * p.x) + ((((o.y * o.y) * (1f - c)) + c) * p.y)
      + ((((o.y * o.z) * (1f - c)) - (o.x * s)) * p.z);
    point.z = ((((o.x * o.z) * (1f - c)) - (o.y * s)) * p.x) + ((((o.y * o.z) * (1f - c)) + (o.x * s)) * p.y)
      + ((((o.z * o.z) * (1f - c)) + c) * p.z);
    return point;
  }
  //由起始点、控制点和终止点画出贝塞尔曲线//求B(t)的值，代公式
  private Vector3 CalculateCubicBezierPoint(float t, Vector3 p1, Vector3 pControl, Vector3 p2)
  {
    // Computes u²·p1 + 2ut·pControl + t²·p2, a quadratic Bezier whose ends are p1 at t = 0 and p2
    // at t = 1.
    float u = 1 - t;
    float tt = t * t;
    float uu = u * u;
    Vector3 p = uu * p1;
    p += 2 * u * t * pControl;
    p += tt * p2;
    return p;
  }
}
