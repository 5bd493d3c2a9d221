/*
 * Builds Sprites from textures loaded either from Resources or, via WWW, from a path under
 * ResManager.streamingAssetPath. Every sprite spans the whole texture with a centred pivot. The
 * LoadTexture overloads are coroutines that differ only in where the result goes: a
 * SpriteRenderer, a UI Image, an Action<Sprite> or an Action<Texture2D>. The Resources branch
 * finishes without yielding. The StreamingAssets branch waits for the download, uses the texture
 * only when there is no error, and disposes the WWW afterwards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

/// <summary>
/// 加载Sprite的助手类
/// </summary>
public class SpriteLoader : UnityEngine.Object
{
public enum ResourceType{
        Resources,
        StreamingAssets
    }
    /// <summary>
    /// Synchronous; returns null when Resources has no Texture2D at url.
    /// </summary>
    public static Sprite LoadSprite(string url) {
        var t = Resources.Load<Texture2D>(url);
        if (t) {
            // The rect covers the full texture and pivot (0.5, 0.5) centres it, e.g. a 256x128
            // texture gives Rect(0, 0, 256, 128).
            return Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), Vector2.one * 0.5f);
        }
        return null;
    }
    public static IEnumerator LoadTexture(ResourceType type,string url, GameObject gameObject,Action callBack=null)
    {
        SpriteRenderer spriteRenderer=gameObject.GetComponent<SpriteRenderer>();
        // Without a SpriteRenderer the coroutine waits one frame and ends without calling
        // callBack.
        if (spriteRenderer==null)
        {
            yield return 0;
            yield break;
        }
        if(type==ResourceType.Resources){
            var t=Resources.Load<Texture2D>(url);
            if (t) {
                spriteRenderer.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), Vector2.one * 0.5f); 
            }
            // Called even when no texture was found, leaving the old sprite in place.
            if (callBack != null) {
                callBack();
            }
        }
        else if(type==ResourceType.StreamingAssets){
            WWW www = new WWW(ResManager.streamingAssetPath + url);
            // Yielding the WWW resumes only when the request ends, so isDone is normally true even
            // on error; a failed request leaves the old sprite.
            yield return www;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                var tex = www.textureNonReadable;
                spriteRenderer.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
            }
            if (callBack != null)
            {
                // Runs whether or not the download gave a usable texture, as for Resources.
                callBack();
            }
            www.Dispose();
        }
    }
    public static IEnumerator LoadTexture(ResourceType type, string url, Image image, Action callBack = null) {
        if (type == ResourceType.Resources) {
            var t = Resources.Load<Texture2D>(url);
            if (t) {
                image.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), Vector2.one * 0.5f);
            }
            if (callBack != null) {
                callBack();
			}
		}else if(type==ResourceType.StreamingAssets){
            WWW www = new WWW(ResManager.streamingAssetPath + url);
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error)) {
                // Destroys the Image's current sprite and its texture before replacing them; this
                // happens only after a successful download, so a failed one keeps the old sprite.
                // DestroyImmediate is reachable unqualified because the class derives from
                // UnityEngine.Object.
                if (image.sprite && image.sprite.texture) {
                    DestroyImmediate(image.sprite.texture, false);
                    DestroyImmediate(image.sprite, false);
				}
				var tex = www.textureNonReadable;
                image.sprite  = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
            }
            if (callBack != null) {
                callBack();
            }
            www.Dispose();
		}
    }
    public static IEnumerator LoadTexture(ResourceType type, string url, Action<Sprite> callBack = null) {
        if (type == ResourceType.Resources) {
            var t = Resources.Load<Texture2D>(url);
            Sprite sp = null;
            if (t) {
                sp = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), Vector2.one * 0.5f);
            }
                
            // callBack receives null when the texture was missing.
            if (callBack != null) {
               callBack(sp);
            }
		}else if(type==ResourceType.StreamingAssets){
            WWW www = new WWW(ResManager.streamingAssetPath + url);
			yield return www;
			Sprite tex2dSp = null;
			if (www.isDone && string.IsNullOrEmpty(www.error)) {
				var tex = www.textureNonReadable;
				tex2dSp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
            }
            if (callBack != null) {
                // As in the Resources branch, tex2dSp stays null on a failed download and callBack
                // still runs.
                callBack(tex2dSp);
            }
            www.Dispose();
		}
    }
    public static IEnumerator LoadTexture(ResourceType type,string url,Action<Texture2D> callBack=null)
    {
		if (type == ResourceType.Resources)        {
			var t = Resources.Load<Texture2D>(url);
			// Unlike the other overloads, callBack runs only when a texture was obtained, so a
			// failure produces no call at all.
			if (t && callBack != null) {
                callBack(t);
            }
        }else if (type == ResourceType.StreamingAssets)        {
            WWW www = new WWW(ResManager.streamingAssetPath + url);
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error)) {
                var tex = www.textureNonReadable;
                if (callBack != null) callBack(tex);
            }
            www.Dispose();
        }
    }
}
