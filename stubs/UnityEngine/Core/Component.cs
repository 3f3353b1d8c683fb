// Plain stand-in for the Unity engine (components): Component, Behaviour and MonoBehaviour
// (coroutines and Invoke; the lifecycle calls themselves are made by UnityEngine.StandIn.Engine).
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Components throw MissingReferenceException once destroyed and forward tags and component
    /// lookups to their game object; behaviours and scripts hand enabling, coroutines and invokes
    /// to Engine.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_deferred;

        public GameObject gameObject => m_destroyed ? throw Missing() : m_gameObject;
        public Transform transform => m_destroyed ? throw Missing() : m_gameObject.m_transform;
        MissingReferenceException Missing() => new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        /// <summary>
        /// A tag that is not defined just compares unequal in this stub, unlike Unity, which
        /// throws.
        /// </summary>
        public bool CompareTag(string tag) => gameObject.tag == tag;

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true, m_enableCalled, m_started, m_ended;

        public bool enabled { get => m_enabled; set => Engine.SetEnabled(this, value); }
        public bool isActiveAndEnabled => m_enabled && m_awoken && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Engine.CallMethod(this, methodName, value, true, out bool found);
            if (result is IEnumerator routine) return Engine.StartCoroutine(this, routine, methodName);
            if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_root == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_method == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
