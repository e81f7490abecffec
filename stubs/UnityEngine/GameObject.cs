// Stand-in for Unity's engine (UnityEngine): GameObject with components, active state and Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's component list with the Transform added first, and spreads SetActive
    /// through the children by waking or sleeping their components. Objects built while a prefab
    /// template is being made are kept out of the roots and count as inactive in the hierarchy, so
    /// none of their components wake.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_comps = new List<Component>();
        internal bool m_active = true, m_template, m_dontDestroy, m_dying;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_template = EngineHost.TemplateMode;
            AddRaw(typeof(Transform));
            if (!m_template) EngineHost.Roots.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)m_comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy
        {
            get
            {
                for (var g = this; g != null; g = g.transform.m_parent?.gameObject)
                    if (!g.m_active || g.m_template) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // Calling SetActive on a destroyed object is silently ignored here, while Unity throws
            // a MissingReferenceException.
            if (m_active == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_active = value;
            bool now = activeInHierarchy;
            if (was && !now) Deactivated();
            else if (!was && now) Activated();
        }

        // This object just became active in the hierarchy: wake its components and active children.
        internal void Activated()
        {
            foreach (var c in m_comps.ToArray())
                if (!c.m_destroyed && activeInHierarchy) c.Wake();
            foreach (var ch in transform.m_children.ToArray())
                if (ch.gameObject.m_active && ch.gameObject.activeInHierarchy) ch.gameObject.Activated();
        }

        internal void Deactivated()
        {
            foreach (var c in m_comps.ToArray()) c.Sleep(true);
            foreach (var ch in transform.m_children.ToArray())
                if (ch.gameObject.m_active) ch.gameObject.Deactivated();
        }

        internal Component AddRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.m_go = this;
            m_comps.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_type) == null) AddComponent(rc.m_type);
            var c = AddRaw(t);
            if (activeInHierarchy) c.Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_comps) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => m_comps.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.m_comps) if (c is T t) list.Add(t);
            foreach (var ch in g.transform.m_children) Collect(ch.gameObject, inactive, list);
        }
        /// <summary>
        /// Unlike Unity's default GetComponentInParent, which skips inactive objects, this also
        /// walks through inactive parents and returns their components.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// When no component has the method, nothing happens here, while Unity's default
        /// SendMessage logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in m_comps.ToArray())
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    MethodInfo m = null;
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == methodName && mi.GetParameters().Length <= 1) { m = mi; break; }
                    if (m == null) continue;
                    EngineHost.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                    break;
                }
        }

        // "/Name" finds a root; "A/B" a path from an object named A (roots first); "Name" any active object so named.
        public static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var r in EngineHost.Roots.ToArray())
            {
                var f = FindIn(r, parts, rooted);
                if (f != null) return f;
            }
            return null;
        }
        static GameObject FindIn(GameObject g, string[] parts, bool rootOnly)
        {
            if (!g.activeInHierarchy) return null;
            if (g.name == parts[0])
            {
                var t = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            if (rootOnly) return null;
            foreach (var ch in g.transform.m_children.ToArray())
            {
                var f = FindIn(ch.gameObject, parts, false);
                if (f != null) return f;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;
        public RequireComponent(Type type) { m_type = type; }
    }
}
