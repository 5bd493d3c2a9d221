/*
 * Caches the parts of a decoratable item that the decoration popup edits: the sticker container,
 * the paint surface, the base sprite and the pattern sprite, found by fixed child names in Awake.
 */
using UnityEngine;
using UnityEngine.UI;


public class BaseDecorateItem : MonoBehaviour
{
    [HideInInspector]
    public Transform stickerContainer;
    [HideInInspector]
    public RenderTexturePainter mainPaint;
    [HideInInspector]
    public SpriteRenderer baseDisplay;
    [HideInInspector]
    public SpriteRenderer pattern;

    /// <summary>
    /// Optional slots; when set, the popup changes their display index instead of loading sprites.
    /// </summary>
    [Header("背景颜色插槽(可选)")]
    public Bone2D.Slot colorSlot;
    [Header("底纹插槽(可选)")]
    public Bone2D.Slot patternSlot;

    void Awake()
    {
        stickerContainer = transform.Find("StickerContainer");
        mainPaint = GetComponentInChildren<RenderTexturePainter>();
        baseDisplay = transform.Find("BaseDisplay").GetComponent<SpriteRenderer>();
        pattern = transform.Find("Pattern").GetComponent<SpriteRenderer>();
    }

    void Start()
    {
    }
}
