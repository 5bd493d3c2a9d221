using System;
using System.Collections;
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
        StreamingAssets,
    }

    /// <summary>
    /// Sprite loads a Resources sprite or a non-readable StreamingAssets texture; Texture loads a
    /// readable texture. Both end up as a sprite in loadedSprite.
    /// </summary>
    public enum AssetType
    {
        Sprite,
        Texture,
    }

    public Asset[] preLoadTextures = new Asset[0];

    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();

    /// <summary>
    /// Set once the last StartPreLoad has loaded everything, just before PreLoadComplete.
    /// </summary>
    public bool IsPreloaded { get; private set; }

    public virtual void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    /// <summary>
    /// Resources are loaded at once and StreamingAssets through WWW, so a list without
    /// StreamingAssets entries completes before StartPreLoad returns.
    /// </summary>
    IEnumerator PreLoad()
    {
        foreach (var asset in preLoadTextures)
        {
            Sprite sprite = null;
            Texture2D texture = null;
            if (asset.folder == AssetPath.Resources)
            {
                if (asset.type == AssetType.Sprite)
                {
                    sprite = Resources.Load<Sprite>(asset.path);
                }
                else
                {
                    texture = Resources.Load<Texture2D>(asset.path);
                }
            }
            else
            {
                var www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                // A missing file only gives a placeholder texture and an error, so it is left out.
                if (string.IsNullOrEmpty(www.error))
                {
                    texture = asset.type == AssetType.Sprite ? www.textureNonReadable : www.texture;
                }
                www.Dispose();
            }

            if (texture != null)
            {
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
            }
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
