/*
 * Each test boots the game with TestGame.Boot, loads a "LevelRoom" scene built by Level.Build,
 * then advances frames with UnityHost.Step or RunSeconds and reads back layout, zoom, animation
 * and dispatch results. Start is the only way in: it runs the caller's builder inside the scene
 * load and stores the built level in the static field, so the components a test adds exist before
 * the scene's first frames. Some tests call Start twice to check a second setup, and each Boot
 * resets the host. Art and StepUntil are helpers that the tests share.
 */
using System.Collections;
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewTests
{
    /// <summary>
    /// Set inside Start's scene builder and replaced on every Start. A static is workable only
    /// because the assembly attribute in TestGame turns off parallel test runs.
    /// </summary>
    static Level level;

    /// <summary>
    /// Puts an Image under the level canvas's first child, which is the level panel, and gives it a
    /// LevelController. The tests then expect that controller to resize the art. The RectTransform
    /// is returned so callers can read its sizeDelta.
    /// </summary>
    static RectTransform Art(Level l, Vector2 size)
    {
        var art = TestGame.UI("BackgroundArt", l.LevelCanvas.transform.GetChild(0).gameObject, Vector2.zero, size, typeof(Image));
        art.AddComponent<LevelController>();
        return (RectTransform)art.transform;
    }

    /// <summary>
    /// The screen is set from the scene-0 builder, so the game's first frames already see 1024x768
    /// at the given dpi. With no logic type the level uses GameLogicFind and is wired for it.
    /// Otherwise the caller must wire the level itself. ZoomCanvas is added before `more` runs, so
    /// any caller's components sit beside it.
    /// </summary>
    static void Start(System.Action<Level> more, float dpi = 96f, System.Type logic = null)
    {
        TestGame.Boot(scene0: () => UnityHost.SetScreen(1024, 768, dpi));
        TestGame.Load("LevelRoom", () =>
        {
            level = Level.Build(logic ?? typeof(GameLogicFind));
            if (logic == null) level.WireFind();
            level.LevelCanvas.AddComponent<ZoomCanvas>();
            more(level);
        });
    }

    [Fact]
    public void TheLevelArtCoversTheScreenAndFollowsItsSize()
    {
        RectTransform art = null;
        Start(l => art = Art(l, new Vector2(2048, 1024)));
        // The art keeps its aspect and takes the larger of the two fit ratios. 2048x1024 on
        // 1024x768 gives width ratio 0.5 and height ratio 0.75, so 0.75 wins and the art becomes
        // 1536x768.
        Assert.Equal(new Vector2(1536, 768), art.sizeDelta);
        // The GUI panel is laid out from its art: the task area between the hint and the scope.
        var task = (RectTransform)level.TextPanel.transform;
        Assert.Equal(new Vector2(650, 100), task.sizeDelta);
        Assert.Equal(new Vector3(210, 25, 0), task.position);
        Assert.Equal(new Vector3(140, 43, 0), level.HintButton.transform.position);
        // On 2048x768 the width ratio is 1 and the height ratio is 0.75. The art returns to
        // 2048x1024 on the next frame, so the size is recomputed when the screen changes.
        UnityHost.SetScreen(2048, 768, 96f);
        UnityHost.Step();
        Assert.Equal(new Vector2(2048, 1024), art.sizeDelta);
        Assert.Equal(ScrollRect.MovementType.Clamped, level.LevelCanvas.GetComponent<ScrollRect>().movementType);
        Assert.Equal(0.02f, level.LevelCanvas.GetComponent<ScrollRect>().decelerationRate);

        // A difference level fits the height only.
        Start(l => art = Art(l, new Vector2(512, 1536)), logic: typeof(EndGame));
        // The removal happens at once, not at the end of the frame, so EndGame is gone before the
        // difference components see their first Step.
        Object.DestroyImmediate(level.GameController.GetComponent<EndGame>());
        level.GameController.AddComponent<DifferenceTimer>();
        var diff = level.GameController.AddComponent<GameLogicDifference>();
        UnityHost.SetScreen(1024, 700, 96f);
        UnityHost.Step();
        // Fit by height only: 1536 scales to 700, and the width follows as 512 × 700/1536 ≈ 233.3.
        // A cover fit would instead have used the width ratio of 2.
        Assert.Equal(700f, art.sizeDelta.y, 1);
        Assert.Equal(700f / 1536 * 512, art.sizeDelta.x, 1);
    }

    [Fact]
    public void TheWheelAndAPinchZoomTheLevelWithinItsLimits()
    {
        Start(l => { });
        var scaler = level.LevelCanvas.GetComponent<CanvasScaler>();
        Assert.Equal(1f, scaler.scaleFactor);
        // Each wheel step of 0.5 adds 0.5 to the scale factor, so 1 becomes 1.5. Four more steps
        // would reach 3.5, but the factor stops at 2 on this 96 dpi screen.
        UnityHost.SetAxis("Mouse ScrollWheel", 0.5f);
        UnityHost.Step();
        Assert.Equal(1.5f, scaler.scaleFactor, 3);
        for (int i = 0; i < 4; i++) { UnityHost.SetAxis("Mouse ScrollWheel", 0.5f); UnityHost.Step(); }
        Assert.Equal(2f, scaler.scaleFactor, 3);

        // The pinch scales by the ratio of finger distances. 200 px apart then 100 px apart halves
        // the factor from 2 to 1. Moving to 20 px would give 0.2, which is held at
        // GUIParameters.MinZoom.
        UnityHost.SetTouches(new Touch { position = new Vector2(400, 400) }, new Touch { position = new Vector2(600, 400) });
        UnityHost.Step();
        UnityHost.SetTouches(new Touch { position = new Vector2(450, 400) }, new Touch { position = new Vector2(550, 400) });
        UnityHost.Step();
        Assert.Equal(1f, scaler.scaleFactor, 3);
        UnityHost.SetTouches(new Touch { position = new Vector2(490, 400) }, new Touch { position = new Vector2(510, 400) });
        UnityHost.Step();
        Assert.Equal(GUIParameters.MinZoom, scaler.scaleFactor, 3);

        // A phone (under 5.5 inches) starts zoomed in and may zoom up to 3.
        Start(l => { }, dpi: 400f);
        // MaxZoom is static and is read after the phone boot has set it.
        Assert.Equal(3f, GUIParameters.MaxZoom);
        Assert.Equal(1.15f, level.LevelCanvas.GetComponent<CanvasScaler>().scaleFactor, 3);
    }

    [Fact]
    public void ThePanoramaWrapsFarObjectsAndClampsTheVerticalScroll()
    {
        PanoramaScrollingManager panorama = null;
        ParallaxScrollviewManager parallax = null;
        GameObject near = null, far = null, cloud = null;
        Start(l =>
        {
            var levelPanel = l.LevelCanvas.transform.GetChild(0).gameObject;
            // The scroll panel is 4000 wide, while sizeBG gives the panorama a wrap width of 8000.
            var scroll = TestGame.UI("Scroll", levelPanel, Vector2.zero, new Vector2(4000, 1000));
            Art(l, new Vector2(1024, 768)).SetParent(scroll.transform, false);
            near = TestGame.UI("Near", scroll, new Vector2(300, 0), new Vector2(50, 50));
            far = TestGame.UI("Far", scroll, new Vector2(4500, 0), new Vector2(50, 50));
            panorama = levelPanel.AddComponent<PanoramaScrollingManager>();
            panorama.scrollPanel = (RectTransform)scroll.transform;
            panorama.center = (RectTransform)TestGame.UI("Center", levelPanel).transform;
            // An empty slot in the inspector lists keeps the other entries in place.
            panorama.buttonsArray.AddRange(new[] { near, null, far });
            panorama.sizeBG = new Vector2(8000, 2000);

            var layer = TestGame.UI("Clouds", l.LevelCanvas, typeof(ParallaxScrollviewManager));
            TestGame.UI("LayerArt", layer, Vector2.zero, new Vector2(1024, 768)).AddComponent<LevelController>();
            parallax = layer.GetComponent<ParallaxScrollviewManager>();
            parallax.scrollPanel = (RectTransform)TestGame.UI("LayerPanel", layer).transform;
            cloud = TestGame.UI("Cloud", parallax.scrollPanel.gameObject, new Vector2(1000, 0), new Vector2(50, 50));
            // Here the null comes first, so the only real parallax entry sits at index 1.
            parallax.buttonsArray.AddRange(new[] { null, cloud });
            parallax.parallaxValue = 0.2f;
            parallax.sizeBG = new Vector2(0, 2000);
            parallax.center = panorama.center;
        });
        // Several frames let both managers lay out, wrap and compute their offsets.
        UnityHost.Step(6);
        // Far starts at 4500, beyond the panel, and is moved back by the 8000 wrap width: 4500 −
        // 8000 = −3500. Near at 300 is left where it is.
        Assert.Equal(-3500f, ((RectTransform)far.transform).anchoredPosition.x, 1);
        Assert.Equal(300f, ((RectTransform)near.transform).anchoredPosition.x, 1);
        Assert.Equal(110f, panorama.offset, 1);
        // A y of 5000 is far past the limit. After one frame it is held at 110, which equals the
        // offset, so the offset is the vertical scroll bound.
        panorama.scrollPanel.anchoredPosition = new Vector2(-100, 5000);
        UnityHost.Step();
        Assert.Equal(110f, panorama.scrollPanel.anchoredPosition.y, 1);
        // The parallax layer applies one factor of 1.32 both to its items (1000 becomes 1320) and
        // to the panorama's x scroll (−100 becomes −132).
        Assert.Equal(1320f, ((RectTransform)cloud.transform).anchoredPosition.x, 1);
        Assert.Equal(-100f * 1.32f, parallax.scrollPanel.anchoredPosition.x, 1);
        Assert.Equal(110f, parallax.offset, 1);

        // A zoom at the same scale factor moves the vertical limits with it.
        UnityHost.SetScreen(2048, 1536, 96f);
        UnityHost.Step(6);
        Assert.Equal(600f, ((RectTransform)near.transform).anchoredPosition.x, 1);
        Assert.Equal(220f, panorama.offset, 1);
        Assert.Equal(220f, parallax.offset, 1);
        // Also confirms that the null slots in both lists raised nothing over all these frames.
        TestGame.NoExceptions();
    }

    /// <summary>
    /// Adding PanelFadeAnimationScript shrinks the inner object to 0.01 at once. openPanel grows it
    /// to 1 within 25 frames, and hidePanel fades every graphic under the panel to alpha 0.
    /// resetPanel restores each graphic's own starting alpha rather than 1, as the label's 0.5
    /// shows.
    /// </summary>
    [Fact]
    public void APanelGrowsWhenOpenedFadesWhenHiddenAndResets()
    {
        Start(l => { });
        var panel = TestGame.UI("Panel", level.GuiCanvas, typeof(Image));
        var inner = TestGame.UI("Inner", panel, typeof(Image));
        var label = TestGame.Label(inner);
        // Set before the script is added, so the alpha the script keeps as the starting value is
        // 0.5.
        label.color = new Color(1, 1, 1, 0.5f);
        var fade = panel.AddComponent<PanelFadeAnimationScript>();
        Assert.Equal(0.01f, inner.transform.localScale.x, 3);
        fade.openPanel = true;
        UnityHost.Step(10);
        Assert.InRange(inner.transform.localScale.x, 0.2f, 0.8f);
        UnityHost.Step(15);
        Assert.Equal(1f, inner.transform.localScale.x);

        fade.hidePanel = true;
        UnityHost.Step(110);
        Assert.Equal(0f, panel.GetComponent<Image>().color.a);
        Assert.Equal(0f, label.color.a);
        fade.resetPanel = true;
        UnityHost.Step();
        Assert.Equal(1f, panel.GetComponent<Image>().color.a);
        Assert.Equal(0.5f, label.color.a);
    }

    /// <summary>
    /// Items with an xmlPath take their keypoints from the object at objectIndex in that resource
    /// file. Looped items run on their own, and non-looped ones wait for triggerActive. Sprite
    /// frames are shown in turn with the delays from frameDelayList.
    /// </summary>
    [Fact]
    public void AnAnimatedItemPlaysItsKeypointsAndSpriteFrames()
    {
        AnimatedItemController looped = null, triggered = null, frames = null, wheel = null;
        Start(l =>
        {
            var a = TestGame.UI("Bird", l.Items, new Vector2(0, 0), new Vector2(50, 50), typeof(Image));
            looped = a.AddComponent<AnimatedItemController>();
            looped.xmlPath = "Animations/items";
            var b = TestGame.UI("Door", l.Items, typeof(Image));
            triggered = b.AddComponent<AnimatedItemController>();
            triggered.xmlPath = "Animations/items";
            triggered.objectIndex = 1;
            triggered.isLooped = false;
            var c = TestGame.UI("Fire", l.Items, typeof(Image));
            frames = c.AddComponent<AnimatedItemController>();
            frames.animationSpritesList.AddRange(new[] { TestGame.Sprite("f0"), TestGame.Sprite("f1") });
            frames.frameDelayList.AddRange(new[] { 10, 50 });
            frames.isLooped = false;
            wheel = TestGame.UI("Wheel", l.Items, typeof(Image)).AddComponent<AnimatedItemController>();
            wheel.xmlPath = "Animations/items";
            wheel.objectIndex = 2;
            wheel.isLooped = false;
            wheel.animationSpritesList.AddRange(new[] { TestGame.Sprite("w0"), TestGame.Sprite("w1") });
            wheel.frameDelayList.AddRange(new[] { 10, 10 });
            // An index past the file's objects gives an item with no moves.
            var none = TestGame.UI("None", l.Items, typeof(Image)).AddComponent<AnimatedItemController>();
            none.xmlPath = "Animations/items";
            // The NoExceptions check at the end covers this item too.
            none.objectIndex = 9;
        });
        var bird = (RectTransform)looped.transform;
        // Out to x 100 at half alpha, back, and again: the loop repeats.
        Assert.True(StepUntil(() => bird.anchoredPosition.x > 99.5f, 40));
        Assert.Equal(0.5f, looped.GetComponent<Image>().color.a, 1);
        Assert.True(StepUntil(() => bird.anchoredPosition.x < 0.5f, 40));
        Assert.Equal(1f, looped.GetComponent<Image>().color.a, 1);
        Assert.True(StepUntil(() => bird.anchoredPosition.x > 99.5f, 40));

        // Seventy frames without a trigger leave the non-looped door at its starting scale.
        UnityHost.Step(70);
        Assert.Equal(1f, triggered.transform.localScale.x);
        triggered.triggerActive = true;
        UnityHost.Step();
        // One frame after the trigger the first keypoint's alpha of 0 is already applied.
        Assert.Equal(0f, triggered.GetComponent<Image>().color.a);
        UnityHost.Step(70);
        Assert.Equal(1f, triggered.GetComponent<Image>().color.a, 2);
        Assert.Equal(2f, triggered.transform.localScale.x, 2);
        Assert.Equal(90f, triggered.transform.eulerAngles.z, 0);
        // A first keypoint with no x or y leaves the item where it stands.
        Assert.Equal(Vector2.zero, ((RectTransform)triggered.transform).anchoredPosition);

        frames.triggerActive = true;
        UnityHost.Step();
        Assert.Equal("f0", frames.GetComponent<Image>().sprite.name);
        // After the trigger f0 is shown first; by 0.2 s the list has moved on to f1.
        UnityHost.RunSeconds(0.2f);
        Assert.Equal("f1", frames.GetComponent<Image>().sprite.name);
        UnityHost.RunSeconds(1f);
        Assert.Equal("f1", frames.GetComponent<Image>().sprite.name);
        // Once played, the frames stay on the last one.
        frames.triggerActive = true;
        UnityHost.RunSeconds(0.2f);
        Assert.Equal("f1", frames.GetComponent<Image>().sprite.name);

        // One trigger plays the frames and the moves: a turn of 12.5 degrees, then down on y alone.
        wheel.triggerActive = true;
        UnityHost.RunSeconds(1.5f);
        Assert.Equal("w1", wheel.GetComponent<Image>().sprite.name);
        Assert.Equal(12.5f, wheel.transform.eulerAngles.z, 1);
        Assert.Equal(0f, ((RectTransform)wheel.transform).anchoredPosition.x, 2);
        Assert.Equal(-50f, ((RectTransform)wheel.transform).anchoredPosition.y, 1);
        TestGame.NoExceptions();
    }

    [Fact]
    public void SmallLayoutRulesPlaceThePuzzleTheHolderTheMenuAndThePopup()
    {
        GameObject puzzle = null, holder = null;
        Start(l =>
        {
            // The puzzle width is taken from this reference resolution: 1920 × 0.9 = 1728.
            l.LevelCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            var area = TestGame.UI("PuzzleArea", l.Items);
            ((RectTransform)area.transform).anchorMin = new Vector2(0, 0.2f);
            puzzle = TestGame.UI("Puzzle", area, Vector2.zero, new Vector2(400, 200));
            puzzle.AddComponent<PuzzleResiser>();
            holder = TestGame.UI("ScoreHolder", l.GuiCanvas);
            var h = holder.AddComponent<HolderResizer>();
            h.Score = TestGame.Label(holder, "S").gameObject;
            h.Score.GetComponent<Text>().fontSize = 40;
            h.Multi = TestGame.Label(holder, "M").gameObject;
            h.Multi.GetComponent<Text>().fontSize = 10;
            h.TimerBar = TestGame.UI("Bar", holder, typeof(Image));
        });
        Assert.Equal(new Vector2(1728, 0), ((RectTransform)puzzle.transform).sizeDelta);
        Assert.Equal(new Vector2(0.5f, 1), ((RectTransform)puzzle.transform).anchorMax);
        // The holder starts hidden. It is sized 200x40 and placed so its corner is 1% in from the
        // screen's top right: 1024 × 0.99 − 200 and 768 × 0.99 − 40.
        Assert.False(holder.activeSelf);
        Assert.Equal(new Vector2(200, 40), ((RectTransform)holder.transform).sizeDelta);
        Assert.Equal(new Vector3(1024 * 0.99f - 200, 768 * 0.99f - 40, 0), holder.transform.position);
        // The score box is as high as the score's own text.
        var score = holder.transform.Find("S").GetComponent<Text>();
        score.text = "0";
        // No frame is stepped between setting the text and reading the size.
        Assert.Equal(score.preferredHeight, ((RectTransform)score.transform).sizeDelta.y);

        var menu = TestGame.UI("PopupMenu", level.GuiCanvas);
        var p = menu.AddComponent<PopupMenuPanelResizer>();
        p.Panel = TestGame.UI("MenuPanel", menu, typeof(Image));
        p.Panel.GetComponent<Image>().sprite = TestGame.Sprite("menu", 1000, 400);
        foreach (var n in new[] { "ShopButton", "MapButton", "TimeJumpButton", "HandButton" })
        {
            var b = TestGame.UI(n, menu, typeof(Image));
            b.GetComponent<Image>().sprite = TestGame.Sprite(n, 100, 100);
            // Each button field is public and is named exactly as its object, so it can be looked
            // up by name.
            typeof(PopupMenuPanelResizer).GetField(n).SetValue(p, b);
        }
        // Called directly, so the sizes are in place without waiting for a frame.
        p.InitPopupMenuPanelResizer();
        float aspect = AppController.Instance.GUIParams.ASPECT;
        // The menu takes its panel sprite's size scaled by ASPECT: 1000x400 becomes 1000·ASPECT by
        // 400·ASPECT.
        Assert.Equal(new Vector2(1000 * aspect, 400 * aspect), ((RectTransform)menu.transform).sizeDelta);
        Assert.Equal(-400 * aspect + AppController.Instance.GUIParams.MainPanelHeight / 2, menu.transform.position.y, 2);

        var popup = UnityHost.Prefab("PopUp", typeof(RectTransform), typeof(Text), typeof(AddToScoreScript));
        var shown = Object.Instantiate(popup);
        // After 3.1 s the popup sits at 88% by 95% of the screen and has faded to alpha 0. A
        // further second destroys it, and the destroyed object then compares as false.
        UnityHost.RunSeconds(3.1f);
        Assert.Equal(new Vector3(1024 * 0.88f, 768 * 0.95f, 0), shown.transform.position);
        Assert.Equal(0f, shown.GetComponent<Text>().color.a);
        UnityHost.RunSeconds(1f);
        Assert.False(shown);
    }

    [Fact]
    public void TheGeneratorBuildsOneItemPerLayoutEntry()
    {
        GenerationItems generator = null;
        Start(l =>
        {
            generator = l.GameController.AddComponent<GenerationItems>();
            generator.canvas = l.Items;
            generator.tmp = UnityHost.Prefab("Item", typeof(RectTransform), typeof(Image));
            generator.nameXML = "LevelRoom";
        });
        // Builds one item per entry in the "LevelRoom" layout. Each item goes under the Items
        // canvas, anchored top-left at (0, 1) and given its sprite and size from the entry.
        generator.GenerateItems();
        Assert.Equal(new[] { "cup", "lamp" }, generator.items.Select(i => i.name));
        var cup = (RectTransform)generator.items[0].transform;
        Assert.Same(level.Items.transform, cup.parent);
        Assert.Equal(new Vector2(0, 1), cup.anchorMin);
        Assert.Equal(new Vector3(120, -80, 0), cup.localPosition);
        Assert.Equal("cup", cup.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector2(40, 30), cup.sizeDelta);

        generator.nameXML = "NoSuchLevel";
        // An unknown layout name adds no items and keeps the two from the earlier call.
        generator.GenerateItems();
        Assert.Equal(2, generator.items.Count);
    }

    /// <summary>
    /// Steps at most `frames` times and stops as soon as `done` holds. The final check still counts
    /// a condition that first holds after the last step.
    /// </summary>
    static bool StepUntil(System.Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++) UnityHost.Step();
        return done();
    }

    /// <summary>
    /// Finishes in one step, so the rename marks that the dispatcher ran it.
    /// </summary>
    static IEnumerator Mark(GameObject target) { target.name = "ran"; yield break; }

    [Fact]
    public void TheDispatcherRunsQueuedWorkOnTheNextUpdateAndStaysSingle()
    {
        Start(l => { });
        var first = new GameObject("Dispatcher").AddComponent<UnityMainThreadDispatcher>();
        var second = new GameObject("Dispatcher2").AddComponent<UnityMainThreadDispatcher>();
        UnityHost.Step();
        // After one frame the second dispatcher's object has been destroyed and compares as false,
        // and the first one stays the instance.
        Assert.False(second);
        Assert.True(UnityMainThreadDispatcher.Exists());
        Assert.Same(first, UnityMainThreadDispatcher.Instance());

        var target = new GameObject("target");
        // Enqueued from a worker thread, and Wait makes sure the call has returned. The name is
        // still unchanged until the next Update runs the queued coroutine on the main thread.
        System.Threading.Tasks.Task.Run(() => first.Enqueue(Mark(target))).Wait();
        Assert.Equal("target", target.name);
        UnityHost.Step();
        Assert.Equal("ran", target.name);
    }
}
