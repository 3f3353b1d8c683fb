// Stands in for the touch screen and the display: a tap on a named object goes to FingerGestures; press,
// type, select and show reach the NData context of what is on screen (an open pop-up first, then the current
// screen, then the other screens shown beside it).
using System;
using System.Collections.Generic;
using System.Linq;
using EZData;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Screens
    {
        public static string Tap(string name)
        {
            GameObject go = Find(name);
            if (go == null) return "no object " + name;
            FingerGestures.Tap(go);
            return null;
        }

        public static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go != null) return go;
            return Engine.AllObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        }

        // The contexts on screen, front to back.
        public static List<NguiRootContext> OnScreen()
        {
            List<NguiRootContext> all = Engine.AllObjects.Where(o => o.activeInHierarchy)
                .Select(o => o.GetComponent<NguiRootContext>()).Where(r => r != null && r.Context != null).ToList();
            Func<NguiRootContext, int> rank = r => {
                if (r.GetComponent<Dialog_View>() != null || r.GetComponent<Input_View>() != null) return 0;
                if (r.GetComponent<Warning_View>() != null && r.GetComponent<Warning_View>().IsShown) return 0;
                TorleVan.UI.UIManager ui = TorleVan.UI.UIManager.current;
                if (ui != null && ui.currentUI == r.gameObject) return 1;
                TorleVan.UI.UIInterface view = r.GetComponent<TorleVan.UI.UIInterface>();
                if (view != null && !view.IsShown) return 9;
                return 2;
            };
            return all.Where(r => rank(r) < 9).OrderBy(rank).ToList();
        }

        public static string Press(string path)
        {
            foreach (NguiRootContext r in OnScreen())
                if (r.Context.Press(path)) return "pressed " + path + " on " + r.name;
            return "nothing to press at " + path;
        }

        public static string Type(string path, string text)
        {
            foreach (NguiRootContext r in OnScreen())
                if (r.Context.Type(path, text))
                {
                    // A field object named after the property takes the text too, which runs its onChange.
                    UIInput field = Find(path)?.GetComponent<UIInput>();
                    if (field != null) field.value = text;
                    return "typed into " + path + " on " + r.name;
                }
            return "no field at " + path;
        }

        // Selects item index of the bound list at path (-1 clears the selection), or of the pop-up list object of
        // that name, as a tap on the item does.
        public static string Select(string path, int index)
        {
            foreach (NguiRootContext r in OnScreen())
            {
                Collection list = r.Context.FindCollection(path, null);
                if (list == null) continue;
                list.SelectItem(index);
                return "selected " + path + "." + index + " on " + r.name;
            }
            // A pop-up list object: a tap on its item sets its value, which runs its onChange.
            GameObject go = Find(path);
            UIPopupList popup = go == null ? null : go.GetComponent<UIPopupList>();
            if (popup == null) return "no list at " + path;
            popup.value = popup.items[index];
            return "selected " + popup.value + " of " + path;
        }

        public static string Show(string path)
        {
            List<string> lines = new List<string>();
            foreach (NguiRootContext r in OnScreen())
            {
                List<KeyValuePair<string, string>> props = r.Context.Show(path);
                int dot = path.LastIndexOf('.');
                if (props == null && path != "")
                    props = r.Context.Show(dot < 0 ? "" : path.Substring(0, dot))?.Where(p => p.Key == path.Substring(dot + 1)).ToList();
                if (props == null || props.Count == 0) continue;
                lines.Add("[" + r.name + "]");
                foreach (KeyValuePair<string, string> p in props) lines.Add("  " + p.Key + " = " + p.Value);
                if (path != "") break;
            }
            return lines.Count == 0 ? "nothing at " + path : string.Join("\n", lines);
        }
    }
}
