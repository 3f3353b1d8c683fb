// Plain stand-in for the Unity engine (platform): AndroidJavaClass/AndroidJavaObject calls
// go to Engine.AndroidHandler(java class, member, args); Social.localUser asks the same handler.
using System;
using System.Globalization;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // A field read (GetStatic) reaches the handler with args null; an AndroidJavaObject result the
    // handler does not give (null or a class name string) becomes an object of that class name, by
    // default "<class>.<field>".
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public void Call(string methodName, params object[] args) => Engine.CallAndroid(m_className, methodName, args ?? new object[0]);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) =>
            As<ReturnType>(Engine.CallAndroid(m_className, methodName, args ?? new object[0]), methodName);
        public FieldType GetStatic<FieldType>(string fieldName) => As<FieldType>(Engine.CallAndroid(m_className, fieldName, null), fieldName);

        T As<T>(object result, string member)
        {
            if (result is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(result as string ?? m_className + "." + member);
            return result == null ? default(T) : (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        sealed class LocalUser : ILocalUser
        {
            public string id => Engine.CallAndroid("Social", "id", null) as string ?? "";
            public string userName => Engine.CallAndroid("Social", "userName", null) as string ?? "";
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile { }
}
