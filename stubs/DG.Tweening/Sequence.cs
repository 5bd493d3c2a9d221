// Stands in for DOTween: a Sequence plays the tweens appended to it one after another.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>Made by DOTween.Sequence(); Append / AppendInterval build it before it starts. It owns the
    /// appended tweens: they run only through it and die with it. Its ease (Linear by default) applies to its timeline.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        float shownPosition;

        internal Sequence() => ease = Ease.Linear;

        internal override void Startup() { }   // nested tweens capture their start values when first reached

        internal override void Render(float fraction, int increments)
        {
            float position = EaseCurves.Evaluate(ease, fraction) * duration;
            if (position >= shownPosition)
                foreach (var child in children) Move(child, position, false);
            else                                // going back (a restarted or yoyo loop): undo the later tweens first
                for (int i = children.Count - 1; i >= 0; i--) Move(children[i], position, true);
            shownPosition = position;
        }

        static void Move(Tween child, float position, bool backwards)
        {
            if (!child.startupDone && (backwards || position < child.sequencePosition)) return;   // not reached yet
            float local = Math.Clamp(position - child.sequencePosition, 0f, child.FullDuration);
            if (!child.startupDone || local != child.elapsed) child.Goto(local);
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone()) return true;
            foreach (var child in children)
                if (child.TargetGone()) return true;
            return false;
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (var child in children) child.Stop();
        }
    }
}
