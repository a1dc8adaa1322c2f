// Stand-in for the DG.Tweening tween library (not served by any registry): a small tween engine
// driven by the engine's frames, with the shortcuts the scripts call, the named eases' curves,
// delays, relative moves, loops (Restart, Yoyo, -1 = forever), sequences, kill and completion.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    /// <summary>
    /// Only these nine eases exist in this stub, while DOTween's Ease enum has many more, such as
    /// InSine, OutCubic, InOutElastic and OutBounce.
    /// </summary>
    public enum Ease { Linear, OutSine, InOutSine, InQuad, OutQuad, InQuart, OutQuart, InBack, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, started, killed, completed, sequenced;
        internal float elapsed;
        internal TweenCallback onComplete;

        /// <summary>One loop's length plus the delay; forever when loops is -1.</summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal abstract void Startup();
        /// <summary>Sets the target at a time inside the tween (delay excluded).</summary>
        internal abstract void Goto(float time);

        internal void Advance(float dt)
        {
            if (killed || completed) return;
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started) { started = true; Startup(); }
            float time = elapsed - delay;
            if (loops >= 0 && time >= duration * loops) Complete();
            else Goto(time);
        }

        internal void Complete()
        {
            if (completed || killed) return;
            if (!started) { started = true; Startup(); }
            Goto(loops < 0 ? duration : duration * loops);
            if (killed) return;
            completed = true;
            var call = onComplete;
            if (call != null) Engine.Run(() => call());
        }

        /// <summary>Progress through one loop, 0 to 1, with Restart or Yoyo applied.</summary>
        internal float LoopProgress(float time, out int loop)
        {
            if (duration <= 0) { loop = Math.Max(loops - 1, 0); return 1; }
            loop = (int)(time / duration);
            float p = time / duration - loop;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; p = 1; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            return p;
        }
    }

    /// <summary>A tween of one value between its start (read when it starts) and its end.</summary>
    public class Tweener : Tween
    {
        readonly Func<float[]> getter;
        readonly Action<float[], float> apply; // values, then the loop's raw progress
        float[] start, end;
        readonly float[] endValue;

        internal Tweener(object target, float duration, Func<float[]> getter, float[] endValue, Action<float[], float> apply)
        {
            this.target = target; this.duration = duration; this.getter = getter; this.endValue = endValue; this.apply = apply;
            DOTween.active.Add(this);
        }

        internal override void Startup()
        {
            start = getter();
            end = relative ? endValue.Select((v, i) => v + start[i]).ToArray() : endValue;
        }

        internal override void Goto(float time)
        {
            float p = LoopProgress(time, out int loop);
            float e = Eases.Evaluate(ease, p);
            var values = new float[start.Length];
            for (int i = 0; i < start.Length; i++)
            {
                float offset = loopType == LoopType.Incremental ? (end[i] - start[i]) * loop : 0;
                values[i] = start[i] + (end[i] - start[i]) * e + offset;
            }
            // A destroyed target ends its tween without completion, as the library's safe mode does.
            if (target is UnityEngine.Object o && !o) { killed = true; return; }
            apply(values, p);
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float last;

        internal Sequence() { ease = Ease.Linear; DOTween.active.Add(this); }

        internal void Add(Tween t)
        {
            t.sequenced = true;
            DOTween.active.Remove(t);
            items.Add((duration, t));
            duration += t.FullDuration;
        }

        internal void AddInterval(float interval) => duration += interval;

        internal override void Startup() { }

        internal override void Goto(float time)
        {
            // SetEase has no effect on a sequence here, since its time is taken straight from
            // LoopProgress without an ease; DOTween eases a sequence's whole timeline.
            float p = LoopProgress(time, out _) * duration;
            if (p < last)
            {
                // A new loop: the nested tweens go back to their start, the last one first.
                foreach (var (at, t) in Enumerable.Reverse(items))
                    if (t.started && !t.killed) t.Goto(0);
                last = 0;
            }
            foreach (var (at, t) in items)
            {
                if (t.killed || p < at) continue;
                float local = p - at - t.delay;
                if (local < 0) continue;
                if (!t.started) { t.started = true; t.Startup(); }
                float end = t.duration * t.loops;
                t.Goto(Math.Min(local, end));
                if (local >= end && last - at - t.delay < end && t.onComplete != null) Engine.Run(() => t.onComplete());
            }
            last = p;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween() { Engine.onLateUpdate += Update; }
        static void Update()
        {
            foreach (var t in active.ToList()) t.Advance(Time.deltaTime);
            active.RemoveAll(t => t.completed || t.killed);
        }

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object target, bool complete = false)
        {
            var list = active.Where(t => Equals(t.target, target) && !t.killed).ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
    }

    public sealed class TweenCompletion : CustomYieldInstruction
    {
        readonly Tween tween;
        internal TweenCompletion(Tween tween) { this.tween = tween; }
        public override bool keepWaiting => tween != null && !tween.completed && !tween.killed;
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete();
            t.killed = true;
        }
        /// <summary>
        /// Returns the tween unchanged: tweens here run from creation and cannot be paused, so
        /// there is nothing to start, whereas in DOTween Play resumes a paused tween.
        /// </summary>
        public static Tween Play(this Tween t) => t;
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenCompletion(t);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool relative = true) where T : Tween { t.relative = relative; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
    }

    /// <summary>A component that moves its object along a path drawn in the editor; nothing calls it.</summary>
    public class DOTweenPath : MonoBehaviour { }
}
