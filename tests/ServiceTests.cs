/*
 * Exercises the audio, ad and unlock services through the game test host. Each test advances scene
 * time with Host.Run, Host.Step or Host.RunUntil, then checks return values, callbacks, Messenger
 * events, the manager's child AudioSources, the AdService call log and Host.Logs. The ad tests
 * compare that log as an ordered list, so the order of the load, show, hide and destroy entries is
 * itself under test.
 */
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using NativePlugins;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void J28_AudioHelper_plays_with_a_subtitle_calls_back_at_the_clip_end_and_Skip_cuts_short()
    {
        // The lengths later returned for these clips, 1 and 2 seconds, match the second argument
        // given here.
        AddClip("Vo/a", 1);
        AddClip("Vo/b", 2);
        var subtitles = new List<(string, float)>();
        // Subtitles arrive as a Messenger event carrying the text and a float; for the one-second
        // clip that float is 0.5.
        Messenger.AddListener<string, float>("EVENT_SHOW_TIMELINE_TEXT", (text, time) => subtitles.Add((text, time)));
        float endA = -1;
        int endsB = 0;

        Assert.Equal(1f, AudioHelper.Instance.PlaySoundEffectWithText("Vo/a", "Hello", true, () => endA = Time.time), 2);
        Assert.Equal(new[] { ("Hello", 0.5f) }, subtitles);
        Assert.True(Host.RunUntil(() => endA >= 0, 2));
        Assert.InRange(endA, 1.3f, 1.34f);

        AudioHelper.Instance.PlaySoundEffectWithText("Vo/b", "", true, () => endsB++);
        Host.Run(0.5f);
        Assert.True(PopupTests.Playing("Vo/b"));
        // Skipping calls the end callback at once, while the clip is still playing. The second
        // skip and the three seconds after it must not call it again, and the clip must end up
        // stopped.
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        Assert.Equal(1, endsB);
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        Host.Run(3);
        Assert.Equal(1, endsB);
        Assert.False(PopupTests.Playing("Vo/b"));

        // PlaySoundEffect returns the clip length straight away, but the clip only reports as
        // playing after a step.
        Assert.Equal(2f, AudioHelper.Instance.PlaySoundEffect("Vo/b"), 2);
        Host.Step();
        Assert.True(PopupTests.Playing("Vo/b"));
    }

    [Fact]
    public void J28_A_missing_clip_returns_zero_and_calls_back_at_once_which_may_replay_it()
    {
        int calls = 0;
        // The callback runs at once and starts the same missing clip again, and that clip's own
        // callback adds the first counted call. The AudioManager call adds the second, and
        // PlaySoundEffect without a callback adds none.
        Assert.Equal(0f, AudioHelper.Instance.PlaySoundEffectWithText("Vo/none", "x", true,
            () => AudioHelper.Instance.PlaySoundEffectWithText("Vo/none", "x", true, () => calls++)));
        Assert.Equal(0f, AudioManager.Instance.PlaySoundEffectWithCallBack("Vo/none", 1, 1, () => calls++));
        Assert.Equal(0f, AudioHelper.Instance.PlaySoundEffect("Vo/none"));
        Assert.Equal(2, calls);
        Assert.Contains("Warning: Sound not found: Vo/none", Host.Logs);
    }

    [Fact]
    public void J28_An_effect_waits_its_delay_and_one_stopped_early_gives_no_callback()
    {
        AddClip("Vo/a", 1);
        var ends = new List<float>();
        // One of the two 0.5 arguments is the delay and the other the volume. The clip starts
        // between 0.4 and 0.6 s, and the end callback lands at the 0.5 s delay plus the 1 s clip.
        AudioManager.Instance.PlaySoundEffectWithCallBack("Vo/a", 0.5f, 0.5f, () => ends.Add(Time.time));
        Host.Run(0.4f);
        Assert.False(PopupTests.Playing("Vo/a"));
        Host.Run(0.2f);
        Assert.True(PopupTests.Playing("Vo/a"));
        Assert.Equal(0.5f, AudioManager.Instance.GetComponentInChildren<AudioSource>().volume);
        Assert.True(Host.RunUntil(() => ends.Count == 1, 2));
        Assert.InRange(ends[0], 1.5f, 1.54f);

        AudioManager.Instance.PlaySoundEffectWithCallBack("Vo/a", 1, 0.5f, () => ends.Add(Time.time));
        // Stopping the clip during its one-second delay cancels the callback entirely.
        AudioManager.Instance.StopSoundEffect("Vo/a");
        Host.Run(2);
        Assert.Single(ends);
    }

    [Fact]
    public void J28_Background_music_loops_keeps_the_same_path_and_replaces_another()
    {
        AddClip("Music/a", 1);
        AddClip("Music/b", 1);
        var audio = AudioManager.Instance;
        audio.bgMusicVolume = 0.5f;
        audio.PlayBgMusic("Music/a");
        var first = audio.GetComponentInChildren<AudioSource>();
        Host.Run(1.5f);
        // Replaying the same path after 1.5 s keeps the first source playing rather than replacing
        // it.
        audio.PlayBgMusic("Music/a");
        Host.Step();
        Assert.True(first != null && first.isPlaying);
        audio.PlayBgMusic("Music/b");
        audio.PlayMusic("Music/a");
        Host.Step();
        // The null comparison uses Unity's overloaded equality, so it passes once switching to
        // Music/b has destroyed the first source.
        Assert.True(first == null);
        // Each child of the manager is named after its path. PlayMusic adds Music/a beside the
        // background track instead of replacing it, and both loop at bgMusicVolume.
        Assert.Equal(new[] { "Music/b", "Music/a" }, audio.transform.Cast<Transform>().Select(t => t.name));
        Assert.All(audio.GetComponentsInChildren<AudioSource>(), s => Assert.Equal((true, 0.5f), (s.loop, s.volume)));
        audio.StopMusicByPath("Music/a");
        Host.Step();
        Assert.False(PopupTests.Playing("Music/a"));
        Assert.True(PopupTests.Playing("Music/b"));
    }

    [Fact]
    public void J29_Ads_preload_in_order_after_start_then_show_hide_and_go()
    {
        var ads = AdsManager.Instance;
        // No ad call happens in the first 2.1 s. The banner is loaded and hidden by 2.3 s, the
        // interstitial is loaded by 2.8 s, and the cross-promotion ad reports ready by 3.3 s.
        Host.Run(2.1f);
        Assert.Empty(AdService.Log);
        Host.Run(0.2f);
        Assert.Equal(new[] { "banner load", "banner hide" }, AdService.Log);
        Host.Run(0.5f);
        Assert.Equal("interstitial load", AdService.Log.Last());
        Host.Run(0.5f);
        Assert.Contains("Log: AdsManager--->CrosspromAds is ready to play! location: Default", Host.Logs);

        AdService.Log.Clear();
        Assert.True(ads.ShowAds(AdType.Banner | AdType.Interstitial));
        ads.SetBannerVisible(false);
        ads.RemoveAd(AdType.Banner);
        ads.SetBannerVisible(true);
        ads.RemoveAllAds();
        // Showing the interstitial logs a destroy followed by an immediate reload.
        // SetBannerVisible(true) after RemoveAd(Banner) logs nothing, so RemoveAllAds is left to
        // destroy only the interstitial.
        Assert.Equal(new[] { "banner show", "interstitial show", "interstitial destroy", "interstitial load", "banner hide", "banner destroy", "interstitial destroy" }, AdService.Log);
    }

    [Fact]
    public void J29_PreloadAllAds_loads_everything_at_once_and_only_once()
    {
        // Preloading is immediate, so all three calls are logged before any time passes.
        AdsManager.Instance.PreloadAllAds();
        Assert.Equal(new[] { "banner load", "banner hide", "interstitial load" }, AdService.Log);
        AdsManager.Instance.PreloadAllAds();
        // Neither the second call nor the timed preload schedule adds more calls.
        Host.Run(4);
        Assert.Equal(3, AdService.Log.Count);
    }

    [Theory]
    [InlineData(AdType.Banner, true, "banner load,banner show")]
    [InlineData(AdType.Interstitial, true, "interstitial load,interstitial show,interstitial destroy,interstitial load")]
    [InlineData((AdType)0, false, "")]
    public void J29_ShowAds_loads_what_is_missing_and_tells_whether_it_showed(AdType type, bool shown, string log)
    {
        var ads = AdsManager.Instance;
        // Making the banner visible before it is loaded logs nothing; ShowAds then loads it and
        // shows it.
        ads.SetBannerVisible(true);
        Assert.Equal(shown, ads.ShowAds(type));
        Assert.Equal(log, string.Join(",", AdService.Log));
    }

    [Theory]
    [InlineData("full", true, true)]
    [InlineData("all", false, true)]
    public void J15_Only_a_bought_product_unlocks_content_or_removes_ads(string bought, bool adsRemoved, bool content)
    {
        // The product ids are assigned before the store is marked, so the bought id matches one of
        // them.
        UnlockManager.full_version = "full";
        UnlockManager.all_content = "all";
        UnlockManager.no_ads = "ads";
        if (bought != "") NativeStore.TestMarkBought(bought);
        int events = 0;
        Messenger.AddListener("event_unlock_content", () => events++);
        var icon = new GameObject("Icon").AddComponent<ToolIconButton>();
        icon.id = "tool1";

        // In the rows, full removes ads and unlocks content, while all unlocks content only. In
        // both cases the tool icon and the single unlock event follow the content state.
        Assert.Equal(adsRemoved, PluginManager.Instance.IsAdRemovedByIAP);
        Assert.Equal(content, UnlockManager.instance.GetUnlockAllContent());
        Assert.Equal(content ? 1 : 0, events);
        Assert.Equal(content, UnlockManager.instance.GetSideIconUnlockStatus(icon));
    }
}
