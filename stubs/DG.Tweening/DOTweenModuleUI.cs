// Stands in for DOTween's UI module: fades of UI graphics, RectTransform moves and sizes, Text typing.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on UI objects; each one's target is the object it was called on.</summary>
    public static class DOTweenModuleUI
    {
        /// <summary>Fades the colour's alpha (Image, Text, any Graphic).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => TweenValues.OfFloat(target, () => target.color.a,
                a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenValues.OfVector2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenValues.OfFloat(target, () => target.anchoredPosition.x,
                x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenValues.OfFloat(target, () => target.anchoredPosition.y,
                y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenValues.OfVector2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);

        /// <summary>Types <paramref name="endValue"/> over the duration. Relative: the text shown at the start stays as
        /// a prefix; otherwise the new characters overwrite the old text from the left, as DOTween does.
        /// Rich-text tags and scrambling are not treated specially.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            endValue ??= "";
            string start = "";
            var t = new Tweener(target, duration);
            t.onStartup = () => start = target.text ?? "";
            t.onRender = (fraction, increments) =>
            {
                float e = Math.Clamp(EaseCurves.Evaluate(t.ease, fraction), 0f, 1f);
                int n = (int)Math.Round(endValue.Length * e);
                string text = endValue.Substring(0, n);
                if (t.isRelative) text = start + text;
                else if (n < endValue.Length && n < start.Length)
                {
                    // What is left of the old text after the typed part; a longer old text shrinks as typing goes on.
                    int keep = start.Length > endValue.Length ? start.Length - (int)(start.Length * (float)n / endValue.Length) : start.Length - n;
                    text += start.Substring(n, Math.Min(keep, start.Length - n));
                }
                target.text = text;
            };
            return DOTween.Register(t);
        }
    }
}
