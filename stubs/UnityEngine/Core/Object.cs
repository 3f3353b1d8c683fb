// Plain stand-in for the Unity engine (objects): UnityEngine.Object with Unity's null
// semantics for destroyed objects, Instantiate, Destroy, Find; the attributes and small enums.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        internal string m_name = "";

        public string name
        {
            get => this is Component c ? c.m_gameObject.m_name : m_name;
            set { if (this is Component c) c.m_gameObject.m_name = value; else m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool Alive(Object o) => (object)o != null && !o.m_destroyed;

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == (object)y) return true;
            if (!Alive(x)) return !Alive(y);
            return false;
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => Alive(exists);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.Keep(target);

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, null);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { var all = Engine.FindOfType(type, true); return all.Count > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindOfType(typeof(T), false).ConvertAll(o => (T)o).ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindOfType(type, false).ToArray();
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
    public enum Space { World = 0, Self = 1 }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped in this stub, unlike Unity, which keeps it as componentMenu and
        /// also offers a constructor taking an order.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type can be given in this stub, unlike Unity, which also has two- and
        /// three-type constructors filling m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
