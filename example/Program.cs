// The start: plays Unity's part. It builds the scenes the launch goes through (engine scenes are not
// files here), runs the frame loop until the home page's intro has played, and prints where it ended.
using System;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Ties each scene name that Host.LoadScene is given to the method that builds its objects;
    /// Main calls this before it loads "Launch".
    /// </summary>
    public static void RegisterAll()
    {
        Host.RegisterScene("Launch", Launch);
        Host.RegisterScene("LoadingPage", LoadingPage);
        Host.RegisterScene("HomePage", HomePage);
    }

    /// <summary>A main camera, a Canvas tagged "Canvas" and the LaunchPageManager.</summary>
    public static void Launch()
    {
        // Launch starts from the same camera and canvas as LoadingPage and adds only the manager
        // on top of them.
        LoadingPage();
        new GameObject("LaunchPageManager").AddComponent<LaunchPageManager>();
    }

    public static void LoadingPage()
    {
        Host.NewCamera();
        Host.NewCanvas();
    }

    /// <summary>The objects HomePageManager binds, with the buttons wired as the scene wires them.</summary>
    public static void HomePage()
    {
        Host.NewCamera();
        var canvas = Host.NewCanvas().transform;
        var page = new GameObject("HomePageManager").AddComponent<HomePageManager>();
        page.androidPrivacyUrl = "https://privacy.example/android";
        page.iosPrivacyUrl = "https://privacy.example/ios";
        page.bg = new GameObject("Bg").AddComponent<SpriteRenderer>();
        page.logo = new GameObject("Logo");
        page.mainAnimation = new GameObject("MainAnimation").AddComponent<Armature>();
        // Both arrays hold two entries, given in the same order.
        page.mainAnimation.anims = new[] { "1work", "2standby" };
        page.mainAnimation.durations = new[] { 5f, 3f };
        page.btnPlay = Button(canvas, "BtnPlay", new Vector2(0, -300), page.OnClickPlay);
        // The particle object hangs under the play button without keeping its world position, so
        // it moves with the button.
        new GameObject("Particle").AddComponent<ParticleSystem>().transform.SetParent(page.btnPlay.transform, false);
        page.btnReset = Button(canvas, "BtnReset", new Vector2(-300, 450), page.OnClickReset);
        page.btnReset.gameObject.AddComponent<UIEffect>();
        page.btnRateUs = Button(canvas, "BtnRateUs", new Vector2(-150, 450), page.OnClickRateus);
        page.btnPrivacy = Button(canvas, "BtnPrivacy", new Vector2(0, 450), page.OnClickPrivacy);
        // Passing null leaves the store and more buttons with no listener, so clicking them calls
        // nothing here.
        page.btnStore = Button(canvas, "BtnStore", new Vector2(150, 450), null);
        page.btnMore = Button(canvas, "BtnMore", new Vector2(300, 450), null);
    }

    /// <summary>
    /// Returns the RawImage, not the Button, so callers reach the Button with GetComponent. The
    /// RawImage is a raycast target by default, which lets the event system hit this object and
    /// deliver the click to the Button beside it.
    /// </summary>
    static RawImage Button(Transform canvas, string name, Vector2 position, UnityAction onClick)
    {
        var go = new GameObject(name);
        go.transform.SetParent(canvas, false);
        ((RectTransform)go.transform).anchoredPosition = position;
        ((RectTransform)go.transform).sizeDelta = new Vector2(120, 120);
        var image = go.AddComponent<RawImage>();
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return image;
    }
}

public static class Program
{
    public static int Main()
    {
        Scenes.RegisterAll();
        Host.LoadScene("Launch");
        // The condition holds once the current page is the HomePageManager, no loading overlay is
        // left and the play button's Button component is enabled; RunUntil's result then decides
        // the exit code.
        bool reached = Host.RunUntil(() =>
        {
            // The as cast gives null while the current page is of another kind or there is none,
            // so the check stays false.
            var page = GamePageManager.gamePageInstance as HomePageManager;
            return page != null && Loading.current == null && page.btnPlay.GetComponent<Button>().enabled;
        }, 30f);

        // Read again after the loop because home is null when the page was never reached; the
        // prints below then fall back to "-".
        var home = GamePageManager.gamePageInstance as HomePageManager;
        Console.WriteLine();
        Console.WriteLine("Scene: " + Host.ActiveScene + " after " + Time.time.ToString("0.0") + " s");
        Console.WriteLine("Loading overlay gone: " + (Loading.current == null && GameObject.Find("___block") == null));
        Console.WriteLine("Main animation: " + (home != null ? home.mainAnimation.currentAnimation : "-"));
        Console.WriteLine("Play button shown: " + (home != null && home.btnPlay.GetComponent<Button>().enabled) + ", scale " + (home != null ? home.btnPlay.transform.localScale.x.ToString("0.00") : "-"));
        Console.WriteLine(reached ? "Home page reached." : "Home page NOT reached.");
        return reached ? 0 : 1;
    }
}
