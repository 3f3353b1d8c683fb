// Plain stand-in for the Unity engine (GameObject): name, tag, layer, active state,
// components, SendMessage by reflection and the scene look-ups.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_active = true, m_template, m_keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_name = name;
            m_transform = new Transform { m_gameObject = this };
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform => m_destroyed ? throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.") : m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag that
        /// is not defined in the tag manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity only accepts layers 0 to 31 and logs an
        /// error for others.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => m_active;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_active || m_destroyed) return false;
                Transform p = m_transform.m_parent;
                return p == null ? !m_template : p.m_gameObject.activeInHierarchy;
            }
        }
        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (!c.m_destroyed && c is T t) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components) if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_transform.m_children)
            {
                T found = child.m_gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                T found = t.m_gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= Engine.Send(t.m_gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject go in Engine.Subtree(this)) if (go.activeInHierarchy) any |= Engine.Send(go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Only active objects are found. "a/b" walks down from an object named "a"; "/a/b" from a root.
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.Live())
            {
                if (go.m_name != parts[0] || !go.activeInHierarchy || (rootOnly && go.m_transform.m_parent != null)) continue;
                if (parts.Length == 1) return go;
                Transform t = go.m_transform.Find(parts[1]);
                if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined simply finds nothing in this stub, as in
        /// FindGameObjectsWithTag below, unlike Unity, which throws for such a tag.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.Live()) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.Live()) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Capsule and Cylinder get a MeshCollider in this stub, unlike Unity, which gives both
            // a CapsuleCollider; Plane and Quad get a MeshCollider in both.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<MeshCollider>();
            return go;
        }
    }
}
