using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of pages, popups and level views: StartPreLoad loads every preLoadTextures entry into
/// loadedSprite, keyed by its path, then calls PreLoadComplete.
/// </summary>
public class BasePageManager : MonoBehaviour
{
    [Serializable]
    public class Asset
    {
        public string path;
        public AssetPath folder;
        public AssetType type;
    }

    public enum AssetPath
    {
        Resources,
    }

    public enum AssetType
    {
        Sprite,
    }

    public Asset[] preLoadTextures = new Asset[0];

    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();

    /// <summary>
    /// Set once the last StartPreLoad has loaded everything, just before PreLoadComplete.
    /// </summary>
    public bool IsPreloaded { get; private set; }

    /// <summary>
    /// Resources are loaded at once, so the preload completes before StartPreLoad returns.
    /// </summary>
    public virtual void StartPreLoad()
    {
        foreach (var asset in preLoadTextures)
        {
            Sprite sprite = Resources.Load<Sprite>(asset.path);
            // A failed load leaves no key.
            if (sprite != null)
            {
                loadedSprite[asset.path] = sprite;
            }
        }

        IsPreloaded = true;
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete()
    {
    }
}
