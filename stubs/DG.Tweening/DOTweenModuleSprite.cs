// Stands in for DOTween's Sprite module: fading a SpriteRenderer.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on a SpriteRenderer; the target is the renderer.</summary>
    public static class DOTweenModuleSprite
    {
        /// <summary>Fades the colour's alpha.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenValues.OfFloat(target, () => target.color.a,
                a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
    }
}
