// Plain stand-in for the Unity engine (lifecycle): the object registry, Awake/OnEnable/
// Start/Update/OnDisable/OnDestroy calls, Destroy, messages by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();

        // While s_defer > 0 (a scene or a prefab being built) new components wait in s_created for Awake.
        static int s_defer;
        static List<Component> s_created = new List<Component>();

        internal static void Register(GameObject go) => s_objects.Add(go);
        internal static IEnumerable<GameObject> Live() { foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed) yield return go; }
        internal static bool IsTemplate(GameObject go) => go.m_transform.root.m_gameObject.m_template;

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.m_transform.m_children.ToArray())
                foreach (GameObject g in Subtree(child.m_gameObject)) yield return g;
        }

        internal static List<Object> FindOfType(Type type, bool firstOnly)
        {
            var list = new List<Object>();
            foreach (GameObject go in Live())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
                if (firstOnly && list.Count > 0) break;
            }
            return list;
        }

        static void BeginDefer() => s_defer++;
        static void EndDefer()
        {
            if (--s_defer > 0) return;
            List<Component> created = s_created;
            s_created = new List<Component>();
            foreach (Component c in created) c.m_deferred = false;
            foreach (Component c in created)
                if (!c.m_destroyed && c.m_gameObject.activeInHierarchy) AwakeComponent(c);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (s_defer > 0) { c.m_deferred = true; s_created.Add(c); }
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.m_transform;
            // Only the first type of each RequireComponent is added here; Unity also adds the
            // second and third types.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);
            Component c = CreateComponent(go, type);
            if (!c.m_deferred && go.activeInHierarchy) AwakeComponent(c);
            return c;
        }

        static void AwakeComponent(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                if (c is MonoBehaviour mb) { s_behaviours.Add(mb); Message(mb, "Awake"); }
            }
            if (c is Behaviour b && !b.m_destroyed && b.m_enabled && !b.m_enableCalled && b.m_gameObject.activeInHierarchy)
            {
                b.m_enableCalled = true;
                if (b is MonoBehaviour m) Message(m, "OnEnable");
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_enabled == value) return;
            b.m_enabled = value;
            if (!b.m_awoken || b.m_destroyed || !b.m_gameObject.activeInHierarchy) return;
            if (value && !b.m_enableCalled) { b.m_enableCalled = true; if (b is MonoBehaviour m) Message(m, "OnEnable"); }
            else if (!value && b.m_enableCalled) { b.m_enableCalled = false; if (b is MonoBehaviour m) Message(m, "OnDisable"); }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_active == value || go.m_destroyed) return;
            bool was = go.activeInHierarchy;
            go.m_active = value;
            ActiveChanged(go, was);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (!c.m_destroyed && !c.m_deferred && go.activeInHierarchy) AwakeComponent(c);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_active && go.activeInHierarchy) Activate(child.m_gameObject);
        }

        // Called once the object is no longer active in the hierarchy: OnDisable, and its coroutines stop.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour m) StopCoroutines(m, r => true);
                if (c is Behaviour b && b.m_enableCalled)
                {
                    b.m_enableCalled = false;
                    if (b is MonoBehaviour mb) Message(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.m_gameObject.m_active) Deactivate(child.m_gameObject);
        }

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (go == null) return;
            if (go.m_transform.m_parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_keep = true;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (Object.Alive(obj) && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        static void RunDestroyQueue()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] batch = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.m_enableCalled) { b.m_enableCalled = false; if (b is MonoBehaviour m) Message(m, "OnDisable"); }
                EndComponent(c);
                c.m_destroyed = true;
                c.m_gameObject.m_components.RemoveAll(x => (object)x == c);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            var tree = new List<GameObject>(Subtree(go));
            foreach (GameObject g in tree) foreach (Component c in g.m_components.ToArray()) EndComponent(c);
            foreach (GameObject g in tree) { g.m_destroyed = true; foreach (Component c in g.m_components) c.m_destroyed = true; }
            go.m_transform.Attach(null);
        }

        // OnDestroy; the component counts as destroyed once the whole object is gone.
        static void EndComponent(Component c)
        {
            if (c.m_destroyed || !(c is MonoBehaviour m) || m.m_ended) return;
            m.m_ended = true;
            StopCoroutines(m, r => true);
            CancelInvoke(m, null);
            if (m.m_awoken) Message(m, "OnDestroy");
        }

        // Script methods by name, any visibility, looked up from the script's class down to MonoBehaviour.
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
            return s_methods[(type, name)] = list.ToArray();
        }

        // Calls methodName with value when it takes one parameter, or with nothing when it takes none.
        internal static object CallMethod(MonoBehaviour target, string methodName, object value, bool withValue, out bool found)
        {
            MethodInfo pick = null;
            foreach (MethodInfo m in Methods(target.GetType(), methodName))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (withValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { pick = m; break; }
                if (ps.Length == 0 && pick == null) pick = m;
            }
            found = pick != null;
            if (pick == null) return null;
            return Invoke(target, pick, pick.GetParameters().Length == 1 ? new[] { value } : null);
        }

        static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        static void Message(MonoBehaviour b, string name)
        {
            object result = CallMethod(b, name, null, false, out bool found);
            if (result is IEnumerator routine && b.m_gameObject.activeInHierarchy) StartCoroutine(b, routine, null);
        }

        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed || !(c is MonoBehaviour m)) continue;
                CallMethod(m, methodName, value, true, out bool found);
                any |= found;
            }
            return any;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && !b.m_started && b.m_enableCalled) { b.m_started = true; Message(b, "Start"); }
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_started && b.m_enableCalled && Methods(b.GetType(), name).Length > 0) Message(b, name);
        }

        // Coroutines: started at once up to the first yield; resumed by the frame loop.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null."); return null; }
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.m_gameObject.m_name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.m_done)
            {
                if (c.m_stack.Count == 0) { c.m_done = true; return; }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_done = true; return; }
                if (c.m_done) return;
                if (!more) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                c.m_frame = s_frameCount;
                c.m_wait = y;
                if (y is WaitForSeconds w) c.m_until = s_time + w.m_seconds;
                else if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                return;
            }
        }

        static void ResumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed) { c.m_done = true; continue; }
                object w = c.m_wait;
                bool ready;
                // Yielded values not handled by name below resume on a later frame after Update,
                // so a yielded WaitForEndOfFrame waits into the next frame here, while Unity
                // resumes it at the end of the same frame.
                if (w is WaitForFixedUpdate) ready = fixedStep;
                else if (fixedStep) ready = false;
                else if (w is WaitForSeconds) ready = s_time >= c.m_until && c.m_frame < s_frameCount;
                else if (w is Coroutine other) ready = other.m_done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else ready = c.m_frame < s_frameCount;
                if (ready) Step(c);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_coroutines) if (c.m_owner == (object)owner && which(c)) c.m_done = true;
        }

        // Invoke and InvokeRepeating.
        sealed class Pending { public MonoBehaviour owner; public string method; public float time, rate; public int frame; }
        static readonly List<Pending> s_invokes = new List<Pending>();

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            s_invokes.Add(new Pending { owner = owner, method = method, time = s_time + delay, rate = rate, frame = s_frameCount });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_invokes.RemoveAll(p => p.owner == (object)owner && (method == null || p.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_invokes.Exists(p => p.owner == (object)owner && p.method == method);

        static void RunInvokes()
        {
            foreach (Pending p in s_invokes.ToArray())
            {
                if (p.owner.m_destroyed) { s_invokes.Remove(p); continue; }
                if (s_time < p.time || p.frame >= s_frameCount || !s_invokes.Contains(p)) continue;
                if (p.rate > 0f) p.time += p.rate; else s_invokes.Remove(p);
                CallMethod(p.owner, p.method, null, false, out bool found);
                if (!found) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
            }
        }
    }
}
