// Stand-in for the DG.Tweening shortcuts (DO… extension methods) and the eases' curves.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float[] V(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 P(float[] v) => new Vector3(v[0], v[1], v[2]);

        /// <summary>
        /// The snapping argument is ignored by every shortcut in this stub; in DOTween, true rounds
        /// the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => V(t.position), V(end), (v, e) => t.position = P(v));
        public static Tweener DOMoveX(this Transform t, float end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => new[] { t.position.x }, new[] { end }, (v, e) => { var p = t.position; p.x = v[0]; t.position = p; });
        public static Tweener DOMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => new[] { t.position.y }, new[] { end }, (v, e) => { var p = t.position; p.y = v[0]; t.position = p; });
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => V(t.localPosition), V(end), (v, e) => t.localPosition = P(v));
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => new[] { t.localPosition.x }, new[] { end }, (v, e) => t.localPosition = new Vector3(v[0], t.localPosition.y, t.localPosition.z));
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => new[] { t.localPosition.y }, new[] { end }, (v, e) => t.localPosition = new Vector3(t.localPosition.x, v[0], t.localPosition.z));
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => V(t.localScale), V(end), (v, e) => t.localScale = P(v));
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        /// <summary>Moves to the end with numJumps arcs of jumpPower height on the way.</summary>
        static Tweener Jump(Transform t, bool local, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            return new Tweener(t, duration, () => V(local ? t.localPosition : t.position), V(end), (v, p) =>
            {
                float jumps = p * Math.Max(numJumps, 1);
                float f = jumps - (float)Math.Floor(jumps);
                if (p >= 1) f = 0;
                var pos = P(v) + new Vector3(0, jumpPower * 4 * f * (1 - f), 0);
                if (local) t.localPosition = pos; else t.position = pos;
            });
        }
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(t, false, end, jumpPower, numJumps, duration);
        public static Tweener DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(t, true, end, jumpPower, numJumps, duration);

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            // WorldAxisAdd is handled here like LocalAxisAdd, turning around the object's own
            // axes; DOTween turns around the world axes for WorldAxisAdd.
            if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd)
            {
                Quaternion from = t.localRotation;
                return new Tweener(t, duration, () => { from = t.localRotation; return new[] { 0f, 0, 0 }; }, V(end),
                    (v, e) => t.localRotation = from * Quaternion.Euler(P(v)));
            }
            // FastBeyond360 also takes this shortest path, so an end of 360 from 0 gives d = 0 and
            // no turn at all, whereas DOTween's FastBeyond360 spins a full turn.
            return new Tweener(t, duration, () =>
            {
                // The shortest way round to each end angle.
                var s = t.localEulerAngles;
                float[] a = V(s), b = V(end);
                for (int i = 0; i < 3; i++) { float d = ((b[i] - a[i]) % 360 + 540) % 360 - 180; a[i] = b[i] - d; }
                return a;
            }, V(end), (v, e) => t.localRotation = Quaternion.Euler(P(v)));
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => new[] { t.anchoredPosition.x }, new[] { end }, (v, e) => t.anchoredPosition = new Vector2(v[0], t.anchoredPosition.y));
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            new Tweener(t, duration, () => new[] { t.anchoredPosition.y }, new[] { end }, (v, e) => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v[0]));

        public static Tweener DOFade(this SpriteRenderer r, float end, float duration) =>
            new Tweener(r, duration, () => new[] { r.color.a }, new[] { end }, (v, e) => { var c = r.color; c.a = v[0]; r.color = c; });
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            new Tweener(g, duration, () => new[] { g.color.a }, new[] { end }, (v, e) => { var c = g.color; c.a = v[0]; g.color = c; });

        /// <summary>Types the text out: the shown part grows with the eased progress.</summary>
        public static Tweener DOText(this Text text, string end, float duration, bool richTextEnabled = true) =>
            new Tweener(text, duration, () => new[] { 0f }, new[] { 1f }, (v, e) =>
                text.text = end.Substring(0, (int)Math.Round(end.Length * Mathf.Clamp01(v[0]))));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    /// <summary>The eases' curves (progress 0..1 to eased 0..1; the Back eases overshoot).</summary>
    static class Eases
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            double p = t, q = p - 1;
            switch (ease)
            {
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * p) - 1) / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - p, 4);
                case Ease.InBack: return (Overshoot + 1) * t * t * t - Overshoot * t * t;
                case Ease.OutBack: return (float)(1 + (Overshoot + 1) * q * q * q + Overshoot * q * q);
                default: return t;
            }
        }
    }
}
