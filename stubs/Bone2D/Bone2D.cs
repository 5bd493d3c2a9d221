// Stand-in for the Bone2D skeletal-animation plugin (namespace Bone2D): Armature and Slot, without drawing.
using System;
using UnityEngine;

namespace Bone2D
{
    /// <summary>
    /// An armature with named animations whose lengths are set on the component (anims[i] lasts
    /// durations[i] seconds; a missing duration is 0). PlayAnimation plays one and calls its callback
    /// once that time has passed, counted in this component's Update.
    /// </summary>
    public class Armature : MonoBehaviour
    {
        public string[] anims = new string[0];
        public float[] durations = new float[0];

        /// <summary>The last animation played (for tests).</summary>
        [NonSerialized] public string currentAnimation;
        [NonSerialized] private Action _onComplete;
        [NonSerialized] private float _duration;
        [NonSerialized] private float _elapsed;
        [NonSerialized] private int _startFrame = -1;
        [NonSerialized] private bool _pending;

        /// <summary>Plays <paramref name="animName"/>, replacing the pending one (whose callback is dropped).
        /// An unknown name logs a warning and changes nothing.</summary>
        public void PlayAnimation(string animName, Action onComplete = null, int layer = 0)   // one layer: `layer` is not used
        {
            int index = anims == null ? -1 : Array.IndexOf(anims, animName);
            if (animName == null || index < 0)
            {
                Debug.LogWarning("Armature " + name + ": no animation named " + animName);
                return;
            }
            currentAnimation = animName;
            _duration = durations != null && index < durations.Length ? durations[index] : 0f;
            _elapsed = 0f;
            _startFrame = Time.frameCount;
            _onComplete = onComplete;
            _pending = true;
        }

        void Update()
        {
            if (!_pending || _startFrame == Time.frameCount) return;
            _elapsed += Time.deltaTime;
            if (_elapsed < _duration) return;
            _pending = false;
            Action callback = _onComplete;
            _onComplete = null;
            if (callback != null) callback();   // may start the next animation
        }
    }

    /// <summary>A slot of an armature; displayIndex picks which of its images shows (-1 none).</summary>
    public class Slot : MonoBehaviour
    {
        public int displayIndex;
    }
}
