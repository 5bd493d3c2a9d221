// Stand-in for spine-csharp (namespace Spine): skeleton data, animations and the animation state, without drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    /// <summary>A named animation with its length in seconds (lowercase public fields, as the game reads them).</summary>
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class ExposedList<T> : List<T>
    {
    }

    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
    }

    /// <summary>Plays the skeleton's animations on numbered tracks.</summary>
    public class AnimationState
    {
        readonly Func<SkeletonData> m_data;
        readonly Dictionary<int, TrackEntry> m_tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(Func<SkeletonData> data) { m_data = data; }

        /// <summary>Replaces what plays on the track; a name the skeleton lacks throws, as Spine does.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = m_data().Animations.FirstOrDefault(a => a.name == animationName)
                ?? throw new ArgumentException("Animation not found: " + animationName);
            return m_tracks[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) => m_tracks.TryGetValue(trackIndex, out var t) ? t : null;
    }
}
