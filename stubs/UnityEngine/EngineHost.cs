// Stand-in for Unity's engine (UnityEngine): EngineHost, the frame loop, scenes, prefabs, pointer delivery and trace the host drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Drives Unity-style frames from static state: each Step advances time, then runs Start,
    /// Update, due scheduled actions, coroutines, DOTween and LateUpdate, then the deferred
    /// destroys and any requested scene load, in that order. Unlike Unity, time moves only when the
    /// host calls Step, Run or RunUntil, by a fixed dt, and nothing is rendered.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static bool TemplateMode => s_templateDepth > 0;
        static int s_templateDepth;
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static string s_pendingScene;

        sealed class Sched { public double due; public Action act; public Object owner; public string name; }
        static readonly List<Sched> s_sched = new List<Sched>();

        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>();

        public static List<string> TraceLines { get; } = new List<string>();
        public static bool EchoTrace;
        public static string CurrentScene { get; private set; }
        public static GameObject[] RootObjects => Roots.ToArray();

        public static void Trace(string line)
        {
            TraceLines.Add(line);
            if (EchoTrace) Console.WriteLine(line);
        }

        // An exception in a script is reported like Unity does (logged) and the frame goes on.
        internal static void Fault(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Trace("exception: " + e);
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (Exception e) { Fault(e); return null; }
        }

        // ---- paths ----
        static string s_persistent;
        public static string RepoRoot { get; } = FindRepo();
        static string FindRepo()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }
        public static string PersistentDataPath
        {
            get => s_persistent ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string e && e.Length > 0 ? e : Path.Combine(RepoRoot, ".persistent");
            set { s_persistent = value; PlayerPrefs.Reload(); }
        }

        // ---- registry ----
        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { s_prefabs[resourcesPath] = build; s_templates.Remove(resourcesPath); }

        internal static GameObject Template(string path)
        {
            if (s_templates.TryGetValue(path, out var t)) return t;
            if (!s_prefabs.TryGetValue(path, out var build)) return null;
            s_templateDepth++;
            try { t = build(); }
            finally { s_templateDepth--; }
            if (t != null) { t.m_template = true; Roots.Remove(t); }
            return s_templates[path] = t;
        }

        // Active objects' components, depth first over the roots (a snapshot).
        internal static List<Component> ActiveComponents()
        {
            var list = new List<Component>();
            foreach (var r in Roots.ToArray()) Collect(r, list);
            return list;
        }
        static void Collect(GameObject g, List<Component> list)
        {
            if (!g.m_active || g.m_destroyed) return;
            list.AddRange(g.m_comps);
            foreach (var c in g.transform.m_children) Collect(c.gameObject, list);
        }

        // ---- scenes ----
        internal static void RequestScene(string name) => s_pendingScene = name;
        public static void LoadScene(string name) => RequestScene(name);
        public static void LoadSceneNow(string name)
        {
            s_pendingScene = null;
            // Unlike Unity's LoadScene, which completes later, the old roots are destroyed and the
            // new scene's builder runs within this call.
            foreach (var r in Roots.ToArray()) if (!r.m_dontDestroy) DestroyNow(r);
            CurrentScene = name;
            s_scenes.TryGetValue(name, out var build);
            Trace("scene: " + name + (build == null ? " (no builder)" : ""));
            build?.Invoke();
        }

        // ---- destroy ----
        internal static void DestroyLater(Object o, float t)
        {
            if (!o) return;
            if (t > 0) Schedule(t, () => DestroyLater(o, 0));
            else if (!s_pendingDestroy.Contains(o)) s_pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go) DestroyObject(go);
            else if (o is Transform) Trace("log: Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                c.Sleep(true);
                if (c.m_awoken) Call(c, Magic.Of(c.GetType()).OnDestroy);
                c.m_go.m_comps.Remove(c);
                c.m_destroyed = true;
            }
            else o.m_destroyed = true;
        }

        static void DestroyObject(GameObject go)
        {
            if (go.m_dying) return;
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (var g in all) g.m_dying = true;
            if (go.activeInHierarchy) go.Deactivated();
            foreach (var g in all)
                foreach (var c in g.m_comps.ToArray())
                    if (c.m_awoken && !c.m_destroyed) Call(c, Magic.Of(c.GetType()).OnDestroy);
            var t = go.transform;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t); else Roots.Remove(go);
            foreach (var g in all)
            {
                foreach (var c in g.m_comps) { if (c is MonoBehaviour mb) mb.StopAllCoroutines(); c.m_destroyed = true; }
                g.m_destroyed = true;
            }
        }
        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.transform.m_children) Subtree(c.gameObject, into);
        }

        // ---- time and the frame loop ----
        public static void Schedule(float delay, Action a) => Schedule(delay, a, null, null);
        internal static void Schedule(float delay, Action a, Object owner, string name) =>
            s_sched.Add(new Sched { due = Time.s_time + delay, act = a, owner = owner, name = name });

        public static void Step(float dt = 1 / 30f)
        {
            Time.Advance(dt);
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var c in ActiveComponents())
                {
                    if (c.m_started || !c.m_live || c.m_destroyed) continue;
                    c.m_started = true; any = true;
                    var start = Magic.Of(c.GetType()).Start;
                    if (start == null) continue;
                    var r = Call(c, start);
                    if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
                if (!any) break;
            }
            foreach (var c in ActiveComponents())
                if (c.m_started && c.m_live && !c.m_destroyed) Call(c, Magic.Of(c.GetType()).Update);
            var due = s_sched.FindAll(s => s.due <= Time.s_time + 1e-5);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (var s in due)
                if (s_sched.Remove(s))
                {
                    try { s.act(); } catch (Exception e) { Fault(e); }
                }
            foreach (var co in Coroutines.ToArray())
                if (!co.m_done && co.Ready()) co.Advance();
            try { DG.Tweening.DOTween.Step(Time.deltaTime); } catch (Exception e) { Fault(e); }
            foreach (var c in ActiveComponents())
                if (c.m_started && c.m_live && !c.m_destroyed) Call(c, Magic.Of(c.GetType()).LateUpdate);
            for (int guard = 0; s_pendingDestroy.Count > 0 && guard < 100; guard++)
            {
                var list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (s_pendingScene != null) LoadSceneNow(s_pendingScene);
        }

        public static void Run(float seconds, float dt = 1 / 30f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Step(dt);
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds = 120)
        {
            double end = Time.s_time + maxSeconds - 1e-5;
            while (!cond())
            {
                if (Time.s_time >= end) return false;
                Step();
            }
            return true;
        }

        public static void Pause(bool paused)
        {
            foreach (var c in ActiveComponents())
                if (c.m_live) Call(c, Magic.Of(c.GetType()).OnApplicationPause, new object[] { paused });
        }

        public static void Reset()
        {
            s_pendingScene = null;
            foreach (var r in Roots.ToArray()) DestroyNow(r);
            Roots.Clear();
            foreach (var t in s_templates.Values) if (t != null) t.m_destroyed = true;
            s_templates.Clear();
            s_pendingDestroy.Clear();
            s_sched.Clear();
            Coroutines.Clear();
            s_templateDepth = 0;
            DG.Tweening.DOTween.KillAll();
            Input.Clear();
            Time.Clear();
            Random.InitState(0);
            TraceLines.Clear();
            CurrentScene = null;
            PlayerPrefs.Reload();
        }

        // ---- pointer ----
        public static Vector3 ScreenPos(GameObject go)
        {
            var cam = Camera.main;
            var p = go.transform.position;
            return cam != null ? cam.WorldToScreenPoint(p) : Camera.Map(p, Vector3.zero);
        }

        public static void SetPointer(Vector3 screenPos, bool pressed) => Input.Set(screenPos, pressed);

        public static bool PointerDown(GameObject go) => Deliver<IPointerDownHandler>(go, true, null, h => h.Item1.OnPointerDown(h.Item2));
        public static bool PointerUp(GameObject go) => Deliver<IPointerUpHandler>(go, false, null, h => h.Item1.OnPointerUp(h.Item2));
        public static bool Click(GameObject go) => Deliver<IPointerClickHandler>(go, null, null, h => h.Item1.OnPointerClick(h.Item2));
        public static bool BeginDrag(GameObject go, Vector3 screenPos) => Deliver<IBeginDragHandler>(go, true, screenPos, h => h.Item1.OnBeginDrag(h.Item2));
        public static bool Drag(GameObject go, Vector3 screenPos) => Deliver<IDragHandler>(go, true, screenPos, h => h.Item1.OnDrag(h.Item2));
        public static bool EndDrag(GameObject go, Vector3 screenPos) => Deliver<IEndDragHandler>(go, false, screenPos, h => h.Item1.OnEndDrag(h.Item2));

        // Sets the mouse state, then calls the handlers on the first object from go up its parents that has an active, enabled one.
        static bool Deliver<T>(GameObject go, bool? press, Vector3? at, Action<(T, PointerEventData)> call) where T : class
        {
            if (!go) return false;
            var pos = at ?? ScreenPos(go);
            Input.Set(pos, press ?? Input.GetMouseButton(0));
            // An object whose own Graphic is not a raycast target is not hit: the pointer moves, no handler gets it.
            if (go.m_comps.Exists(c => c is UI.Graphic g && !g.raycastTarget)) return false;
            // The pointer position is never raycast, so the named object gets the event even when
            // something covers it, and a Graphic that is not a raycast target blocks the event
            // instead of letting it through to what lies beneath, as it does in Unity.
            for (var t = go.transform; t != null; t = t.m_parent)
            {
                var hs = t.gameObject.m_comps.FindAll(c => c is T && c.m_live && !c.m_destroyed);
                if (hs.Count == 0) continue;
                // This data's eventSystem is null, unlike Unity, whose input module fills it in
                // with the EventSystem that raised the event.
                var data = new PointerEventData(null) { position = pos, pointerPress = go, pointerDrag = go };
                foreach (var h in hs)
                    try { call(((T)(object)h, data)); } catch (Exception e) { Fault(e); }
                return true;
            }
            return false;
        }
    }
}
