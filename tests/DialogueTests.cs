/*
 * Checks the three text presenters by replaying scripted input and time. MessageView reads a CSV
 * of chat lines and adds send or receive boxes that type out and scroll. LevelStartStory reads
 * dialogue rows and drives a BottomText box, character animations, voices and a clickable object,
 * ending through Next or SkipAll. BottomText is also tested alone, shown and hidden through
 * Messenger events and direct calls. The fields box, story, ui and count are shared, and count is
 * bumped by whichever end or click event a test listens to.
 */
using System.Linq;
using Bone2D;
using Spine.Unity;
using StoryPage1;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The smallest level UI: a Canvas holding what BaseGameUIController.Awake finds.</summary>
static class LevelUi
{
    public static T Build<T>() where T : BaseGameUIController
    {
        var canvas = Host.NewCanvas().transform;
        foreach (var n in new[] { "HomeBtn", "StoreBtn", "MoreBtnInGame", "HandUITip", "HandClickTip" })
            new GameObject(n).transform.SetParent(canvas, false);
        // The children are made first because AddComponent runs Awake at once on an active object.
        return canvas.gameObject.AddComponent<T>();
    }
}

/// <summary>J20 chat messages, J21 story dialogue, J22 bottom text.</summary>
public class DialogueTests : GameTest
{
    /// <summary>
    /// The dialogue CSV columns. Story prepends this header to the rows a test passes, and rows may
    /// stop early, as in "Heads/Tom,Up,Ghost".
    /// </summary>
    const string Header = "role,direction,interaction,effects,file,text,delay,animation,end\n";

    BottomText box;
    LevelStartStory story;
    BaseGameUIController ui;
    int count;

    static RectTransform Rect(Transform t) => (RectTransform)t;

    /// <summary>A bottom box under parent: background, text, head icon and a Next button.</summary>
    static BottomText Box(Transform parent)
    {
        var b = UI<BottomText>(parent, "BottomText", new Vector2(0, -400), new Vector2(700, 200));
        // The box's own RectTransform serves as its content, so the slide and scale checks read
        // this transform.
        b.content = Rect(b.transform);
        b.bgImage = UI<Image>(b.transform, "Bg", Vector2.zero, new Vector2(700, 200));
        b.bottomText = UI<Text>(b.transform, "Text", Vector2.zero, new Vector2(500, 150));
        b.headIcon = UI<Image>(b.transform, "Head", Vector2.zero, Vector2.one * 100);
        b.btnNext = UI<UITouchScale>(b.transform, "Next", new Vector2(300, 0), Vector2.one * 80);
        return b;
    }

    void NewBox() => Host.Build(() =>
    {
        Host.NewCamera();
        box = Box(Host.NewCanvas().transform);
    });

    /// <summary>
    /// The Next button counts as shown only when it takes raycasts and has finished scaling to
    /// nearly 1, which allows for tween rounding.
    /// </summary>
    bool NextShown => box.btnNext.GetComponent<Image>().raycastTarget && box.btnNext.transform.localScale.x > 0.999f;

    string Text => box.bottomText.text;

