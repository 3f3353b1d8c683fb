// Stand-in for iTween: value tweens that report each step by message (ValueTo), position shakes, smooth paths
// through a row of transforms (PutOnPath, PointOnPath, DrawPath as gizmo lines), and Stop. A running tween is an
// iTween component on the object it works for.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInOutCubic
    }

    float from, to, time = 1f, start;
    bool eased, shaking;
    string onUpdate;
    Vector3 amount, home;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            h[args[i]] = args[i + 1];
        return h;
    }

    // Tweens a number from "from" to "to" over "time" seconds, sending it to the object's "onupdate" method.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween t = Begin(target, args);
        t.from = System.Convert.ToSingle(args["from"]);
        t.to = System.Convert.ToSingle(args["to"]);
        t.eased = args.ContainsKey("easetype");
        t.onUpdate = args["onupdate"] as string;
    }

    // Shakes the object around where it is by up to amount, dying down over time seconds.
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween t = Begin(target, Hash("time", time));
        t.shaking = true;
        t.amount = amount;
        t.home = target.transform.position;
    }

    static iTween Begin(GameObject target, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        if (args.ContainsKey("time"))
            t.time = System.Convert.ToSingle(args["time"]);
        t.start = Time.time;
        return t;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            if (t.shaking)
                target.transform.position = t.home;
            Destroy(t);
        }
    }

    void Update()
    {
        float p = time > 0 ? Mathf.Clamp01((Time.time - start) / time) : 1f;
        if (shaking)
        {
            float k = 1f - p;
            transform.position = home + new Vector3(Random.Range(-amount.x, amount.x) * k, Random.Range(-amount.y, amount.y) * k, Random.Range(-amount.z, amount.z) * k);
            if (p >= 1f) transform.position = home;
        }
        else if (onUpdate != null)
        {
            float e = !eased ? p : p < 0.5f ? 4f * p * p * p : 1f - Mathf.Pow(-2f * p + 2f, 3f) / 2f;
            gameObject.SendMessage(onUpdate, from + (to - from) * e, SendMessageOptions.DontRequireReceiver);
        }
        if (p >= 1f)
            Destroy(this);
    }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    public static void PutOnPath(Transform target, Transform[] path, float percent)
    {
        target.position = PointOnPath(path, percent);
    }

    // A Catmull-Rom curve through the path's positions; percent 0..1 runs from the first to the last.
    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        int last = path.Length - 1;
        if (last == 0) return path[0].position;
        float f = Mathf.Clamp01(percent) * last;
        int i = Mathf.Min((int)f, last - 1);
        float t = f - i;
        Vector3 p0 = path[Mathf.Max(i - 1, 0)].position, p1 = path[i].position, p2 = path[i + 1].position, p3 = path[Mathf.Min(i + 2, last)].position;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
    }

    public static void DrawPath(Transform[] path, Color color)
    {
        if (path.Length < 2) return;
        Gizmos.color = color;
        Vector3 prev = PointOnPath(path, 0f);
        int steps = path.Length * 20;
        for (int s = 1; s <= steps; s++)
        {
            Vector3 next = PointOnPath(path, (float)s / steps);
            Gizmos.DrawLine(prev, next);
            prev = next;
        }
    }
}
