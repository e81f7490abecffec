// Stand-in for Unity's engine (UnityEngine): Component, the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;
        internal bool m_awoken, m_live, m_started; // Awake ran; OnEnable ran (not yet disabled); Start ran

        public GameObject gameObject => m_go;
        // Like Unity, a destroyed component's transform can no longer be reached.
        public Transform transform => m_destroyed && !(this is Transform) ? throw new NullReferenceException("The object of type " + GetType().Name + " has been destroyed but you are still trying to access it.") : m_go?.transform;
        public override string name { get => m_go?.name; set { if (m_go != null) m_go.name = value; } }
        internal virtual bool EnabledSelf => true;

        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public bool CompareTag(string t) => m_go.tag == t;
        public void SendMessage(string methodName) => m_go.SendMessage(methodName, null);

        // Awake (once) and OnEnable when the object is active in the hierarchy and the component enabled.
        internal void Wake()
        {
            var m = Magic.Of(GetType());
            if (!m_awoken)
            {
                m_awoken = true;
                EngineHost.Call(this, m.Awake);
            }
            if (!m_live && !m_destroyed && EnabledSelf && m_go.activeInHierarchy)
            {
                m_live = true;
                EngineHost.Call(this, m.OnEnable);
            }
        }

        internal void Sleep(bool stopCoroutines)
        {
            if (stopCoroutines && this is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!m_live) return;
            m_live = false;
            EngineHost.Call(this, Magic.Of(GetType()).OnDisable);
        }
    }
}
