// Stands in for DOTween: the tween base classes and the timing (delay, loops, completion) they share.
using System;

namespace DG.Tweening
{
    /// <summary>A tweener or a sequence. Set up through the extension methods; it starts playing on the next
    /// update of the hidden "[DOTween]" object and is dropped once complete or killed.</summary>
    public abstract class Tween
    {
        internal object target;             // what DOKill / DOTween.Kill match: the object the shortcut was called on
        internal float duration;            // one loop, without the delay
        internal float delay;
        internal int loops = 1;             // -1 = forever
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal TweenCallback onComplete;

        internal bool active = true;        // false once killed or done
        internal bool startupDone;          // start values captured (first update after the delay)
        internal bool isComplete;
        internal float elapsedDelay;
        internal float elapsed;             // time played after the delay, all loops together
        int shownLoop;

        internal Sequence parent;           // the sequence that took the tween over, if any
        internal float sequencePosition;    // where it starts inside that sequence

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Captures the start values.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at <paramref name="fraction"/> (0..1 of one loop, not eased yet), after
        /// <paramref name="increments"/> incremental loops.</summary>
        internal abstract void Render(float fraction, int increments);

        /// <summary>True when the target (or, for a sequence, a nested tween's target) has been destroyed.</summary>
        internal virtual bool TargetGone() => target is UnityEngine.Object o && o == null;

        /// <summary>Advances a running (not nested) tween by one frame's time: the delay first, then the tween.</summary>
        internal void Advance(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;      // the rest of the frame's time goes to the tween
                elapsedDelay = delay;
            }
            Goto(elapsed + dt);
        }

        /// <summary>Shows the tween at <paramref name="time"/> after its delay (all loops together); fires
        /// OnComplete when this reaches the end of the last loop.</summary>
        internal void Goto(float time)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            bool wasComplete = isComplete;
            float full = FullDuration;
            elapsed = Math.Clamp(time, 0f, full);
            bool atEnd = duration <= 0f || elapsed >= full;
            int loop = atEnd ? Math.Max(loops, 1) - 1 : (int)(elapsed / duration);
            float fraction = atEnd ? 1f : (elapsed - loop * duration) / duration;
            if (loop > shownLoop) Show(shownLoop, 1f);   // finish the loop that was left, then rewind
            Show(loop, fraction);
            shownLoop = loop;
            isComplete = loops >= 0 && atEnd;
            if (isComplete && !wasComplete) DOTween.Fire(onComplete);
        }

        void Show(int loop, float fraction)
        {
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(backwards ? 1f - fraction : fraction, loopType == LoopType.Incremental ? loop : 0);
        }

        /// <summary>Stops the tween; with <paramref name="complete"/> it first jumps to its end and fires OnComplete
        /// (not for infinite loops, nor when the target is gone).</summary>
        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && loops >= 0 && !isComplete && !TargetGone())
            {
                try { Goto(FullDuration); }
                catch (Exception e) { DOTween.TargetFailed(e); }
            }
            Stop();
        }

        internal virtual void Stop() => active = false;
    }

    /// <summary>A tween of one value (or of a shortcut's own effect), driven by its startup and render delegates.</summary>
    public class Tweener : Tween
    {
        internal Action onStartup;
        internal Action<float, int> onRender;   // (fraction of the loop, not eased; incremental loops done)

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        internal override void Startup() => onStartup?.Invoke();
        internal override void Render(float fraction, int increments) => onRender(fraction, increments);
    }
}
