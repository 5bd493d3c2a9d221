/*
 * Exercises lockable tool icons, their unlock popups, and the present, menu and share popups on
 * hand-built canvases. LockedIcon makes a ToolIconButton with both lock sprites, whose click
 * listener bumps the per-test clicks counter. Listen records Messenger events in the order they
 * fire. Present builds a present popup with two tappable boxes under a jumping armature. Tests
 * drive clicks and simulated time, then assert on lock images, UnlockManager status, the AdService
 * log, NativeStore, NativeDialog and NativeAlbum records, and files under persistentDataPath.
 * PageTests reuses Playing to check which named clip is sounding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bone2D;
using GoogleMobileAds.Api;
using NativePlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LockType = ToolIconButton.LockType;

public class PopupTests : GameTest
{
    /// <summary>
    /// A clip counts as playing only if AudioManager has a child named by its path whose
    /// AudioSource is playing.
    /// </summary>
    internal static bool Playing(string path) =>
        AudioManager.Instance.transform.Cast<Transform>().Any(t => t.name == path && t.GetComponent<AudioSource>().isPlaying);

    /// <summary>
    /// Popup buttons are found by name under the popup's Container child, for example
    /// Container/VideoBtn.
    /// </summary>
    static void Press(Component popup, string button) => Host.Click(popup.transform.Find("Container/" + button).gameObject);

    static Transform Canvas()
    {
        Host.NewCamera();
        return Host.NewCanvas().transform;
    }

    static Sprite NewSprite(int w = 4, int h = 4) => Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.one * 0.5f);

    /// <summary>
    /// Counts only clicks that reach an icon's own listener. Clicks on a locked icon must leave it
    /// unchanged.
    /// </summary>
    int clicks;

    ToolIconButton LockedIcon(Transform parent, string id, LockType type, Vector2 position, bool toggle = false)
    {
        var icon = UI<ToolIconButton>(parent, id, position, new Vector2(120, 120));
        // With toggle set, the icon also gets a Toggle, for tests of toggle-style icons.
        if (toggle) icon.gameObject.AddComponent<Toggle>();
        icon.onClickEvent.AddListener(() => clicks++);
        icon.lockType = type;
        icon.id = id;
        icon.adUnlockSprite = NewSprite();
        icon.iapUnlockSprite = NewSprite();
        return icon;
    }

    static List<string> Listen(params string[] events)
    {
        var heard = new List<string>();
        // Each listener captures its own event name, so the list holds events in the order they
        // fired.
        foreach (var e in events) Messenger.AddListener(e, () => heard.Add(e));
        return heard;
    }

    /// <summary>
    /// Lock state is seen through the lockImg child: present while locked, gone once unlocked.
    /// </summary>
    static Transform LockImage(Component icon) => icon.transform.Find("lockImg");

    [Fact]
    public void J15_A_locked_icon_opens_the_video_popup_and_a_watched_video_unlocks_it()
    {
        var icon = LockedIcon(Canvas(), "tool1", LockType.Video, Vector2.zero);
        Host.Step();
        // After one step, a Video-locked icon shows the ad sprite on its lock image.
        Assert.Same(icon.adUnlockSprite, LockImage(icon).GetComponent<Image>().sprite);

        // A locked click opens IapPopUp with its video button and does not reach the click
        // listener.
        Host.Click(icon.gameObject);
        var popup = IapPopUp.Instance;
        Assert.True(popup.btnVideo.activeSelf);
        Assert.Equal(0, clicks);
        Host.Run(0.6f);
        // The ad service needs a rewarded video available before VideoBtn can show one.
        AdService.MakeRewardedVideoAvailable();
        Press(popup, "VideoBtn");
        // The reward unlocks at once, before the popup closes: exactly one rewarded show is
        // logged, the lock image is gone and tool1 is saved.
        Assert.Equal(new[] { "rewarded show" }, AdService.Log);
        Assert.True(LockImage(icon) == null);
        Assert.True(UnlockManager.instance.GetIDUnlockStatus("tool1"));
        Assert.True(Host.RunUntil(() => popup == null, 2));

        // Once unlocked, the next click reaches the listener.
        Host.Click(icon.gameObject);
        Assert.Equal(1, clicks);
    }

    [Theory]
    [InlineData(LockType.Video, true)]
    [InlineData(LockType.Iap, false)]
    public void J15_A_locked_toggle_stays_off_and_a_click_opens_the_popup_of_its_lock(LockType type, bool video)
    {
        var icon = LockedIcon(Canvas(), "tool1", type, Vector2.zero, true);
        Host.Step();
        // The lock sprite follows the lock type: the ad sprite for Video, the iap sprite for Iap.
        Assert.Same(video ? icon.adUnlockSprite : icon.iapUnlockSprite, LockImage(icon).GetComponent<Image>().sprite);

        Host.Click(icon.gameObject);
        // The toggle stays off and the listener stays silent. The popup has a video button only
        // for Video locks.
        Assert.False(icon.GetComponent<Toggle>().isOn);
        Assert.Equal(0, clicks);
        Assert.True(IapPopUp.Instance != null);
        Assert.Equal(video, IapPopUp.Instance.btnVideo != null);
    }

    [Fact]
    public void J15_An_unlocked_toggle_fires_only_when_switched_on()
    {
        UnlockManager.instance.SaveById("tool1");
        var icon = LockedIcon(Canvas(), "tool1", LockType.Video, Vector2.zero, true);
        Host.Step();
        Assert.True(LockImage(icon) == null);

        // Three clicks on an unlocked toggle switch it on, off, on. isOn ends true, and the
        // listener fired twice, only on the switches to on.
        for (int i = 0; i < 3; i++) Host.Click(icon.gameObject);
        Assert.True(icon.GetComponent<Toggle>().isOn);
        Assert.Equal(2, clicks);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J15_Buying_in_the_iap_popup_unlocks_a_listed_group_only_when_the_store_confirms(bool bought)
    {
        // full_version is the product id that BuyBtn purchases here.
        UnlockManager.full_version = "full";
        var canvas = Canvas();
        var list = new GameObject("List").AddComponent<UnlockToolIconList>();
        list.transform.SetParent(canvas, false);
        // t1 (Iap) and t2 (Video) share the list, next to a plain child that has no icon.
        var icons = new[] { LockedIcon(list.transform, "t1", LockType.Iap, new Vector2(-100, 0)), LockedIcon(list.transform, "t2", LockType.Video, new Vector2(100, 0)) };
        new GameObject("Plain").transform.SetParent(list.transform, false);
        Host.Step();

        Host.Click(icons[0].gameObject);
        Host.Run(0.6f);
        // Marking the product bought lets the purchase succeed. Without it, a Purchase failed.
        // dialog appears and both icons stay locked.
        if (bought) NativeStore.TestMarkBought("full");
        Press(IapPopUp.Instance, "BuyBtn");
        Assert.Equal(bought ? new string[0] : new[] { "Purchase failed." }, NativeDialog.Shown);
        // A purchase unlocks every icon in the list, including the Video one, yet saves no per-id
        // status for t1.
        Assert.All(icons, icon => Assert.Equal(bought, LockImage(icon) == null));
        Assert.False(UnlockManager.instance.GetIDUnlockStatus("t1"));
    }

    [Fact]
    public void J15_LockIconChecker_sets_ids_locks_and_names_and_NameHelper_renames_once_per_press()
    {
        var parent = new GameObject("Icons");
        for (int i = 0; i < 4; i++) new GameObject("x").AddComponent<ToolIconButton>().transform.SetParent(parent.transform);
        var checker = new GameObject().AddComponent<LockIconChecker>();
        // Called first with no datas, which must run without failing, then again with one entry
        // for the Icons parent.
        checker.StartCheck();
        checker.datas = new[] { new LockIconChecker.Data { iconsParent = parent, lockIDPrefix = "cake" } };
        checker.StartCheck();
        var icons = parent.GetComponentsInChildren<ToolIconButton>();
        // Only every second icon gets an id and a Video lock, numbered from 1 after the prefix:
        // cake1, cake2. All four are renamed item_1 to item_4.
        Assert.Equal(new[] { "", "cake1", "", "cake2" }, icons.Select(b => b.id));
        Assert.Equal(new[] { LockType.None, LockType.Video, LockType.None, LockType.Video }, icons.Select(b => b.lockType));
        Assert.Equal(new[] { "item_1", "item_2", "item_3", "item_4" }, icons.Select(b => b.name));

        var helper = parent.AddComponent<NameHelper>();
        helper.namePrefix = "Item";
        // Setting 开始更改 renames on the next step, using namePrefix plus a running number, then
        // clears 开始更改. With 连续编号 false, every icon gets the bare prefix.
        helper.开始更改 = true;
        Host.Step();
        Assert.Equal(new[] { "Item1", "Item2", "Item3", "Item4" }, icons.Select(b => b.name));
        Assert.False(helper.开始更改);
        helper.连续编号 = false;
        helper.开始更改 = true;
        Host.Step();
        Assert.All(icons, b => Assert.Equal("Item", b.name));
    }

    [Theory]
    [InlineData(DyIcons.Direction.Horizontal, true, "", ",aa_s1,")]
    [InlineData(DyIcons.Direction.Vertical, false, "u", "u1,,u2")]
    public void J15_DyIcons_keeps_the_icons_with_sprites_sets_their_locks_and_sizes_the_list(DyIcons.Direction dir, bool evenLock, string udid, string ids)
    {
        var canvas = Canvas();
        // Three sprites keyed aa/aa_s1 to aa/aa_s3, sized 10x20, 20x20 and 30x20. Their keys
        // include the atlas folder.
        var sprites = Enumerable.Range(1, 3).ToDictionary(i => "aa/aa_s" + i, i => NewSprite(10 * i, 20));
        var list = DyIcons.CreateIcons(new DyIcons.DyIconsConfig
        {
            iconListName = "Cakes", dir = dir, evenLock = evenLock, lockUDIDPrefx = udid,
            atlasName = "aa", spriteNamePrefix = "aa_s", cachedSprites = sprites,
        }, canvas);

        Assert.Equal("Cakes", list.name);
        Assert.Same(canvas, list.transform.parent);
        var icons = list.GetComponentsInChildren<ToolIconButton>();
        Assert.Equal(ids.Split(','), icons.Select(b => b.id));
        Assert.Equal(ids.Split(',').Select(id => id == "" ? LockType.None : LockType.Video), icons.Select(b => b.lockType));
        var images = icons.Select(b => b.transform.Find("Icon").GetComponent<Image>()).ToArray();
        Assert.Equal(sprites.Values, images.Select(i => i.sprite));
        // Each Icon image takes its sprite's size; the third is 30 by 20.
        Assert.True(images[2].rectTransform.sizeDelta == new Vector2(30, 20));
        var size = ((RectTransform)list.transform).sizeDelta;
        // For three icons, the list's length along dir is 300.
        Assert.Equal(300f, dir == DyIcons.Direction.Horizontal ? size.x : size.y);
    }

    /// <summary>
    /// Fields are assigned inside Host.Build. The second J17 test shows start-up has already run by
    /// the time this returns. Each id becomes a data entry whose img equals the id.
    /// </summary>
    static PresentPopupController Present(bool autoMap, Action done, params string[] ids)
    {
        PresentPopupController p = null;
        Host.Build(() =>
        {
            p = new GameObject("Present").AddComponent<PresentPopupController>();
            p.transform.SetParent(Canvas(), false);
            p.mask = UI<Image>(p.transform, "Mask", Vector2.zero, Vector2.zero);
            p.container = new GameObject("Container").transform;
            p.container.SetParent(p.transform, false);
            p.rewardDisplay = UI<Image>(p.container, "Reward", new Vector2(0, 400), new Vector2(100, 100));
            p.chooseTitle = (RectTransform)new GameObject("Choose").transform;
            p.getTitle = (RectTransform)new GameObject("Get").transform;
            p.animArmature = new GameObject("Boxes").AddComponent<Armature>();
            // The parent armature plays 1jump for 1 s. Taps on a box are ignored until the box is
            // re-enabled.
            p.animArmature.anims = new[] { "1jump" };
            p.animArmature.durations = new[] { 1f };
            p.animArmature.transform.SetParent(p.container, false);
            for (int i = 0; i < 2; i++)
            {
                // Two tappable boxes, each with its own 0.5 s 1open armature.
                var box = UI<UITouchScale>(p.animArmature.transform, "Box" + i, new Vector2(-150 + 300 * i, 0), new Vector2(200, 200)).gameObject.AddComponent<Armature>();
                box.anims = new[] { "1open" };
                box.durations = new[] { 0.5f };
            }
            p.particles = new[] { new GameObject("Stars").AddComponent<ParticleSystem>() };
            p.datas = ids.Select(id => new PresentPopupController.Data { id = id, img = id }).ToArray();
            p.autoMap = autoMap;
            p.OnComplete = done;
        });
        return p;
    }

    [Fact]
    public void J17_Present_saves_one_locked_reward_and_opens_the_tapped_box_after_the_jump()
    {
        // r1 is already unlocked, so only r2 or r3 can be given, and exactly one of them is saved
        // when the popup starts.
        UnlockManager.instance.SaveById("r1");
        int done = 0;
        var p = Present(true, () => done++, "r1", "r2", "r3");
        Assert.Equal(1, new[] { "r2", "r3" }.Count(UnlockManager.instance.GetIDUnlockStatus));

        var box = p.animArmature.GetComponentInChildren<UITouchScale>();
        Host.Run(0.6f);
        // A tap during the jump starts no animation, and the box becomes enabled again afterwards.
        Host.Click(box.gameObject);
        Assert.Null(box.GetComponent<Armature>().currentAnimation);
        Assert.True(Host.RunUntil(() => box.enabled, 2));
        Host.Click(box.gameObject);
        // After the opening tap, the particles play, the reward turns white, and OnComplete fires
        // 4.5 to 4.6 s later. A Loading to MapPage follows because autoMap is on.
        float opened = Time.time;
        Assert.Equal("1open", box.GetComponent<Armature>().currentAnimation);
        Assert.True(Host.RunUntil(() => p.particles[0].isPlaying, 2));
        Assert.True(p.rewardDisplay.color == Color.white);
        Assert.Equal(0, done);
        Assert.True(Host.RunUntil(() => done == 1, 3));
        Assert.InRange(Time.time - opened, 4.5f, 4.6f);
        Assert.Equal("MapPage", Loading.current.nextScene);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J17_With_nothing_left_to_give_the_present_completes_at_once(bool autoMap)
    {
        // Only r1, already unlocked, is offered, so there is nothing to give. OnComplete runs
        // during Present, and a Loading appears only when autoMap is set.
        UnlockManager.instance.SaveById("r1");
        int done = 0;
        Present(autoMap, () => done++, "r1");
        Assert.Equal(1, done);
        Assert.Equal(autoMap, Loading.current != null);
    }

    MenuPopup Menu(string sound = "")
    {
        // Writes an 8x4 red PNG as the Menu/bg resource, so the bg sprite can be told apart by its
        // width.
        WritePng(ResourceFile("Menu/bg.png"), 8, 4, Color.red);
        Canvas();
        var menu = MenuPopup.ShowMenu("Menu/bg");
        menu.sound = sound;
        Host.Run(0.6f);
        return menu;
    }

    [Fact]
    public void J18_Menu_pauses_shows_its_bg_and_music_saves_a_capture_to_the_album_and_closes()
    {
        Host.Platform = RuntimePlatform.Android;
        AddClip("Music/menu", 1);
        var heard = Listen("event_popup", Director.EVENT_PAUSE, Director.EVENT_RESUME);
        var menu = Menu("Music/menu");
        // Opening the menu posts event_popup, then pause, in that order, and starts its sound.
        Assert.Equal(new[] { "event_popup", Director.EVENT_PAUSE }, heard);
        Assert.Equal(8, menu.bg.GetComponent<SpriteRenderer>().sprite.texture.width);
        Assert.True(Playing("Music/menu"));

        Press(menu, "DownBtn");
        // DownBtn writes screenshot.png under persistentDataPath, saves one album entry and shows
        // a success dialog.
        Assert.True(Host.RunUntil(() => NativeAlbum.Saved.Count == 1, 2));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot.png")));
        Assert.Equal(new[] { "Saved succesfully." }, NativeDialog.Shown);

        // Waits until the __temp object is gone before closing.
        Assert.True(Host.RunUntil(() => GameObject.Find("__temp") == null, 2));
        // Pressing CloseBtn twice still yields a single resume, three events in all.
        Press(menu, "CloseBtn");
        Press(menu, "CloseBtn");
        Assert.True(Host.RunUntil(() => menu == null, 2));
        Assert.Equal(Director.EVENT_RESUME, heard.Last());
        Assert.Equal(3, heard.Count);
    }

    [Fact]
    public void J18_A_refused_permission_alerts_and_saves_nothing()
    {
        // With permission refused, a dialog starting with Fail to save. is shown and nothing is
        // saved.
        NativePermission.Refuse = true;
        var menu = Menu();
        Press(menu, "DownBtn");
        Assert.True(Host.RunUntil(() => NativeDialog.Shown.Count == 1, 2));
        Assert.StartsWith("Fail to save.", NativeDialog.Shown[0]);
        Assert.Empty(NativeAlbum.Saved);
    }

    /// <summary>The share popup; with a topX, over a CameraZone whose top marker (child 0) is at x topX and bottom one opposite.</summary>
    static SharePopUp Share(float topX = 0)
    {
        Canvas();
        // A topX of 0 means no CameraZone. Otherwise the markers sit at (topX, 1.5) and (-topX,
        // -1.5), bounding an area 2|topX| wide and 3 high.
        if (topX != 0)
        {
            var zone = new GameObject("Zone") { tag = "CameraZone" }.transform;
            foreach (var corner in new[] { new Vector3(topX, 1.5f), new Vector3(-topX, -1.5f) })
            {
                var marker = new GameObject("Corner").transform;
                marker.SetParent(zone);
                marker.position = corner;
            }
        }
        return BasePopUp.Show<SharePopUp>("SharePopUp");
    }

    [Theory]
    [InlineData(0, 768, 1136)]
    [InlineData(-2, 400, 300)]
    [InlineData(2, 400, 300)]
    public void J19_Share_captures_its_area_previews_it_writes_a_jpg_and_saves_to_the_album(float topX, int w, int h)
    {
        Host.Platform = RuntimePlatform.Android;
        var heard = Listen(Director.EVENT_PAUSE, "event_popup", Director.EVENT_RESUME);
        var share = Share(topX);
        var file = Path.Combine(Application.persistentDataPath, "screenshot.png");
        Assert.True(Host.RunUntil(() => File.Exists(file), 2));
        // Here pause comes before event_popup, the reverse of the menu's order.
        Assert.Equal(new[] { Director.EVENT_PAUSE, "event_popup" }, heard);
        Assert.Equal((w, h), (share.pic.texture.width, share.pic.texture.height));
        // The preview's AspectRatioFitter matches the capture, for example 400 / 300 = 1.333 to
        // three places.
        Assert.Equal(w / (float)h, share.pic.GetComponent<AspectRatioFitter>().aspectRatio, 3);
        // photoIn is always the full 768 by 1136 plus 40 on each axis, whatever area was captured.
        Assert.True(share.photoIn.sizeDelta == new Vector2(40 + 768, 40 + 1136));
        Assert.True(share.transform.localScale == Vector3.one);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(file).Take(2));
        Assert.NotNull(GameObject.Find("__temp"));

        Assert.True(Host.RunUntil(() => GameObject.Find("__temp") == null, 2));
        Press(share, "DownBtn");
        // The album copy is saved under Album/DefaultAlbum.
        Assert.Contains(Path.Combine("Album", "DefaultAlbum"), NativeAlbum.Saved.Single());
        Assert.Equal(new[] { "Saved succesfully." }, NativeDialog.Shown);
        Press(share, "CloseBtn");
        Assert.True(Host.RunUntil(() => share == null, 2));
        Assert.Equal(Director.EVENT_RESUME, heard.Last());
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, 1)]
    [InlineData(RuntimePlatform.IPhonePlayer, 0)]
    public void J19_A_refused_permission_saves_nothing_and_alerts_only_on_Android(RuntimePlatform platform, int alerts)
    {
        // With permission refused, nothing is saved on either platform, and a dialog appears only
        // on Android.
        Host.Platform = platform;
        NativePermission.Refuse = true;
        var share = Share();
        Host.Run(1.5f);
        Press(share, "DownBtn");
        Assert.Empty(NativeAlbum.Saved);
        Assert.Equal(alerts, NativeDialog.Shown.Count);
    }
}
