// Stands in for Unity's assets (UnityEngine): Resources.Load from src/Resources (prefab JSON, PNG, WAV, text), Instantiate, and WWW on file URLs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>The asset at src/Resources/path (then the host's extra folders), by the extension for the type; null when missing.</summary>
        public static Object Load(string path, Type type)
        {
            foreach (var folder in new[] { Path.Combine(Application.dataPath, "Resources") }.Concat(Host.ResourceFolders))
            {
                string file = Path.Combine(folder, path);
                foreach (var (ext, kind) in Kinds(type))
                {
                    if (!File.Exists(file + ext)) continue;
                    string key = kind + ":" + Path.GetFullPath(file + ext);
                    if (!s_cache.TryGetValue(key, out var asset) || asset == null)
                    {
                        asset = s_cache[key] = LoadFile(file + ext, kind, Path.GetFileName(path));
                    }
                    if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                    if (asset != null && type.IsInstanceOfType(asset)) return asset;
                }
            }
            return null;
        }

        static IEnumerable<(string, string)> Kinds(Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object)) yield return (".prefab.json", "prefab");
            if (type.IsAssignableFrom(typeof(Texture2D))) yield return (".png", "texture");
            if (type == typeof(Sprite)) yield return (".png", "sprite");
            if (type.IsAssignableFrom(typeof(AudioClip))) yield return (".wav", "audio");
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                yield return (".txt", "text");
                yield return (".csv", "text");
                yield return (".json", "text");
            }
        }

        static Object LoadFile(string file, string kind, string name)
        {
            switch (kind)
            {
                case "prefab": return Prefabs.LoadAsset(file);
                case "audio": return AudioClip.FromWav(name, File.ReadAllBytes(file));
                case "text": return new TextAsset(File.ReadAllText(file)) { name = name };
                default:
                    var tex = Texture2D.Decode(File.ReadAllBytes(file));
                    if (tex == null) return null;
                    tex.name = name;
                    if (kind == "texture") return tex;
                    var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    sprite.name = name;
                    return sprite;
            }
        }

        /// <summary>
        /// Returns an operation that is already done and frees nothing, so loaded assets stay in
        /// s_cache; Unity unloads unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    /// <summary>Downloads a file:// URL at once; a missing file gives an error and, as in Unity, a small placeholder texture.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_bytes;
        readonly int m_frame = Engine.frame;
        Texture2D m_texture;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url, UriKind.RelativeOrAbsolute);
                // Only file URLs and plain paths are read. Any other scheme gets an error here,
                // where Unity would download the resource over the network.
                string path = uri.IsAbsoluteUri ? (uri.IsFile ? uri.LocalPath : null) : url;
                if (path == null) error = "Cannot connect to destination host";
                else m_bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is UriFormatException)
            {
                error = e.Message;
            }
        }

        public string url { get; }
        public string error { get; }
        /// <summary>A load finishes on the frame after the one that started it, at the earliest.</summary>
        public bool isDone => Engine.frame > m_frame;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => m_bytes ?? new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = m_bytes != null ? Texture2D.Decode(m_bytes) : null;
                    if (m_texture == null)
                    {
                        // The fallback is a plain white 8×8 texture, whereas Unity's WWW gives a
                        // small question-mark image for data that is not a valid image.
                        m_texture = new Texture2D(8, 8);
                        m_texture.SetPixels(Enumerable.Repeat(Color.white, 64).ToArray());
                    }
                }
                return m_texture;
            }
        }

        /// <summary>
        /// Returns the same readable texture as texture; Unity's version returns a texture that
        /// cannot be read from script.
        /// </summary>
        public Texture2D textureNonReadable => texture;
        public void Dispose() { }
    }

    /// <summary>Prefab assets from JSON, and Instantiate's copy of a hierarchy with its serialized fields.</summary>
    internal static class Prefabs
    {
        static readonly object s_skip = new object();

        // ---- loading ----

        internal static GameObject LoadAsset(string file)
        {
            var doc = JsonDocument.Parse(File.ReadAllText(file));
            var pending = new List<(object target, JsonElement entry)>();
            Engine.assetMode++;
            try
            {
                var root = Build(doc.RootElement, null, pending);
                foreach (var (target, entry) in pending)
                {
                    foreach (var p in entry.EnumerateObject())
                    {
                        if (p.Name != "type") SetMember(target, p.Name, p.Value, root);
                    }
                }
                return root;
            }
            finally
            {
                Engine.assetMode--;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<(object, JsonElement)> pending)
        {
            var go = new GameObject(Str(e, "name") ?? "GameObject");
            if (parent != null) go.transform.SetParent(parent, false);
            if (Str(e, "tag") != null) go.tag = Str(e, "tag");
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("active", out var active)) go.m_activeSelf = active.GetBoolean();
            if (e.TryGetProperty("position", out var pos)) go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), null);
            if (e.TryGetProperty("scale", out var scale)) go.transform.localScale = (Vector3)Convert(scale, typeof(Vector3), null);
            if (e.TryGetProperty("euler", out var euler)) go.transform.localEulerAngles = (Vector3)Convert(euler, typeof(Vector3), null);
            if (e.TryGetProperty("components", out var comps))
            {
                foreach (var c in comps.EnumerateArray())
                {
                    var type = FindType(Str(c, "type"));
                    pending.Add((go.AddComponent(type), c));
                }
            }
            if (e.TryGetProperty("children", out var children))
            {
                foreach (var ch in children.EnumerateArray()) Build(ch, go.transform, pending);
            }
            return go;
        }

        static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() : null;

        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new ArgumentException("Unknown component type in prefab: " + name);

        static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var prop = t.GetProperty(name, flags);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(value, prop.PropertyType, root));
                    return;
                }
                var field = t.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(target, Convert(value, field.FieldType, root));
                    return;
                }
            }
            throw new ArgumentException("No member " + name + " on " + target.GetType());
        }

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type == typeof(int)) return v.GetInt32();
            if (type == typeof(float)) return v.GetSingle();
            if (type == typeof(double)) return v.GetDouble();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Rect))
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).Concat(new float[4]).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                if (type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
                if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
                return new Color(n[0], n[1], n[2], v.GetArrayLength() > 3 ? n[3] : 1f);
            }
            if (type == typeof(GameObject)) return Find(root, v.GetString());
            if (typeof(Component).IsAssignableFrom(type)) return Find(root, v.GetString())?.GetComponent(type);
            if (type == typeof(Material)) return new Material(v.GetString());
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(v.GetString(), type);
            if (type.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, type.GetElementType(), root)).ToArray();
                var arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, type.GetGenericArguments()[0], root));
                return list;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)Activator.CreateInstance(type, true);
                foreach (var call in v.EnumerateArray().Select(x => x.GetString()))
                {
                    int colon = call.LastIndexOf(':');
                    ev.m_PersistentCalls.Add((Find(root, call.Substring(0, colon)), call.Substring(colon + 1)));
                }
                return ev;
            }
            if (v.ValueKind == JsonValueKind.Object && type.IsClass)
            {
                var obj = Activator.CreateInstance(type, true);
                foreach (var p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, root);
                return obj;
            }
            return JsonSerializer.Deserialize(v.GetRawText(), type, new JsonSerializerOptions { IncludeFields = true });
        }

        static GameObject Find(GameObject root, string path)
        {
            if (string.IsNullOrEmpty(path)) return root;
            return root.transform.Find(path)?.gameObject ?? throw new ArgumentException("No object at path '" + path + "' in prefab " + root.name);
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // Objects that are neither GameObjects nor components are copied with
                // MemberwiseClone. Every field, serialized or not, is copied shallowly and
                // reference fields are shared, whereas Unity builds the copy from the serialized
                // fields.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(go.transform, map);
            clone.name = go.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component src && !(pair.Key is Transform)) CopyFields(src, pair.Value, map);
            }
            Engine.Build(() =>
            {
                Engine.roots.Add(clone);
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
                foreach (var c in map.Values.OfType<Component>()) if (!(c is Transform)) Engine.pendingWake.Add(c);
            });
            return original is GameObject ? (Object)clone : map[original];
        }

        static GameObject CopyTree(Transform src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.gameObject.name);
            Engine.roots.Remove(go);
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            go.m_activeSelf = src.gameObject.m_activeSelf;
            var t = (RectTransform)go.transform;
            t.m_LocalPosition = src.m_LocalPosition;
            t.m_LocalRotation = src.m_LocalRotation;
            t.m_LocalScale = src.m_LocalScale;
            t.m_SizeDelta = ((RectTransform)src).m_SizeDelta;
            map[src.gameObject] = go;
            map[src] = t;
            foreach (var c in src.gameObject.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
            }
            foreach (var child in src.m_children)
            {
                var ch = CopyTree(child, map);
                ch.transform.m_parent = t;
                t.m_children.Add(ch.transform);
            }
            return go;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly, [NonSerialized] or delegates.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CloneValue(f.GetValue(src), map);
                if (v != s_skip) f.SetValue(dst, v);
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var c) ? c : uo;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) list.Add(CloneValue(x, map));
                return list;
            }
            if (v is UnityEventBase ev)
            {
                var copy = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (var (target, method) in ev.m_PersistentCalls) copy.m_PersistentCalls.Add((map.TryGetValue(target, out var m) ? m : target, method));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return s_skip;
        }
    }
}
