// Stand-in for spine-unity (namespace Spine.Unity): SkeletonRenderer / SkeletonAnimation components, without drawing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Holds the skeleton's animations as parallel arrays of names and durations (seconds).</summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public string[] animationNames = new string[0];
        public float[] animationDurations = new float[0];

        public Skeleton skeleton
        {
            get
            {
                var data = new SkeletonData();
                for (int i = 0; i < animationNames.Length; i++)
                {
                    data.Animations.Add(new Animation(animationNames[i], i < animationDurations.Length ? animationDurations[i] : 0f));
                }
                return new Skeleton(data);
            }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;

        [NonSerialized] AnimationState m_state;

        public AnimationState state => m_state ?? (m_state = new AnimationState(() => skeleton.Data));
    }
}
