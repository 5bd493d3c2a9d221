using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PageTests : GameTest
{
    /// <summary>A page that only counts its hand-off, for the loading overlay's own rules.</summary>
    class CountingPage : GamePageManager
    {
        public int removedCalls;
        protected override void OnLoadingRemoved() => removedCalls++;
    }

    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, 0, "ios.full")]
    [InlineData(RuntimePlatform.Android, 32, "gp.full")]
    [InlineData(RuntimePlatform.Android, 7, "amazon.full")]
    public void J01_Launch_sets_the_store_ids_and_sound_then_heads_for_home(RuntimePlatform platform, int platformCode, string fullVersion)
    {
        Host.Platform = platform;
        Host.AndroidStatics["com.game.iap.IapManager.platformCode"] = platformCode;
        PlayerPrefs.SetInt("audio", 0);
        Host.LoadScene("Launch");
        var launch = Object.FindObjectOfType<LaunchPageManager>();
        launch.ios_full_version = " ios.full ";
        launch.gp_full_version = "gp.full";
        launch.amazon_full_version = "amazon.full";
        launch.bgVolume = 0.5f;

        Host.Step();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Input.multiTouchEnabled);
        Assert.Equal(fullVersion, UnlockManager.full_version);
        Assert.Contains("Log: UnlockManager Init: ios.full, , ", Host.Logs);
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(Loading.current == null);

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
        Host.RegisterScene("Counting", () =>
        {
            Scenes.LoadingPage();
            new GameObject("Page").AddComponent<CountingPage>();
        });
        Host.LoadScene("LoadingPage");
        var events = new List<string>();
        var loading = Loading.Create("Counting");
        loading.OnLoadStart += l => events.Add("start");
        loading.OnLoading += l => events.Add("loading " + Host.ActiveScene + " " + (l != null));
        loading.OnLoadEnd += l => events.Add("end " + Host.ActiveScene);
        loading.OnRemoved += l => events.Add("removed");
        Assert.Same(loading, Loading.Create("HomePage", 5));
        Assert.True(InputUtil.isOnUI);

        Assert.True(Host.RunUntil(() => events.Contains("removed"), 20));
        Assert.Equal(new[] { "start", "loading LoadingPage True", "end Counting", "removed" }, events);
        Host.Step();
        Assert.True(loading == null);
        Assert.True(Loading.current == null);
        Assert.False(InputUtil.isOnUI);
        Assert.Null(GameObject.Find("___block"));
        Host.Run(1);
        Assert.Equal(1, Object.FindObjectOfType<CountingPage>().removedCalls);
    }

    [Fact]
    public void J02_A_page_with_no_loading_hands_off_at_once_and_the_block_swallows_clicks_while_loading()
    {
        Host.LoadScene("HomePage");
        Host.Step();
        var home = (HomePageManager)GamePageManager.gamePageInstance;
        Assert.Equal("1work", home.mainAnimation.currentAnimation);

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
        Assert.Equal(Vector3.zero, home.btnPlay.transform.localScale);
        Assert.Equal(Vector3.zero, home.btnReset.transform.localScale);

        Host.Run(5.1f);
        Assert.Equal("2standby", home.mainAnimation.currentAnimation);
        Host.Run(4f);
        Assert.True(home.btnReset.transform.localScale == Vector3.one);
        Assert.True(home.btnPlay.transform.localScale == Vector3.zero);

        Host.Run(1.5f);
        Assert.InRange(home.btnPlay.transform.localScale.x, 1f, 1.01f);
        Assert.True(home.btnPlay.GetComponent<Button>().enabled);
        Host.Run(0.8f);
        Assert.InRange(home.btnPlay.transform.localScale.x, 1.09f, 1.1f);
        Host.Run(0.8f);
        Assert.InRange(home.btnPlay.transform.localScale.x, 1f, 1.01f);
    }
}
