// Stands in for Unity's audio and 2D physics (UnityEngine): clips timed from their WAV header, sources that play for that long, and point tests over 2D colliders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        /// <summary>Reads the format and data chunk sizes of a RIFF WAVE file.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int rate = 0, channels = 0, bits = 0, data = 0;
            for (int p = 12; p + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, p, 4);
                int size = BitConverter.ToInt32(wav, p + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, p + 10);
                    rate = BitConverter.ToInt32(wav, p + 12);
                    bits = BitConverter.ToInt16(wav, p + 22);
                }
                else if (id == "data")
                {
                    data = Math.Min(size, wav.Length - p - 8);
                }
                p += 8 + size + (size & 1);
            }
            if (rate == 0 || channels == 0 || bits == 0) return null;
            return new AudioClip { name = name, frequency = rate, channels = channels, length = data / (float)(channels * bits / 8) / rate };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        double m_start;
        bool m_playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// Time since Play, which keeps growing past the clip's length when looping; Unity's time
        /// wraps to the position within the clip.
        /// </summary>
        public float time => isPlaying ? (float)(Engine.time - m_start) : 0f;

        /// <summary>Plays for the clip's length (forever when looping) while on an active, enabled object.</summary>
        public bool isPlaying => m_playing && clip != null && isActiveAndEnabled && (loop || Engine.time - m_start < clip.length);

        public void Play()
        {
            m_playing = clip != null && isActiveAndEnabled;
            m_start = Engine.time;
        }

        public void Stop() => m_playing = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;
        public bool isTrigger { get; set; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        internal abstract bool ContainsLocal(Vector2 p);

        public bool OverlapPoint(Vector2 point)
        {
            Vector2 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(local - offset);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        /// <summary>Sized to the sprite when added beside a SpriteRenderer, as Unity does.</summary>
        void Awake()
        {
            var sr = GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null && m_Size == Vector2.one) m_Size = sr.sprite.bounds.size;
        }

        internal override bool ContainsLocal(Vector2 p) => Math.Abs(p.x) <= m_Size.x / 2 && Math.Abs(p.y) <= m_Size.y / 2;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        /// <summary>
        /// Unity keeps a circle collider round, scaled by the larger scale axis; here the inverse
        /// transform turns it into an ellipse under uneven scale.
        /// </summary>
        internal override bool ContainsLocal(Vector2 p) => p.sqrMagnitude <= m_Radius * m_Radius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        /// <summary>Enabled colliders on active objects in the layer mask that contain the point, nearest to the camera first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Engine.AllObjects(false).Where(g => (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            // Unlike Unity's exact cast, the ray is sampled every 0.01 units and cut at 100 units
            // even for an infinite distance, and each hit's point is the first sample inside the
            // collider, not its edge.
            float length = direction == Vector2.zero ? 0 : Math.Min(distance, 100f);
            for (float d = 0; ; d += 0.01f)
            {
                Vector2 p = origin + direction.normalized * Math.Min(d, length);
                foreach (var c in OverlapPointAll(p, layerMask))
                {
                    if (!hits.Any(h => h.collider == c)) hits.Add(new RaycastHit2D { collider = c, point = p });
                }
                if (d >= length) break;
            }
            return hits.ToArray();
        }
    }
}
