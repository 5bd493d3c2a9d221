// Stand-in for the phone's native side (namespace NativePlugins): alert dialog, permission prompt, photo album, app store.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace NativePlugins
{
    /// <summary>The native alert: prints the message; Shown lists the messages (for tests).</summary>
    public static class NativeDialog
    {
        public static List<string> Shown { get; } = new List<string>();

        public static void Alert(string message)
        {
            Shown.Add(message);
            Debug.Log("[Alert] " + message);
        }

        internal static void ResetState() { Shown.Clear(); }
    }

    /// <summary>The permission prompt: grants at once unless a test sets Refuse.</summary>
    public static class NativePermission
    {
        /// <summary>Test hook: when true, every request is refused.</summary>
        public static bool Refuse { get; set; }

        public static void Request(Action<bool> onResult)
        {
            bool granted = !Refuse;
            if (onResult != null) onResult(granted);
        }

        internal static void ResetState() { Refuse = false; }
    }

    /// <summary>The photo album: Save writes the image into persistentDataPath/Album/&lt;album&gt;/IMG_&lt;n&gt;.jpg.</summary>
    public static class NativeAlbum
    {
        /// <summary>Full paths of the saved images, in order.</summary>
        public static List<string> Saved { get; } = new List<string>();

        public static bool Save(string album, byte[] data, int length)
        {
            if (data == null || length < 0) return false;
            if (string.IsNullOrEmpty(album)) album = "Default";
            foreach (char c in Path.GetInvalidFileNameChars()) album = album.Replace(c, '_');
            string folder = Path.Combine(Application.persistentDataPath, "Album", album);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "IMG_" + (Saved.Count + 1) + ".jpg");   // numbered across the run
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                file.Write(data, 0, Math.Min(length, data.Length));
            Saved.Add(path);
            return true;
        }

        internal static void ResetState() { Saved.Clear(); }
    }

    /// <summary>The app store: every product is unpaid and every purchase is refused, except a product
    /// that a test marked bought with TestMarkBought.</summary>
    public static class NativeStore
    {
        private static readonly HashSet<string> bought = new HashSet<string>();

        public static bool IsPurchased(string productId)
        {
            return productId != null && bought.Contains(productId);
        }

        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool ok = IsPurchased(productId);
            if (onResult != null) onResult(ok);
        }

        /// <summary>Test hook only: marks a product bought.</summary>
        public static void TestMarkBought(string productId)
        {
            if (productId == null) throw new ArgumentNullException(nameof(productId));
            bought.Add(productId);
        }

        internal static void ResetState() { bought.Clear(); }
    }
}
