// Stand-in for Unity's engine (UnityEngine): the Object base (name, destroyed == null, Destroy, Instantiate as a deep copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Implemented by field values (UnityEvent) that Instantiate must copy with references remapped into the copy.
    public interface ICloneWithRemap { object CloneFor(Func<object, object> remap); }

    public class Object
    {
        string m_name;
        internal bool m_destroyed;
        public virtual string name { get => m_name; set => m_name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.m_destroyed, bn = b is null || b.m_destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.m_destroyed;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && m_destroyed);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => EngineHost.DestroyLater(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineHost.DestroyLater(obj, t);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        /// <summary>
        /// Called on a child object, this marks the root of its hierarchy, while Unity applies
        /// DontDestroyOnLoad only to root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in EngineHost.ActiveComponents()) if (c is T t) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineHost.ActiveComponents().FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false);

        static T Clone<T>(T original, Transform parent, bool worldStays) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // An object that is not on a game object is copied shallowly here, so its reference
            // fields, arrays and lists stay shared with the original, unlike Unity, which copies
            // its serialized data.
            if (srcGo == null) { var o = (T)original.MemberwiseClone(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo, map);
            Func<object, object> remap = v => v is Object u && map.TryGetValue(u, out var m) ? m : v;
            foreach (var kv in map)
                if (kv.Key is Component sc) CopyFields(sc, kv.Value, sc.GetType(), remap, 0);
            root.name = srcGo.name + "(Clone)";
            Transform st = srcGo.transform, rt = root.transform;
            if (parent != null) rt.SetParent(parent, false);
            if (parent == null || worldStays) { rt.position = st.position; rt.localScale = st.lossyScale; rt.rotation = st.rotation; }
            foreach (var kv in map)
                if (kv.Key is GameObject g) ((GameObject)kv.Value).m_active = g.m_active;
            if (root.activeInHierarchy) root.Activated();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.m_active = false;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.CopyLocalFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.m_comps.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                var n = go.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                map[c] = n;
            }
            foreach (var ch in src.transform.m_children.ToArray())
                CopyTree(ch.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly HashSet<Type> s_coreTypes = new HashSet<Type> {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(object) };

        static void CopyFields(object src, object dst, Type type, Func<object, object> remap, int depth)
        {
            for (var t = type; t != null && !s_coreTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields without SerializeField are copied as well, while Unity's
                    // Instantiate copies only serialized fields and leaves the others as the
                    // copy's constructor set them.
                    if (f.IsNotSerialized) continue;
                    if (TryCopy(f.GetValue(src), f.FieldType, remap, depth, out var v)) f.SetValue(dst, v);
                }
        }

        // Value types, strings, engine objects (remapped), arrays/lists of them, ICloneWithRemap and own [Serializable]
        // classes are copied; any other reference keeps what the copy's field initializer made.
        static bool TryCopy(object v, Type declared, Func<object, object> remap, int depth, out object result)
        {
            result = v;
            // A null field of an own [Serializable] class stays null in the copy, while Unity's
            // serializer fills such a field with a new instance.
            if (v == null) return Copyable(declared);
            var vt = v.GetType();
            if (vt.IsValueType || v is string) return true;
            if (v is Object) { result = remap(v); return true; }
            if (v is ICloneWithRemap cr) { result = cr.CloneFor(remap); return true; }
            if (v is Array arr)
            {
                var et = vt.GetElementType();
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    na.SetValue(TryCopy(arr.GetValue(i), et, remap, depth, out var e) ? e : arr.GetValue(i), i);
                result = na; return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var x in (IList)v) nl.Add(TryCopy(x, et, remap, depth, out var e) ? e : x);
                result = nl; return true;
            }
            if (IsOwnSerializable(vt) && depth < 8)
            {
                object n;
                try { n = Activator.CreateInstance(vt, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(vt); }
                CopyFields(v, n, vt, remap, depth + 1);
                result = n; return true;
            }
            return false;
        }

        static bool Copyable(Type t) => t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            || typeof(ICloneWithRemap).IsAssignableFrom(t) || IsOwnSerializable(t);

        static bool IsOwnSerializable(Type t) => t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }
}
