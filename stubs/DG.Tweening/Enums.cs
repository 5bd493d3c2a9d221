// Stands in for DOTween (Demigiant's tweening library): its callback, getter/setter delegates and enums.
namespace DG.Tweening
{
    /// <summary>A callback with no arguments (OnComplete).</summary>
    public delegate void TweenCallback();

    /// <summary>The easing curves the game names, as the standard (Penner) curves, and OutQuad, DOTween's default for tweeners.</summary>
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, OutCirc, InBack, OutBack }

    /// <summary>Restart: each loop starts again from the start value; Yoyo: every other loop plays backwards;
    /// Incremental: each loop goes on from where the last one ended.</summary>
    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Fast: the shortest way to the target rotation; FastBeyond360: euler angles interpolated as given
    /// (can turn more than 360); LocalAxisAdd: the value is an amount added around the local axes.</summary>
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    /// <summary>DOText's scramble option (accepted, not used: the text is typed plainly).</summary>
}

namespace DG.Tweening.Core
{
    /// <summary>Reads the value a DOTween.To tween animates.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the value a DOTween.To tween animates.</summary>
    public delegate void DOSetter<in T>(T pNewValue);
}
