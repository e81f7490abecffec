// Stand-in for Unity's engine (UnityEngine.Events): UnityEvent listener lists that survive Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase : ICloneWithRemap
    {
        // What a scene file would hold: a target object and a method name, with an optional fixed argument.
        class PersistentCall { public Object target; public string method; public object[] args; }

        List<PersistentCall> m_Persistent = new List<PersistentCall>();
        List<Delegate> m_Calls = new List<Delegate>();

        public void AddPersistentListener(Object target, string methodName, params object[] fixedArgs) =>
            m_Persistent.Add(new PersistentCall { target = target, method = methodName, args = fixedArgs });
        protected void Add(Delegate d) { if (d != null) m_Calls.Add(d); }

        // Runs the persistent calls (skipping destroyed targets); returns the runtime listeners to run next.
        protected Delegate[] InvokePersistent(params object[] args)
        {
            foreach (var p in m_Persistent.ToArray())
            {
                if (p.target == null) continue;
                object[] a = p.args.Length > 0 ? p.args : args;
                MethodInfo m = Find(p.target.GetType(), p.method, a.Length);
                if (m == null && p.args.Length == 0 && (m = Find(p.target.GetType(), p.method, 0)) != null) a = new object[0];
                if (m == null) throw new MissingMethodException(p.target.GetType().Name, p.method);
                m.Invoke(p.target, BindingFlags.DoNotWrapExceptions, null, a, null);
            }
            return m_Calls.ToArray();
        }

        static MethodInfo Find(Type t, string name, int argCount)
        {
            for (; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount) return m;
            return null;
        }

        // Instantiate: calls bound to (or with a fixed argument in) the copied hierarchy move to its copy; closures stay as they are.
        public object CloneFor(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in m_Persistent)
                copy.m_Persistent.Add(new PersistentCall { target = (remap(p.target) as Object) ?? p.target, method = p.method, args = Array.ConvertAll(p.args, remap.Invoke) });
            foreach (var d in m_Calls)
            {
                object other = d.Target is Object target ? remap(target) : null;
                copy.m_Calls.Add(other != null && !ReferenceEquals(other, d.Target) ? Delegate.CreateDelegate(d.GetType(), other, d.Method) : d);
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction a in InvokePersistent()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in InvokePersistent(arg0)) a(arg0); }
    }
}
