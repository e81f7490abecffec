// Stand-in for DOTween (DG.Tweening): the DO* shortcut tweens on Unity components, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(object target, float end, float d, Func<float> get, Action<float> set)
            => new Tweener(target, d, new[] { end }, () => new[] { get() }, v => set(v[0]));

        static Tweener V2(object target, Vector2 end, float d, Func<Vector2> get, Action<Vector2> set)
            => new Tweener(target, d, new[] { end.x, end.y }, () => { var a = get(); return new[] { a.x, a.y }; }, v => set(new Vector2(v[0], v[1])));

        static Tweener V3(object target, Vector3 end, float d, Func<Vector3> get, Action<Vector3> set)
            => new Tweener(target, d, new[] { end.x, end.y, end.z }, () => { var a = get(); return new[] { a.x, a.y, a.z }; }, v => set(new Vector3(v[0], v[1], v[2])));

        static Vector3 With(Vector3 v, int axis, float x) => axis == 0 ? new Vector3(x, v.y, v.z) : new Vector3(v.x, x, v.z);
        static Vector2 With(Vector2 v, int axis, float x) => axis == 0 ? new Vector2(x, v.y) : new Vector2(v.x, x);

        /// <summary>
        /// DOMove, DOMoveY, DOLocalMove and its X and Y forms, and the DOAnchorPos shortcuts below,
        /// take no snapping argument here, unlike DOTween, where an optional bool rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d) => V3(t, end, d, () => t.position, v => t.position = v);
        public static Tweener DOMoveY(this Transform t, float end, float d) => F(t, end, d, () => t.position.y, y => t.position = With(t.position, 1, y));
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) => V3(t, end, d, () => t.localPosition, v => t.localPosition = v);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d) => F(t, end, d, () => t.localPosition.x, x => t.localPosition = With(t.localPosition, 0, x));
        public static Tweener DOLocalMoveY(this Transform t, float end, float d) => F(t, end, d, () => t.localPosition.y, y => t.localPosition = With(t.localPosition, 1, y));
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(t, end, d, () => t.localScale, v => t.localScale = v);
        public static Tweener DOScale(this Transform t, float end, float d) => DOScale(t, new Vector3(end, end, end), d);

        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            var tw = V3(t, end, d, () => t.eulerAngles, v => t.eulerAngles = v);
            tw.plugOptions.shortestAngle = mode == RotateMode.Fast;
            return tw;
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float d) => F(t, end, d, () => t.anchoredPosition.x, x => t.anchoredPosition = With(t.anchoredPosition, 0, x));
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d) => F(t, end, d, () => t.anchoredPosition.y, y => t.anchoredPosition = With(t.anchoredPosition, 1, y));
        public static Tweener DOAnchorMax(this RectTransform t, Vector2 end, float d) => V2(t, end, d, () => t.anchorMax, v => t.anchorMax = v);
        public static Tweener DOAnchorMin(this RectTransform t, Vector2 end, float d) => V2(t, end, d, () => t.anchorMin, v => t.anchorMin = v);
        public static Tweener DOPivot(this RectTransform t, Vector2 end, float d) => V2(t, end, d, () => t.pivot, v => t.pivot = v);

        public static Tweener DOFade(this Graphic g, float end, float d) => F(g, end, d, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; });
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) => F(r, end, d, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; });

        // Kills the running tweens whose target is this component; complete=true first sets their end values.
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
    }
}
