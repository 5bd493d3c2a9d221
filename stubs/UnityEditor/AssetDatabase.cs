// Stand-in for UnityEditor.AssetDatabase: ScriptableObject assets kept as JSON files under the project folder (the current directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace UnityEditor
{
    /// <summary>
    /// An asset file is { "type": "&lt;full type name&gt;", "fields": { ... } } holding the fields Unity
    /// serializes (public or [SerializeField], not static/readonly/[NonSerialized], no object references).
    /// An asset created or loaded in this run is handed out again as the same instance.
    /// </summary>
    public static class AssetDatabase
    {
        private static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFieldsOnly } },
        };

        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (string.IsNullOrEmpty(assetPath)) return null;
            string full = Path.GetFullPath(assetPath);
            UnityEngine.Object asset;
            if (!assets.TryGetValue(full, out asset) || asset == null)   // == null: destroyed since
            {
                if (!File.Exists(full)) return null;
                asset = Read(full);
                if ((object)asset == null) return null;
                assets[full] = asset;
            }
            return type == null || type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object
        {
            return LoadAssetAtPath(assetPath, typeof(T)) as T;
        }

        /// <summary>Writes the asset to the path (its folder must exist) and names it after the file.</summary>
        public static void CreateAsset(UnityEngine.Object asset, string path)
        {
            if ((object)asset == null) throw new ArgumentNullException(nameof(asset));
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Empty asset path", nameof(path));
            string full = Path.GetFullPath(path);
            if (!Directory.Exists(Path.GetDirectoryName(full)))
            {
                Debug.LogError("Couldn't create asset file at " + path + ": its folder does not exist.");
                return;
            }
            if (assets.Any(kv => ReferenceEquals(kv.Value, asset) && kv.Key != full))
            {
                Debug.LogError("Couldn't create asset file at " + path + ": the object is already an asset.");
                return;
            }
            asset.name = Path.GetFileNameWithoutExtension(full);
            Write(asset, full);
            assets[full] = asset;
        }

        /// <summary>Rewrites every live asset created or loaded in this run.</summary>
        public static void SaveAssets()
        {
            foreach (KeyValuePair<string, UnityEngine.Object> kv in assets.ToList())
                if (kv.Value != null && Directory.Exists(Path.GetDirectoryName(kv.Key)))
                    Write(kv.Value, kv.Key);
        }

        /// <summary>Forgets assets whose files are gone.</summary>
        public static void Refresh()
        {
            foreach (string full in assets.Keys.ToList())
                if (!File.Exists(full)) assets.Remove(full);
        }

        internal static void ResetState() { assets.Clear(); }

        private static void Write(UnityEngine.Object asset, string full)
        {
            var fields = new JsonObject();
            foreach (FieldInfo f in SerializedFields(asset.GetType()))
                fields[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(asset), f.FieldType, options);
            var root = new JsonObject { ["type"] = asset.GetType().FullName, ["fields"] = fields };
            File.WriteAllText(full, root.ToJsonString(options));
        }

        /// <summary>The asset in the file, or null when the file is not an asset of a known ScriptableObject type.</summary>
        private static UnityEngine.Object Read(string full)
        {
            JsonObject root;
            try { root = JsonNode.Parse(File.ReadAllText(full)) as JsonObject; }
            catch (JsonException) { return null; }
            string typeName = root?["type"] is JsonValue v && v.TryGetValue(out string s) ? s : null;
            Type type = typeName == null ? null : AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null);
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;

            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            JsonObject fields = root["fields"] as JsonObject;
            if (fields != null)
                foreach (FieldInfo f in SerializedFields(type))
                {
                    JsonNode node;
                    if (!fields.TryGetPropertyValue(f.Name, out node)) continue;   // not in the file: keeps its initial value
                    try { f.SetValue(asset, node == null ? null : node.Deserialize(f.FieldType, options)); }
                    catch (JsonException) { }   // a value of another shape is skipped, as Unity does
                }
            asset.name = Path.GetFileNameWithoutExtension(full);
            return asset;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineObjectType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        private static bool IsEngineObjectType(Type t)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine", StringComparison.Ordinal);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        /// <summary>Values inside an asset (vectors, [Serializable] classes) carry only the fields Unity serializes.</summary>
        private static void UnityFieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object || (info.Type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo f && IsSerialized(f))) info.Properties.RemoveAt(i);
            foreach (FieldInfo f in SerializedFields(info.Type))
            {
                if (f.IsPublic) continue;   // public ones are there already
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                FieldInfo field = f;
                p.Get = field.GetValue;
                p.Set = field.SetValue;
                info.Properties.Add(p);
            }
        }
    }
}
