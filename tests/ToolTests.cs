/*
 * Drives the tilt tool, the drag-and-hover listener and several small UI and sprite effects
 * through the test host. The tests feed in accelerometer values, taps, clicks and pointer moves at
 * screen points, and advance time between them. Scenes are built inside Host.Build. The shared log
 * and the finished counter collect events from Messenger, from the listener's callback fields and
 * from each tool's finish event. S places world units on screen at 100 pixels each, matching the
 * 100-pixel sprites from Body, so a body at x 2 covers screen x 534 to 634.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>J23 tilt tool, J24 drag to target, J25 small effects.</summary>
public class ToolTests : GameTest
{
    /// <summary>
    /// Entries are appended in event order and compared as one space-joined string.
    /// </summary>
    readonly List<string> log = new List<string>();
    SpriteDragHoverListener listener;
    int finished;

    /// <summary>
    /// Maps world coordinates to the screen point over them: S(0, 0) is (384, 568) and S(2, 0) is
    /// (584, 568).
    /// </summary>
    static Vector2 S(float x, float y) => new Vector2(384 + 100 * x, 568 + 100 * y);

    static RectTransform Rect(string name) => (RectTransform)new GameObject(name).transform;

    /// <summary>
    /// The centre pivot keeps each body's sprite centred on its position.
    /// </summary>
    static Sprite Spr(int w, int h) => Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.one * 0.5f);

    /// <summary>A 1x1 unit sprite with a box collider at (x, y).</summary>
    static GameObject Body(string name, float x, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y);
        go.AddComponent<SpriteRenderer>().sprite = Spr(100, 100);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// Creates a fresh camera, a canvas and a UI element carrying T, named after the type. The
    /// local is captured by the build delegate and returned once Build has run it.
    /// </summary>
    static T OnCanvas<T>() where T : Component
    {
        T t = null;
        Host.Build(() =>
        {
            Host.NewCamera();
            t = UI<T>(Host.NewCanvas().transform, typeof(T).Name, Vector2.zero, Vector2.one * 100);
        });
        return t;
    }

    /// <summary>
    /// The limit goes into endEulerAngles and z is the starting angle, both in degrees. The finish
    /// handler is attached after one step and counts into finished.
    /// </summary>
    GravityLeanTool Phone(float limit, float z = 0)
    {
        GravityLeanTool t = null;
        Host.Build(() =>
        {
            Host.NewCamera();
            t = Body("Phone", 0).AddComponent<GravityLeanTool>();
            t.gameObject.AddComponent<SpriteTouch>();
            t.endEulerAngles = limit;
            t.transform.localEulerAngles = new Vector3(0, 0, z);
        });
        Host.Step();
        t.onFinished += () => finished++;
        return t;
    }

    [Theory]
    [InlineData(60)]
    [InlineData(20)]
    public void J23_Tilt_turns_the_target_at_80_degrees_a_second_and_finishes_once(int fps)
    {
        var t = Phone(-30);
        Messenger.AddListener<Vector3, bool>("EVENT_SHOW_LEAN", (p, left) => log.Add("show " + left));
        Messenger.AddListener("EVENT_HIDE_LEAN", () => log.Add("hide"));
        float t0 = Time.time;
        // A limit of -30 reads back from localEulerAngles as 330. At 80 degrees a second, 0.25 s
        // of tilt gives 340, and the full 30 degrees take about 0.375 s.
        t.begin();
        Host.Acceleration = new Vector3(0.5f, 0, 0);
        // The same angles are expected at 60 and 20 fps, so the turn must follow elapsed time
        // rather than frame count.
        Host.Run(0.25f, 1f / fps);
        Assert.InRange(t.transform.localEulerAngles.z, 339f, 341f);
        Assert.True(Host.RunUntil(() => finished == 1, 1, 1f / fps));
        Assert.InRange(Time.time - t0, 0.36f, 0.41f);
        // Tilting further after the finish leaves the angle at the limit. The lean hint is shown
        // once, leaning left, and then hidden.
        Host.Run(0.5f);
        Assert.InRange(t.transform.localEulerAngles.z, 329f, 331f);
        Assert.Equal(1, finished);
        Assert.Equal(new[] { "show True", "hide" }, log);
    }

    [Theory]
    [InlineData(30, -0.5f, 20)]
    [InlineData(30, 0.5f, 0)]
    [InlineData(-30, 0.05f, 0)]
    public void J23_Tilt_turns_the_target_only_toward_its_limit_and_only_past_0_1(float limit, float tilt, float turned)
    {
        // Negative tilt turns toward a positive limit, by 80 × 0.25 = 20 degrees. Positive tilt
        // away from that limit is ignored, and 0.05 toward a negative limit is below 0.1, so it
        // turns nothing.
        var t = Phone(limit);
        t.begin();
        Host.Acceleration = new Vector3(tilt, 0, 0);
        Host.Run(0.25f);
        Assert.InRange(t.transform.localEulerAngles.z, turned - 1, turned + 1);
    }

    [Theory]
    [InlineData(30, 2, 0.117f)]
    [InlineData(-30, 10, 0.15f)]
    [InlineData(10, 350, 0.083f)]
    public void J23_A_tap_after_begin_turns_it_the_short_way_at_300_degrees_a_second(float limit, float from, float seconds)
    {
        var t = Phone(limit, from);
        // A tap before begin must leave the angle where it started.
        Host.Tap(S(0, 0));
        Host.Run(0.5f);
        Assert.Equal(from, t.transform.localEulerAngles.z, 2);
        t.begin();
        float t0 = Time.time;
        // Each expected time allows 0.03 s either way. From 350 toward a limit of 10, the short
        // way crosses 0 and covers 20 degrees rather than 340.
        Host.Tap(S(0, 0));
        Assert.True(Host.RunUntil(() => finished == 1, 1));
        Assert.InRange(Time.time - t0, seconds - 0.03f, seconds + 0.03f);
        // DeltaAngle compares across the 0/360 wrap, so a negative limit matches its positive
        // reading.
        Assert.InRange(Mathf.DeltaAngle(t.transform.localEulerAngles.z, limit), -2f, 2f);
    }

    /// <summary>A dragged "Tool" at 0 with its listener, "A" at x 2 (listed, with an inactive marker) and "B" at x -2.</summary>
    void DragScene(bool listed = true)
    {
        Host.Build(() =>
        {
            Host.NewCamera();
            var tool = Body("Tool", 0);
            tool.AddComponent<SpriteDrag>();
            listener = tool.AddComponent<SpriteDragHoverListener>();
            Body("B", -2);
            var a = Body("A", 2).GetComponent<Collider2D>();
            // When A is unlisted it stays an ordinary collider, and no marker is created.
            if (!listed) return;
            listener.specifiedTargets.Add(a);
            listener.specifiedTargetIndicators.Add(Rect("Mark"));
            listener.specifiedTargetIndicators[0].gameObject.SetActive(false);
        });
        // Hooks every callback field by reflection. The log name keeps what lies between the first
        // two and the last five characters of the field name, giving entries such as Pick or
        // HoverEnter. Two-argument events also append the collider's name.
        foreach (var f in typeof(SpriteDragHoverListener.HoveCallBack).GetFields())
        {
            var name = f.Name.Substring(2, f.Name.Length - 7);
            if (f.GetValue(listener.callBack) is UnityEventExt1 e1) e1.AddListener(g => log.Add(name));
            else ((UnityEventExt2)f.GetValue(listener.callBack)).AddListener((g, c) => log.Add(name + " " + c.name));
        }
    }

    [Fact]
    public void J24_Listener_reports_pick_hover_and_drop_for_its_listed_target_only()
    {
        DragScene();
        var mark = listener.specifiedTargetIndicators[0].gameObject;
        Host.PointerDown(S(0, 0));
        // Picking the tool shows the listed target's marker, and releasing hides it again.
        Assert.True(mark.activeSelf);
        // B at -2 is unlisted and produces nothing. 2.2 is still inside A, which spans 1.5 to 2.5,
        // so it adds nothing. 0, 3 is empty space and gives the exit and out events, and
        // re-entering A logs only HoverEnter.
        foreach (var p in new[] { S(-2, 0), S(2, 0), S(2.2f, 0), S(0, 3), S(0, 3.5f), S(2, 0) }) Host.PointerMove(p);
        Host.PointerUp(S(2, 0));
        Assert.Equal("Pick HoverEnter A HoverIn A HoverExit A HoverOut HoverEnter A Drop DropIn A", string.Join(" ", log));
        Assert.False(mark.activeSelf);
        Assert.True(listener.transform.position == new Vector3(2, 0));
    }

    [Theory]
    [InlineData(-2, 0, "Pick Drop")]
    [InlineData(0, 3, "Pick HoverOut Drop DropOut")]
    public void J24_Drop_on_an_unlisted_collider_is_not_in_nor_out(float x, float y, string events)
    {
        DragScene();
        // Dropping on B, an unlisted collider, gives neither DropIn nor DropOut. Empty space gives
        // HoverOut during the drag and DropOut on release.
        Host.Drag(S(0, 0), S(x, y), 1);
        Assert.Equal(events, string.Join(" ", log));
    }

    [Fact]
    public void J24_Gesture_snaps_to_its_target_and_finishes_once_not_while_disabled()
    {
        DragScene(false);
        var to = GameObject.Find("A");
        var g = new GameObject().AddComponent<SlideTriggerGesture>();
        (g.dragFrom, g.dragTo) = (listener, to.GetComponent<Collider2D>());
        g.OnFinished += s => finished++;
        Host.Step();
        // While dragging is disabled, the drag must not move the tool at all.
        g.SetDragEnable(false);
        Host.Drag(S(0, 0), S(1.8f, 0.3f), 2);
        Assert.True(listener.transform.position == Vector3.zero);

        g.SetDragEnable(true);
        Host.PointerDown(S(0, 0));
        Host.PointerMove(S(1.8f, 0.3f));
        // The pointer passes near A, then moves far away and is released there. Even so, the tool
        // ends at A, both sprites fade to zero alpha, and the log stops at HoverEnter A with no
        // Drop.
        Host.PointerMove(S(-2, -2));
        Host.Run(0.5f);
        Host.PointerUp(S(-2, -2));
        Assert.True(listener.transform.position == to.transform.position);
        Assert.Equal(0f, to.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0f, listener.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, finished);
        Assert.Equal("Pick HoverEnter A", string.Join(" ", log));
    }

    [Fact]
    public void J25_Taps_squash_the_logo_pulse_more_games_and_scale_pressed_sprites()
    {
        var logo = OnCanvas<LogoController>();
        var more = Body("More", -2, -2).AddComponent<MoreGameAnim>().transform;
        var touch = Body("Touch", 2, -2).AddComponent<SpriteTouchScale>();
        float t0 = Time.time;
        // The first click squashes the logo to 1.05 by under 0.951. A second click mid-animation
        // must not restart it: the logo comes back enabled at unit scale 0.5 to 0.56 s after the
        // first click.
        Host.Click(logo.gameObject);
        Assert.True(Host.RunUntil(() => logo.transform.localScale.y < 0.951f, 0.2f));
        Assert.Equal(1.05f, logo.transform.localScale.x, 2);
        Host.Click(logo.gameObject);
        Assert.True(Host.RunUntil(() => logo.enabled, 0.6f));
        Assert.InRange(Time.time - t0, 0.5f, 0.56f);
        Assert.True(logo.transform.localScale == Vector3.one);

        Host.Tap(S(-2, -2));
        // The pulse peaks above 1.069 and returns to 1, each within 0.25 s.
        Assert.True(Host.RunUntil(() => more.localScale.x > 1.069f, 0.25f));
        Assert.True(Host.RunUntil(() => more.localScale.x < 1.0001f, 0.25f));
        // The cover is placed at (-200, -200), which is where S(-2, -2) lies relative to S(0, 0).
        // The next tap therefore lands on UI, and the sprite must not pulse.
        UI<Image>(logo.transform.parent, "Cover", new Vector2(-200, -200), Vector2.one * 100);
        Host.Tap(S(-2, -2));
        Host.Run(0.2f);
        Assert.Equal(1f, more.localScale.x);

        // Holding the pointer down scales the pressed sprite to 1.1; with the component disabled,
        // a new press leaves it at 1.
        Host.PointerDown(S(2, -2));
        Host.Run(0.2f);
        Assert.Equal(1.1f, touch.transform.localScale.x, 3);
        Host.PointerUp(S(2, -2));
        touch.enabled = false;
        Host.PointerDown(S(2, -2));
        Host.Run(0.2f);
        Assert.Equal(1f, touch.transform.localScale.x, 3);
    }

    [Fact]
    public void J25_MoreGameButton_shows_itself_after_its_delay_and_opens_the_android_url()
    {
        var more = OnCanvas<MoreGameButton>();
        more.gameObject.AddComponent<Button>();
        more.gameObject.AddComponent<UIEffect>();
        (more.autoShow, more.showDelay) = (true, 1);
        Host.Run(0.9f);
        Assert.True(more.transform.localScale == Vector3.zero);
        Host.Run(0.7f);
        Host.Click(more.gameObject);
        Assert.Equal(new[] { more.androidUrl }, Host.OpenedUrls);
    }

    [Fact]
    public void J25_SperateTool_opens_spreads_and_resets_its_halves()
    {
        var sep = new GameObject().AddComponent<SperateTool>();
        (sep.left, sep.right) = (Rect("L"), Rect("R"));
        int calls = 0;
        // After pick and move-to-target, the halves sit at -38 and 38, the right half is turned
        // 180 degrees, and the callback has run once. Using spreads them to -118 and 118 and runs
        // the second callback. Reset returns both to 0, with the left half at 123.5 degrees.
        sep.OnPick();
        sep.OnMoveToTarget(() => calls++);
        Host.Run(0.6f);
        Assert.Equal((-38f, 38f, 1), (sep.left.anchoredPosition.x, sep.right.anchoredPosition.x, calls));
        Assert.Equal(180f, sep.right.localEulerAngles.z, 2);
        sep.OnUse(() => calls++);
        Host.Run(2.6f);
        Assert.Equal((-118f, 118f, 2), (sep.left.anchoredPosition.x, sep.right.anchoredPosition.x, calls));
        sep.OnReset();
        Host.Run(0.6f);
        Assert.Equal((0f, 0f), (sep.left.anchoredPosition.x, sep.right.anchoredPosition.x));
        Assert.Equal(123.5f, sep.left.localEulerAngles.z, 2);
    }

    [Fact]
    public void J25_TouchTool_ignores_presses_until_enabled()
    {
        var tool = OnCanvas<TouchTool>();
        UI<UITouchScale>(tool.transform, "Btn", Vector2.zero, Vector2.one * 100);
        // A new event is assigned before the listener is added. Clicks before SetTouchEnable(true)
        // must not raise it.
        tool.OnTouchDown = new UnityEvent();
        int downs = 0;
        tool.OnTouchDown.AddListener(() => downs++);
        Host.Step();
        Host.Click(tool.gameObject);
        Assert.Equal(0, downs);
        tool.SetTouchEnable(true);
        Host.Click(tool.gameObject);
        Assert.Equal(1, downs);
    }

    [Fact]
    public void J25_Mask_tweener_moves_the_rect_mask_and_its_material_clip_rects()
    {
        var go = new GameObject();
        go.transform.position = new Vector3(2, 0);
        go.transform.localScale = Vector3.one * 2;
        var mask = go.AddComponent<SpriteTextureRectMask>();
        var mat = new Material(Shader.Find("Mask"));
        (mask.maskMaterials, mask.isTextureMask, mask.maskTexture) = (new[] { mat }, true, new Texture2D(2, 2));
        var tween = go.AddComponent<SpriteMaskTweener>();
        tween.targetRect = new Rect(-1, -1, 2, 2);
        tween.OnComplete.AddListener(() => finished++);
        Host.Step();
        // After one step the material already holds both clip rects and the mask texture, for an
        // object at (2, 0) with scale 2.
        Assert.Equal(new Vector4(2, 0, 4, 2), mat.GetVector("_ClipRect2"));
        Assert.Equal(new Vector4(2, 0, 2, 2), mat.GetVector("_ClipRect"));
        Assert.Same(mask.maskTexture, mat.GetTexture("_MaskTex"));

        tween.play();
        Host.Run(0.5f);
        // Halfway through, maskSize.x is about -0.5 on its way to the target's -1. By 1.1 s it
        // equals targetRect exactly, and completion has fired once.
        Assert.InRange(mask.maskSize.x, -0.55f, -0.45f);
        Host.Run(0.6f);
        Assert.True(mask.maskSize == tween.targetRect);
        Assert.Equal(1, finished);
        // The first two components of _ClipRect2 follow the position plus the rect origin times
        // the scale: (2, 0) + 2 × (-1, -1) = (0, -2).
        Assert.Equal(new Vector4(0, -2, 4, 2), mat.GetVector("_ClipRect2"));
    }

    [Fact]
    public void J25_Display_helpers_show_the_chosen_child_or_frame_and_none_past_the_end()
    {
        var d = new GameObject().AddComponent<DisplayGameObjects>();
        for (int i = 0; i < 3; i++) new GameObject().transform.SetParent(d.transform);
        d.transform.GetChild(0).gameObject.SetActive(false);
        var img = d.gameObject.AddComponent<Image>();
        var f = d.gameObject.AddComponent<DisplaySpriteFrames>();
        f.displaySpriteList = new[] { Spr(20, 10), Spr(30, 40) };
        bool[] Shown() => d.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf).ToArray();
        Host.Step();
        // After one step displayIndex reads 1, and the image shows the first frame.
        Assert.Equal(1, d.displayIndex);
        Assert.Same(f.displaySpriteList[0], img.sprite);
        (d.displayIndex, f.displayIndex) = (2, 1);
        Host.Step();
        // Index 2 leaves only the last child active, and the image takes the 30 by 40 sprite's
        // size.
        Assert.Equal(new[] { false, false, true }, Shown());
        Assert.Same(f.displaySpriteList[1], img.sprite);
        Assert.True(img.rectTransform.sizeDelta == new Vector2(30, 40));
        (d.displayIndex, f.displayIndex) = (5, 9);
        Host.Step();
        // Past the end no child is shown. The object index keeps its value, while the frame index
        // becomes -1 and the image is cleared.
        Assert.Equal(new[] { false, false, false }, Shown());
        Assert.Equal((5, -1), (d.displayIndex, f.displayIndex));
        Assert.True(img.sprite == null);
    }
}
