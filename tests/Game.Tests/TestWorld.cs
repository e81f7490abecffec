using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Plugins.Billing;
using QUAROBEX;
using UnityEngine;
using Xunit;

// One engine for the whole process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // A fresh engine per test: a temp persistent folder, the host's builders registered, the game's statics cleared.
    // new TestWorld("MapScene") loads at once; new TestWorld() lets a test set PlayerPrefs first, then Load(scene).
    // Dispose fails the test if a script threw (trace "exception:"), unless AllowExceptions.
    public sealed class TestWorld : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        public bool AllowExceptions;

        public TestWorld(string scene = null)
        {
            Directory.CreateDirectory(Dir);
            EngineHost.EchoTrace = false;
            EngineHost.PersistentDataPath = Dir;
            EngineHost.Reset();
            BillingService.ClearForTest();
            BasePageManager.sharedData.Clear();
            MapPageManager.lvInCount = 0;
            Events.Clear();
            Registry.RegisterAll();
            if (scene != null) Load(scene);
        }

        // Messenger's listeners by event name.
        public static IDictionary Events => (IDictionary)typeof(Messenger).GetField("m_events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public TestWorld Load(string scene)
        {
            EngineHost.LoadSceneNow(scene);
            return this;
        }

        // Script lines through the host's runner (tap PATH, drag PATH PATH, next, wait S, ...).
        public void Run(params string[] lines)
        {
            foreach (var l in lines) Script.Line(l);
        }

        public void Wait(float seconds) => EngineHost.Run(seconds);
        public bool Until(Func<bool> cond, float maxSeconds = 60) => EngineHost.RunUntil(cond, maxSeconds);
        public static GameObject Find(string path) => GameObject.Find(path);
        public static T Get<T>(string path) where T : Component => GameObject.Find(path)?.GetComponent<T>();
        public string Scene => EngineHost.CurrentScene;
        public System.Collections.Generic.List<string> Trace => EngineHost.TraceLines;

        public void Dispose()
        {
            var errors = Trace.Where(l => l.StartsWith("exception:")).ToList();
            EngineHost.Reset();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
            if (!AllowExceptions && errors.Count > 0) throw new Xunit.Sdk.XunitException(string.Join("\n", errors));
        }
    }
}
