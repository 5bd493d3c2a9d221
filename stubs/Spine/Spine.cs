// Stand-in for spine-csharp (namespace Spine): skeleton data, animations and the animation state, without drawing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A named animation with its length in seconds (lowercase public fields, as the game reads them).</summary>
    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            this.name = name;
            this.duration = duration;
        }

        public override string ToString() { return name; }
    }

    /// <summary>A list whose backing array is exposed, as in spine-csharp.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        public int Count;

        public T this[int index] { get { return Items[index]; } }

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Count * 2));
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Items.Length);
            Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            foreach (Animation a in Animations)
                if (a.name == animationName) return a;
            return null;
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }
    }

    /// <summary>One animation playing on a track.</summary>
    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;

        /// <summary>True once a non-looping animation has played to its end (a looping one after its first loop).</summary>
        public bool IsComplete { get { return TrackTime >= Animation.duration; } }

        public override string ToString() { return Animation.name; }
    }

    /// <summary>Plays animations of a SkeletonData on numbered tracks; Update(delta) advances them.</summary>
    public class AnimationState
    {
        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public float TimeScale { get; set; } = 1f;

        /// <summary>Replaces whatever plays on the track; throws for a name the skeleton lacks, as Spine does.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex));
            Animation animation = data.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTracks() { tracks.Clear(); }

        public void Update(float delta)
        {
            foreach (TrackEntry entry in tracks)
            {
                if (entry == null) continue;
                float duration = entry.Animation.duration;
                entry.TrackTime += delta * TimeScale * entry.TimeScale;
                // A one-shot animation holds its last frame.
                if (!entry.Loop && entry.TrackTime > duration) entry.TrackTime = duration;
            }
        }
    }
}