    [Fact]
    public void J20_Chat_shows_a_message_a_tap_typed_with_its_voice_and_scrolls()
    {
        foreach (var n in new[] { "m1", "m2", "m3" }) AddClip("Vo/" + n, 1f);
        MessageView view = null;
        RectTransform content = null;
        Host.Build(() =>
        {
            Host.NewCamera();
            view = UI<MessageView>(Host.NewCanvas().transform, "Chat", Vector2.zero, Vector2.one);
            // Role 1 adds a MessageSend box and role 2 a MessageRecieve box. The quotes keep "Hi,
            // you" as one field, and the 45-character third line is the one that gets a taller box
            // (112 against 92).
            view.messageCsv = new TextAsset("Role,Audio,Message\n1,Vo/m1,Good morning\n2,Vo/m2,\"Hi, you\"\n1,Vo/m3," + new string('x', 45));
            view.handClickTip = Rect(new GameObject("Hand").transform);
            var mask = UI<UITouchScale>(view.transform, "Mask", Vector2.zero, new Vector2(400, 600));
            content = UI<RectTransform>(mask.transform, "Content", Vector2.zero, new Vector2(400, 200));
        });
        var hand = view.handClickTip.gameObject;
        view.OnMessageFinished.AddListener(() => count++);
        var tap = new Vector2(384, 300);
        Host.Step();
        view.StartMessage();
        Host.Step();
        Assert.True(hand.activeSelf);

        // The second tap, made while the first message is still typing, adds no second box.
        Host.Tap(tap);
        Host.Tap(tap);
        Assert.Single(content.Cast<Transform>());
        Assert.False(hand.activeSelf);
        var text = content.GetChild(0).GetComponent<NewMessageBox>().messageText;
        Host.Run(0.5f);
        // Half a second in, only part of "Good morning" has been typed.
        Assert.InRange(text.text.Length, 1, 11);
        Host.Run(0.35f);
        Assert.Equal("Good morning", text.text);
        Assert.True(Host.RunUntil(() => hand.activeSelf, 0.3f));

        Host.Tap(tap);
        Host.Run(1.1f);
        Host.Tap(tap);
        Assert.Equal(new[] { "MessageSend(Clone)", "MessageRecieve(Clone)", "MessageSend(Clone)" }, content.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new[] { 92f, 92f, 112f }, content.Cast<RectTransform>().Select(t => t.sizeDelta.y));
        Host.Run(0.6f);
        // By this point the content has scrolled to 96 and the finish event has not fired. It
        // fires exactly once after the last message.
        Assert.Equal((96f, 0), (content.anchoredPosition.y, count));
        Host.Run(0.5f);
        Assert.Equal(1, count);
        Assert.False(hand.activeSelf);
    }

    /// <summary>A level page and UI, the bottom box (also the AudioHelper's), the story (inactive) on these rows with a Bone2D "Tom"
    /// (talk, idle) and a Spine "Ann" (wave), a "Door" to click and a SkipBtn wired to SkipAll.</summary>
    void Story(string rows)
    {
        // Every voice clip is 1 second and the effect 0.2 seconds, so the timings below follow
        // from these lengths.
        foreach (var n in new[] { "s1", "s2", "s3" }) AddClip("Vo/" + n, 1f);
        AddClip("Sfx/pop", 0.2f);
        WritePng(ResourceFile("Heads/Tom.png"), 10, 10, Color.white);
        WritePng(ResourceFile("Heads/Ann.png"), 20, 10, Color.white);
        Host.Build(() =>
        {
            Host.NewCamera();
            ui = LevelUi.Build<BaseGameUIController>();
            new GameObject("Page").AddComponent<GamePageManager>().baseGameUIController = ui;
            box = Box(ui.transform);
            // The AudioHelper is given the same box the story uses.
            new GameObject("AudioHelper").AddComponent<AudioHelper>().bottomText = box;
            story = new GameObject("Story").AddComponent<LevelStartStory>();
            (story.bottomText, story.dialogueCsv) = (box, new TextAsset(Header + rows));
            var tom = new GameObject("Tom").AddComponent<Armature>();
            (tom.anims, tom.durations) = (new[] { "talk", "idle" }, new[] { 0.5f, 1f });
            tom.transform.SetParent(story.transform);
            var ann = new GameObject("Ann").AddComponent<SkeletonAnimation>();
            (ann.animationNames, ann.animationDurations) = (new[] { "wave" }, new[] { 0.5f });
            ann.transform.SetParent(story.transform);
            var door = new GameObject("Door").AddComponent<SpriteTouch>();
            door.gameObject.AddComponent<CircleCollider2D>();
            door.transform.position = new Vector3(2, 0);
            // SkipBtn is a plain Button wired straight to SkipAll, and the story ends by
            // destroying it.
            UI<Button>(ui.transform, "SkipBtn", new Vector2(-300, 450), Vector2.one * 80).onClick.AddListener(story.SkipAll);
            // The story is built inactive, and each test starts it with StartStory.
            story.gameObject.SetActive(false);
        });
        story.OnStoryEnd += () => count++;
    }

