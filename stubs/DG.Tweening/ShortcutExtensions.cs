// Stands in for DOTween: the Component / Transform shortcuts (DOKill, moves, scales, rotations, punch, jump).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on a Transform; each one's target is the Transform it was called on.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target is this component (see DOTween.Kill).</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenValues.OfVector3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenValues.OfFloat(target, () => target.position.x,
                x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenValues.OfVector3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenValues.OfFloat(target, () => target.localPosition.x,
                x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenValues.OfFloat(target, () => target.localPosition.y,
                y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenValues.OfFloat(target, () => target.localPosition.z,
                z => { var p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenValues.OfVector3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => TweenValues.OfFloat(target, () => target.localScale.x,
                x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => TweenValues.OfFloat(target, () => target.localScale.y,
                y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);

        /// <summary>Rotates the world rotation to the euler angles <paramref name="endValue"/> (see RotateMode).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, false);

        /// <summary>Rotates the local rotation to the euler angles <paramref name="endValue"/> (see RotateMode).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, true);

        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
                return TweenValues.OfEuler(target,
                    () => local ? target.localEulerAngles : target.eulerAngles,
                    v => { if (local) target.localEulerAngles = v; else target.eulerAngles = v; },
                    endValue, duration, shortest: mode == RotateMode.Fast);

            // LocalAxisAdd: tween an added euler amount from zero, applied to the start rotation.
            Quaternion start = Quaternion.identity;
            return TweenValues.OfVector3(target,
                () => { start = local ? target.localRotation : target.rotation; return Vector3.zero; },
                v =>
                {
                    var q = start * Quaternion.Euler(v);
                    if (local) target.localRotation = q; else target.rotation = q;
                },
                endValue, duration);
        }

        /// <summary>Punches the scale: swings around the start scale towards <paramref name="punch"/> and back, shrinking
        /// and alternating sides (about <paramref name="vibrato"/> swings a second, the far side limited by
        /// <paramref name="elasticity"/> 0..1), each longer than the one before; it ends at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            elasticity = Math.Clamp(elasticity, 0f, 1f);
            float strength = Length(punch);
            int swings = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / swings;
            var offsets = new Vector3[swings + 1];   // offsets[i]: where swing i ends, from the start scale (0 and last: zero)
            var ends = new float[swings + 1];        // ends[i]: when swing i ends, as a fraction of the whole
            float weights = swings * (swings + 1) / 2f, sum = 0f;
            for (int i = 1; i <= swings; i++)
            {
                sum += i;
                ends[i] = sum / weights;
                if (i == swings) break;
                offsets[i] = i == 1 ? punch : i % 2 == 0 ? Clamp(punch, strength * elasticity) * -1f : Clamp(punch, strength);
                strength -= decay;
            }

            Vector3 start = default;
            var t = new Tweener(target, duration);
            t.onStartup = () => start = target.localScale;
            t.onRender = (fraction, increments) =>
            {
                int i = 1;
                while (i < swings && fraction > ends[i]) i++;
                float e = EaseCurves.Evaluate(t.ease, (fraction - ends[i - 1]) / (ends[i] - ends[i - 1]));
                target.localScale = start + TweenValues.Lerp(offsets[i - 1], offsets[i], e);
            };
            return DOTween.Register(t);
        }

        /// <summary>Jumps the world position to <paramref name="endValue"/>: x and z move linearly, y moves (OutQuad) to
        /// endValue.y with <paramref name="numJumps"/> arcs of height <paramref name="jumpPower"/> on top.
        /// The returned Sequence's target is the Transform.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            numJumps = Math.Max(numJumps, 1);
            Vector3 start = default;
            var jump = new Tweener(target, duration) { ease = Ease.Linear };
            jump.onStartup = () => start = target.position;
            jump.onRender = (fraction, increments) =>
            {
                float halves = fraction * numJumps * 2f;          // each jump: half up, half down
                int half = Math.Min((int)halves, numJumps * 2 - 1);
                float h = halves - half;
                float arc = EaseCurves.Evaluate(Ease.OutQuad, half % 2 == 0 ? h : 1f - h);
                var p = new Vector3(TweenValues.Lerp(start.x, endValue.x, fraction),
                                    TweenValues.Lerp(start.y, endValue.y, EaseCurves.Evaluate(Ease.OutQuad, fraction)) + jumpPower * arc,
                                    TweenValues.Lerp(start.z, endValue.z, fraction));
                target.position = snapping ? TweenValues.Round(p) : p;
            };
            var s = DOTween.Sequence();
            s.target = target;
            s.Append(jump);
            return s;
        }

        static float Length(Vector3 v) => MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

        static Vector3 Clamp(Vector3 v, float maxLength)
        {
            float length = Length(v);
            return length > maxLength ? v * (maxLength / length) : v;
        }
    }
}
