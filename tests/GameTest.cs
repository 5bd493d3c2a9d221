using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine with the example's scenes registered.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string TempFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.PersistentDataPath = Path.Combine(TempFolder, "persistent");
        Host.Reset();
        Host.Echo = false;
        Messenger.Cleanup();
        InputUtil.isOnUI = false;
        typeof(MapPageViewController).GetField("_isAds", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        UnlockManager.full_version = UnlockManager.all_content = UnlockManager.no_ads = string.Empty;
        Scenes.RegisterAll();
    }

    public virtual void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);
    }

    /// <summary>A silent 8 kHz mono WAV of that length under a test Resources folder, e.g. "Vo/17".</summary>
    protected void AddClip(string path, float seconds)
    {
        int samples = (int)(seconds * 8000);
        var file = ResourceFile(path + ".wav");
        using (var w = new BinaryWriter(File.Create(file)))
        {
            w.Write("RIFF".ToCharArray()); w.Write(36 + samples); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write("data".ToCharArray()); w.Write(samples); w.Write(new byte[samples]);
        }
    }

    /// <summary>A file under the test Resources folder that Resources.Load searches after src/Resources.</summary>
    protected string ResourceFile(string path)
    {
        var folder = Path.Combine(TempFolder, "Resources");
        if (!Host.ResourceFolders.Contains(folder)) Host.ResourceFolders.Add(folder);
        var file = Path.Combine(folder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        return file;
    }

    /// <summary>A w x h PNG of one colour.</summary>
    protected static void WritePng(string file, int w, int h, Color color)
    {
        var tex = new Texture2D(w, h);
        tex.SetPixels(Enumerable.Repeat(color, w * h).ToArray());
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, tex.EncodeToPNG());
    }

    /// <summary>A UI object under parent at a pixel position, with a raycast-target Image.</summary>
    protected static T UI<T>(Transform parent, string name, Vector2 position, Vector2 size) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = position;
        rt.sizeDelta = size;
        if (go.GetComponent<Graphic>() == null && !typeof(Graphic).IsAssignableFrom(typeof(T))) go.AddComponent<Image>();
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
