/*
 * xUnit tests that load the scenes built by LevelScenes through Host and drive them with frame
 * steps, taps, clicks and drags. They check UI positions and visibility, the ViewMessages log, the
 * PlayerPrefs progress and the next scene. The constructor registers the scenes and points
 * streaming assets at a per-test temp folder, where Png writes red textures whose widths show
 * which sprite got loaded. Play buys the full version first so a level starts at once, while tests
 * that call Host.LoadScene directly see the unbought path. Next, Pick and the Level3 test's Use
 * wait for animations and the input block to end before acting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NativePlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests : GameTest
{
    /// <summary>
    /// Written by Png as a file and also the string the level is expected to store for the chosen
    /// cup.
    /// </summary>
    const string Cup3 = "pink/cake/cup/1/cup_3.png";

    public LevelTests()
    {
        LevelScenes.RegisterAll();
        // Each test gets its own StreamingAssets folder, so files written by one test never reach
        // another.
        Host.StreamingAssetsPath = Path.Combine(TempFolder, "StreamingAssets");
        // Buy marks this product id as bought, so it has to be set before Buy runs.
        UnlockManager.full_version = "full";
    }

    /// <summary>
    /// The tests treat this clone's presence as input still being blocked and wait for it to go.
    /// </summary>
    static GameObject Block => GameObject.Find("BlockLayer2(Clone)");
    /// <summary>
    /// Reads the current view's ViewMessages, which only Level2's scene adds.
    /// </summary>
    static List<string> Got => GamePageManager.gamePageInstance.baseGameViewController.GetComponent<ViewMessages>().Got;

    /// <summary>Loads the level (bought) and runs the frame that starts it.</summary>
    static T Play<T>(string level) where T : BaseGameViewController
    {
        // Buying first makes the level start without the purchase popup, and one Step runs the
        // start frame; the cast throws if the view is of another type.
        Buy();
        Host.LoadScene(level);
        Host.Step();
        return (T)GamePageManager.gamePageInstance.baseGameViewController;
    }

    static BaseGameUIController UI => GamePageManager.gamePageInstance.baseGameUIController;

    static BaseGameUIController Level2UI()
    {
        Play<Level2.GameViewController>("Level2");
        return UI;
    }

    static void Buy() => NativeStore.TestMarkBought(UnlockManager.full_version);
    /// <summary>
    /// Writes a w×h red PNG; the sizes chosen, 16×12, 20×20 and 8×8, make the loaded texture's
    /// width show which file was used.
    /// </summary>
    void Png(string path, int w, int h) => WritePng(Path.Combine(Host.StreamingAssetsPath, path), w, h, Color.red);
    static float Alpha(GameObject go) => go.GetComponent<SpriteRenderer>().color.a;
    static Sprite SpriteOf(Transform t) => t.GetComponent<SpriteRenderer>().sprite;
    /// <summary>
    /// Direct children in sibling order.
    /// </summary>
    static Transform[] Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();

    /// <summary>Waits for the next-step button to finish popping in, then taps it.</summary>
    static void Next()
    {
        var next = UI.btnNext.gameObject;
        // Ready means the button is active, its UITouchScale is enabled again after the pop-in and
        // no input block is up; if that takes longer than 5 s, the assertion fails before the tap.
        Assert.True(Host.RunUntil(() => next.activeSelf && next.GetComponent<UITouchScale>().enabled && Block == null, 5));
        Host.Click(next);
    }

    /// <summary>Whether every bar's "delete" icon shows the 8-pixel delete.png on both its images.</summary>
    static bool DeleteIconsLoaded(Transform[] bars) => bars.All(b => b.Find("delete").GetComponentsInChildren<Image>(true).Skip(1)
        .All(i => i.sprite != null && i.sprite.texture != null && i.sprite.texture.width == 8));

    /// <summary>Waits until the bar has slid into the bottom second bar, then taps the icon.</summary>
    static void Pick(Transform bar, string icon)
    {
        // The bar counts as slid in once it is active in the hierarchy, unblocked and within 0.01
        // of x 0; the icon name serves as the failure message.
        Assert.True(Host.RunUntil(() => bar.gameObject.activeInHierarchy && Block == null
            && Mathf.Abs(((RectTransform)bar).anchoredPosition.x) < 0.01f, 15), icon);
        Host.Click(bar.Find(icon).gameObject);
    }

    /// <summary>
    /// Twelve tap points in a four-column grid, 30 pixels apart, starting at (335, 869): i = 10
    /// gives (335 + 60, 869 + 60) = (395, 929).
    /// </summary>
    static Vector2 CandyTap(int i) => new Vector2(335 + 30 * (i % 4), 869 + 30 * (i / 4));

    [Theory]
    [InlineData(0, 1)]
    [InlineData(3, 3)]
    public void J09_Level1_taps_eat_the_candy_with_rainbows_and_a_gem_then_next_saves_progress_when_lower(int saved, int expected)
    {
        // A saved 0 rises to 1 while a saved 3 stays 3, so finishing only ever raises the stored
        // progress.
        PlayerPrefs.SetInt("lockNum1", saved);
        Play<Level1.GameViewController>("Level1");
        var eat = Object.FindObjectOfType<EatCotton>();
        var painter = eat.painterCanvas[0];
        var checker = painter.GetComponent<PaintCompleteChecker>();
        Host.Step();
        // Counts candy pixels with alpha above 0.5; the 100×100 canvas starts fully opaque.
        Func<int> opaque = () => SpriteOf(painter.transform).texture.GetPixels().Count(c => c.a > 0.5f);
        Assert.Equal(10000, opaque());

        // Ten taps bite part of the candy and bring the checker to 0.78.
        for (int i = 0; i < 10; i++) Host.Tap(CandyTap(i));
        Assert.InRange(opaque(), 1, 9999);
        Assert.Equal(0.78f, checker.Progress, 3);
        // The taps have spawned a gem under Gems; the first one is followed until it is collected.
        var gem = eat.parent.GetChild(0).gameObject;
        Host.Run(0.3f);
        // Rainbows 0 and 2 are showing 0.3 s after the bites, while rainbow 4 is still
        // transparent.
        Assert.True(Alpha(eat.rainBow) > 0 && Alpha(eat.rainBow2) > 0);
        Assert.Equal(0f, Alpha(eat.rainBow4));

        Host.Run(1);
        // Tapping the gem plays the boom and sends the gem to Bottom within 0.6 s, after which it
        // is destroyed.
        Host.Tap(Host.ScreenPoint(gem));
        Assert.True(eat.boom.isPlaying);
        Assert.True(Host.RunUntil(() => (gem.transform.position - eat.botton.position).magnitude < 0.05f, 0.6f));
        Host.Run(0.1f);
        Assert.True(gem == null);
        Host.Run(3);
        // Three seconds later all five rainbows are back to alpha 0.
        Assert.All(new[] { eat.rainBow, eat.rainBow1, eat.rainBow2, eat.rainBow3, eat.rainBow4 }, r => Assert.Equal(0f, Alpha(r), 3));

        // The eleventh tap still leaves the candy up. The twelfth finishes it: the candy is
        // hidden, no opaque pixel is left and quanpingParticle plays.
        Host.Tap(CandyTap(10));
        Assert.True(eat.gameObject.activeSelf);
        Host.Tap(CandyTap(11));
        Assert.False(eat.gameObject.activeSelf);
        Assert.Equal(0, opaque());
        Assert.True(GamePageManager.gamePageInstance.quanpingParticle.isPlaying);
        Next();
        Assert.Equal("MapPage", Loading.current.nextScene);
        Assert.Equal(expected, PlayerPrefs.GetInt("lockNum1"));
    }

    [Fact]
    public void J09_Taps_on_the_UI_do_not_bite_or_count_and_an_untouched_gem_is_gone_after_5_s()
    {
        // Loaded without Buy, and Level1 still starts.
        Host.LoadScene("Level1");
        Host.Run(1);
        var eat = Object.FindObjectOfType<EatCotton>();
        // Ten clicks on the store button spawn no gem and play no click effect.
        for (int i = 0; i < 10; i++) Host.Click(UI.btnStore.gameObject);
        Assert.Equal(0, eat.parent.childCount);
        Assert.False(eat.click.isPlaying);

        // Ten taps at (100, 100), away from the candy, leave the progress at 0, yet a gem is
        // present afterwards. It survives 4.9 s and is gone by 5.1 s.
        for (int i = 0; i < 10; i++) Host.Tap(new Vector2(100, 100));
        Assert.Equal(0f, eat.painterCanvas[0].GetComponent<PaintCompleteChecker>().Progress);
        var gem = eat.parent.GetChild(0).gameObject;
        Host.Run(4.9f);
        Assert.False(gem == null);
        Host.Run(0.2f);
        Assert.True(gem == null);
    }

    [Theory]
    [InlineData(1, 2)]
    [InlineData(3, 3)]
    public void J10_Level2_starts_without_a_purchase_once_its_view_has_preloaded_then_next_saves_progress_when_lower(int saved, int expected)
    {
        // A saved 1 rises to 2 while a saved 3 stays.
        PlayerPrefs.SetInt("lockNum1", saved);
        Host.LoadScene("Level2");
        var page = Level2.LevelPageManager.Instance;
        bool blocked = false;
        // Records whether the block layer is up at the moment of preloading. After that Step the
        // block is gone, the view is active and no IAP popup exists.
        page.gameViewController.OnPreloaded += () => blocked = Block != null;
        Host.Step();
        Assert.True(blocked);
        Assert.True(page.gameViewController.gameObject.activeSelf);
        Assert.Null(Block);
        Assert.True(IapPopUp.Instance == null);
        Host.Run(1);
        // After a second the home button has dropped to y -70.
        Assert.Equal(-70f, page.uiController.btnHome.anchoredPosition.y, 2);
        Next();
        Assert.Equal("MapPage", Loading.current.nextScene);
        Assert.Equal(expected, PlayerPrefs.GetInt("lockNum1"));
    }

    [Theory]
    [InlineData("Level3")]
    [InlineData("Level4")]
    [InlineData("Level5")]
    public void J11_Unbought_levels_3_to_5_show_the_IAP_popup_and_start_only_when_the_store_confirms(string level)
    {
        // Without Buy, the level waits on the IAP popup.
        Host.LoadScene(level);
        Host.Run(0.6f);
        var view = GamePageManager.gamePageInstance.baseGameViewController.gameObject;
        var buy = GameObject.Find("BuyBtn");
        // A click before the purchase leaves the view inactive and the popup open. After Buy, the
        // same click starts the level and the popup closes within 2 s.
        Host.Click(buy);
        Assert.False(view.activeSelf);
        Assert.NotNull(IapPopUp.Instance);

        Buy();
        Host.Click(buy);
        Assert.True(view.activeSelf);
        Assert.True(Host.RunUntil(() => IapPopUp.Instance == null, 2));
    }

    /// <summary>The names of the make area's tools that the player can drag now (enabled and on screen).</summary>
    static string Draggable(Transform make) => string.Join(",", make.GetComponentsInChildren<UGUIDrag>()
        .Where(d => d.enabled && new Rect(0, 0, 768, 1136).Contains(Host.ScreenPoint(d.gameObject))).Select(d => d.name));

    /// <summary>
    /// Names of oven dials a tap could press, in hierarchy order: the Button is enabled and the
    /// image takes raycasts.
    /// </summary>
    static string Clickable(Transform oven) => string.Join(",", oven.GetComponentsInChildren<Button>()
        .Where(b => b.enabled && b.GetComponent<Image>().raycastTarget).Select(b => b.name));

    [Theory]
    [InlineData(0, 3)]
    [InlineData(5, 5)]
    public void J11_Level3_bakes_step_by_step_then_raises_the_progress_only_when_lower(int saved, int expected)
    {
        // A saved 0 rises to 3 while a saved 5 stays.
        PlayerPrefs.SetInt("lockNum1", saved);
        var v = Play<Level3.GameViewController>("Level3");
        var bowl = v.bowlCollider.transform;
        var cups = v.make.Find("CupCakeBowl");
        // Waits up to 30 s until this tool is the only draggable one and input is unblocked, then
        // lets it settle for 0.4 s. It presses on the tool and moves to the target for at most 500
        // moves, stopping early once the drag is disabled, then releases.
        void Use(string name, Transform target)
        {
            var tool = v.make.Find(name);
            Assert.True(Host.RunUntil(() => Draggable(v.make) == tool.name && Block == null, 30), name + ": " + Draggable(v.make));
            Host.Run(0.4f);
            var drag = tool.GetComponent<UGUIDrag>();
            var to = Host.ScreenPoint(target.gameObject);
            Host.PointerDown(Host.ScreenPoint(tool.gameObject));
            // The offset alternates between 0 and 4 pixels, so consecutive moves never report the
            // same point.
            for (int i = 0; i < 500 && drag.enabled; i++) Host.PointerMove(to + Vector2.right * (i % 2 * 4));
            Host.PointerUp(to);
        }

        // Ingredients go into the bowl in this order; Butter is reached through its Plate.
        foreach (var name in new[] { "Flour", "Sugar", "Egg", "Plate/Butter", "SaiSai" }) Use(name, bowl);
        Assert.All(new[] { 6, 7 }, i => Assert.Equal(1f, v.make.Find("Bowl").GetChild(i).GetComponent<Image>().color.a, 3));
        // The batter then goes into cups 1 to 4, and the filled tray goes back to the bowl target.
        for (int i = 1; i <= 4; i++) Use("Bowl", cups.Find(i.ToString()));
        Use("CupCakeBowl", bowl);

        var oven = v.make.Find("Oven");
        // The dials must be used in order: Blue, then Red, then Start. Pressing Red first is
        // ignored, and 1.2 s later Blue is still the only usable dial.
        Assert.True(Host.RunUntil(() => Clickable(oven) == "Blue", 5));
        Host.Click(oven.Find("Red").gameObject);
        Host.Run(1.2f);
        Assert.Equal("Blue", Clickable(oven));
        foreach (var dial in new[] { "Blue", "Red" })
        {
            Host.Click(oven.Find(dial).gameObject);
            Assert.True(Host.RunUntil(() => Clickable(oven) == (dial == "Blue" ? "Red" : "Start"), 5));
        }
        Host.Click(oven.Find("Start").gameObject);
        // Baking fills the bar in about 3 s: roughly half at 1.5 s, full between 2.95 and 3.1 s
        // after Start, then hidden within another 0.2 s.
        float start = Time.time;
        var bar = v.progress.GetComponentInChildren<ProgressBar>(true);
        Assert.True(bar.gameObject.activeSelf);
        Host.Run(1.5f);
        Assert.InRange(bar.progress, 0.45f, 0.55f);
        Assert.True(Host.RunUntil(() => bar.progress >= 1, 2));
        Assert.InRange(Time.time - start, 2.95f, 3.1f);
        Assert.True(Host.RunUntil(() => !bar.gameObject.activeSelf, 0.2f));

        // The level then loads MapPage by itself, without Next, and every cup shows frame 1 fully
        // opaque.
        Assert.True(Host.RunUntil(() => Loading.current != null, 5));
        Assert.Equal("MapPage", Loading.current.nextScene);
        Assert.Equal(expected, PlayerPrefs.GetInt("lockNum1"));
        Assert.All(Children(cups), c => Assert.Equal((1, 1f), (c.GetComponent<DisplaySpriteFrames>().displayIndex, c.GetComponent<Image>().color.a)));
    }

    [Theory]
    [InlineData(0, 4)]
    [InlineData(5, 5)]
    public void J12_Level4_decorates_the_cupcake_bar_by_bar_and_saves_it_for_level_5(int saved, int expected)
    {
        // A saved 0 rises to 4 while a saved 5 stays.
        PlayerPrefs.SetInt("lockNum1", saved);
        // cup_3 is 16 pixels wide and delete.png is 8, so each can be recognised once loaded.
        Png(Cup3, 16, 12);
        Png("delete.png", 8, 8);
        var v = Play<Level4.GameViewController>("Level4");
        // The first group's bars in order: cup, frosting, sugar, glitter.
        var bars = Children(v.secondIconParent.GetChild(0));
        // Each bar's delete icon is a toggle in that bar's own group.
        Assert.All(bars, b => Assert.Same(b.GetComponent<ToggleGroup>(), b.Find("delete").GetComponent<Toggle>().group));
        Assert.True(Host.RunUntil(() => DeleteIconsLoaded(bars), 1));
        var cake = v.container.Find("CupCake");

        // Picking cup_3 stores its path under cupCupCake and puts the 16-pixel texture on the
        // cake's cup.
        Pick(bars[0], "cup_3");
        Assert.Equal(Cup3, PlayerPrefs.GetString("cupCupCake"));
        Assert.True(Host.RunUntil(() => SpriteOf(cake.Find("cup"))?.texture.width == 16, 1));
        Next();
        // After Next the back button pops in; tapping it hides it and returns to the cup bar,
        // where cup_4 is picked instead.
        var back = v.forwardButton.gameObject;
        Assert.True(Host.RunUntil(() => back.activeSelf && back.GetComponent<UITouchScale>().enabled, 3));
        Host.Click(back);
        Assert.False(back.activeSelf);
        Pick(bars[0], "cup_4");
        Next();
        Pick(bars[1], "frosting_2");
        Next();

        // Two sugar stickers are placed. After 1.5 s, a drag from the sugar origin moves one of
        // them by (-40, 30) screen pixels.
        Pick(bars[2], "sugar_2");
        Pick(bars[2], "sugar_5");
        var sugar = cake.Find("sugar");
        Host.Run(1.5f);
        var home = Host.ScreenPoint(sugar.gameObject);
        Host.Drag(home, home + new Vector2(-40, 30));
        var kept = Children(sugar).Single(s => (s.position - sugar.position).magnitude > 0.1f);
        var other = Children(sugar).Single(s => s != kept);
        // A second drag from the same start to (700, 1000) leaves the other sticker on the sugar
        // origin, and the moved one ends more than half a unit away.
        Host.Drag(home, new Vector2(700, 1000), 20);
        Assert.True((Vector2)other.position == (Vector2)sugar.position);
        Assert.True((kept.position - sugar.position).magnitude > 0.5f);
        Next();
        Pick(bars[3], "glitter_1");
        Next();

        // After glitter, the share button has popped in to full scale before the last Next.
        Assert.True(Host.RunUntil(() => UI.btnShare.localScale == Vector3.one, 1));
        Next();
        Assert.Equal("MapPage", Loading.current.nextScene);
        Assert.Equal(expected, PlayerPrefs.GetInt("lockNum1"));
        // Level4 saves the sticker count, each sticker's local position under its name plus
        // "Position", and each sticker's path as sugar0, sugar1 and so on.
        Assert.Equal(2, PlayerPrefs.GetInt("sugarChidrens"));
        Assert.True(PlayerPrefsX.GetVector3(kept.name + "Position", Vector3.zero) == kept.localPosition);
        Assert.Equal("pink/cake/sugar/1/sugar_2.png", PlayerPrefs.GetString("sugar0"));
        // Each log line naming a Vo/2 clip must end in the two characters listed, in this order.
        Assert.Equal(new[] { "25", "23", "25", "23", "26" },
            Host.Logs.Where(l => l.Contains("found: Vo/2")).Select(l => l.Substring(l.Length - 2)));
    }

    [Fact]
    public void J12_Delete_puts_the_plain_cup_back_and_hides_the_next_button()
    {
        // cake.png, 20 pixels wide, is the plain cup the cake starts with and goes back to after
        // delete; cup_3 is 16 wide.
        Png("cake.png", 20, 20);
        Png(Cup3, 16, 12);
        var v = Play<Level4.GameViewController>("Level4");
        var cup = v.container.Find("CupCake/cup");
        var bars = Children(v.secondIconParent.GetChild(0));
        Assert.True(Host.RunUntil(() => SpriteOf(cup)?.texture.width == 20, 1));
        Pick(bars[0], "cup_3");
        Assert.True(Host.RunUntil(() => SpriteOf(cup).texture.width == 16, 1));
        Assert.True(UI.btnNext.gameObject.activeSelf);
        // Delete hides the next button at once and restores the 20-pixel cup within a second.
        Pick(bars[0], "delete");
        Assert.False(UI.btnNext.gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => SpriteOf(cup).texture.width == 20, 1));
    }

    [Fact]
    public void J13_Level5_rebuilds_the_saved_cupcake_sets_the_table_and_ends_with_the_share_popup()
    {
        // These prefs match what Level4 saves: the chosen cup, two stickers with sugar1 at (0.3,
        // 0.2), and two earlier plays.
        Png(Cup3, 16, 12);
        PlayerPrefs.SetString("cupCupCake", Cup3);
        PlayerPrefs.SetInt("sugarChidrens", 2);
        PlayerPrefsX.SetVector3("sugar1Position", new Vector3(0.3f, 0.2f, 0));
        PlayerPrefs.SetInt("play_lv_times", 2);
        Png("delete.png", 8, 8);
        foreach (var n in new[] { 1, 2 }) Png("table/plate/1/plate_" + n + ".png", 8, 8);
        var v = Play<Level5.GameViewController>("Level5");
        var cake = v.container.Find("OldDec/CupCake");
        var stickers = Children(cake.Find("sugar"));
        // The stickers are rebuilt as sugar0 and sugar1 with the saved position, on the captrue
        // layer.
        Assert.Equal(new[] { "sugar0", "sugar1" }, stickers.Select(s => s.name));
        Assert.True(stickers[1].localPosition == new Vector3(0.3f, 0.2f, 0));
        Assert.Equal(LayerMask.NameToLayer("captrue"), stickers[0].gameObject.layer);
        Assert.True(Host.RunUntil(() => SpriteOf(cake.Find("cup"))?.texture.width == 16, 1));

        var bars = Children(v.secondIconParent.GetChild(0));
        Assert.True(Host.RunUntil(() => DeleteIconsLoaded(bars), 1));
        // The plate starts at x 5.5 on OnTable.
        var plate = v.container.Find("OnTable/plate");
        float x = plate.localPosition.x;
        // Delete leaves the plate in place with no sprite and the next button hidden. Choosing a
        // plate moves it 7 units left, from 5.5 to -1.5, gives it a sprite and shows next.
        foreach (var (icon, dx) in new[] { ("delete", 0), ("plate_2", -7), ("delete", 0), ("plate_1", -7) })
        {
            Pick(bars[0], icon);
            Host.Run(1.2f);
            Assert.Equal(x + dx, plate.localPosition.x, 3);
            Assert.Equal(dx != 0, SpriteOf(plate) != null);
            Assert.Equal(dx != 0, UI.btnNext.gameObject.activeSelf);
        }
        Next();
        // The other three bars each get their last icon, followed by Next.
        for (int i = 1; i < 4; i++)
        {
            Pick(bars[i], bars[i].GetChild(bars[i].childCount - 1).name);
            Next();
        }

        // Finishing the table brings up the share popup with only the first Partical child active.
        // Within 2 s the picture is captured and no __temp object remains.
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<SharePopUp>() != null, 1));
        var share = Object.FindObjectOfType<SharePopUp>();
        Assert.Equal(new[] { true, false, false }, Children(v.container.Find("Partical")).Select(p => p.gameObject.activeSelf));
        Assert.True(Host.RunUntil(() => share.pic.texture != null && GameObject.Find("__temp") == null, 2));
        Host.Click(share.transform.Find("Container/CloseBtn").gameObject);
        Assert.True(Host.RunUntil(() => share == null, 1));
        // Closing the popup and pressing Next reaches MapPage with lockNum1 at 5, play_lv_times
        // raised from 2 to 3 and one completed level counted.
        Next();
        Assert.Equal("MapPage", Loading.current.nextScene);
        Assert.Equal(5, PlayerPrefs.GetInt("lockNum1"));
        Assert.Equal(3, PlayerPrefs.GetInt("play_lv_times"));
        Assert.Equal(1, PlayerPrefs.GetInt("lv_complete_count"));
    }

    [Fact]
    public void J13_Eating_clears_the_picture_and_tap_to_eat_brings_it_back_then_next_saves_lockNum_5()
    {
        var v = Play<Level5.GameViewController>("Level5");
        var checker = v.eatPic.GetComponent<PaintCompleteChecker>();
        // ClickDraw draws at the picture's screen point, so the checker reports some progress
        // before eating.
        checker.ClickDraw(Host.ScreenPoint(v.eatPic));
        Assert.True(checker.Progress > 0);
        // Eating hides Bottom at once. After 1.1 s the tap-to-eat prompt shows frame 1 and the
        // picture is hidden, and 0.5 s after that the checker is back at 0.
        v.Eating(v.eatPic.GetComponent<RenderTexturePainter>());
        Assert.False(v.botton.gameObject.activeSelf);
        Host.Run(1.1f);
        Assert.True(v.tapToEat.activeSelf);
        Assert.Equal(1, v.tapToEat.GetComponent<DisplaySpriteFrames>().displayIndex);
        Assert.False(v.eatPic.transform.GetChild(0).gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.Equal(0f, checker.Progress);

        // tapToEatButton reverses this: Bottom returns at once, and after 1.1 s the prompt is
        // hidden and the picture shown.
        v.tapToEatButton();
        Assert.True(v.botton.gameObject.activeSelf);
        Host.Run(1.1f);
        Assert.False(v.tapToEat.activeSelf);
        Assert.True(v.eatPic.transform.GetChild(0).gameObject.activeSelf);
        Next();
        Assert.Equal("MapPage", Loading.current.nextScene);
        // This path saves lockNum, not lockNum1, and counts one play with none stored before.
        Assert.Equal(5, PlayerPrefs.GetInt("lockNum"));
        Assert.Equal(1, PlayerPrefs.GetInt("play_lv_times"));
        Assert.Equal(1, PlayerPrefs.GetInt("lv_complete_count"));
    }

    [Fact]
    public void J14_Level_UI_drops_its_buttons_and_relays_tools_icons_and_the_second_bar_close()
    {
        // Loaded without Buy, as in J10, and Level2 starts anyway.
        Host.LoadScene("Level2");
        Host.Run(1);
        var ui = UI;
        var got = Got;
        // After a second all four corner buttons have dropped to y -70.
        Assert.All(new[] { ui.btnHome, ui.btnStore, ui.btnMoregame, ui.btnShare }, b => Assert.Equal(-70f, b.anchoredPosition.y, 2));
        // The video-locked soap tool gets an id made of the level name, "_tool_" and its own name;
        // the unlocked brush gets none.
        Assert.Equal("Level2_tool_SoapTool", ui.firstBar.Find("SoapTool").GetComponent<BaseTool>().id);
        Assert.True(string.IsNullOrEmpty(ui.firstBar.Find("BrushTool").GetComponent<BaseTool>().id));

        var target = Host.ScreenPoint(GameObject.Find("ToolTarget"));
        var brush = ui.firstBar.Find("BrushTool").gameObject;
        // Dragging the brush onto the target sends its hover but no click, while clicking the
        // brush sends exactly one click message. Dragging soap then adds its hover; Distinct is
        // used because hover messages may repeat.
        Host.Drag(Host.ScreenPoint(brush), target);
        Assert.DoesNotContain("OnTool1BrushClick BrushTool", got);
        Host.Click(brush);
        Assert.Single(got, "OnTool1BrushClick BrushTool");
        Host.Drag(Host.ScreenPoint(ui.firstBar.Find("SoapTool").gameObject), target);
        Assert.Equal(new[] { "OnTool1BrushHover BrushTool", "OnTool1BrushClick BrushTool", "OnTool2SoapHover SoapTool" }, got.Distinct());

        // After 2.3 s the second bar has replaced the first bar, and its close button stays hidden
        // until an icon is picked.
        ui.ShowSecondBar("HairIcons");
        var close = ui.secondBar.Find("CloseBtn").gameObject;
        Host.Run(2.3f);
        Assert.False(ui.firstBar.gameObject.activeSelf);
        Assert.False(close.activeSelf);
        var hair = ui.m_SecondContent.Find("HairIcons/Hair_2").gameObject;
        // Picking Hair_2 relays OnChangeHair and reveals close. Closing relays OnHairConfirmed,
        // hides the bar within a second and clears the toggle, and 0.6 s later the first bar is
        // back at x 103.
        Host.Click(hair);
        Assert.Equal("OnChangeHair Hair_2", got.Last());
        Assert.True(close.activeSelf);
        Host.Run(0.4f);
        Host.Click(close);
        Assert.Equal("OnHairConfirmed", got.Last());
        Assert.True(Host.RunUntil(() => !ui.secondBar.gameObject.activeSelf, 1));
        Assert.False(close.activeSelf);
        Assert.False(hair.GetComponent<Toggle>().isOn);
        Host.Run(0.6f);
        Assert.Equal(103f, ui.firstBar.anchoredPosition.x, 2);
    }

    [Fact]
    public void J14_Bottom_second_bar_relays_its_icons_and_confirms_on_hide_but_not_when_empty()
    {
        var ui = Level2UI();
        var got = Got;
        // Hiding with nothing shown sends no message and raises no block.
        ui.HideBottomSecondBar();
        Assert.Empty(got);
        Assert.Null(Block);

        // Showing the bar blocks input until it has slid to y 150, within 2.2 s.
        ui.ShowBottomSecondBar("PetIcons");
        Assert.NotNull(Block);
        Host.Run(2.2f);
        Assert.Null(Block);
        Assert.Equal(150f, ui.bottomSecondBar.anchoredPosition.y, 2);
        var pet = ui.m_BottomSecondContent.Find("PetIcons/Pet_2").gameObject;
        Host.Click(pet);
        Assert.Equal("OnChangePet Pet_2", got.Last());
        // Picking a pet also logs one of these praise voice clips.
        Assert.Contains(Host.Logs, l => new[] { "great", "cool", "wonderful", "welldone", "greatjob" }.Any(p => l.EndsWith("Vo/" + p)));
        // Hiding confirms the pet. After 1.4 s the bar is inactive, the toggle is off and the
        // bottom first bar is back at y 30.
        ui.HideBottomSecondBar();
        Assert.Equal("OnPetConfirmed", got.Last());
        Host.Run(1.4f);
        Assert.False(ui.bottomSecondBar.gameObject.activeSelf);
        Assert.False(pet.GetComponent<Toggle>().isOn);
        Assert.Equal(30f, ui.bottomFirstBar.anchoredPosition.y, 2);
    }

    [Fact]
    public void J14_Left_and_bottom_first_bars_hide_then_show_with_their_callback()
    {
        var ui = Level2UI();
        // Within 0.5 s the hidden bars are inactive, at x -130 and y -280.
        ui.HideFirstBar();
        ui.HideBottomFirstBar();
        Host.Run(0.5f);
        Assert.False(ui.firstBar.gameObject.activeSelf || ui.bottomFirstBar.gameObject.activeSelf);
        Assert.Equal(-130f, ui.firstBar.anchoredPosition.x, 2);
        Assert.Equal(-280f, ui.bottomFirstBar.anchoredPosition.y, 2);

        int shown = 0;
        // Showing activates both bars at once, but the callbacks fire only when the slide ends,
        // after 1.2 s and by 1.4 s, with the bars back at 103 and 30.
        ui.ShowFirstBar(() => shown++);
        ui.ShowBottomFirstBar(() => shown++);
        Assert.True(ui.firstBar.gameObject.activeSelf && ui.bottomFirstBar.gameObject.activeSelf);
        Host.Run(1.2f);
        Assert.Equal(0, shown);
        Host.Run(0.2f);
        Assert.Equal(2, shown);
        Assert.Equal(103f, ui.firstBar.anchoredPosition.x, 2);
        Assert.Equal(30f, ui.bottomFirstBar.anchoredPosition.y, 2);
    }

    [Fact]
    public void J14_Hand_tip_loops_between_its_points_until_hidden_and_the_click_tip_shows_and_hides()
    {
        var ui = Level2UI();
        Vector3 a = new Vector3(-1, 0, 0), b = new Vector3(1, 2, 0);
        // With a duration of 1, the tip reaches b by 1.3 s, is back at a 0.4 s later and lies
        // between the points at 2.5 s.
        ui.ShowHandTip(a, b, 1);
        Host.Run(1.3f);
        Assert.True(ui.handTip.position == b);
        Host.Run(0.4f);
        Assert.True(ui.handTip.position == a);
        Host.Run(0.8f);
        var mid = ui.handTip.position;
        Assert.True(mid != a && mid != b);
        // Hiding stops the tip where it is and deactivates it within a second.
        ui.HideHandTip();
        Host.Run(1);
        Assert.False(ui.handTip.gameObject.activeSelf);
        Assert.True(ui.handTip.position == mid);

        // The click tip appears at the given point at once and hides at once.
        ui.ShowHandClickTip(b);
        Assert.True(ui.handClickTip.gameObject.activeSelf && ui.handClickTip.position == b);
        ui.HideHandClickTip();
        Assert.False(ui.handClickTip.gameObject.activeSelf);
    }

    [Fact]
    public void J14_Next_button_fires_its_first_callback_once_after_popping_in_and_share_pops_in()
    {
        Play<Level1.GameViewController>("Level1");
        var ui = UI;
        var next = ui.btnNext.gameObject;
        var calls = new List<string>();
        // A click 0.25 s after showing, before the pop-in ends, is ignored, and a second
        // ShowNextStepBtn while one is pending does not replace the first callback.
        ui.ShowNextStepBtn(() => calls.Add("first"));
        Host.Run(0.25f);
        Host.Click(next);
        ui.ShowNextStepBtn(() => calls.Add("second"));
        Assert.Empty(calls);
        // Next waits and taps, so only "first" runs, once, and the button hides at zero scale; the
        // further click does nothing.
        Next();
        Host.Click(next);
        Assert.Equal(new[] { "first" }, calls);
        Assert.False(next.activeSelf);
        Assert.True(next.transform.localScale == Vector3.zero);

        // Share starts at zero scale. ShowShareBtn disables its touch scaling during the 0.6 s
        // pop-in and enables it again at full scale.
        Assert.True(ui.btnShare.localScale == Vector3.zero);
        ui.ShowShareBtn();
        Assert.False(ui.btnShare.GetComponent<UITouchScale>().enabled);
        Host.Run(0.6f);
        Assert.True(ui.btnShare.localScale == Vector3.one);
        Assert.True(ui.btnShare.GetComponent<UITouchScale>().enabled);
    }
}
