/*
 * Drives the game's page scenes through the GameTest host. Each test sets prefs, platform or store
 * state, then loads or registers a scene. It advances simulated time with Step, Run and RunUntil,
 * and asserts on page state, Loading.current, prefs and the ad log. Home and map tests share two
 * builders. Home waits for the intro to end. Map registers the hand-built MapPage scene and
 * reaches it either directly or through a Loading, then waits until that Loading is removed.
 * MapPage also subscribes a counter to the unlock-level event, so levelEvents is per-test state
 * that the J08 tests read.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using NativePlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PageTests : GameTest
{
    /// <summary>A page that only counts its hand-off, for the loading overlay's own rules.</summary>
    class CountingPage : GamePageManager
    {
        /// <summary>
        /// Counts OnLoadingRemoved calls. J02 still expects exactly one a full second after
        /// removal, so the hand-off from Loading to page must happen once, not on every frame.
        /// </summary>
        public int removedCalls;
        protected override void OnLoadingRemoved() => removedCalls++;
    }

    /// <summary>
    /// Each row pairs a platform and the Android platformCode static with the expected full-version
    /// id. The Linux row has code 0 and still gets the ios id, and since that value is set padded
    /// with spaces, the expected result shows it is trimmed.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, 0, "ios.full")]
    [InlineData(RuntimePlatform.Android, 32, "gp.full")]
    [InlineData(RuntimePlatform.Android, 7, "amazon.full")]
    public void J01_Launch_sets_the_store_ids_and_sound_then_heads_for_home(RuntimePlatform platform, int platformCode, string fullVersion)
    {
        Host.Platform = platform;
        // The launch page reads this static on Android, where 32 and 7 pick different store ids;
        // on the Linux row the key is set but the ios id wins.
        Host.AndroidStatics["com.game.iap.IapManager.platformCode"] = platformCode;
        // An audio pref of 0 is what later drives AudioListener.volume to 0, while the first step
        // still reports 1.
        PlayerPrefs.SetInt("audio", 0);
        Host.LoadScene("Launch");
        var launch = Object.FindObjectOfType<LaunchPageManager>();
        launch.ios_full_version = " ios.full ";
        launch.gp_full_version = "gp.full";
        launch.amazon_full_version = "amazon.full";
        launch.bgVolume = 0.5f;

        // One step runs the immediate setup: frame rate 60, multitouch off and the store id
        // chosen. The volume is untouched and no Loading exists yet.
        Host.Step();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Input.multiTouchEnabled);
        Assert.Equal(fullVersion, UnlockManager.full_version);
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(Loading.current == null);

        // 0.12 s is enough for the deferred part. The volume comes from the pref, bgVolume is
        // copied to AudioManager, and a launch Loading is created for HomePage with a 2 s delay.
        Host.Run(0.12f);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0.5f, AudioManager.Instance.bgMusicVolume);
        Assert.Equal("HomePage", Loading.current.nextScene);
        Assert.True(Loading.current.isLaunchLoading);
        Assert.Equal(2f, Loading.current.nextDelay);
    }

    [Fact]
    public void J02_Loading_survives_both_loads_and_the_new_page_removes_it()
    {
        // The Counting scene builds what Scenes.LoadingPage builds plus a CountingPage, so the
        // test can watch a new page take over an existing Loading.
        Host.RegisterScene("Counting", () =>
        {
            Scenes.LoadingPage();
            new GameObject("Page").AddComponent<CountingPage>();
        });
        Host.LoadScene("LoadingPage");
        var events = new List<string>();
        var loading = Loading.Create("Counting");
        loading.OnLoadStart += l => events.Add("start");
        // Records the active scene during OnLoading. It must still be LoadingPage, and the
        // argument non-null, which shows the Loading outlives the first scene load.
        loading.OnLoading += l => events.Add("loading " + Host.ActiveScene + " " + (l != null));
        loading.OnLoadEnd += l => events.Add("end " + Host.ActiveScene);
        loading.OnRemoved += l => events.Add("removed");
        // A second Create while one is current returns the same instance, so the later HomePage
        // request is ignored and the Loading still goes to Counting.
        Assert.Same(loading, Loading.Create("HomePage", 5));
        // While a Loading is up, the input layer reports the pointer as being on UI, which blocks
        // page input.
        Assert.True(InputUtil.isOnUI);

        Assert.True(Host.RunUntil(() => events.Contains("removed"), 20));
        // Expected order: start, then loading while LoadingPage is still active, then end only
        // after Counting is active, then removed once the new page takes over.
        Assert.Equal(new[] { "start", "loading LoadingPage True", "end Counting", "removed" }, events);
        // One more step lets the destroyed Loading compare equal to null through Unity's
        // overloaded ==. By then current, the UI flag and the ___block object must all be cleared.
        Host.Step();
        Assert.True(loading == null);
        Assert.True(Loading.current == null);
        Assert.False(InputUtil.isOnUI);
        Assert.Null(GameObject.Find("___block"));
        // Another simulated second checks the page's removal callback was not repeated after the
        // Loading went away.
        Host.Run(1);
        Assert.Equal(1, Object.FindObjectOfType<CountingPage>().removedCalls);
    }

    [Fact]
    public void J02_A_page_with_no_loading_hands_off_at_once_and_the_block_swallows_clicks_while_loading()
    {
        Host.LoadScene("HomePage");
        Host.Step();
        // gamePageInstance is set by whichever page loaded; the home intro always starts on the
        // 1work animation.
        var home = (HomePageManager)GamePageManager.gamePageInstance;
        Assert.Equal("1work", home.mainAnimation.currentAnimation);

        // A Loading is created on a page that arrived without one. While it is up, the click on
        // Rate Us is swallowed, so no RateUsPopUp may appear.
        Loading.Create("HomePage");
        Host.Step();
        Host.Click(home.btnRateUs.gameObject);
        Assert.Null(Object.FindObjectOfType<RateUsPopUp>());
    }

    [Fact]
    public void J03_Home_intro_plays_work_then_standby_shows_reset_and_pulses_play()
    {
        Host.LoadScene("HomePage");
        Host.Step();
        var home = (HomePageManager)GamePageManager.gamePageInstance;
        Assert.Equal("1work", home.mainAnimation.currentAnimation);
        // Play and Reset start at scale zero and grow in later, Reset first.
        Assert.Equal(Vector3.zero, home.btnPlay.transform.localScale);
        Assert.Equal(Vector3.zero, home.btnReset.transform.localScale);

        // At 5.1 s the intro has switched to 2standby. Four seconds later Reset is full size while
        // Play is still hidden.
        Host.Run(5.1f);
        Assert.Equal("2standby", home.mainAnimation.currentAnimation);
        Host.Run(4f);
        Assert.True(home.btnReset.transform.localScale == Vector3.one);
        Assert.True(home.btnPlay.transform.localScale == Vector3.zero);

        // Play then appears with its Button enabled and pulses. Samples 0.8 s apart read about 1,
        // 1.1, then 1 again, so a half cycle takes about 0.8 s.
        Host.Run(1.5f);
        Assert.InRange(home.btnPlay.transform.localScale.x, 1f, 1.01f);
        Assert.True(home.btnPlay.GetComponent<Button>().enabled);
        Host.Run(0.8f);
        Assert.InRange(home.btnPlay.transform.localScale.x, 1.09f, 1.1f);
        Host.Run(0.8f);
        Assert.InRange(home.btnPlay.transform.localScale.x, 1f, 1.01f);
    }

    /// <summary>
    /// Incremented by the listener MapPage adds for event_unlock_level. xUnit makes a new test
    /// class instance per test, so it starts at 0 in each test.
    /// </summary>
    int levelEvents;

    /// <summary>The home page after its intro, with Play grown in.</summary>
    static HomePageManager Home()
    {
        Host.LoadScene("HomePage");
        Host.Step();
        var home = (HomePageManager)GamePageManager.gamePageInstance;
        // An enabled Button on Play marks the end of the intro; clicks on Play before that are not
        // what these tests exercise.
        Assert.True(Host.RunUntil(() => home.btnPlay.GetComponent<Button>().enabled, 12));
        return home;
    }

    /// <summary>The objects the map binds: bg frames, four maps after child 0, icons "1".."5" (only "1" enabled), the UI buttons and one locked tool icon.</summary>
    void MapPage()
    {
        // Builds the MapPage scene from scratch. Map registers this as the scene's builder, so
        // every load of MapPage rebuilds these objects.
        Host.NewCamera();
        var canvas = Host.NewCanvas().transform;
        var view = new GameObject("View").AddComponent<MapPageViewController>();
        view.bg = new GameObject("Bg").AddComponent<SpriteRenderer>();
        var tex = new Texture2D(4, 4);
        // Two bg frames with different rects, so the test can tell by reference which frame index
        // the view applied.
        view.bg.gameObject.AddComponent<DisplaySpriteFrames>().displaySpriteList = new[] { Sprite.Create(tex, new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(tex, new Rect(0, 0, 2, 2), Vector2.zero) };
        view.container = new GameObject("Container").transform;
        // Five children: child 0 plus the four maps. With ChooseType 2, J07 expects children 0 and
        // 2 active and the rest hidden.
        for (int i = 0; i < 5; i++) new GameObject("Map" + i).transform.SetParent(view.container, false);
        view.chooseParent = new GameObject("Choose").transform;
        view.chooseParent.SetParent(canvas, false);
        // Icons 1..5 sit 150 apart on x, from -150 to 450. Only icon 1 starts enabled and white,
        // the others gray, so saved progress must enable and recolor them.
        for (int i = 1; i <= 5; i++)
        {
            var icon = UI<ToolIconButton>(view.chooseParent, i.ToString(), new Vector2(-300 + 150 * i, 0), new Vector2(120, 120));
            icon.enabled = i == 1;
            icon.GetComponent<Image>().color = i == 1 ? Color.white : Color.gray;
        }
        view.choosePartical = new GameObject("Partical");
        view.choosePartical.SetActive(false);
        var ui = new GameObject("UI").AddComponent<MapUIController>();
        ui.btnSound = UI<Toggle>(canvas, "Sound", new Vector2(0, 400), new Vector2(100, 100));
        ui.btnHome = UI<RectTransform>(canvas, "Home", new Vector2(-200, 400), new Vector2(100, 100));
        ui.btnStore = UI<RectTransform>(canvas, "Store", new Vector2(200, 400), new Vector2(100, 100));
        // A video-locked tool icon with id tool1. J08 expects its lock image removed on the map
        // while tool1 stays unsaved in UnlockManager.
        var tool = UI<ToolIconButton>(canvas, "Tool", new Vector2(0, -400), new Vector2(100, 100));
        tool.lockType = ToolIconButton.LockType.Video;
        tool.id = "tool1";
        ui.btn = new[] { tool.transform, null };
        var page = new GameObject("MapPageManager").AddComponent<MapPageManager>();
        page.viewController = view;
        page.uiController = ui;
        Messenger.AddListener("event_unlock_level", () => levelEvents++);
    }

    /// <summary>Opens the map as the game does (through a Loading), or at once.</summary>
    MapPageViewController Map(bool throughLoading)
    {
        // Registering first means both paths end with a scene built by MapPage().
        Host.RegisterScene("MapPage", MapPage);
        Host.LoadScene(throughLoading ? "LoadingPage" : "MapPage");
        // Through a Loading, the map is reached from LoadingPage the way J02 shows pages take over
        // a Loading.
        if (throughLoading) Loading.Create("MapPage");
        Host.Step();
        // Waits until MapPage is active and the Loading is removed, so any map setup tied to that
        // hand-off has run before the caller asserts.
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "MapPage" && Loading.current == null, 10));
        return MapPageManager.Instance.viewController;
    }

    static Transform Icon(MapPageViewController view, string name) => view.chooseParent.Find(name);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J04_Play_plays_the_particle_loads_Level1_clears_lockNum_and_asks_for_ads_unless_removed(bool adsBought)
    {
        // no_ads names the product whose purchase removes ads. Marking it bought must suppress
        // both the banner and the interstitial that Play otherwise shows.
        UnlockManager.no_ads = "ads";
        if (adsBought) NativeStore.TestMarkBought("ads");
        // lockNum at 3 must be reset to 0 by the Play click, not deleted, as the -1 default shows.
        PlayerPrefs.SetInt("lockNum", 3);
        var home = Home();

        Host.Click(home.btnPlay.gameObject);
        Assert.True(home.btnPlay.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Equal("Level1", Loading.current.nextScene);
        Assert.Equal(0, PlayerPrefs.GetInt("lockNum", -1));
        Assert.Equal(!adsBought, AdService.Log.Contains("banner show"));
        Assert.Equal(!adsBought, AdService.Log.Contains("interstitial show"));
    }

    [Theory]
    [InlineData("YesBtn", false)]
    [InlineData("NoBtn", true)]
    public void J05_Reset_asks_first_and_yes_clears_map_progress_keeping_unlocked_ids(string answer, bool progressKept)
    {
        UnlockManager.instance.SaveById("tool1");
        // The plain progress key and two numbered ones. Yes deletes all three, No keeps them, and
        // tool1's saved unlock survives either answer.
        string[] keys = { "lockNum", "lockNum1", "lockNum4" };
        foreach (var key in keys) PlayerPrefs.SetInt(key, 3);
        var home = Home();

        Host.Click(home.btnReset.gameObject);
        var popup = ConfirmPopUpController.instance;
        Assert.Equal("Reset all progress?", popup.txtInfo.text);
        // Waits 0.6 s before pressing a popup button, as the other popup tests do; the popup must
        // then close within 2.
        Host.Run(0.6f);
        Host.Click(popup.transform.Find("Container/" + answer).gameObject);
        Assert.True(Host.RunUntil(() => popup == null, 2));
        Assert.All(keys, key => Assert.Equal(progressKept, PlayerPrefs.HasKey(key)));
        Assert.True(UnlockManager.instance.GetIDUnlockStatus("tool1"));
    }

    [Fact]
    public void J06_Rate_us_privacy_and_Escape_asks_once_then_quits()
    {
        Host.LoadScene("HomePage");
        Host.Step();
        var home = (HomePageManager)GamePageManager.gamePageInstance;
        Host.Click(home.btnPrivacy.gameObject);
        // The privacy button opens exactly one url, and Rate Us opens its popup.
        Assert.Equal(new[] { "https://privacy.example/android" }, Host.OpenedUrls);
        Host.Click(home.btnRateUs.gameObject);
        Assert.NotNull(Object.FindObjectOfType<RateUsPopUp>());

        // The first Escape opens the quit confirm. A second Escape must not stack another one,
        // leaving a single ConfirmPopUpController.
        Host.PressKey(KeyCode.Escape);
        var quit = ConfirmPopUpController.instance;
        Assert.Equal("Do you want to quit the game?", quit.txtInfo.text);
        Host.PressKey(KeyCode.Escape);
        Assert.Single(Object.FindObjectsOfType<ConfirmPopUpController>());
        Host.Run(0.6f);
        // Opening the confirm alone does not quit; only its YesBtn requests it.
        Assert.False(Host.QuitRequested);
        Host.Click(quit.transform.Find("Container/YesBtn").gameObject);
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void J06_Escape_does_nothing_while_a_loading_is_up()
    {
        Host.LoadScene("HomePage");
        // No step runs between Create and the key press, so the Loading is up when Escape arrives,
        // and no confirm may open.
        Loading.Create("HomePage");
        Host.PressKey(KeyCode.Escape);
        Assert.True(ConfirmPopUpController.instance == null);
    }

    [Fact]
    public void J07_Map_shows_the_saved_progress_plays_its_music_and_loads_the_tapped_level()
    {
        // ChooseType 2 picks map 2, and lockNum2 = 2 is its progress. Icons 1 to 3 end up enabled
        // and white, and icon 3, the next to play, pulses above scale 1.1 while icon 2 stays at 1.
        PlayerPrefs.SetString("ChooseType", "2");
        PlayerPrefs.SetInt("lockNum2", 2);
        // Clips the map is expected to play: the music for map 2, and a voice clip started by
        // tapping icon 3.
        AddClip("Vo/bg_map2", 1);
        AddClip("Vo/7", 1);
        var view = Map(true);

        var frames = view.bg.GetComponent<DisplaySpriteFrames>();
        // For map 2 the view selects frame index 1 and shows that exact sprite.
        Assert.Equal(1, frames.displayIndex);
        Assert.Same(frames.displaySpriteList[1], view.bg.sprite);
        Assert.Equal(new[] { true, false, true, false, false }, view.container.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        Assert.Equal(new[] { true, true, true, false, false }, view.chooseParent.Cast<Transform>().Select(t => t.GetComponent<ToolIconButton>().enabled));
        Assert.True(Icon(view, "3").GetComponent<Image>().color == Color.white);
        Assert.True(Host.RunUntil(() => Icon(view, "3").localScale.x > 1.1f, 4));
        Assert.True(Icon(view, "2").localScale == Vector3.one);
        Assert.True(PopupTests.Playing("Vo/bg_map2"));
        // The first map visit in a test never shows an interstitial; the every-visit test covers
        // later ones.
        Assert.DoesNotContain("interstitial show", AdService.Log);

        // Waits 3 s so the intro is over. Taps during it are ignored, as the next test shows.
        Host.Run(3);
        Host.Click(Icon(view, "3").gameObject);
        Assert.True(Host.RunUntil(() => Loading.current != null, 1));
        Assert.Equal("Level3", Loading.current.nextScene);
        Assert.True(PopupTests.Playing("Vo/7"));
    }

    [Fact]
    public void J07_Icon_taps_are_ignored_during_the_intro_and_on_locked_icons()
    {
        AddClip("Vo/map_chosen", 1);
        var view = Map(false);
        // At 2.5 s the intro still swallows a tap on the enabled icon 1. At 3.1 s icon 4 is
        // locked, so neither tap may start a Loading.
        Host.Run(2.5f);
        Host.Click(Icon(view, "1").gameObject);
        Host.Run(0.6f);
        Host.Click(Icon(view, "4").gameObject);
        Host.Run(0.6f);
        Assert.True(Loading.current == null);

        // At about 3.7 s the same tap on icon 1 loads Level1 and plays the map_chosen voice.
        Host.Click(Icon(view, "1").gameObject);
        Assert.True(Host.RunUntil(() => Loading.current != null, 1));
        Assert.Equal("Level1", Loading.current.nextScene);
        Assert.True(PopupTests.Playing("Vo/map_chosen"));
    }

    [Fact]
    public void J07_A_finished_map_enables_every_icon_and_pulses_the_last()
    {
        // lockNum1 = 5 marks all five icons of the default map done. Every icon is enabled, the
        // fifth pulses, and no exception may be logged.
        PlayerPrefs.SetInt("lockNum1", 5);
        var view = Map(false);
        Assert.All(view.chooseParent.Cast<Transform>(), t => Assert.True(t.GetComponent<ToolIconButton>().enabled));
        Assert.True(Host.RunUntil(() => Icon(view, "5").localScale.x > 1.1f, 1));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J07_Every_map_visit_but_the_first_shows_an_interstitial_unless_ads_are_removed(bool adsBought)
    {
        UnlockManager.no_ads = "ads";
        if (adsBought) NativeStore.TestMarkBought("ads");
        // Two visits in one test. The first shows no interstitial; the second shows exactly one,
        // or none once ads are bought.
        Map(false);
        Assert.DoesNotContain("interstitial show", AdService.Log);
        Map(false);
        Assert.Equal(adsBought ? 0 : 1, AdService.Log.Count(l => l == "interstitial show"));
    }

    [Theory]
    [InlineData(3, true, 0)]
    [InlineData(2, false, 2)]
    public void J07_Rate_us_shows_only_when_the_play_count_is_exactly_three(int times, bool shown, int after)
    {
        PlayerPrefs.SetInt("play_lv_times", times);
        Map(false);
        Assert.Equal(shown, Object.FindObjectOfType<RateUsPopUp>() != null);
        Assert.Equal(after, PlayerPrefs.GetInt("play_lv_times"));
    }

    [Fact]
    public void J08_Map_buttons_slide_in_the_sound_toggle_saves_audio_and_listed_icons_unlock()
    {
        // With audio 0 the toggle comes up on, so on means silent. One click sets audio 1 and
        // volume 1, a second sets both back to 0.
        PlayerPrefs.SetInt("audio", 0);
        Map(true);
        var ui = MapUIController.Instance;
        // After 0.5 s the Home and Sound buttons have slid to y = -60.
        Host.Run(0.5f);
        Assert.InRange(ui.btnHome.anchoredPosition.y, -60.01f, -59.99f);
        Assert.InRange(((RectTransform)ui.btnSound.transform).anchoredPosition.y, -60.01f, -59.99f);
        Assert.True(ui.btnSound.isOn);
        // The first map visit sends the unlock-level event once and stores unlock_all_level = 1.
        // The listed tool icon loses its lock image without tool1 being saved.
        Assert.Equal(1, levelEvents);
        Assert.Equal(1, PlayerPrefs.GetInt("unlock_all_level"));
        Assert.True(ui.btn[0].Find("lockImg") == null);
        Assert.False(UnlockManager.instance.GetIDUnlockStatus("tool1"));

        Host.Click(ui.btnSound.gameObject);
        Assert.Equal((1, 1f), (PlayerPrefs.GetInt("audio"), AudioListener.volume));
        Host.Click(ui.btnSound.gameObject);
        Assert.Equal((0, 0f), (PlayerPrefs.GetInt("audio"), AudioListener.volume));
    }

    [Fact]
    public void J08_The_unlock_all_level_event_is_sent_once_ever()
    {
        // With unlock-all already saved, the event is not sent again. With no audio pref set, the
        // sound toggle comes up off.
        UnlockManager.instance.SaveUnlockAllLevel();
        Map(false);
        Host.Run(0.5f);
        Assert.Equal(0, levelEvents);
        Assert.False(MapUIController.Instance.btnSound.isOn);
    }
}
