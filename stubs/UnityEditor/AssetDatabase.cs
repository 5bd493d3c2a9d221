// Stand-in for UnityEditor.AssetDatabase: assets kept as files, "Assets/..." under Application.dataPath as in the
// editor, the type's name on the first line and its serialized fields as JSON after it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        static readonly Dictionary<string, UnityEngine.Object> s_assets = new Dictionary<string, UnityEngine.Object>();
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>The asset at the path (the same instance on every load), or null when missing or of another type.</summary>
        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            string full = FullPath(assetPath);
            if (!s_assets.ContainsKey(full) && File.Exists(full))
            {
                var lines = File.ReadAllLines(full);
                var stored = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(lines[0])).FirstOrDefault(t => t != null);
                if (stored != null) s_assets[full] = (UnityEngine.Object)JsonSerializer.Deserialize(string.Join("\n", lines.Skip(1)), stored, s_json);
            }
            return s_assets.TryGetValue(full, out var asset) && type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object => LoadAssetAtPath(assetPath, typeof(T)) as T;

        public static void CreateAsset(UnityEngine.Object asset, string path)
        {
            string full = FullPath(path);
            asset.name = Path.GetFileNameWithoutExtension(full);
            s_assets[full] = asset;
            Write(full, asset);
        }

        public static void SaveAssets()
        {
            foreach (var kv in s_assets) Write(kv.Key, kv.Value);
        }

        public static void Refresh() { }

        static string FullPath(string assetPath) =>
            Path.GetFullPath(assetPath.StartsWith("Assets/") ? Path.Combine(Application.dataPath, assetPath.Substring("Assets/".Length)) : assetPath);

        /// <summary>Makes the asset's folder too: the game makes it relative to the current directory, which here
        /// is not the data path's parent.</summary>
        static void Write(string full, UnityEngine.Object asset)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, asset.GetType().FullName + "\n" + JsonSerializer.Serialize(asset, asset.GetType(), s_json));
        }

        internal static void ResetState() => s_assets.Clear();
    }
}
