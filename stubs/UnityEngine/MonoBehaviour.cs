// Stand-in for Unity's engine (UnityEngine): Behaviour, MonoBehaviour, magic-method lookup, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal override bool EnabledSelf => m_enabled;
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_destroyed || !gameObject.activeInHierarchy) return;
                if (value) Wake(); else Sleep(false);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy || m_destroyed)
            {
                EngineHost.Trace("log: Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.Coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.Coroutines.ToArray()) if (c.m_owner == this) c.Stop();
        }

        public void Invoke(string methodName, float time) =>
            EngineHost.Schedule(time, () => { if (this) SendTo(methodName); }, this, methodName);
        /// <summary>
        /// A name that matches no parameterless method is dropped here without any message, while
        /// Unity logs an error for such an Invoke.
        /// </summary>
        void SendTo(string methodName)
        {
            for (var t = GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { EngineHost.Call(this, m); return; }
            }
        }
    }

    // Magic methods found by reflection over the whole class chain (private ones too), cached per type.
    internal sealed class Magic
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause;
        static readonly Dictionary<Type, Magic> s_cache = new Dictionary<Type, Magic>();

        public static Magic Of(Type t)
        {
            if (s_cache.TryGetValue(t, out var m)) return m;
            m = new Magic
            {
                Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool)),
            };
            return s_cache[t] = m;
        }

        static MethodInfo Find(Type type, string name, params Type[] args)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    // A running coroutine: a stack of enumerators (nested IEnumerator yields) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        double m_until;
        int m_frame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }

        internal void Stop() { m_done = true; m_stack.Clear(); EngineHost.Coroutines.Remove(this); }

        internal bool Ready()
        {
            if (Time.frameCount <= m_frame) return false;
            switch (m_wait)
            {
                case WaitForSeconds _: return Time.s_time >= m_until - 1e-5;
                case Coroutine c: return c.m_done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        internal void Advance()
        {
            while (!m_done)
            {
                if (!m_owner || m_stack.Count == 0) { Stop(); return; }
                var top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.Fault(e); Stop(); return; }
                if (m_done) return;
                if (!more) { m_stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator sub && !(cur is CustomYieldInstruction)) { m_stack.Push(sub); continue; }
                m_wait = cur;
                m_frame = Time.frameCount;
                if (cur is WaitForSeconds w) m_until = Time.s_time + w.m_seconds;
                return;
            }
        }
    }
}