    [Fact]
    public void J21_Story_plays_lines_with_heads_voices_animations_and_the_door()
    {
        // Row 1: Tom on the left with the pop effect at 0.5 and talk then idle. Row 2: Ann with no
        // side, waving, waiting for a Door click. Row 3: Tom on the right.
        Story("Heads/Tom,Left,,Sfx/pop:0.5,Vo/s1,Hello,,talk,idle\nHeads/Ann,None,Door,,Vo/s2,Open it,,wave,\nHeads/Tom,Right,,,Vo/s3,Bye,,talk");
        var tom = story.GetComponentInChildren<Armature>(true);
        var ann = story.GetComponentInChildren<SkeletonAnimation>(true);
        var door = GameObject.Find("Door");
        Host.Step();
        story.StartStory();
        Host.Run(0.5f);
        // The door stays hidden, and the speaker not in the current line is scaled to zero, until
        // the line that uses it.
        Assert.False(door.activeSelf);
        Assert.Equal("talk", tom.currentAnimation);
        Assert.True(ann.transform.localScale == Vector3.zero);
        // The head icon comes from the row's head image: Tom.png is 10 wide and Ann.png is 20.
        Assert.Equal(10, box.headIcon.sprite.texture.width);
        Assert.Contains(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.name == "Sfx/pop");
        Host.Run(0.6f);
        Assert.Equal(("idle", "Hello"), (tom.currentAnimation, Text));
        Assert.Equal(1f, box.bgImage.transform.localScale.x);

        Assert.True(Host.RunUntil(() => NextShown, 3));
        Host.Click(box.btnNext.gameObject);
        Host.Run(0.7f);
        Assert.Equal("wave", ann.state.GetCurrent(0).Animation.name);
        Assert.True(tom.transform.localScale == Vector3.zero);
        Assert.Equal(20, box.headIcon.sprite.texture.width);
        Assert.True(door.activeSelf && ui.handClickTip.gameObject.activeSelf);
        // The hand tip is moved onto the door for the interaction line, and Next stays hidden
        // until the door is clicked.
        Assert.True(ui.handClickTip.position == door.transform.position);
        Host.Run(1.5f);
        Assert.False(NextShown);

        Host.Click(door);
        Assert.False(door.activeSelf || ui.handClickTip.gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => Text == "Bye" && NextShown, 3));
        // The Right line mirrors the background to -1.
        Assert.Equal(-1f, box.bgImage.transform.localScale.x);
        Assert.Equal(0, count);
        Host.Click(box.btnNext.gameObject);
        // The end event fires on the last Next click, and the story and SkipBtn are then
        // destroyed.
        Assert.Equal(1, count);
        Assert.True(GameObject.Find("SkipBtn") == null);
        Assert.True(story == null);
    }

    [Fact]
    public void J21_Skip_All_ends_the_story_at_once_and_stops_the_voice()
    {
        Story("Heads/Tom,Left,,,Vo/s1,Hello,,talk,\nHeads/Tom,Left,,,Vo/s2,More,,talk,");
        story.StartStory();
        Host.Run(1f);
        var skip = GameObject.Find("SkipBtn");
        Host.Click(skip);
        Assert.Equal(1, count);
        Assert.False(skip.activeSelf);
        Assert.True(story == null);
        // Skipping stops the playing voice s1 at once.
        Assert.DoesNotContain(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.name == "Vo/s1");
        Host.Run(1.5f);
        Assert.True(box.btnNext.transform.localScale == Vector3.zero);
        // The box then slides back to its hidden height of -250.
        Assert.Equal(-250f, Rect(box.transform).anchoredPosition.y, 2);
    }

    [Fact]
    public void J21_Bad_direction_and_missing_interaction_object_are_reported()
    {
        Story("Heads/Tom,Up,Ghost");
        story.StartStory();
        Host.Step();
        // Both the bad direction and the missing interaction object are logged as errors, and the
        // story still creates a "Ghost" object with a trigger CircleCollider2D and layerMask 1.
        Assert.Contains("Error: 无效的方向名字! Up", Host.Logs);
        Assert.Contains("Error: 缺少交互对象: Ghost", Host.Logs);
        var ghost = story.transform.Find("Ghost");
        Assert.Equal(1, ghost.GetComponent<SpriteTouch>().layerMask);
        Assert.True(ghost.GetComponent<CircleCollider2D>().isTrigger);
    }

    [Fact]
    public void J22_Bottom_text_slides_in_types_shows_Next_and_hides_on_the_Messenger_events()
    {
        NewBox();
        box.autoShowNext = true;
        var rt = Rect(box.transform);
        box.OnNextClick += () => count++;
        // Next raises EVENT_SKIP_TEXT as well as OnNextClick, so one click adds 1 + 10 = 11.
        Messenger.AddListener(BottomText.EVENT_SKIP_TEXT, () => count += 10);
        Host.Run(0.05f);
        Assert.Equal(-250f, rt.anchoredPosition.y);

        Messenger.DispatchEvent(BottomText.EVENT_SHOW_TIMELINE_TEXT, "Hello there", 1f);
        Host.Run(0.7f);
        // The slide moves the box from -250 to 50, and the text is still typing at this point.
        Assert.Equal(50f, rt.anchoredPosition.y, 2);
        Assert.InRange(Text.Length, 2, 9);
        Host.Run(0.6f);
        Assert.Equal("Hello there", Text);
        // A line shown on the left puts the head at x -240 with an unmirrored background.
        Assert.Equal(-240f, box.headIcon.rectTransform.anchoredPosition.x, 2);
        Assert.Equal(1f, box.bgImage.transform.localScale.x);
        Assert.True(Host.RunUntil(() => NextShown, 1.5f));
        Host.Click(box.btnNext.gameObject);
        Assert.Equal(11, count);
        Host.Run(0.3f);
        Assert.Equal((-250f, ""), (rt.anchoredPosition.y, Text));

        Messenger.DispatchEvent(BottomText.EVENT_SHOW_TIMELINE_TEXT, "Again", 0.2f);
        Host.Run(1f);
        // The hide is delayed by 0.5 seconds: the text is still there at 0.4 and gone by 0.8.
        Messenger.DispatchEvent(BottomText.EVENT_HIDE_TIMELINE_TEXT_DELAY, 0.5f);
        Host.Run(0.4f);
        Assert.Equal("Again", Text);
        Host.Run(0.4f);
        Assert.Equal((-250f, ""), (rt.anchoredPosition.y, Text));
    }

    [Fact]
    public void J22_Long_text_types_130_characters_a_pass_mirrored_for_the_right_and_Next_needs_no_listener()
    {
        NewBox();
        // With SCALE, the content starts at scale zero instead of sliding.
        box.appearAnimation = BottomText.AppearAniamtion.SCALE;
        Messenger.AddListener(BottomText.EVENT_SKIP_TEXT, () => count++);
        Host.Step();
        Assert.True(box.content.localScale == Vector3.zero);
        // 300 characters, 13 of each letter, so the pages of 130 characters are 0 to 129, 130 to
        // 259, and the last 40.
        var text = string.Concat(Enumerable.Range(0, 300).Select(i => (char)('a' + i / 13)));

        // The third argument puts the speaker on the right: the background is mirrored and the
        // head sits at +240.
        box.ShowText(text, 3f, true);
        Assert.True(Host.RunUntil(() => Text == text.Substring(0, 130), 1.6f));
        Assert.True(box.content.localScale == Vector3.one);
        Assert.Equal(-1f, box.bgImage.transform.localScale.x);
        Assert.Equal(240f, box.headIcon.rectTransform.anchoredPosition.x, 2);
        Assert.True(Host.RunUntil(() => Text == text.Substring(130, 130), 1.6f));
        Assert.True(Host.RunUntil(() => Text == text.Substring(260), 0.7f));
        Host.Run(1.5f);
        // Before ShowNext, a click leaves the button at scale zero and raises no skip event. After
        // ShowNext, the click raises one, with no OnNextClick listener attached and no exception
        // logged.
        Host.Click(box.btnNext.gameObject);
        Assert.True(box.btnNext.transform.localScale == Vector3.zero);
        Assert.Equal(0, count);
        box.ShowNext();
        Host.Run(0.8f);
        Host.Click(box.btnNext.gameObject);
        Assert.Equal(1, count);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }
}
