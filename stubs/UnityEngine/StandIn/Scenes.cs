// Plain stand-in for the Unity engine (scenes and prefabs): scene loads through the host's
// SceneBuilder, inspector fields filled as a scene file would, prefab templates and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static readonly List<AsyncOperation> s_loads = new List<AsyncOperation>();

        public static bool LoadFirstScene(string name) { s_mainThread = Environment.CurrentManagedThreadId; return LoadScene(name); }

        // Old scene out (all but DontDestroyOnLoad roots and prefab templates), new scene built with
        // Awake held back, its unset inspector fields filled, then Awake/OnEnable for active objects.
        static bool LoadScene(string name)
        {
            foreach (GameObject go in Live())
                if (go.m_transform.m_parent == null && !go.m_keep && !go.m_template) DestroyGameObject(go);
            s_levelName = name;
            s_levelLoadTime = s_time;
            BeginDefer();
            bool ok = false;
            try
            {
                // Scene content comes from the host's SceneBuilder callback, not from a scene file
                // as in Unity; with no builder set, every load fails and logs the error below.
                ok = SceneBuilder != null && SceneBuilder(name);
                if (ok)
                {
                    var scene = s_created.FindAll(c => !c.m_destroyed && !IsTemplate(c.m_gameObject));
                    FillInspectorFields(scene, scene);
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDefer(); }
            if (!ok) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return ok;
        }

        internal static AsyncOperation QueueLoad(string name, bool thisFrame)
        {
            var op = new AsyncOperation { m_scene = name, m_frame = thisFrame ? int.MinValue : s_frameCount };
            s_loads.Add(op);
            return op;
        }

        // Loads run in order in a later frame; one held by allowSceneActivation = false stays at 0.9
        // and holds back those behind it.
        static void RunLoads()
        {
            while (s_loads.Count > 0)
            {
                AsyncOperation op = s_loads[0];
                if (op.m_frame >= s_frameCount) return;
                op.progress = 0.9f;
                if (!op.allowSceneActivation) return;
                s_loads.RemoveAt(0);
                LoadScene(op.m_scene);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // The template leaves the scene (inactive, not found by look-ups), gets its fields filled
        // within its own tree (blank children become part of it) and never gets Awake.
        public static GameObject MakePrefab(GameObject template)
        {
            bool was = template.activeInHierarchy;
            template.m_transform.Attach(null);
            template.m_template = true;
            if (was) Deactivate(template);
            var tree = new List<Component>();
            foreach (GameObject g in Subtree(template)) tree.AddRange(g.m_components);
            BeginDefer();
            try { FillInspectorFields(tree, tree); }
            finally { EndDefer(); }
            return template;
        }

        internal static Object ProvidePrefab(string name, Type type)
        {
            if (PrefabProvider == null) return null;
            BeginDefer();
            try { return PrefabProvider(name, type); }
            finally { EndDefer(); }
        }

        // Which fields Unity would serialize, and so fill in a scene and copy in Instantiate.
        static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly s_engine = typeof(Object).Assembly;

        static List<FieldInfo> SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != s_engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                        list.Add(f);
            return s_fields[type] = list;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Element(t.GetGenericArguments()[0]);
            return Element(t);
        }

        static bool Element(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == s_engine) return t.IsValueType;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System");
        }

        // Unset fields: string "", arrays and lists empty, [Serializable] classes a new instance,
        // GameObject/Transform a blank child named after the field, a component the scope's only one of
        // that type, else a blank child carrying a new one (whose own fields are filled in turn);
        // [HideInInspector] and LeftEmpty references stay null.
        static void FillInspectorFields(List<Component> components, List<Component> scope)
        {
            var work = new Queue<(Component, int)>();
            foreach (Component c in components) work.Enqueue((c, 0));
            while (work.Count > 0)
            {
                (Component c, int depth) = work.Dequeue();
                if (!c.m_destroyed && c.GetType().Assembly != s_engine) FillObject(c, c, scope, depth, 0, work);
            }
        }

        // Reference fields ("Class.field") the scene and prefab files leave empty (set at run time).
        public static readonly HashSet<string> LeftEmpty = new HashSet<string>();

        static void FillObject(object target, Component owner, List<Component> scope, int depth, int nest, Queue<(Component, int)> work)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                // A hidden field can't have been set in the inspector, nor one the host names as left
                // empty: their references stay null.
                if (typeof(Object).IsAssignableFrom(ft) && (f.IsDefined(typeof(HideInInspector), false) || LeftEmpty.Contains(f.DeclaringType.Name + "." + f.Name))) continue;
                object value = null;
                if (ft == typeof(string)) value = "";
                else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType) value = Activator.CreateInstance(ft);
                else if (ft == typeof(GameObject)) value = BlankChild(owner, f.Name);
                else if (ft == typeof(Transform)) value = BlankChild(owner, f.Name).m_transform;
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    Component only = null;
                    int count = 0;
                    foreach (Component s in scope) if (!s.m_destroyed && ft.IsInstanceOfType(s)) { only = s; count++; }
                    if (count == 1) value = only;
                    else if (!ft.IsAbstract && depth < 3 && !(depth > 0 && ft.IsInstanceOfType(owner)))
                    {
                        // Unity leaves an unassigned reference field null, but this stub fills it.
                        // Like the GameObject and Transform fields above, it makes a blank child
                        // of the owner named after the field and adds the component there. The new
                        // component and the child's other components are queued one level deeper,
                        // so nothing is added past depth 2.
                        Component added = AddComponent(BlankChild(owner, f.Name), ft);
                        foreach (Component c in added.m_gameObject.m_components) if (c != added && !(c is Transform)) work.Enqueue((c, depth + 1));
                        work.Enqueue((added, depth + 1));
                        value = added;
                    }
                }
                else if (!typeof(Object).IsAssignableFrom(ft) && ft.IsClass && nest < 7 && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(ft, true);
                    FillObject(value, owner, scope, depth, nest + 1, work);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        static GameObject BlankChild(Component owner, string name)
        {
            var go = new GameObject(name);
            go.m_transform.Attach(owner.m_gameObject.m_transform);
            return go;
        }

        // Instantiate: copies the object tree; serialized fields are copied deeply (arrays, lists,
        // [Serializable] classes), and references into the copied tree point at the copies.
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            if (source == null)
            {
                // Unity's Instantiate of an asset that is not a GameObject or component copies its
                // serialized data, so the copy gets lists and arrays of its own. MemberwiseClone
                // here shares every reference-typed field with the original instead.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyComponent(from, (Component)pair.Value, map);
            clone.m_name = source.m_name + "(Clone)";
            clone.m_transform.m_localPosition = position ?? source.m_transform.position;
            clone.m_transform.m_localRotation = rotation ?? source.m_transform.rotation;
            if (s_defer == 0 && clone.activeInHierarchy) Activate(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_name) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags };
            go.m_active = source.m_active;
            map[source] = go;
            map[source.m_transform] = go.m_transform;
            go.m_transform.m_localPosition = source.m_transform.m_localPosition;
            go.m_transform.m_localRotation = source.m_transform.m_localRotation;
            go.m_transform.m_localScale = source.m_transform.m_localScale;
            go.m_transform.Attach(parent);
            foreach (Component c in source.m_components)
                if (!(c is Transform) && !c.m_destroyed) map[c] = CreateComponent(go, c.GetType());
            foreach (Transform child in source.m_transform.m_children) CloneTree(child.m_gameObject, go.m_transform, map);
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
            to.hideFlags = from.hideFlags;
            if (from.GetType().Assembly != s_engine)
            {
                foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
                return;
            }
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int nest)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (nest > 7) return null;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, nest + 1), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CloneValue(item, map, nest + 1));
                return copy;
            }
            if (!Element(value.GetType())) return null;
            object instance = Activator.CreateInstance(value.GetType(), true);
            foreach (FieldInfo f in SerializedFields(value.GetType())) f.SetValue(instance, CloneValue(f.GetValue(value), map, nest + 1));
            return instance;
        }
    }
}
