/*
 * Drives a Unity scene from text commands: Run hands each line to Line, then calls Settle. Line
 * splits the command and waits through Find or WaitNext until its targets exist and nothing blocks
 * input. It then traces the command, acts through EngineHost's pointer, drag and timing calls, and
 * ends with 0.1 s of frames. Every pointer move gets its own frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // Runs input-script lines: tap, drag, hold, scrub, wait, next, pause, resume (see README).
    // Pointer commands first wait (running frames) until their objects are found and no BlockLayer covers the Canvas.
    public static class Script
    {
        const float FindTimeout = 30, NextTimeout = 120;

        public static void Run(IEnumerable<string> lines)
        {
            foreach (var l in lines) Line(l);
            Settle();
        }

        public static void Line(string line)
        {
            // Null separators split on any whitespace and drop empty pieces, so a blank line or
            // one starting with # does nothing.
            var p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#")) return;
            GameObject a = null, b = null;
            bool two = p[0] is "drag" or "scrub";
            // Targets are found before the trace line, as is the Next button, so a command is
            // traced only once its objects exist and input is free.
            if (two || p[0] is "tap" or "hold") a = Find(p, 1);
            if (two) b = Find(p, 2);
            if (p[0] == "next") WaitNext();
            EngineHost.Trace("> " + line.Trim());
            switch (p[0])
            {
                case "tap": Tap(a); break;
                // A numeric fourth token is the seconds to stay at B before release; any other
                // fourth token is a third path, read from the token array. "drag /A /B 1.5" stays
                // 1.5 s, while "drag /A /B /C" stays 0 and goes on to /C.
                case "drag": Drag(a, b, p.Length > 3 && Num(p[3]) ? F(p[3]) : 0, p.Length > 3 && !Num(p[3]) ? p : null); break;
                case "hold":
                    EngineHost.PointerDown(a);
                    EngineHost.Run(F(p[2]));
                    EngineHost.PointerUp(a);
                    break;
                case "scrub": Scrub(a, b); break;
                case "wait": EngineHost.Run(F(p[1])); break;
                case "next": Tap(NextButton().gameObject); break;
                case "pause": EngineHost.Pause(true); break;
                case "resume": EngineHost.Pause(false); break;
                default: throw new ArgumentException("unknown command: " + line);
            }
            EngineHost.Run(0.1f);
        }

        // Runs frames until the trace and scene stay the same for 3 s, at most 10 s.
        public static void Settle()
        {
            string last = null;
            float quiet = 0;
            // This allows at most 20 rounds of 0.5 s. The first round only sets last, so stopping
            // needs six equal readings after it: at least seven rounds, or 3.5 s.
            for (float t = 0; t < 10 && quiet < 3; t += 0.5f)
            {
                EngineHost.Run(0.5f);
                string now = EngineHost.TraceLines.Count + EngineHost.CurrentScene;
                quiet = now == last ? quiet + 0.5f : 0;
                last = now;
            }
        }

        /// <summary>
        /// Invariant culture reads a dot as the decimal point whatever the locale, and text that is
        /// not a number throws.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static bool Blocked => GameObject.Find("/Canvas/BlockLayer2") != null;

        static GameObject Find(string[] p, int i)
        {
            if (p.Length <= i) throw new ArgumentException("missing PATH in: " + string.Join(" ", p));
            GameObject g = null;
            // The lambda keeps the last lookup in g, so on timeout the message tells a path never
            // found from one found but covered.
            if (!EngineHost.RunUntil(() => (g = GameObject.Find(p[i])) != null && !Blocked, FindTimeout))
                throw new InvalidOperationException(g == null ? "not found: " + p[i] : "blocked: " + string.Join(" ", p));
            return g;
        }

        // Pointer down, a frame, then up and click: scripts that read Input see the press and the release.
        public static void Tap(GameObject g)
        {
            EngineHost.PointerDown(g);
            EngineHost.Step();
            EngineHost.PointerUp(g);
            EngineHost.Click(g);
            EngineHost.Step();
        }

        static bool Num(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        // `drag A B C` goes on from B to C in the same drag; C is looked up once B is reached (it may show meanwhile).
        static void Drag(GameObject a, GameObject b, float stay, string[] via = null)
        {
            Vector3 p0 = EngineHost.ScreenPos(a), p1 = EngineHost.ScreenPos(b);
            EngineHost.BeginDrag(a, p0);
            EngineHost.Step();
            Move(a, p0, p1);
            // The second leg runs from B to C, and EndDrag releases at C. Finding C may run frames
            // while the drag is still held.
            if (via != null) Move(a, p0 = p1, p1 = EngineHost.ScreenPos(Find(via, 3)));
            EngineHost.Run(stay);
            EngineHost.EndDrag(a, p1);
            EngineHost.Step();
        }

        /// <summary>
        /// Ten steps at 10% to 100% of the way, one frame each; the start point is not sent again,
        /// and the last step lands exactly on to.
        /// </summary>
        static void Move(GameObject a, Vector3 from, Vector3 to)
        {
            for (int i = 1; i <= 10; i++)
            {
                EngineHost.Drag(a, Vector3.Lerp(from, to, i / 10f));
                EngineHost.Step();
            }
        }

        // Drags a back and forth over b's area in rows close enough for the painters' brush to cover it.
        static void Scrub(GameObject a, GameObject b)
        {
            var cam = UnityEngine.Camera.main;
            Bounds area = AreaOf(b);
            Vector3 lo = cam.WorldToScreenPoint(area.min), hi = cam.WorldToScreenPoint(area.max);
            float w = hi.x - lo.x, h = hi.y - lo.y;
            // Rows are spaced about 0.3 of the shorter side apart, 6 to 40 of them. A 200 by 100
            // area gives 100/30 = 3.3, rounded up to 4 and raised to 6; a 50 by 400 area gives
            // 400/15 = 26.7, so 27. Max(1, ...) keeps the divisor at least 0.3 for a flat area.
            int rows = Mathf.Clamp((int)Math.Ceiling(h / (0.3f * Math.Max(1, Math.Min(w, h)))), 6, 40);
            Vector3 p = EngineHost.ScreenPos(a);
            EngineHost.BeginDrag(a, p);
            EngineHost.Step();
            for (int r = 0; r < rows; r++)
                for (int i = 0; i <= 8; i++)
                {
                    // Rows alternate direction, with nine points each at eighths of the width, so
                    // the path snakes without jumping back across.
                    float fx = r % 2 == 0 ? i / 8f : 1 - i / 8f;
                    p = new Vector3(lo.x + w * fx, lo.y + h * (r + 0.5f) / rows, p.z);
                    EngineHost.Drag(a, p);
                    EngineHost.Step();
                }
            EngineHost.EndDrag(a, p);
            EngineHost.Step();
        }

        static Bounds AreaOf(GameObject b)
        {
            // The area comes from the first source present: a 2D collider, then the sprite's
            // bounds scaled and offset from the position, then a RectTransform's size, else a unit
            // box. Only position and scale are used.
            var col = b.GetComponent<Collider2D>();
            if (col != null) return col.bounds;
            var sr = b.GetComponent<SpriteRenderer>();
            Vector3 s = b.transform.lossyScale, c = b.transform.position;
            if (sr != null && sr.sprite != null)
                return new Bounds(c + Vector3.Scale(sr.sprite.bounds.center, s), Vector3.Scale(sr.sprite.bounds.size, s));
            var size = b.transform is RectTransform rt ? (Vector3)rt.sizeDelta : Vector3.one;
            return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
        }

        static void WaitNext()
        {
            if (!EngineHost.RunUntil(() => !Blocked && NextButton() != null, NextTimeout))
                throw new InvalidOperationException("next: no Next button within " + NextTimeout + " s");
        }

        /// <summary>
        /// Takes the first active btnNext among all TalkUIController objects, or null when none is
        /// shown.
        /// </summary>
        static Button NextButton() => UnityEngine.Object.FindObjectsOfType<TalkUIController>()
            .Select(t => t.btnNext).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy);
    }
}
