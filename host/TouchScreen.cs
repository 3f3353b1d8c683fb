// Stands in for more of the touch screen and the display: `drag <dx> <dy>` and `pinch <delta>` (FingerGestures),
// `click <object>` (the OnClick NGUI sends to a widget touched), `look <object>[:<Component>]` (where an object is
// and what it carries, or a component's plain values, for an NguiRootContext its model's bound values),
// `load <scene>` (opens a scene, as the editor would), `select <list> <index>` (a tap on an item of a bound
// list or of a pop-up list), `slide <slider> <value>` (a slider dragged to that value, 0 to 1, and the finger lifted), `tapat <object> <x> <y> <z>` (a tap on that local point of an object) and `drop <item> <surface>` (an NGUI drag-and-drop item carried onto a surface, or an object that
// moves with a drag, TBDragToMove, carried onto another; objects by name or parent/child path).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class TouchScreen
    {
        public static string Run(string cmd, string arg)
        {
            string[] a = arg.Split(' ');
            Func<int, float> num = i => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (cmd)
            {
                case "drag": FingerGestures.Drag(new Vector2(num(0), num(1))); return "dragged " + arg;
                case "pinch": FingerGestures.Pinch(num(0)); return "pinched " + arg;
                case "load": Application.LoadLevel(arg); return null;
                case "select": return Screens.Select(a[0], int.Parse(a[1]));
                case "slide":
                    UIProgressBar bar = Screens.Find(a[0])?.GetComponent<UIProgressBar>();
                    if (bar == null) return "no slider " + a[0];
                    bar.value = num(1);
                    bar.OnDragEnd();
                    return "slid " + a[0] + " to " + bar.value;
                case "tapat":
                    GameObject target = Screens.Find(a[0]);
                    if (target == null) return "no object " + a[0];
                    FingerGestures.Tap(target, target.transform.TransformPoint(new Vector3(num(1), num(2), num(3))));
                    return null;
                case "drop":
                    UIDragDropItem item = Screens.Find(a[0]) == null ? null : Screens.Find(a[0]).GetComponent<UIDragDropItem>();
                    TBDragToMove mover = Screens.Find(a[0]) == null ? null : Screens.Find(a[0]).GetComponent<TBDragToMove>();
                    if (item == null && mover != null && a.Length > 1 && Screens.Find(a[1]) != null)
                    {
                        mover.DragTo(Screens.Find(a[1]).transform.position);
                        return "dragged " + a[0] + " onto " + a[1];
                    }
                    if (item == null) return "no drag item " + a[0];
                    item.Drop(a.Length > 1 ? Screens.Find(a[1]) : null);
                    return "dropped " + arg;
                case "click":
                    GameObject go = Screens.Find(arg);
                    if (go == null) return "no object " + arg;
                    go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    return null;
                default: return Look(arg);
            }
        }

        static string Look(string arg)
        {
            int colon = arg.LastIndexOf(':');
            string name = colon < 0 ? arg : arg.Substring(0, colon);
            GameObject go = Screens.Find(name) ?? Engine.AllObjects.FirstOrDefault(o => o.name == name);
            if (go == null) return "no object " + name;
            Transform t = go.transform;
            if (colon < 0)
                return go.name + " active=" + go.activeInHierarchy + " position=" + t.position + " rotation=" + t.eulerAngles
                    + " components: " + string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name));
            Component comp = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == arg.Substring(colon + 1));
            if (comp == null) return "no " + arg.Substring(colon + 1) + " on " + name;
            List<string> lines = new List<string> { go.name + ":" + comp.GetType().Name };
            NguiRootContext root = comp as NguiRootContext;
            if (root != null && root.Context != null)
                foreach (KeyValuePair<string, string> p in root.Context.Show("")) lines.Add("  " + p.Key + " = " + p.Value);
            for (Type type = comp.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (MemberInfo m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    FieldInfo f = m as FieldInfo;
                    PropertyInfo p = m as PropertyInfo;
                    Type vt = f != null ? f.FieldType : p != null && p.CanRead && p.GetIndexParameters().Length == 0 ? p.PropertyType : null;
                    if (vt == null || !(vt.IsPrimitive || vt.IsEnum || vt == typeof(string) || vt == typeof(Vector3) || vt == typeof(Vector2) || vt == typeof(Color))) continue;
                    try { lines.Add("  " + m.Name + " = " + (f != null ? f.GetValue(comp) : p.GetValue(comp))); }
                    catch (Exception) { }
                }
            return string.Join("\n", lines);
        }
    }
}
