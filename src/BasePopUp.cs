using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the popups: Show puts the prefab under the Canvas, Start preloads, waits for
/// checkViewLoaded when set, then scales the container in and fades the mask in. Close plays the
/// reverse and destroys the popup.
/// </summary>
public class BasePopUp : BasePageManager
{
    public Transform container;

    public Image mask;

    /// <summary>
    /// When set, the popup opens only after this view has finished its own preload.
    /// </summary>
    [HideInInspector]
    public BaseGameViewController checkViewLoaded;

    private Transform m_startPos;

    /// <summary>
    /// Returns at once; the popup's Start runs on a later frame, so fields set on the result are
    /// in place before it opens. T is unconstrained, so plain components such as SharePopUp work too.
    /// </summary>
    public static T Show<T>(string prefabName, Transform startPos = null)
    {
        var go = Instantiate(Resources.Load<GameObject>(prefabName));
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        var popup = go.GetComponent<BasePopUp>();
        if (popup != null)
        {
            popup.m_startPos = startPos;
        }
        return go.GetComponent<T>();
    }

    protected virtual IEnumerator Start()
    {
        Messenger.AddListener("event_unlock_content", OnUnlockContents);

        // Hidden until the preload is done.
        Vector3 scale = container.localScale;
        container.localScale = Vector3.zero;
        Color maskColor = mask.color;
        float maskAlpha = maskColor.a;
        maskColor.a = 0;
        mask.color = maskColor;

        StartPreLoad();
        while (!IsPreloaded || (checkViewLoaded != null && !checkViewLoaded.IsPreloaded))
        {
            yield return null;
        }

        OnStart();

        if (m_startPos != null)
        {
            // Grows out of startPos into its own place.
            Vector3 pos = container.position;
            container.position = m_startPos.position;
            container.DOMove(pos, 0.5f).SetEase(Ease.OutBack);
        }
        mask.DOFade(maskAlpha, 0.25f);
        yield return container.DOScale(scale, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

        OnShow();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    /// <summary>
    /// Scales the container out and fades the mask, then OnClose and the popup is destroyed. The
    /// popup is disabled at once, so a second Close during the animation does nothing.
    /// </summary>
    public virtual void Close()
    {
        if (enabled == false)
            return;

        enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.25f).SetDelay(0.4f).OnComplete(() =>
        {
            OnClose();
            Destroy(gameObject);
        });
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            var toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var icon in toolIcons)
            {
                icon.Unlock(false);
            }
        }
    }

    /// <summary>
    /// Loads path from StreamingAssets and gives target a sprite of it; the old sprite is kept
    /// as it is.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string path, SpriteRenderer target)
    {
        var dWWW = new WWW(ResManager.streamingAssetPath + path);
        yield return dWWW;
        if (dWWW.isDone)
        {
            Texture2D texture = dWWW.textureNonReadable;
            target.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f, 100);
        }
        dWWW.Dispose();
    }
}
