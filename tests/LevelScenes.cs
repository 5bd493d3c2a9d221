/*
 * Builds the five level scenes in code and registers them with Host by name, so a test can load a
 * level whose hierarchy matches what that level's controllers look up. N creates every node as a
 * sized, positioned RectTransform. Img, Btn, Sr, Box, P and Off each add one component or state on
 * top of N. Level lays out the shared camera, canvas, corner buttons, anchors and bars, then adds
 * the page manager and UI controller last. Each LevelN method adds its level's own children and
 * assigns them to the view's fields, while ViewMessages records what the UI sends to a view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Receives the UI controller's SendMessage calls on a level's view, as a level's own handlers would.</summary>
public class ViewMessages : MonoBehaviour
{
    /// <summary>
    /// Messages in arrival order, each the handler name plus the argument's object name, such as
    /// "OnChangeHair Hair_2"; the tests compare against these exact strings.
    /// </summary>
    public readonly List<string> Got = new List<string>();
    void OnChangeHair(GameObject icon) => Got.Add("OnChangeHair " + icon.name);
    void OnHairConfirmed() => Got.Add("OnHairConfirmed");
    void OnTool1BrushHover(CollisionTriggerTool t) => Got.Add("OnTool1BrushHover " + t.name);
    void OnTool1BrushClick(CollisionTriggerTool t) => Got.Add("OnTool1BrushClick " + t.name);
    void OnTool2SoapHover(CollisionTriggerTool t) => Got.Add("OnTool2SoapHover " + t.name);
    void OnChangePet(GameObject icon) => Got.Add("OnChangePet " + icon.name);
    void OnPetConfirmed() => Got.Add("OnPetConfirmed");
}

/// <summary>The level scenes "Level1".."Level5": the objects each level's code finds or binds.</summary>
public static class LevelScenes
{
    /// <summary>
    /// Must run before Host loads any of these names; the LevelTests constructor calls it.
    /// </summary>
    public static void RegisterAll()
    {
        Host.RegisterScene("Level1", Level1);
        Host.RegisterScene("Level2", Level2);
        Host.RegisterScene("Level3", Level3);
        Host.RegisterScene("Level4", Level4);
        Host.RegisterScene("Level5", Level5);
    }

    /// <summary>
    /// Parents without keeping world position, so x and y are local anchored coordinates; a null
    /// parent leaves the node at the scene root. The defaults give a 100×100 box at the parent's
    /// origin.
    /// </summary>
    public static Transform N(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        // The cast expects the new object's transform to be a RectTransform; every node here,
        // world objects included, is placed through anchoredPosition and sizeDelta.
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        // Activation is set after placement, and callers add components after N returns, so a node
        // made inactive already has its components before any of them is awakened.
        go.SetActive(active);
        return go.transform;
    }

    /// <summary>
    /// Adds T to the component's own GameObject and returns it, so a builder can chain straight
    /// from a returned Transform, as in N(...).Add&lt;Image&gt;().
    /// </summary>
    static T Add<T>(this Component c) where T : Component => c.gameObject.AddComponent<T>();

    /// <summary>
    /// A white Image with the given alpha; ray false keeps decorative images from catching taps
    /// meant for what lies under them.
    /// </summary>
    static Image Img(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, float alpha = 1, bool ray = true)
    {
        var img = N(name, parent, x, y, w, h).Add<Image>();
        img.color = new Color(1, 1, 1, alpha);
        img.raycastTarget = ray;
        return img;
    }

    /// <summary>
    /// A square tappable image with UITouchScale; active is applied after the component is added,
    /// so an inactive button such as BackBtn still carries it.
    /// </summary>
    static Transform Btn(string name, Transform parent, float x, float y, float size = 80, bool active = true)
    {
        var t = Img(name, parent, x, y, size, size).transform;
        t.Add<UITouchScale>();
        t.gameObject.SetActive(active);
        return t;
    }

    static ParticleSystem P(string name, Transform parent = null) => N(name, parent).Add<ParticleSystem>();
    /// <summary>
    /// An inactive empty node, for parts a level switches on itself.
    /// </summary>
    static GameObject Off(string name, Transform parent) => N(name, parent, active: false).gameObject;
    /// <summary>
    /// An alpha of 0 makes a sprite start invisible, as the Level1 rainbows do.
    /// </summary>
    static SpriteRenderer Sr(string name, Transform parent, float x = 0, float y = 0, float alpha = 1)
    {
        var sr = N(name, parent, x, y).Add<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, alpha);
        return sr;
    }

    /// <summary>
    /// layer is a GameObject layer index; Level4's CheckArea gets its index from
    /// LayerMask.NameToLayer.
    /// </summary>
    static BoxCollider2D Box(string name, Transform parent, float x, float y, float size, int layer = 0)
    {
        var box = N(name, parent, x, y).Add<BoxCollider2D>();
        box.size = Vector2.one * size;
        box.gameObject.layer = layer;
        return box;
    }

    /// <summary>
    /// A second bar's icon group (toggle group) with icons "prefix_1".."prefix_n", placed by its layout group; each icon is a
    /// Toggle with a ToolIconButton and two child images.
    /// </summary>
    static Transform Icons<TLayout>(string name, Transform parent, int n, bool vertical = false, bool active = true) where TLayout : Component
    {
        // Horizontal bars are 700×40 with 30-pixel icons, and vertical ones are 100×400 with
        // 80-pixel icons; the layout component sets the icon positions.
        var bar = N(name, parent, 0, 0, vertical ? 100 : 700, vertical ? 400 : 40, active);
        bar.Add<TLayout>();
        var group = bar.Add<ToggleGroup>();
        // The prefix is the name up to its first underscore at index 1 or later, or else the name
        // minus its last five characters. "cup_Icons" gives "cup", "HairIcons" gives "Hair" and
        // "PetIcons" gives "Pet". A name without such an underscore must be at least five
        // characters long.
        string prefix = name.Substring(0, name.IndexOf('_') > 0 ? name.IndexOf('_') : name.Length - 5);
        for (int i = 1; i <= n; i++)
        {
            // Icons are numbered from 1, so n = 3 yields Hair_1, Hair_2 and Hair_3.
            var icon = Img(prefix + "_" + i, bar, 0, 0, vertical ? 80 : 30, vertical ? 80 : 30).transform;
            Img("Off", icon, 0, 0, 20, 20);
            Img("On", icon, 0, 0, 20, 20);
            // All icons of one bar share that bar's ToggleGroup, which keeps at most one of them
            // on.
            icon.Add<Toggle>().group = group;
            icon.Add<ToolIconButton>();
        }
        return bar;
    }

    /// <summary>A second bar: SecondScrollView over ScrollBar/Viewport/Content, with its CloseBtn.</summary>
    static void SecondBar(Transform anchor, float x, float y)
    {
        // The bar starts inactive at 150×800; showing it is the UI controller's job.
        var bar = N("SecondBar", anchor, x, y, 150, 800, false);
        var view = bar.Add<SecondScrollView>();
        // The innermost call runs first: ScrollBar goes under bar, Viewport under ScrollBar and
        // Content under Viewport, and Content is what the scroll view fills.
        view.content = (RectTransform)N("Content", N("Viewport", N("ScrollBar", bar)));
        view.closeBtn = (RectTransform)Btn("CloseBtn", bar, 60, 350, 60);
    }

    /// <summary>Camera, canvas, the level UI (the hierarchy BaseGameUIController.Awake finds), an inactive view and the page.</summary>
    static (TView view, Transform ui) Level<TPage, TUI, TView>(bool viewOnCanvas)
        where TPage : GamePageManager where TUI : BaseGameUIController where TView : BaseGameViewController
    {
        // Shared by every level: a camera, a canvas, then the hierarchy the UI controller looks up
        // by path.
        Host.NewCamera();
        var canvas = Host.NewCanvas().transform;
        // The view starts inactive, so its controller waits for activation; viewOnCanvas puts it
        // under the canvas (Level3), otherwise at the scene root.
        var view = N("View", viewOnCanvas ? canvas : null, active: false).Add<TView>();
        var ui = N("UI", canvas);
        string[] corners = { "HomeBtn", "StoreBtn", "ShareBtn", "MoreBtnInGame" };
        // Each x is -340 + 90i, plus 410 from the third button on: Home -340, Store -250, Share
        // 250, MoreBtnInGame 340. That puts two buttons in each top corner, all at y 520.
        for (int i = 0; i < corners.Length; i++) Btn(corners[i], ui, -340 + 90 * i + (i > 1 ? 410 : 0), 520);
        Btn("NextBtn", ui, 300, -450, 120);
        // HandUITip carries the moving hint's Hand image; neither hint image takes raycasts, so
        // the hints never block taps.
        Img("Hand", N("HandUITip", ui), ray: false);
        Img("HandClickTip", ui, ray: false).gameObject.SetActive(false);
        // The left anchor sits 384 pixels left of centre; its FirstBar rests at x 103, the
        // position the bar tests expect it to return to after hiding.
        var left = N("Left_Anchor", ui, -384);
        N("FirstBar", left, 103, 0, 150, 800);
        SecondBar(left, -130, 0);
        N("SecondIcons", left);
        // The bottom anchor sits 500 pixels below centre; its FirstBar rests at y 30, and its
        // SecondIcons node is pushed to x 2000, far to the right.
        var bottom = N("Bottom_Anchor", ui, 0, -500);
        N("FirstBar", bottom, 0, 30, 700, 100);
        SecondBar(bottom, 0, 30);
        N("SecondIcons", bottom, 2000);
        // The page manager comes last, after the whole hierarchy exists, and the UI controller is
        // added to UI only here, so everything its Awake looks up is already in place.
        var page = new GameObject("LevelPageManager").AddComponent<TPage>();
        page.baseGameUIController = ui.Add<TUI>();
        page.baseGameViewController = view;
        // Both particle systems sit at the scene root, not under the canvas.
        page.quanpingParticle = P("Quanping");
        page.quanpingsmallParticle = P("QuanpingSmall");
        return (view, ui);
    }

    /// <summary>
    /// A 4×4 all-white texture, used as the source image for the candy's painter.
    /// </summary>
    static Texture2D Candy()
    {
        var tex = new Texture2D(4, 4);
        tex.SetPixels(new Color[16].Fill(Color.white));
        return tex;
    }

    /// <summary>
    /// Overwrites every entry with c and returns the same array, so a new array can be filled
    /// inline.
    /// </summary>
    static Color[] Fill(this Color[] a, Color c)
    {
        for (int i = 0; i < a.Length; i++) a[i] = c;
        return a;
    }

    /// <summary>The candy: an erasing painter of 100x100 pixels at world (0, 3.5) with its checker, rainbows, gem template.</summary>
    public static void Level1()
    {
        var (view, ui) = Level<Level1.LevelPageManager, Level1.GameUIController, Level1.GameViewController>(false);
        // The candy starts inactive under the view, and both EatCotton and the painter live on it.
        var candy = N("Candy", view.transform, active: false);
        var eat = candy.Add<EatCotton>();
        var painter = N("Painter", candy, 0, 3.5f).Add<RenderTexturePainter>();
        painter.canvasWidth = painter.canvasHeight = 100;
        // Erase mode removes pixels where the player taps; the tests count opaque pixels on this
        // 100×100 canvas, 10000 at the start.
        painter.paintType = RenderTexturePainter.PaintType.Erase;
        painter.sourceTexture = Candy();
        painter.Add<PaintCompleteChecker>();
        eat.painterCanvas = new[] { painter };
        eat.click = P("Click", candy);
        eat.boom = P("Boom", candy);
        eat.fire = P("Fire", candy);
        eat.parent = N("Gems", candy);
        eat.botton = N("Bottom", candy, 0, -5);
        eat.lizi = Off("Lizi", candy);
        var bows = new GameObject[5];
        // Five sprites, RainBow0 to RainBow4, all at alpha 0, so they stay hidden until EatCotton
        // changes them.
        for (int i = 0; i < 5; i++) bows[i] = Sr("RainBow" + i, candy, 0, 0, 0).gameObject;
        (eat.rainBow, eat.rainBow1, eat.rainBow2, eat.rainBow3, eat.rainBow4) = (bows[0], bows[1], bows[2], bows[3], bows[4]);
        // The gem template sits under an inactive Templates node at the root; the tests look for
        // gems under Gems, which is eat.parent.
        var gem = Sr("Gem", N("Templates", null, active: false));
        gem.Add<DisplaySpriteFrames>();
        eat.gem = gem.gameObject;
    }

    /// <summary>
    /// The plain level, with tools on the left bar (Brush: click check; Pen: inactive click check, no trigger; Soap:
    /// video-locked), a world drop target, the left "HairIcons" and the bottom "PetIcons" second-bar groups.
    /// </summary>
    public static void Level2()
    {
        var (view, ui) = Level<Level2.LevelPageManager, Level2.GameUIController, Level2.GameViewController>(false);
        // The view records what the UI controller sends it, and the tests read that through Got.
        view.Add<ViewMessages>();
        // A one-unit world collider at (1.5, 0), at the scene root, that dragged tools are checked
        // against.
        var target = Box("ToolTarget", null, 1.5f, 0, 1);
        var bar = ui.Find("Left_Anchor/FirstBar");
        string[] names = { "BrushTool", "PenTool", "SoapTool" };
        for (int i = 0; i < 3; i++)
        {
            // The tools stack down the left FirstBar at y 200, 0 and -200.
            var t = Img(names[i], bar, 0, 200 - 200 * i, 80, 80).transform;
            t.Add<UGUIDrag>();
            // PenTool (i = 1) gets no CollisionTriggerTool and starts inactive; the other two
            // target ToolTarget.
            if (i != 1) t.Add<CollisionTriggerTool>().targetColliders.Add(target);
            t.gameObject.SetActive(i != 1);
        }
        // Transform.Find also returns inactive children, so PenTool is found and given a plain
        // BaseTool.
        bar.Find("PenTool").Add<BaseTool>();
        foreach (var n in new[] { "BrushTool", "PenTool" }) bar.Find(n).Add<UIToolCompleteCheck>().clickTool = true;
        // Soap is the locked tool; the UI tests expect it, and not the brush, to carry an id.
        bar.Find("SoapTool").GetComponent<CollisionTriggerTool>().lockType = BaseTool.LockType.Video;
        // The left group is vertical with Hair_1 to Hair_3, and the bottom group is horizontal
        // with Pet_1 and Pet_2.
        Icons<VerticalLayoutGroup>("HairIcons", ui.Find("Left_Anchor/SecondIcons"), 3, true);
        Icons<HorizontalLayoutGroup>("PetIcons", ui.Find("Bottom_Anchor/SecondIcons"), 2);
    }

    /// <summary>A tool of Level 3's make area: a UI image dragged by a (disabled) UGUIDrag.</summary>
    static Transform Tool(string name, Transform parent, float x, float y, float size = 100)
    {
        var t = Img(name, parent, x, y, size, size).transform;
        // The drag starts disabled, so a tool cannot move until the level enables it; the tests
        // treat an enabled drag as a tool the player may use now.
        t.Add<UGUIDrag>().enabled = false;
        t.Add<CollisionTriggerTool>();
        return t;
    }

    public static void Level3()
    {
        var (v, ui) = Level<Level3.LevelPageManager, Level3.GameUIController, Level3.GameViewController>(true);
        // Only Level3 puts its view on the canvas, so these nodes are positioned in canvas pixels.
        v.container = N("Container", v.transform);
        N("table", N("BackGround", v.container));
        v.bg = N("Bg", v.container);
        var make = v.make = N("Make", v.transform);
        // The oven holds the Cups spot, its Open and Closed states and three dials.
        var oven = N("Oven", make);
        N("Cups", oven, 0, -157);
        Off("Open", oven);
        Off("Closed", oven);
        string[] dials = { "Blue", "Red", "Start" };
        // Dials sit at x -100, 0 and 100, each a 60-pixel image with a disabled Button; the tests
        // count a dial as usable only when its Button is enabled and its image takes raycasts.
        for (int i = 0; i < 3; i++) Img(dials[i], oven, -100 + 100 * i, 0, 60, 60).transform.Add<Button>().enabled = false;
        Img("Glow", oven, alpha: 0, ray: false);
        var cups = Tool("CupCakeBowl", make, -700, -300, 300);
        // The tray image itself ignores raycasts, so taps reach its cups and the tools.
        cups.GetComponent<Image>().raycastTarget = false;
        var hits = new List<Collider2D>();
        for (int i = 1; i <= 4; i++)
        {
            // Cups 1 to 4 form a 2×2 grid: odd numbers at x -60, even at 60, cups 1 and 2 at y 40,
            // cups 3 and 4 at y -40. They start transparent and ignore raycasts.
            var cup = Img(i.ToString(), cups, i % 2 == 1 ? -60 : 60, i < 3 ? 40 : -40, 60, 60, 0, false).transform;
            cup.Add<DisplaySpriteFrames>();
            // Each cup gets a 50-unit Hit collider, gathered so the bowl can target all four.
            hits.Add(Box("Hit", cup, 0, 0, 50));
        }
        var bowl = Tool("Bowl", make, -700, -100);
        // The bowl layers are L0 to L7: the first three opaque, L3 to L7 transparent. The test
        // expects L6 and L7 to be opaque after all five ingredients.
        for (int i = 0; i < 8; i++) Img("L" + i, bowl, alpha: i >= 3 ? 0 : 1, ray: false);
        bowl.GetComponent<CollisionTriggerTool>().targetColliders.AddRange(hits);
        // Egg, Sugar, Flour, SaiSai and the Plate holding Butter all share the point (700, 250),
        // so they overlap; the tests tell them apart by which drag is enabled.
        Tool("Egg", make, 700, 250).Add<DisplaySpriteFrames>();
        Img("BrokeEgg", make, 0, -60, alpha: 0, ray: false);
        Tool("Sugar", make, 700, 250);
        var plate = N("Plate", make, 700, 250);
        Img("P0", plate, ray: false);
        Img("P1", plate, ray: false);
        Tool("Butter", plate, 0, 0, 60);
        Tool("Flour", make, 700, 250);
        Tool("SaiSai", make, 700, 250);
        Img("HuHu", make, alpha: 0, ray: false);
        // A world collider one unit below the origin, at the root, where the ingredients and the
        // filled tray are dropped.
        v.bowlCollider = Box("BowlTarget", null, 0, -1, 1);
        v.flourPartical = P("FlourPartical", make);
        v.sugarPartical = P("SugarPartical", make);
        // The indicator sits 400 pixels above the UI centre; its bar starts inactive, and Fill,
        // Lights and Pro are the rectangles it works with.
        v.progress = N("Progress", ui, 0, 400).Add<ProgressIndicator>();
        var bar = N("Bar", v.progress.transform, active: false).Add<ProgressBar>();
        (bar.bar, bar.lights, bar.probar) = ((RectTransform)N("Fill", bar.transform), (RectTransform)N("Lights", bar.transform), (RectTransform)N("Pro", bar.transform));
        v.bgPart = Off("BgPart", v.transform);
        v.baking = Off("Baking", v.transform);
    }

    /// <summary>The cupcake of Levels 4 and 5 (parts cup, frosting, glitter, sugar; sugar last) and the decoration.</summary>
    static Transform CupCake(Transform parent, float x)
    {
        // The decoration holds one sprite named "Hair", two units above the cake.
        Sr("Hair", N("Decoration", parent, x, 2));
        var cake = N("CupCake", parent, x, -1);
        // Parts are added as cup, frosting, glitter, sugar, so sugar is the last child and sits
        // half a unit higher.
        foreach (var part in new[] { "cup", "frosting", "glitter", "sugar" }) Sr(part, cake, 0, part == "sugar" ? 0.5f : 0);
        return cake;
    }

    /// <summary>Item bars of one type, under the bottom anchor; their icons are wired by the level itself.</summary>
    static Transform ItemBars(Transform ui, string type, params (string name, int n)[] bars)
    {
        // Each call adds a fresh Types node under Bottom_Anchor with a single child named type.
        // GetChild(0) of the returned node is that group, and its children are the bars in the
        // order given.
        var parent = N("Types", ui.Find("Bottom_Anchor"));
        var group = N(type, parent);
        // Bars are named "<name>_Icons" and start inactive, and Icons takes the part before the
        // underscore as the prefix: ("sugar", 20) gives sugar_1 to sugar_20.
        foreach (var (name, n) in bars) Icons<HorizontalLayoutGroup>(name + "_Icons", group, n, active: false);
        return parent;
    }

    public static void Level4()
    {
        var (v, ui) = Level<Level4.LevelPageManager, Level4.GameUIController, Level4.GameViewController>(false);
        v.make = N("Make", v.transform);
        var c = v.container = N("Container", v.transform);
        CupCake(c, 3);
        N("Table", c);
        N("WTF", c);
        N("Face", c);
        v.bg = N("Bg", c);
        // A two-unit collider at (-0.21, -0.5), at the scene root, on the captrueCheack layer.
        Box("CheckArea", null, -0.21f, -0.5f, 2, LayerMask.NameToLayer("captrueCheack"));
        // Four bars in the pink group: cup with 10 icons, frosting 10, sugar 20 and glitter 10.
        v.secondIconParent = ItemBars(ui, "pink", ("cup", 10), ("frosting", 10), ("sugar", 20), ("glitter", 10));
        // The object named BackBtn is the view's forwardButton; it starts inactive at zero scale,
        // so it must be shown and scaled up before a tap can land.
        v.forwardButton = Btn("BackBtn", ui, -300, -450, 120, false);
        v.forwardButton.localScale = Vector3.zero;
        (v.startPart, v.endPart, v.choosPart) = (Off("StartPart", c), Off("EndPart", c), Off("ChoosPart", c));
    }

    public static void Level5()
    {
        var (v, ui) = Level<Level5.LevelPageManager, Level5.GameUIController, Level5.GameViewController>(false);
        var c = v.container = N("Container", v.transform);
        // The saved cupcake is rebuilt under OldDec, three units right of the container, with the
        // cake at OldDec's own origin.
        CupCake(N("OldDec", c, 3), 0);
        N("Table", c);
        var onTable = N("OnTable", c);
        string[] items = { "plate", "cup", "flower", "candle" };
        // Table items sit at x = 5.5 + i, all at y 0: plate 5.5, cup 6.5, flower 7.5, candle 8.5.
        for (int i = 0; i < items.Length; i++) Sr(items[i], onTable, 7 - 1.5f + i, 0);
        Off("Glow", N("hu", c));
        var types = N("Partical", c);
        // Three inactive children named 1, 2 and 3; the share test expects only the first to be
        // active at the end.
        for (int i = 1; i <= 3; i++) Off(i.ToString(), types);
        v.bg = N("Bg", c);
        v.bg.Add<DisplaySpriteFrames>();
        // Four bars in the table group: plate with 3 icons, cup 4, flower 3 and candle 3.
        v.secondIconParent = ItemBars(ui, "table", ("plate", 3), ("cup", 4), ("flower", 3), ("candle", 3));
        v.forwardButton = Btn("BackBtn", ui, -300, -450, 120, false);
        v.forwardButton.localScale = Vector3.zero;
        v.startPart = Off("StartPart", c);
        v.moveInPart = P("MoveInPart", c);
        v.botton = N("Bottom", c);
        // The tap-to-eat prompt starts hidden and carries its frame display and a Hand child.
        v.tapToEat = N("TapToEat", c, active: false).gameObject;
        v.tapToEat.AddComponent<DisplaySpriteFrames>();
        N("Hand", v.tapToEat.transform);
        v.eatPic = N("EatPic", c).gameObject;
        // EatPic gets a painter and a completion checker, with no canvas size or source texture
        // set here.
        v.eatPic.AddComponent<RenderTexturePainter>();
        v.eatPic.AddComponent<PaintCompleteChecker>();
        N("Picture", v.eatPic.transform);
        v.eatPicPop = Off("EatPicPop", c);
    }
}
