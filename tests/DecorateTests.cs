/*
 * Drives the cake-decorating popup, the image loaders and the screen captures through Host, the
 * way a player or a scene would. Open builds the popup's object tree under a Canvas, preloads it
 * from the view, and waits until the second bar has content. The helpers click bar children by
 * index and read paint pixels back from the painter's sprite, so every check runs on the shared
 * fields popup, item and view that Open fills. The loader and capture tests build their own bare
 * objects, start the coroutines, advance time, and then read back textures, sizes, layers and
 * logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J16 decorate popup, J26 image loaders, J27 capture.</summary>
public class DecorateTests : GameTest
{
    /// <summary>
    /// Receives the popup through OnCakeDone when it closes, which the first J16 test checks with
    /// Assert.Same; Open sets messageKey to "Cake".
    /// </summary>
    class View : BaseGameViewController
    {
        public BaseDecoratePopupController done;
        void OnCakeDone(BaseDecoratePopupController p) => done = p;
    }

    BaseDecoratePopupController popup;
    BaseDecorateItem item;
    View view;

    /// <summary>A file under this test's StreamingAssets folder.</summary>
    string Streaming(string name)
    {
        // The path is set again on every call, always to the same folder, so calling this before
        // Open or several times in one test is harmless.
        Host.StreamingAssetsPath = Path.Combine(TempFolder, "sa");
        var file = Path.Combine(Host.StreamingAssetsPath, name);
        // The parent folder is created so that a caller can write straight to the returned path,
        // as with "Bg/c3.png"; for "none" the only effect is an empty folder.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        return file;
    }

    /// <summary>The child at path under t, made when missing.</summary>
    static Transform N(Transform t, string path)
    {
        // Each segment is looked up under the current node and created with SetParent(t, false),
        // which keeps an identity local transform; "Content/BottomUI/FirstBar" therefore reuses
        // Content and BottomUI once they exist.
        foreach (var part in path.Split('/'))
        {
            var c = t.Find(part);
            if (c == null) (c = new GameObject(part).transform).SetParent(t, false);
            t = c;
        }
        return t;
    }

    static T Add<T>(Transform t, string path) where T : Component => N(t, path).gameObject.AddComponent<T>();

    static T New<T>() where T : Component => new GameObject().AddComponent<T>();

    /// <summary>
    /// A blank texture of w by h pixels with a centred pivot; the tests only look at the sizes and
    /// identities of these sprites.
    /// </summary>
    static Sprite NewSprite(int w, int h) => Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.one * 0.5f);

    /// <summary>
    /// Lays out five 80-unit buttons 100 apart, at x from -150 to 250. With icon set, each button
    /// gets a child "Icon" Image holding a 50x50 sprite; Open uses this only for the sticker bar.
    /// </summary>
    static Transform Icons(Transform bar, bool icon = false)
    {
        for (int i = 0; i < 5; i++)
        {
            var b = UI<ToolIconButton>(bar, "I" + i, new Vector2(100 * i - 150, 0), Vector2.one * 80);
            if (icon) UI<Image>(b.transform, "Icon", Vector2.zero, Vector2.one * 60).sprite = NewSprite(50, 50);
        }
        return bar;
    }

    /// <summary>The first bar's buttons: pencil, colour, pattern, sticker, Clear All.</summary>
    Transform First => popup.container.Find("Content/BottomUI/FirstBar");

    /// <summary>
    /// i is the child index, so with First, 1 is colour, 2 is pattern, 3 is sticker and 4 is Clear
    /// All.
    /// </summary>
    static void Click(Transform bar, int i) => Host.Click(bar.GetChild(i).gameObject);

    /// <summary>Canvas pixel (x, y) is at screen (x + 234, y + 618).</summary>
    Color Pixel(int x, int y) => item.mainPaint.GetComponent<SpriteRenderer>().sprite.texture.GetPixel(x, y);

    /// <summary>The popup's prefab objects under the Canvas of a page with a view, then opened on its pencil bar.</summary>
    void Open(Action setup = null)
    {
        // Everything is made inside Host.Build, so the setup callback can change fields before the
        // scene starts.
        Host.Build(() =>
        {
            Host.NewCamera();
            view = new GameObject("View").AddComponent<View>();
            // The page manager points at the view, the object the popup reports its close to.
            new GameObject("Page").AddComponent<GamePageManager>().baseGameViewController = view;
            popup = Add<BaseDecoratePopupController>(Host.NewCanvas().transform, "Decorate");
            popup.mask = Add<Image>(popup.transform, "Mask");
            // N returns Content, so its parent is Container; that is the node the popup keeps as
            // its container and the node later lookups such as "Content/CloseBtn" start from.
            var c = popup.container = N(popup.transform, "Container/Content").parent;
            popup.messageKey = "Cake";
            N(c, "Content/HandUITip");
            UI<UITouchScale>(N(c, "Content"), "CloseBtn", new Vector2(300, 450), Vector2.one * 80);
            N(c, "Content/BottomUI/ScrollBar/Viewport/Content");
            // BottomUI sits 400 below Content and FirstBar a further 100 below it; the screen
            // coordinates in the drags and clicks depend on this layout.
            N(c, "Content/BottomUI").localPosition = new Vector3(0, -400);
            Icons(N(c, "Content/BottomUI/FirstBar")).localPosition = new Vector3(0, -100);
            // Only the sticker bar gets Icon sprites.
            foreach (var bar in new[] { "Pencil", "Pattern", "Color", "Sticker" }) Icons(N(c, "Content/SecondIcons/" + bar + "Icons"), bar == "Sticker");
            item = Add<BaseDecorateItem>(c, "Item");
            item.transform.localPosition = new Vector3(0, 200);
            // At scale 100 the 3x3 box collider covers 300x300 units, and layer 5 is Unity's UI
            // layer.
            item.transform.localScale = Vector3.one * 100;
            item.gameObject.layer = 5;
            item.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one * 3;
            N(item.transform, "StickerContainer");
            Add<SpriteRenderer>(item.transform, "BaseDisplay");
            Add<SpriteRenderer>(item.transform, "Pattern");
            var paint = Add<RenderTexturePainter>(item.transform, "Paint");
            // With the existing Pixel mapping, a 300x300 canvas spans screen x 234 to 534 and y
            // 618 to 918.
            paint.canvasWidth = paint.canvasHeight = 300;
            // setup runs last, after the default prefab fields are set, so it can replace any of
            // them, such as the slots or the colour material.
            setup?.Invoke();
        });
        // Preloading starts only after Build. If the second bar gets no children within 3 seconds,
        // Open fails the test.
        view.StartPreLoad();
        Assert.True(Host.RunUntil(() => popup.secondContent.childCount > 0, 3));
    }

    void PickColourAndPattern()
    {
        // Colour button, then colour icon 3, then pattern button, then pattern icon 1.
        Click(First, 1);
        Click(popup.colorIcons, 3);
        Click(First, 2);
        Click(popup.patternIcons, 1);
    }

    /// <summary>Clear All, then that answer once its confirm popup is shown, until it is gone.</summary>
    void ClearAll(string answer)
    {
        Click(First, 4);
        // Time is run past the confirm popup's entry before its text and buttons are used, and
        // again after the answer so that the popup has closed.
        Host.Run(0.7f);
        var confirm = ConfirmPopUpController.instance;
        Assert.Equal("Delete it?", confirm.txtInfo.text);
        Host.Click(confirm.container.Find(answer).gameObject);
        Host.Run(1f);
    }

    [Fact]
    public void J16_Popup_draws_colours_stickers_clears_on_yes_and_reports_close()
    {
        // The colour and pattern slots are set in setup, before preload, so the picks below can be
        // read from their displayIndex.
        Open(() => (item.colorSlot, item.patternSlot) = (Add<Slot>(item.transform, "C"), Add<Slot>(item.transform, "P")));
        var hand = popup.handTip.gameObject;
        Assert.True(hand.activeSelf);
        // After Open, the pencil bar is the first child of secondContent.
        Assert.Equal(popup.pencilIcons, popup.secondContent.GetChild(0));
        Click(popup.pencilIcons, 2);
        // In canvas pixels this drag runs from (86, 150) to (216, 150), so the stroke crosses the
        // sampled pixel (150, 150).
        Host.Drag(new Vector2(320, 768), new Vector2(450, 768));
        Assert.Equal(74 / 255f, Pixel(150, 150).r, 3);

        PickColourAndPattern();
        Assert.Equal((3, 1), (item.colorSlot.displayIndex, item.patternSlot.displayIndex));
        // Unity's == null is true for a destroyed object, so the hand tip is gone once a colour
        // and a pattern are picked.
        Assert.True(hand == null);

        Click(First, 3);
        Click(popup.stickerIcons, 1);
        Host.Run(0.4f);
        var sticker = item.stickerContainer.GetChild(0).GetComponent<SpriteRenderer>();
        // The drag ends at screen x 50, which is canvas x -184, off the canvas. The sticker is
        // then flipped and greyed, and it is destroyed within a second.
        Host.Drag(new Vector2(384, 868), new Vector2(50, 868));
        Assert.True(sticker.flipX && sticker.color == Color.gray);
        Host.Run(1f);
        Assert.True(sticker == null);

        // A new sticker is placed so that answering NoBtn can be seen to keep it.
        Click(popup.stickerIcons, 0);
        ClearAll("NoBtn");
        Assert.Equal(1, item.stickerContainer.childCount);
        Assert.Equal(74 / 255f, Pixel(150, 150).r, 3);
        ClearAll("YesBtn");
        Assert.Equal(0, item.stickerContainer.childCount);
        Assert.Equal(0f, Pixel(150, 150).a);
        // Yes resets the slots to these asserted indices and the pen colour below, and it empties
        // both the stickers and the paint.
        Assert.Equal((14, -1), (item.colorSlot.displayIndex, item.patternSlot.displayIndex));
        Assert.Equal(197 / 255f, item.mainPaint.penColor.g, 3);

        var closing = popup;
        // The close button was added at Content/CloseBtn in Open.
        Host.Click(popup.container.Find("Content/CloseBtn").gameObject);
        Host.Run(1f);
        Assert.Same(closing, view.done);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J16_Background_and_pattern_from_files_or_the_material(bool files)
    {
        // Each case uses only one source. With files, colour pick 3 loads Bg/c3.png and pattern
        // pick 1 loads Pt/p2.png, which the widths 30 and 40 show. Without files, the picks only
        // set the material's hue and saturation.
        var mat = new Material(Shader.Find("HSV"));
        WritePng(Streaming("Bg/c3.png"), 30, 20, Color.red);
        WritePng(Streaming("Pt/p2.png"), 40, 20, Color.blue);
        Open(() =>
        {
            if (!files) popup.colorMat = mat;
            else (popup.baseColorPath, popup.patternPath) = ("Bg/c", "Pt/p");
        });
        PickColourAndPattern();
        Host.Run(0.2f);
        // The ?. and ?? 0 read a renderer that has no sprite as width 0.
        Assert.Equal(files ? 30 : 0, item.baseDisplay.sprite?.texture.width ?? 0);
        Assert.Equal(files ? 40 : 0, item.pattern.sprite?.texture.width ?? 0);
        Assert.Equal(files ? 0 : 173f, mat.GetFloat("_Hue"));
        Assert.Equal(files ? 0 : 2.16f, mat.GetFloat("_Saturation"));
    }

    [Fact]
    public void J16_The_21st_sticker_is_refused_with_the_error_sound()
    {
        Open();
        Click(First, 3);
        // 21 clicks on the same icon: the 21st is refused, and the error sound is only looked up,
        // which logs the missing-clip warning exactly once.
        for (int i = 0; i < 21; i++) Click(popup.stickerIcons, 0);
        Assert.Equal(20, item.stickerContainer.childCount);
        Assert.Single(Host.Logs, l => l == "Warning: Sound not found: UI/Error");
    }

    [Fact]
    public void J16_Pen_strokes_pass_over_stickers_and_break_where_they_leave_the_canvas()
    {
        Open();
        Click(First, 3);
        Click(popup.stickerIcons, 0);
        Host.Run(0.4f);
        // Choosing the pencil turns off the sticker colliders, so the stroke below passes over the
        // sticker and does not drag it.
        Click(First, 0);
        var sticker = item.stickerContainer.GetChild(0);
        Assert.False(sticker.GetComponent<Collider2D>().enabled);
        // Canvas y runs 250, then -58 (off the canvas), then 62. Pixels 250 and 62 get paint, but
        // 156, between them, stays empty, so no line joins the two points across the gap.
        Host.PointerDown(new Vector2(384, 868));
        Host.PointerMove(new Vector2(384, 560));
        Host.PointerMove(new Vector2(384, 680));
        Host.PointerUp(new Vector2(384, 680));
        Assert.True(sticker.position == new Vector3(0, 3, sticker.position.z));
        Assert.Equal((1f, 1f, 0f), (Pixel(150, 250).a, Pixel(150, 62).a, Pixel(150, 156).a));
    }

    [Fact]
    public void J26_Loaders_put_found_images_on_renderers_images_painters_and_icon_picks()
    {
        WritePng(ResourceFile("Pics/a.png"), 20, 10, Color.red);
        WritePng(Streaming("b.png"), 30, 20, Color.blue);
        WritePng(Streaming("c.png"), 10, 10, Color.red);
        var img = New<Image>();
        var sr = img.gameObject.AddComponent<SpriteRenderer>();
        // The old texture is kept so that its destruction can be checked once the Image gets the
        // new sprite.
        var old = (img.sprite = NewSprite(4, 4)).texture;
        var p = new[] { New<RenderTexturePainter>(), New<RenderTexturePainter>() };
        var tools = new[] { New<ScribbleTool>(), New<ScribbleTool>() };
        var skin = ChangeSkin.GetInstance();
        int calls = 0;
        // Loads Resources "Pics/a" onto the object's SpriteRenderer (width 20). The next line
        // loads StreamingAssets "b.png" onto the Image, resizing it to 30x20. Only these two
        // loaders take a callback, hence calls == 2.
        img.StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.Resources, "Pics/a", img.gameObject, () => calls++));
        img.StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "b.png", img, () => calls++));
        img.StartCoroutine(skin.ChangeSourceTex("b", p[0], tools[0]));
        // Two names for one painter and one tool: tools[1] ends with the 10-wide "c", not the
        // 30-wide "b".
        img.StartCoroutine(skin.ChangeSourceTexs(new[] { "b", "c" }, new[] { p[1] }, new[] { tools[1] }));
        var spr = New<Image>().gameObject.AddComponent<SpriteRenderer>();
        // Given the Image, the 10-wide "c" sprite lands on the SpriteRenderer of the same object.
        img.StartCoroutine(skin.ChangeSpriteRenderSP("c", spr.GetComponent<Image>()));
        Host.Run(0.2f);

        Assert.Equal((2, 20, 10), (calls, sr.sprite.texture.width, spr.sprite?.texture.width));
        Assert.True(old == null);
        Assert.True(img.rectTransform.sizeDelta == new Vector2(30, 20));
        Assert.Equal((30, 10), (tools[0].sourceTex.width, tools[1].sourceTex.width));
        Assert.True(p[0].sourceTexture == tools[0].sourceTex && p[1].sourceTexture == tools[1].sourceTex);
        Assert.Equal(TextureWrapMode.Repeat, tools[0].sourceTex.wrapMode);
        var (frames, slot) = (New<DisplaySpriteFrames>(), New<Slot>());
        // The same name "icon_3" gives displayIndex 2 on DisplaySpriteFrames and 3 on Slot.
        skin.ChangePicWithIcon(new GameObject("icon_3"), frames);
        skin.ChangePicWithIcon(new GameObject("icon_3"), slot);
        Assert.Equal((2, 3), (frames.displayIndex, slot.displayIndex));
    }

    [Fact]
    public void J26_Missing_images_keep_the_sprite_or_give_null()
    {
        // Called only to point StreamingAssets at an empty folder, so that every lookup below
        // misses.
        Streaming("none");
        var r = New<Image>();
        var sr = r.gameObject.AddComponent<SpriteRenderer>();
        var old = sr.sprite = NewSprite(4, 4);
        var oldImage = r.sprite = NewSprite(4, 4);
        var painter = New<RenderTexturePainter>();
        var got = new List<object>();
        // Each source registers four callbacks but yields three entries, the two named callbacks
        // and one null, so only one of the Sprite and Texture2D callbacks is reached.
        foreach (var res in new[] { SpriteLoader.ResourceType.Resources, SpriteLoader.ResourceType.StreamingAssets })
        {
            r.StartCoroutine(SpriteLoader.LoadTexture(res, "none.png", r.gameObject, () => got.Add("go")));
            r.StartCoroutine(SpriteLoader.LoadTexture(res, "none.png", r, () => got.Add("image")));
            r.StartCoroutine(SpriteLoader.LoadTexture(res, "none.png", (Sprite s) => got.Add(s)));
            r.StartCoroutine(SpriteLoader.LoadTexture(res, "none.png", (Texture2D t) => got.Add(t)));
        }
        r.StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "none.png", r));
        r.StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "none.png", sr));
        r.StartCoroutine(ChangeSkin.LoadSprite("none.png", sr));
        r.StartCoroutine(ChangeSkin.GetInstance().ChangeSourceTex("none", painter, New<ScribbleTool>()));
        Host.Run(0.1f);
        // A miss leaves the existing sprites in place and leaves the painter's source texture
        // unset.
        Assert.Same(old, sr.sprite);
        Assert.Same(oldImage, r.sprite);
        Assert.Null(painter.sourceTexture);
        Assert.Contains("Log: -----icon erro", Host.Logs);
        Assert.True(SpriteLoader.LoadSprite("none") == null);
        Assert.Equal(new object[] { "go", "image", null, "go", "image", null }, got);
    }

    [Fact]
    public void J26_PaintOver_stops_the_drag_and_leaves_the_resized_canvas_empty()
    {
        Host.NewCamera();
        var painter = New<RenderTexturePainter>();
        var tool = New<ScribbleTool>();
        var drag = Add<UGUIDrag>(tool.transform, "Drag");
        var skin = ChangeSkin.GetInstance();
        // The canvas is resized to 40x30 and then left a frame to take effect before drawing at
        // the screen centre.
        skin.ChangeCanvas(painter, 40, 30);
        Host.Step();
        painter.ClickDraw(new Vector2(384, 568));
        bool done = false;
        // PaintOver completes within this call: the canvas is cleared at its new size, the
        // UGUIDrag under the tool is disabled, and the callback runs before the asserts.
        skin.PaintOver(tool, painter, () => done = true);
        var tex = painter.GetComponent<SpriteRenderer>().sprite.texture;
        Assert.Equal((40, 30), (tex.width, tex.height));
        Assert.All(tex.GetPixels(), c => Assert.Equal(0f, c.a));
        Assert.False(drag.enabled);
        Assert.True(done);
    }

    [Fact]
    public void J27_ScreenCaptureRect_feeds_outputs_scaled_once_and_restores_layers()
    {
        Host.SetScreenSize(384, 568);
        var cap = New<ScreenCaptureRect>();
        cap.renderCamera = Host.NewCamera();
        cap.captureSize = new Vector2(1, 0.5f);
        cap.outPutSprite = New<SpriteRenderer>();
        cap.outPutPainter = New<RenderTexturePainter>();
        cap.outPutSprites = new[] { New<SpriteRenderer>() };
        cap.outPutPainters = new[] { New<RenderTexturePainter>() };
        var target = new GameObject("Target").transform;
        new GameObject("Part") { layer = 10 }.transform.SetParent(target);
        // Capture returns null while no target is registered.
        Assert.Null(cap.Capture());
        cap.AddCaptureTarget(target);

        var tex = cap.Capture();
        Assert.Equal((100, 50), (tex.width, tex.height));
        Assert.Same(tex, cap.outPutSprite.sprite.texture);
        Assert.Same(tex, cap.outPutPainter.sourceTexture);
        // During the capture, targets are moved to another layer. Afterwards each object is back
        // on its own layer: 0 for the target and 10 for its child.
        Assert.Equal((0, 10), (target.gameObject.layer, target.GetChild(0).gameObject.layer));
        Assert.Equal(1f, cap.CaculateTransparentPercent("k"));
        Assert.Contains("Log: alphaCount: 0", Host.Logs);
        // The same key gives 1 the first time, then NaN, until ClearTransparentPercent resets it.
        Assert.True(float.IsNaN(cap.CaculateTransparentPercent("k")));
        cap.ClearTransparentPercent("k");
        Assert.Equal(1f, cap.CaculateTransparentPercent("k"));
        // The single outputs are scaled to 2 by the first capture. The later asserts show that
        // they stay at 2 after a second capture, which instead feeds the array outputs.
        Assert.Equal(2f, cap.outPutSprite.transform.localScale.x, 3);
        Assert.Equal(2f, cap.outPutPainter.transform.localScale.y, 3);

        cap.ClearAllCaptureTarget();
        cap.AddCaptureTarget(target);
        var last = cap.Capture();
        // The second capture destroys the first texture.
        Assert.True(tex == null);
        Assert.Same(last, cap.outPutSprites[0].sprite.texture);
        Assert.Same(last, cap.outPutPainters[0].sourceTexture);
        Assert.Equal(2f, cap.outPutSprite.transform.localScale.x, 3);
        Assert.Equal(2f, cap.outPutPainters[0].transform.localScale.x, 3);
    }

    [Fact]
    public void J27_Captrue_hands_the_camera_capture_to_the_eat_picture_painter()
    {
        // The capture runs by itself once the scene starts, so the test only builds the level
        // page, UI and view it needs and then advances time.
        Captrue cap = null;
        Host.Build(() =>
        {
            var page = new GameObject("Page").AddComponent<Level1.LevelPageManager>();
            page.baseGameUIController = LevelUi.Build<Level1.GameUIController>();
            page.baseGameViewController = New<Level1.GameViewController>();
            cap = New<Captrue>();
            cap.captruCamers = Host.NewCamera();
            cap.pic = New<RawImage>();
            cap.pic.gameObject.AddComponent<AspectRatioFitter>();
            cap.eatPic = New<RenderTexturePainter>().gameObject;
            cap.eatPic.SetActive(false);
            cap.photoIn = (RectTransform)new GameObject().transform;
        });
        Host.Run(0.1f);
        var tex = (Texture2D)cap.pic.texture;
        var painter = cap.eatPic.GetComponent<RenderTexturePainter>();
        Assert.Equal((768, 1136), (tex.width, tex.height));
        Assert.True(cap.eatPic.activeSelf);
        Assert.Same(tex, painter.sourceTexture);
        Assert.Equal(1136, painter.canvasHeight);
        // photoIn is sized to the capture plus 100 on each axis: 768 + 100 = 868 and 1136 + 100 =
        // 1236.
        Assert.True(cap.photoIn.sizeDelta == new Vector2(868, 1236));
    }
}
