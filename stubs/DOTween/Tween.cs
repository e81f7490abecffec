// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and their settings, run on the stand-in engine's time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InOutSine, OutQuad, InQuart, OutQuart, InBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        public object target, id;
        public float timeScale = 1f;
        internal float delay, duration, elapsed;
        internal int loops = 1, lastLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, started, completed, killed, autoKill = true;
        internal TweenCallback onComplete;

        internal float FullDuration => delay + duration * Math.Max(loops, 1);
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal virtual void Startup() { }
        // e: eased progress of the current loop (plus the loop index for Incremental loops)
        internal abstract void Apply(float e);
        internal virtual void OnNewLoop() { }

        // Puts the tween at time t (counted from its creation, delay included).
        internal void Goto(float t)
        {
            if (t < delay) return;
            if (!started) { started = true; Startup(); }
            float p = t - delay;
            bool done = loops >= 0 && p >= duration * loops;
            int loop = 0; float f = 1f;
            if (done) loop = loops - 1;
            else if (duration > 0) { loop = (int)(p / duration); f = (p - loop * duration) / duration; }
            if (loop != lastLoop) { lastLoop = loop; OnNewLoop(); }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            float e = EaseEval.Eval(ease, f);
            Apply(loopType == LoopType.Incremental ? e + loop : e);
            if (done && !completed) { completed = true; onComplete?.Invoke(); }
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && loops >= 0 && !completed) Goto(FullDuration);
            killed = true;
            TweenManager.active.Remove(this);
        }

        public CustomYieldInstruction WaitForCompletion() => new WaitTween(this);

        class WaitTween : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitTween(Tween t) { this.t = t; }
            public override bool keepWaiting => !t.killed && !t.completed;
        }
    }

    // A tween of a value made of floats (a float, Vector2 or Vector3) read and written through a getter and setter.
    public class Tweener : Tween
    {
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        float[] from, to;
        public VectorOptions plugOptions;

        internal Tweener(object target, float duration, float[] to, Func<float[]> get, Action<float[]> set)
        {
            this.target = target; this.duration = duration; this.to = to; this.get = get; this.set = set;
            TweenManager.active.Add(this);
        }

        internal override void Startup()
        {
            from = get();
            for (int i = 0; i < to.Length; i++)
            {
                if (plugOptions.relative) to[i] += from[i];
                else if (plugOptions.shortestAngle) to[i] = from[i] + (((to[i] - from[i]) % 360f + 540f) % 360f - 180f);
            }
        }

        internal override void Apply(float e)
        {
            if (TargetGone) return;
            var v = new float[to.Length];
            for (int i = 0; i < v.Length; i++) v[i] = e == 1f ? to[i] : e == 0f ? from[i] : from[i] + (to[i] - from[i]) * e;
            set(v);
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; TweenManager.active.Add(this); }

        public Sequence Insert(float at, Tween t)
        {
            TweenManager.active.Remove(t);
            items.Add((at, t));
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }
        public Sequence Append(Tween t) { return Insert(duration, t); }

        internal override void Apply(float e)
        {
            float local = e * duration;
            foreach (var (at, t) in items.ToArray())
                if (!t.killed && local >= at) t.Goto(local - at);
        }

        internal override void OnNewLoop()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].t;
                t.completed = false; t.lastLoop = 0;
                if (t.started && !t.killed) { t.OnNewLoop(); t.Apply(0f); }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// Tweens here advance only when Step is called with a time delta, unlike DOTween, which
        /// updates every active tween by itself each frame; without Step calls no tween moves
        /// through time, and WaitForCompletion keeps waiting unless the tween is killed.
        /// </summary>
        public static void Step(float dt)
        {
            foreach (var t in TweenManager.active.ToArray())
            {
                if (t.killed || !t.playing || t.completed) continue;
                if (t.TargetGone) { t.Kill(); continue; }
                t.elapsed += dt * t.timeScale;
                t.Goto(t.elapsed);
                if (t.completed && t.autoKill) t.Kill();
            }
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.active.ToArray())
                if (!t.killed && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>
        /// KillAll here takes no complete flag, unlike DOTween's optional one, so the tweens it
        /// kills never jump to their end values or run OnComplete.
        /// </summary>
        public static int KillAll()
        {
            int n = TweenManager.active.Count;
            foreach (var t in TweenManager.active) t.killed = true;
            TweenManager.active.Clear();
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
    }

    static class EaseEval
    {
        const float S = 1.70158f;

        public static float Eval(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return 1f - u * u;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.InBack: return t * t * ((S + 1f) * t - S);
                case Ease.OutBack: return 1f + u * u * ((S + 1f) * u + S);
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }
}
