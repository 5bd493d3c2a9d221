/*
 * Loads PNG images with WWW requests under ResManager.streamingAssetPath and puts them on
 * painters, scribble tools, sprite renderers and UI images, and also sets canvas sizes and display
 * indices. The loaders return IEnumerator and do nothing unless a caller runs them as coroutines.
 * The WWW-based ones wait for the download, change their targets only when the request reports no
 * error, and then dispose the request. Instance members are reached through GetInstance; the
 * static LoadTexture methods can also load synchronously from Resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeSkin : MonoBehaviour
{

    /// <summary>
    /// Holds the one shared ChangeSkin in a static field of a nested class; the private constructor
    /// keeps any other code from calling new on it.
    /// </summary>
    private static class SingletonHolder
    {
        public static ChangeSkin instance = new ChangeSkin();
    }

    private ChangeSkin()
    {

    }

    public static ChangeSkin GetInstance()
    {
        return SingletonHolder.instance;
    }

    /// <summary>
    /// Callers pass the name without extension: url "skins/red" loads streamingAssetPath +
    /// "skins/red.png". On success the painter and the tool get the same texture object, with
    /// Repeat wrapping; on a download error neither changes.
    /// </summary>
    public IEnumerator ChangeSourceTex(string url, RenderTexturePainter rtp, ScribbleTool st)
    {
        string path = url + ".png";
        var dWWW = new WWW(ResManager.streamingAssetPath + path);
        yield return dWWW;
        if (dWWW.isDone && string.IsNullOrEmpty(dWWW.error))
        {
            var texture = dWWW.textureNonReadable;
            texture.wrapMode = TextureWrapMode.Repeat;

            rtp.sourceTexture = texture;
            st.sourceTex = texture;
        }
        dWWW.Dispose();
    }

    /// <summary>
    /// Each url is loaded in turn and assigned to every painter and tool, so after the loop all of
    /// them hold the texture of the last url that loaded; an empty url array changes nothing.
    /// </summary>
    public IEnumerator ChangeSourceTexs(string[] url, RenderTexturePainter[] rtps, ScribbleTool[] sts)
    {
        foreach (var item in url)
        {
            string path = item + ".png";
            var dWWW = new WWW(ResManager.streamingAssetPath + path);
            yield return dWWW;
            if (dWWW.isDone && string.IsNullOrEmpty(dWWW.error))
            {
                var texture = dWWW.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Repeat;

                for (int i = 0; i < rtps.Length; i++)
                {
                    rtps[i].sourceTexture = texture;
                }
                for (int i = 0; i < sts.Length; i++)
                {
                    sts[i].sourceTex = texture;
                }
            }
            dWWW.Dispose();
        }

    }

    /// <summary>
    /// Only writes the two size fields and calls nothing on the painter, so any effect depends on
    /// when RenderTexturePainter reads them.
    /// </summary>
    public void ChangeCanvas(RenderTexturePainter rtp, int width, int height)
    {
        rtp.canvasWidth = width;
        rtp.canvasHeight = height;
    }

    /// <summary>
    /// The sprite spans the whole texture with a centered pivot at 100 pixels per unit, so a
    /// 512x256 PNG shows 5.12 by 2.56 world units; the previous sprite is replaced, not destroyed.
    /// </summary>
    public IEnumerator ChangeSpriteRender(string url, SpriteRenderer sp)
    {
        string path = url + ".png";
        var dWWW = new WWW(ResManager.streamingAssetPath + path);
        yield return dWWW;
        if (dWWW.isDone && string.IsNullOrEmpty(dWWW.error))
        {
            Texture2D texture = dWWW.textureNonReadable;
            texture.wrapMode = TextureWrapMode.Repeat;

            sp.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f, 100);
        }
        dWWW.Dispose();
    }

    /// <summary>
    /// Hands SpriteLoader only the Image's GameObject and no callback, then waits for the end of
    /// the frame before the caller goes on.
    /// </summary>
    public IEnumerator ChangeSpriteRenderSP(string url, Image sp)
    {
        string path = url + ".png";
        Debug.Log(path);
        // Runs inside the caller's coroutine: the shared instance is on no GameObject, so it cannot
        // start one of its own.
        yield return SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, path, sp.gameObject, null);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// The number after the last underscore is one-based here: "icon_3" gives display index 2. With
    /// no underscore LastIndexOf returns -1, so the whole name is parsed; a non-numeric suffix
    /// makes int.Parse throw.
    /// </summary>
    public void ChangePicWithIcon(GameObject go, DisplaySpriteFrames frames)
    {
        string name = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int index = int.Parse(name) - 1;
        frames.displayIndex = index;
    }
    /// <summary>
    /// Unlike the DisplaySpriteFrames overload the suffix is used as is, so "icon_3" selects index
    /// 3.
    /// </summary>
    public void ChangePicWithIcon(GameObject go, Bone2D.Slot slot)
    {
        string name = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int index = int.Parse(name);
        slot.displayIndex = index;
    }


    /// <summary>
    /// Dragging is turned off first, then the canvas is filled and reset in that order, and the
    /// callback runs last if given.
    /// </summary>
    public void PaintOver(ScribbleTool tool, RenderTexturePainter rtp, Action callBack)
    {
        tool.SetDragEnable(false);
        rtp.FillCanvas();
        rtp.ResetCanvas();
        if (callBack != null)
        {
            callBack();
        }
        else
        {
            callBack = null;
        }
    }

    #region 图标加载
    public enum ResourceType
    {
        Resources,
        StreamingAssets
    }

    /// <summary>
    /// The Resources branch never yields, so the image and callback update on the first step, and
    /// its url is a Resources path without extension; the streaming branch needs the full file
    /// name. The callback runs after success and failure alike.
    /// </summary>
    public static IEnumerator LoadTexture(ResourceType type, string url, Image image, Action callBack = null)
    {
        if (type == ResourceType.Resources)
        {
            Texture2D texture = Resources.Load<Texture2D>(url);
            if (texture)
            {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
                image.SetNativeSize();
            }

            if (callBack != null)
            {
                callBack();
            }
        }
        else if (type == ResourceType.StreamingAssets)
        {
            var dWWW = new WWW(ResManager.streamingAssetPath + url);
            yield return dWWW;
            if (dWWW.isDone && string.IsNullOrEmpty(dWWW.error))
            {
                // The old sprite and its texture are destroyed before the new one is set, so
                // repeated loads do not keep old textures; any other object using that texture
                // loses it too.
                if (image.sprite && image.sprite.texture)
                {
                    DestroyImmediate(image.sprite.texture, false);
                    DestroyImmediate(image.sprite, false);
                }
                Texture2D texture = dWWW.textureNonReadable;
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
                image.SetNativeSize();
            }
            else
            {
                Debug.Log("-----icon erro");
            }

            if (callBack != null)
            {
                callBack();
            }
            dWWW.Dispose();
        }

    }

    /// <summary>
    /// Same flow as the Image overload, without SetNativeSize.
    /// </summary>
    public static IEnumerator LoadTexture(ResourceType type, string url, SpriteRenderer spriteRenderer, Action callBack = null)
    {
        if (type == ResourceType.Resources)
        {
            Texture2D texture = Resources.Load<Texture2D>(url);
            if (texture)
            {
                spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
            }

            if (callBack != null)
            {
                callBack();
            }
        }
        else if (type == ResourceType.StreamingAssets)
        {
            var dWWW = new WWW(ResManager.streamingAssetPath + url);
            yield return dWWW;
            if (dWWW.isDone && string.IsNullOrEmpty(dWWW.error))
            {
                if (spriteRenderer.sprite && spriteRenderer.sprite.texture)
                {
                    DestroyImmediate(spriteRenderer.sprite.texture, false);
                    DestroyImmediate(spriteRenderer.sprite, false);
                }
                Texture2D texture = dWWW.textureNonReadable;
                spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
            }
            else
            {
                Debug.Log("-----icon erro");
            }

            if (callBack != null)
            {
                callBack();
            }
            dWWW.Dispose();
        }

    }

    /// <summary>
    /// Streaming assets only: url must include the extension, the old sprite is not destroyed, and
    /// a failed download changes nothing and logs nothing.
    /// </summary>
    public static IEnumerator LoadSprite(string url, SpriteRenderer image)
    {
        var dWWW = new WWW(ResManager.streamingAssetPath + url);
        yield return dWWW;
        if (dWWW.isDone && string.IsNullOrEmpty(dWWW.error))
        {
            Texture2D texture = dWWW.textureNonReadable;
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f, 100);
        }
        dWWW.Dispose();
    }
    #endregion
}
