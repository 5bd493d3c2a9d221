// Stand-in for spine-unity (namespace Spine.Unity): SkeletonRenderer / SkeletonAnimation components, without drawing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Holds the skeleton's animations as serialized parallel arrays (a prefab or a test sets them,
    /// also after AddComponent); <see cref="skeleton"/> reflects them whenever it is read.
    /// </summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public string[] animationNames = new string[0];
        public float[] animationDurations = new float[0];

        [NonSerialized] private Skeleton _skeleton;

        public Skeleton skeleton
        {
            get
            {
                if (_skeleton == null) _skeleton = new Skeleton(new SkeletonData());
                SyncAnimations(_skeleton.Data);
                return _skeleton;
            }
        }

        private void SyncAnimations(SkeletonData data)
        {
            string[] names = animationNames ?? new string[0];
            int n = 0;
            bool same = true;
            for (int i = 0; same && i < names.Length; i++)
            {
                if (names[i] == null) continue;
                same = n < data.Animations.Count && data.Animations[n].name == names[i] && data.Animations[n].duration == DurationAt(i);
                n++;
            }
            if (same && n == data.Animations.Count) return;
            data.Animations.Clear();
            for (int i = 0; i < names.Length; i++)
                if (names[i] != null) data.Animations.Add(new Animation(names[i], DurationAt(i)));
        }

        private float DurationAt(int i)
        {
            return animationDurations != null && i < animationDurations.Length ? animationDurations[i] : 0f;
        }
    }

    /// <summary>A skeleton whose <see cref="state"/> advances every frame by Time.deltaTime * timeScale.</summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;

        [NonSerialized] private AnimationState _state;

        public AnimationState state
        {
            get
            {
                SkeletonData data = skeleton.Data;   // reading skeleton brings the animation list up to date
                if (_state == null) _state = new AnimationState(data);
                return _state;
            }
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
