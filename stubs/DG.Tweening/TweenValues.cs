// Stands in for DOTween: the value plumbing (start capture, relative end, interpolation) and the ease curves.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Builds the tweeners that move one value from its start (read at the first update after the delay)
    /// to the end value (start + end value when relative); an incremental loop k goes on from start + k * change.</summary>
    internal static class TweenValues
    {
        internal static Tweener OfFloat(object target, DOGetter<float> get, DOSetter<float> set, float endValue, float duration, bool snapping = false)
            => Make(target, get, snapping ? v => set(MathF.Round(v)) : set, endValue, duration, Lerp, (a, b) => a + b);

        internal static Tweener OfVector2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 endValue, float duration, bool snapping = false)
            => Make(target, get, snapping ? v => set(new Vector2(MathF.Round(v.x), MathF.Round(v.y))) : set, endValue, duration, Lerp, (a, b) => a + b);

        internal static Tweener OfVector3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, get, snapping ? v => set(Round(v)) : set, endValue, duration, Lerp, (a, b) => a + b);

        /// <summary>Euler angles; with <paramref name="shortest"/> each axis turns the short way round.</summary>
        internal static Tweener OfEuler(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration, bool shortest)
            => Make(target, get, set, endValue, duration, shortest ? LerpAngles : Lerp, (a, b) => a + b);

        internal static Tweener OfRect(object target, DOGetter<Rect> get, DOSetter<Rect> set, Rect endValue, float duration)
            => Make(target, get, set, endValue, duration, Lerp,
                    (a, b) => new Rect(a.x + b.x, a.y + b.y, a.width + b.width, a.height + b.height));

        static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T endValue, float duration,
                               Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var t = new Tweener(target, duration);
            T start = default, end = default;
            t.onStartup = () => { start = get(); end = t.isRelative ? add(start, endValue) : endValue; };
            t.onRender = (fraction, increments) => set(lerp(start, end, increments + EaseCurves.Evaluate(t.ease, fraction)));
            return DOTween.Register(t);
        }

        // Unclamped interpolation, written so that t = 0 and t = 1 give a and b exactly.
        internal static float Lerp(float a, float b, float t) => a * (1f - t) + b * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        internal static Rect Lerp(Rect a, Rect b, float t)
            => new Rect(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.width, b.width, t), Lerp(a.height, b.height, t));

        static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
            => new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);

        /// <summary>The shortest turn from a to b, in (-180, 180].</summary>
        static float DeltaAngle(float a, float b)
        {
            float d = ((b - a) % 360f + 360f) % 360f;
            return d > 180f ? d - 360f : d;
        }

        internal static Vector3 Round(Vector3 v) => new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));
    }

    /// <summary>The standard easing curves (Back with DOTween's overshoot 1.70158); 0 and 1 map to 0 and 1 exactly.</summary>
    internal static class EaseCurves
    {
        const float S = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCirc: return MathF.Sqrt(1f - u * u);
                case Ease.InBack: return t * t * ((S + 1f) * t - S);
                case Ease.OutBack: return u * u * ((S + 1f) * u + S) + 1f;
                default: return t;   // Linear
            }
        }
    }
}
