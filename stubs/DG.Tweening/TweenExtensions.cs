// Stands in for DOTween: the chained settings (OnComplete, SetDelay, SetLoops, Append...) and the controls (Kill, WaitForCompletion).
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Settings, chained before the tween starts; each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>Called once the final value is set, after the last loop (never for infinite loops).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        /// <summary>Seconds to wait before the tween starts (and reads its start value).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.startupDone) t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>Number of loops (-1: forever), keeping the loop type.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
            => t == null ? t : t.SetLoops(loops, t.loopType);

        /// <summary>Number of loops (-1: forever) and how each loop starts (see LoopType).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.startupDone || t.parent != null) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>The end value becomes start + end value, the start read when the tween starts.</summary>
        public static T SetRelative<T>(this T t) where T : Tween => t.SetRelative(true);

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null && !t.startupDone) t.isRelative = isRelative;
            return t;
        }

        /// <summary>Adds the tween at the end of the sequence, which takes control of it (its delay becomes a gap
        /// before it; an infinite loop count becomes 1). Does nothing once the sequence has started.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || t == null || t == s || !t.active || t.parent != null || s.startupDone) return s;
            t.parent = s;
            t.sequencePosition = s.duration + t.delay;
            t.delay = 0f;
            if (t.loops < 0) t.loops = 1;
            s.children.Add(t);
            s.duration = t.sequencePosition + t.FullDuration;
            return s;
        }

        /// <summary>Adds a pause at the end of the sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && !s.startupDone) s.duration += interval;
            return s;
        }
    }

    /// <summary>Controls on a tween.</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween (quiet on null); with <paramref name="complete"/> it first jumps to its end and
        /// fires OnComplete. A tween inside a sequence goes only with its sequence.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.parent != null) return;
            t.DoKill(complete);
        }

        /// <summary>Tweens play from creation, so this only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        /// <summary>For a coroutine's yield: waits while the tween is alive and not complete.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null) return null;
            return DOTween.EnsureRunner().StartCoroutine(WaitWhileRunning(t));
        }

        static IEnumerator WaitWhileRunning(Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }
}
