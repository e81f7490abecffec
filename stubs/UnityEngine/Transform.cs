// Stand-in for Unity's engine (UnityEngine): Transform and RectTransform (position and scale through parents; rotation kept as a value).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_pos, m_scale = Vector3.one, m_euler;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int i) => m_children[i];
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            for (var a = p; a != null; a = a.m_parent) if (a == this) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this); else EngineHost.Roots.Remove(go);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else if (!go.m_template && !go.m_destroyed) EngineHost.Roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                rotation = wr;
            }
            bool now = go.activeInHierarchy;
            if (was && !now) go.Deactivated();
            else if (!was && now) go.Activated();
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 localPosition { get => m_pos; set => m_pos = value; }
        public Vector3 position
        {
            get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos);
            set => m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 localScale { get => m_scale; set => m_scale = value; }
        public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
        /// <summary>
        /// Rotation is left out here, unlike Unity's TransformPoint, which also rotates the point,
        /// so children of rotated parents land elsewhere than in Unity.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 d = w - position, s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        public Quaternion localRotation { get => Quaternion.Euler(m_euler); set => m_euler = value.eulerAngles; }
        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 localEulerAngles
        {
            get => new Vector3(Mathf.Repeat(m_euler.x, 360), Mathf.Repeat(m_euler.y, 360), Mathf.Repeat(m_euler.z, 360));
            set => m_euler = value;
        }
        public Vector3 eulerAngles
        {
            get => m_parent == null ? localEulerAngles : rotation.eulerAngles;
            set { if (m_parent == null) m_euler = value; else rotation = Quaternion.Euler(value); }
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetSiblingIndex(int i)
        {
            // A root transform is left where it is here, while Unity reorders it among the scene's
            // root objects.
            if (m_parent == null) return;
            var l = m_parent.m_children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(i, 0, l.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal virtual void CopyLocalFrom(Transform s) { m_pos = s.m_pos; m_scale = s.m_scale; m_euler = s.m_euler; }

        // AddComponent<RectTransform>() swaps the plain Transform for a RectTransform in place.
        internal void ReplaceWith(Transform n)
        {
            var go = gameObject;
            n.m_go = go;
            n.CopyLocalFrom(this);
            n.m_parent = m_parent;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = n;
            foreach (var c in m_children) { c.m_parent = n; n.m_children.Add(c); }
            m_children.Clear();
            go.m_comps[0] = n;
            m_destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f), anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_pos.x, m_pos.y);
            set => m_pos = new Vector3(value.x, value.y, m_pos.z);
        }
        internal override void CopyLocalFrom(Transform s)
        {
            base.CopyLocalFrom(s);
            if (s is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
    }
}
