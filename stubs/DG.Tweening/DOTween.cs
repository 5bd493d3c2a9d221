// Stands in for DOTween: the static entry point and the tween manager, run by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Creates sequences and generic tweens, kills tweens by target, and keeps the running tweens.</summary>
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();   // running tweens, in creation order (not nested ones)
        internal static DOTweenComponent runner;

        /// <summary>An empty sequence; it plays from the next frame (Play() is not needed).</summary>
        public static Sequence Sequence() => Register(new Sequence());

        /// <summary>Tweens a Rect through a getter and a setter; its target (for Kill) is the setter's object.</summary>
        public static Tweener To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration)
            => TweenValues.OfRect(setter?.Target, getter, setter, endValue, duration);

        /// <summary>Kills the running tweens whose target is this very object; with <paramref name="complete"/> they first
        /// jump to their end and fire OnComplete. Returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            var found = tweens.FindAll(t => t.active && t.parent == null && object.ReferenceEquals(t.target, targetOrId));
            foreach (var t in found) t.DoKill(complete);
            return found.Count;
        }

        /// <summary>Drops every tween (the host calls it on a reset).</summary>
        internal static void ResetState()
        {
            foreach (var t in tweens) t.Stop();
            tweens.Clear();
            runner = null;
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            EnsureRunner();
            tweens.Add(tween);
            return tween;
        }

        /// <summary>The hidden object's component, made on the first tween; when a reset has destroyed it, the old
        /// tweens are dropped and a new one is made.</summary>
        internal static DOTweenComponent EnsureRunner()
        {
            if (runner == null)
            {
                ResetState();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            return runner;
        }

        /// <summary>One frame: advances each running tween; drops the finished, killed and orphaned ones.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.TargetGone()) { t.Stop(); continue; }   // stops without calling back
                try { t.Advance(deltaTime); }
                catch (Exception e) { TargetFailed(e); t.Stop(); }
                if (t.isComplete) t.Stop();
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        /// <summary>Runs a callback; an exception is logged so that the other tweens go on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogError("DOTween: a tween callback threw: " + e); }
        }

        /// <summary>A getter or setter threw (its target is unusable): as DOTween's safe mode, warn and stop the tween.</summary>
        internal static void TargetFailed(Exception e)
            => Debug.LogWarning("DOTween: a tween was stopped because its target could not be read or written: " + e.Message);
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The component on the hidden "[DOTween]" object (DontDestroyOnLoad): advances all tweens every frame
    /// by Time.deltaTime, and runs WaitForCompletion's coroutines.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            if (this == DOTween.runner) DOTween.Update(Time.deltaTime);
        }
    }
}
