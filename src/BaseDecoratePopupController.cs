/*
 * Runs a decoration popup where the player draws lines, recolors a background, picks a pattern and
 * drags stickers onto a BaseDecorateItem. Awake finds the UI by fixed child paths and wires a
 * first bar whose buttons open one of four second bars, with the last button clearing everything.
 * Each second-bar button passes its sibling index to the pen color, background, pattern or sticker
 * handler. Only one second bar sits in the scroll content at a time, and Update paints only while
 * the pencil bar is the one shown. OnStart and ClearAll apply the default indices without sound,
 * and OnClose can notify the game view by message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BaseDecoratePopupController : BasePopUp
{
    [HideInInspector]
    public BaseDecorateItem baseDecorateItem;
    [HideInInspector]
    public RectTransform secondContent;
    [HideInInspector]
    public RectTransform pencilIcons;
    [HideInInspector]
    public RectTransform patternIcons;
    [HideInInspector]
    public RectTransform colorIcons;
    [HideInInspector]
    public RectTransform stickerIcons;
    [HideInInspector]
    public RectTransform handTip;
    /// <summary>
    /// Second bars in the order the first-bar buttons index them: pencil, color, pattern, sticker.
    /// Changing this order changes which bar each button opens.
    /// </summary>
    List<RectTransform> secondIcons = new List<RectTransform>();
    // 默认颜色
    public int defaultPenColorIndex = 0;
    /// <summary>
    /// Default indices applied by OnStart and ClearAll. 14 is the last entry of both color tables,
    /// and a pattern index of -1 means no pattern.
    /// </summary>
    public int defaultBgColorIndex = 14;
    public int defaultPatternIndex = -1;
    [Space]
    [Header("使用颜色路径替换颜色图片")]
    public string baseColorPath;
    [Header("使用材质更改颜色")]
    public Material colorMat;
    [Space]
    [Header("使用Pattern路径替换")]
    public string patternPath;
    [Space]
    [Header("Sticker图片路径")]
    public string stickerPath;

    [Header("Message Key: [On(xxx)Done]")]
    public string messageKey = string.Empty;

    /// <summary>
    /// Plain holder for the three values that ChangeBgColor writes to colorMat's _Hue, _Saturation
    /// and _Value floats.
    /// </summary>
    public class HSV
    {
        public float h;
        public float s;
        public float v;

        public HSV(float _h, float _s, float _v)
        {
            h = _h;
            s = _s;
            v = _v;
        }
    }

    /// <summary>
    /// Indexed by the pencil button's sibling index; the 15 entries cover indices 0 to 14.
    /// </summary>
    Color32[] penColors = new Color32[]
    {
        new Color32(73,197,49,255),
        new Color32(9,255,243,255),
        new Color32(74,74,74,255),
        new Color32(225,225,225,255),
        new Color32(133,82,66,255),
        new Color32(121,67,134,255),
        new Color32(48,57,153,255),
        new Color32(246,222,0,255),
        new Color32(246,139,0,255),
        new Color32(246,53,0,255),
        new Color32(255,83,185,255),
        new Color32(244,83,255,255),
        new Color32(164,83,255,255),
        new Color32(83,96,255,255),
        new Color32(83,181,255,255),
    };

    /// <summary>
    /// Used only when neither baseColorPath nor a color slot is set. Indexed by the color button's
    /// sibling index, 0 to 14.
    /// </summary>
    HSV[] _hsvs = new HSV[]
    {
        new HSV(0,0,1),
        new HSV(125,0.38f,1),
        new HSV(0,0,0.34f),
        new HSV(173,2.16f,0.63f),
        new HSV(329,1.08f,1),
        new HSV(254,2,1),
        new HSV(196,1,1),
        new HSV(217,0.69f,1),
        new HSV(176,1,1),
        new HSV(152,1,1),
        new HSV(118,1,1),
        new HSV(88,1,1),
        new HSV(47,1,1),
        new HSV(6,1,1),
        new HSV(0,1,1)
    };

    void Awake()
    {
        // Every lookup uses a fixed path under container, so renaming or moving these children
        // breaks Awake.
        handTip = container.Find("Content/HandUITip").GetComponent<RectTransform>();
        var closeBtn = container.Find("Content/CloseBtn").GetComponent<UITouchScale>();
        closeBtn.onTouchClick.RemoveAllListeners();
        closeBtn.onTouchClick.AddListener(Close);

        baseDecorateItem = GetComponentInChildren<BaseDecorateItem>();
        secondContent = container.Find("Content/BottomUI/ScrollBar/Viewport/Content").GetComponent<RectTransform>();

        pencilIcons = container.Find("Content/SecondIcons/PencilIcons").GetComponent<RectTransform>();
        patternIcons = container.Find("Content/SecondIcons/PatternIcons").GetComponent<RectTransform>();
        colorIcons = container.Find("Content/SecondIcons/ColorIcons").GetComponent<RectTransform>();
        stickerIcons = container.Find("Content/SecondIcons/StickerIcons").GetComponent<RectTransform>();

        secondIcons.Add(pencilIcons);
        secondIcons.Add(colorIcons);
        secondIcons.Add(patternIcons);
        secondIcons.Add(stickerIcons);

        ToolIconButton[] buttons = container.Find("Content/BottomUI/FirstBar").GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copy of the loop variable: a for loop shares one variable across iterations, so each
            // closure needs its own copy.
            var index = i;
            var btn = buttons[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                // The last first-bar button clears everything, and the others map to secondIcons
                // by position. With five buttons, index 1 opens colorIcons and index 4 calls
                // ClearAll.
                if (index == buttons.Length - 1)
                {
                    ClearAll();
                }
                else
                {
                    ShowSecondBar(secondIcons[index]);
                }
            });
        }
        // Second-bar buttons go through the GameObject overloads, which turn the button into its
        // sibling index.
        ToolIconButton[] pencils = pencilIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < pencils.Length; i++)
        {
            var btn = pencils[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() => { ChangePenColor(btn.gameObject); });
        }

        ToolIconButton[] colors = colorIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < colors.Length; i++)
        {
            var btn = colors[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() => { ChangeBgColor(btn.gameObject); });
        }

        ToolIconButton[] patterns = patternIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < patterns.Length; i++)
        {
            var btn = patterns[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() => { ChangePattern(btn.gameObject); });
        }

        ToolIconButton[] stickers = stickerIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < stickers.Length; i++)
        {
            var btn = stickers[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() => { AddSticker(btn.gameObject); });
        }

        // Bars start hidden; ShowSecondBar activates one and parks it in the scroll content.
        pencilIcons.gameObject.SetActive(false);
        patternIcons.gameObject.SetActive(false);
        colorIcons.gameObject.SetActive(false);
        stickerIcons.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlocks the tool icons in all four second bars.
    /// </summary>
    protected override void OnUnlockContents()
    {
        UnlockToolIcons(pencilIcons);
        UnlockToolIcons(patternIcons);
        UnlockToolIcons(colorIcons);
        UnlockToolIcons(stickerIcons);
    }

    protected override IEnumerator Start()
    {
        // Set before base.Start runs. The enumerator returned is the base one, so the start
        // sequence itself stays in BasePopUp.
        checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        // Applies the defaults with sound off, so opening the popup plays no selection sound.
        base.OnStart();
        ChangeBgColor(defaultBgColorIndex, false);
        ChangePenColor(defaultPenColorIndex, false);
        ChangePattern(defaultPatternIndex, false);
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The pencil bar opens first, which also shows the hand tip.
        ShowSecondBar(pencilIcons);
    }
    
    public void ShowSecondBar(RectTransform bar)
    {
        // Moves out whatever bar is shown, so only the new one remains in secondContent.
        ClearSecondBarContent();

        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // The bar starts offset right by 30% of its width; a 1000-wide bar starts at x = 300. It
        // then slides to 0 over one second after a 0.1 s delay, with an overshoot. secondContent
        // takes the bar's width so the scroll range fits it.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        // Stops a slide still running from an earlier open before starting a new one.
        bar.DOKill();
        bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

        if (bar == pencilIcons)
        {
            // Sticker colliders, inactive ones included, are switched off while the pencil bar is
            // shown and switched back on for every other bar.
            foreach (var c in baseDecorateItem.stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                c.enabled = false;
            }

            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                // The tip moves by 50,50 from its start four times at 0.85 s each, about 3.4 s,
                // and is then destroyed. A destroyed Unity object tests false, so later checks of
                // handTip skip it.
                handTip.DOAnchorPos(handTip.anchoredPosition + new Vector2(50, 50), 0.85f).SetLoops(4).OnComplete(() =>
                {
                    Destroy(handTip.gameObject);
                });
            }
        }
        else
        {
            foreach (var c in baseDecorateItem.stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                c.enabled = true;
            }

            if (handTip)
            {
                // Opening any other bar removes the tip for good.
                Destroy(handTip.gameObject);
            }
        }
    }

    void ClearSecondBarContent()
    {
        // Only the first child is moved out, so secondContent is expected to hold at most one bar.
        if (secondContent.childCount > 0)
        {
            var rect = secondContent.GetChild(0) as RectTransform;
            rect.SetParent(transform);
            // The bar is reparented to the popup and moved far off to 2000,2000 before being
            // hidden.
            rect.anchoredPosition = new Vector2(2000, 2000);
            rect.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // 线稿
        if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0) == pencilIcons)
        {
            // Painting runs only when no IapPopUp instance exists and the pencil bar is the shown
            // bar. While the button is held, each frame tests the pointer's world point against
            // UI-layer 2D colliders.
            if (Input.GetMouseButton(0))
            {
                var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                var arr = Physics2D.OverlapPointAll(pos, 1 << LayerMask.NameToLayer("UI"));

                // Off every UI-layer collider the stroke is ended. Over one, Drawing gets the
                // screen position, not the world point.
                if (arr == null || arr.Length == 0)
                {
                    baseDecorateItem.mainPaint.EndDraw();
                }
                else
                {
                    baseDecorateItem.mainPaint.Drawing(Input.mousePosition);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // On the release frame GetMouseButton is already false, so this branch ends the
                // stroke.
                baseDecorateItem.mainPaint.EndDraw();
            }
        }
    }

    // 改变笔颜色
    public void ChangePenColor(GameObject go)
    {
        // The button's sibling index selects the color, so button order under its parent must
        // match penColors.
        var index = DisplayGameObjects.GetIndexInParent(go);
        ChangePenColor(index);
    }

    /// <summary>
    /// The index must be within 0 to 14. This overload also sets the paint type back to line
    /// drawing.
    /// </summary>
    void ChangePenColor(int index, bool sound = true)
    {
        baseDecorateItem.mainPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
        baseDecorateItem.mainPaint.penColor = penColors[index];

        if (sound)
            GamePageManager.gamePageInstance.PlayRandomSound();
    }

    public void ChangeBgColor(GameObject go)
    {
        var index = DisplayGameObjects.GetIndexInParent(go);
        ChangeBgColor(index);
    }

    void ChangeBgColor(int index, bool sound = true)
    {
        // Sources are tried in order: a StreamingAssets image, then the slot, then the material.
        // Only the first one set is used, and the sound plays even if none is set.
        if (!string.IsNullOrEmpty(baseColorPath))
        {
            // Color images use the 0-based index, so index 3 loads baseColorPath + "3.png". The
            // sprite is replaced when loading finishes.
            var path = baseColorPath + index + ".png";
            StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, path,
                (spr) =>
                {
                    baseDecorateItem.baseDisplay.sprite = spr;
                }));
        }
        else if (baseDecorateItem.colorSlot != null)
        {
            baseDecorateItem.colorSlot.displayIndex = index;
        }
        else if (colorMat != null)
        {
            var hsv = _hsvs[index];
            colorMat.SetFloat("_Hue", hsv.h);
            colorMat.SetFloat("_Saturation", hsv.s);
            colorMat.SetFloat("_Value", hsv.v);
        }

        if (sound)
            GamePageManager.gamePageInstance.PlayRandomSound();
    }

    /// <summary>
    /// With neither patternPath nor patternSlot set, this call only plays the sound.
    /// </summary>
    void ChangePattern(int index, bool sound = true)
    {
        if (!string.IsNullOrEmpty(patternPath))
        {
            // -1 clears the sprite and returns before the sound.
            if (index == -1)
            {
                baseDecorateItem.pattern.sprite = null;
                return;
            }

            // Pattern files are 1-based: index 0 loads patternPath + "1.png".
            var path = patternPath + (index + 1) + ".png";
            StartCoroutine(LoadSpriteAndReplace(path, baseDecorateItem.pattern));
        }
        else if (baseDecorateItem.patternSlot != null)
        {
            // On the slot, -1 likewise hides the pattern without sound.
            if (index == -1)
            {
                baseDecorateItem.patternSlot.displayIndex = -1;
                return;
            }
            baseDecorateItem.patternSlot.displayIndex = index;
        }

        if (sound)
            GamePageManager.gamePageInstance.PlayRandomSound();
    }

    public void ChangePattern(GameObject go)
    {
        var index = DisplayGameObjects.GetIndexInParent(go);
        ChangePattern(index);
    }

    public void AddSticker(GameObject go)
    {
        // The add is refused with an error sound once the container holds 20 children, counting
        // stickers still shrinking away.
        if (baseDecorateItem.stickerContainer.childCount >= 20)
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error", 1, 0.2f);
            return;
        }

        GamePageManager.gamePageInstance.PlayRandomSound();
        var index = DisplayGameObjects.GetIndexInParent(go);

        float scale = 0.8f;
        var origin = go.transform.Find("Icon").GetComponent<Image>();
        // The sticker takes the icon sprite's name and appears at local (0,1,-0.2). It grows from
        // zero to 0.8 in 0.3 s.
        var sticker = new GameObject(origin.sprite.name);
        sticker.transform.parent = baseDecorateItem.stickerContainer;
        sticker.transform.localPosition = new Vector3(0, 1, -0.2f);
        sticker.transform.localScale = Vector3.one * scale * 0f;
        sticker.transform.DOScale(Vector3.one * scale, 0.3f).SetEase(Ease.OutBack);

        var sr = sticker.AddComponent<SpriteRenderer>();
        if (!string.IsNullOrEmpty(stickerPath))
        {
            // Unlike patterns, sticker files use the 0-based sibling index.
            StartCoroutine(LoadSpriteAndReplace(stickerPath + index + ".png", sr));
        }
        else
        {
            sr.sprite = origin.sprite;
        }

        sr.sortingLayerName = "UI";
        sr.sortingOrder = 0;
        var box = sticker.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        var drager = sticker.AddComponent<SpriteDrag>();
        drager.dragCheckUGUI = false;
        drager.dragOffsetZ = -1;
        drager.isDragOriginPoint = true;
        drager.dragOffset = new Vector2(-0.25f, 0.25f);
        // On release the sticker is reset to scale 0.8. If no UI-layer collider lies under its
        // position, dragged is destroyed first. The transform then shrinks to zero over 0.8
        // seconds, with the scale value used as the duration, before its GameObject is destroyed.
        drager.OnEndDragAction += (dragged) =>
        {
            dragged.transform.localScale = Vector3.one * scale;
            var pos = dragged.transform.position;
            var arr = Physics2D.OverlapPointAll(pos, 1 << LayerMask.NameToLayer("UI"));
            if (arr == null || arr.Length == 0)
            {
                var trans = dragged.transform;
                Destroy(dragged);
                trans.DOScale(Vector3.zero, scale).SetEase(Ease.InBack).OnComplete(() =>
                {
                    Destroy(trans.gameObject);
                });
            }
        };

        // Shared by the drag closure across calls. It starts at zero, so the first drag step
        // compares against the screen origin.
        Vector3 mousePrePos = Vector3.zero;
        drager.OnDragAction += (dragged) =>
        {
            float xOffset = Input.mousePosition.x - mousePrePos.x;
            // Flips the sprite to face the horizontal direction the pointer moved; moves of 0.01
            // pixels or less keep the current facing.
            if (Mathf.Abs(xOffset) > 0.01f)
            {
                if (xOffset < 0)
                {
                    drager.spriteRender.flipX = true;
                }
                else
                {
                    drager.spriteRender.flipX = false;
                }
            }

            mousePrePos = Input.mousePosition;

            var pos = dragged.transform.position;
            var arr = Physics2D.OverlapPointAll(pos, 1 << LayerMask.NameToLayer("UI"));
            // Off the UI area the sticker turns gray and its scale jitters by up to 0.1 on each
            // drag step. Back over it, scale 0.8 and white return.
            if (arr == null || arr.Length == 0)
            {
                float scaleOffset = Mathf.Sin(Time.frameCount) * 0.1f;
                drager.transform.localScale += new Vector3(scaleOffset, scaleOffset, 1);
                sr.color = Color.gray;
            }
            else
            {
                dragged.transform.localScale = Vector3.one * scale;
                sr.color = Color.white;
            }
        };
    }
    
    float[] RGBConvertToHSV(Color32 rgb)
    {
        float fR = (float)rgb.r;
        float fG = (float)rgb.g;
        float fB = (float)rgb.b;
        float[] hsv = new float[3];
        float cMax = Math.Max(fR, Math.Max(fG, fB));
        float cMin = Math.Min(fR, Math.Min(fG, fB));
        if (fR == cMax)
        {
            hsv[0] = (fG - fB) / (cMax - cMin);
        }
        if (fG == cMax)
        {
            hsv[0] = 2.0f + (fB - fR) / (cMax - cMin);
        }
        if (fB == cMax)
        {
            hsv[0] = 4.0f + (fR - fG) / (cMax - cMin);
        }
        hsv[0] = hsv[0] * 60.0f;
        // we want hue mapping between 0 - 360
        if (hsv[0] < 0) hsv[0] = hsv[0] + 360.0f;
        hsv[1] = cMax;
        hsv[2] = (cMax - cMin) / cMax;
        return hsv;
    }

    float[] rgb2hsv(Color32 color)
    {
        int r = color.r, g = color.g, b = color.b;
        const float COLOR_MAX = 255, HUE_MAX = 360, SATURATION_MAX = 1, INTENSITY_MAX = 1;
        float h, s, v;
        float H = 0.0f, S = 0.0f, V = 0.0f;
        h = r / COLOR_MAX;
        s = g / COLOR_MAX;
        v = b / COLOR_MAX;
        float MIN = Math.Min(h, Math.Min(s, v));
        float MAX = Math.Max(h, Math.Max(s, v));
        if (MIN == MAX)
        {
            V = MIN;
            float[] _hsv = new float[3];
            _hsv[0] = _hsv[1] = 0.0f;
            _hsv[2] = V;
            return _hsv;
        }
        // q and a pick the hue sector from whichever channel is the minimum; e.g. pure red
        // (255,0,0) gives 60 * (1 - 1) = 0.
        float q = (h != MIN) ? ((v != MIN) ? (v - h) : (h - s)) : (s - v);
        float a = (h != MIN) ? ((v != MIN) ? 5 : 1) : 3;
        H = HUE_MAX / 6 * (a - q / (MAX - MIN));
        S = SATURATION_MAX * ((MAX - MIN) / MAX);
        V = INTENSITY_MAX * MAX;
        float[] hsv = new float[3];
        hsv[0] = H;
        hsv[1] = S;
        hsv[2] = V;
        return hsv;
    }

    /// <summary>
    /// Asks first; nothing changes unless the player confirms. On confirm it resets colors and
    /// pattern silently, wipes the painted canvas and removes every sticker.
    /// </summary>
    public void ClearAll()
    {
        var popup = ConfirmPopUpController.CreateAlert();
        popup.txtInfo.fontSize += 5;
        popup.Show("Delete it?", (confirmed) =>
        {
            if (confirmed)
            {
                ChangeBgColor(defaultBgColorIndex, false);
                ChangePenColor(defaultPenColorIndex, false);
                ChangePattern(defaultPatternIndex, false);

                baseDecorateItem.mainPaint.ClearCanvas();
                // Destroy takes effect at the end of the frame, so removing children while looping
                // over the container leaves the loop intact.
                foreach (Transform tr in baseDecorateItem.stickerContainer)
                {
                    Destroy(tr.gameObject);
                }
            }
        });
    }

    protected override void OnClose()
    {
        base.OnClose();


        if (!string.IsNullOrEmpty(messageKey))
        {
            // Calls the method named On + messageKey + Done on the game view, with this popup as
            // the argument; the key Cake calls OnCakeDone. An empty key sends nothing.
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + messageKey + "Done", this);
        }
    }
}
