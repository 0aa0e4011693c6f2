/*
 * Tests for the spot-the-difference level. Start builds two side-by-side scroll views of twelve
 * element buttons each, then wires GameLogicDifference, DifferenceTimer and ScrollToFinger onto
 * the level's game controller and returns the handles in a Diff. Each test drives the scene
 * through UnityHost clicks, pointer events and simulated seconds. It then checks the counter text,
 * score and multiplier, the circles drawn, the saved "Hangar_diff" state and the scroll positions.
 * The PlayerPrefs value written before loading decides which element set the logic plays.
 */
using System.Collections.Generic;
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DifferenceLevelTests
{
    /// <summary>
    /// Handles into the built scene, filled inside the load callback so the tests can click
    /// elements and read views after Start returns.
    /// </summary>
    class Diff
    {
        public GameObject Left, Right, EndScreen, Black, CountText;
        public ScrollRect LeftView, RightView;
        public List<GameObject> RightElements = new List<GameObject>(), LeftElements = new List<GameObject>();
    }

    // Hangar_diff is build index 19: ItemScore 1000, 10 differences to find.
    static Diff Start(int firstSet = 10, int state = 0)
    {
        TestGame.Boot();
        // Written after Boot and before Load so the level sees it when it starts; 0 plays the
        // first set and 1 the second, as TheSecondVisit test shows.
        PlayerPrefs.SetInt("Hangar_diff", state);
        var d = new Diff();
        TestGame.Load("Hangar_diff", () =>
        {
            new GameObject("CameraLeft", typeof(Camera));
            new GameObject("CameraRight", typeof(Camera));
            foreach (var side in new[] { "Left", "Right" })
            {
                var canvas = TestGame.Canvas("LevelCanvas" + side);
                // Left view at x -256 and right at 256, each 512 wide, so the two sit edge to edge
                // around the centre.
                var view = TestGame.UI("View", canvas, new Vector2(side == "Left" ? -256 : 256, 0), new Vector2(512, 768), typeof(Image), typeof(ScrollRect), typeof(MouseOverControl));
                var background = Level.Stretch(TestGame.UI(side + "Background", view, typeof(Image)));
                background.tag = side + "Background";
                for (int i = 0; i < 12; i++)
                {
                    // Five to a row: column i % 5 and row i / 5, so i = 7 lands at (0, 100) and
                    // the twelve elements fill rows of 5, 5 and 2.
                    var el = TestGame.UI("diff" + i, background, new Vector2(-200 + 100 * (i % 5), 200 - 100 * (i / 5)), new Vector2(60, 60), typeof(Image), typeof(Button));
                    el.tag = "Items";
                    el.GetComponent<Image>().sprite = TestGame.Sprite("diff" + i);
                    el.GetComponent<Button>().interactable = false;
                    (side == "Left" ? d.LeftElements : d.RightElements).Add(el);
                }
                if (side == "Left") { d.Left = background; d.LeftView = view.GetComponent<ScrollRect>(); }
                else { d.Right = background; d.RightView = view.GetComponent<ScrollRect>(); }
            }
            // Built with no logic type, because the difference logic is added by hand below; the
            // level's own canvas is destroyed so only the two side canvases carry level content.
            var level = Level.Build(null);
            Object.Destroy(level.LevelCanvas);
            d.EndScreen = level.EndScreen;
            d.Black = level.Black;
            d.CountText = level.TextPanel;
            var gc = level.GameController;
            var timer = gc.AddComponent<DifferenceTimer>();
            timer.score = level.Score; timer.multi = level.Multi; timer.black = level.Black;
            timer.timerProgresbar = TestGame.UI("TimerBar", level.GuiCanvas, typeof(Image)).GetComponent<Image>();
            var logic = gc.AddComponent<GameLogicDifference>();
            logic.levelLeft.AddRange(d.LeftElements);
            logic.levelRight.AddRange(d.RightElements);
            // The first set is the first firstSet right elements (0 to 9 by default); the second
            // starts at index 2, so by default it is elements 2 to 11.
            logic.firstElements.AddRange(d.RightElements.Take(firstSet));
            logic.secondElements.AddRange(d.RightElements.Skip(2).Take(firstSet));
            logic.countDifferences = level.TextPanel.GetComponent<Text>();
            logic.endScreen = level.EndScreen;
            // Prefabs whose clones are counted by name as "Cycle(Clone)" and "Oval(Clone)" in the
            // tests.
            logic.cycle = UnityHost.Prefab("Cycle", typeof(RectTransform), typeof(Image));
            logic.oval = UnityHost.Prefab("Oval", typeof(RectTransform), typeof(Image));
            var scroller = level.GameController.AddComponent<ScrollToFinger>();
            scroller.levelLeft = d.LeftView; scroller.levelRight = d.RightView;
            // Each view's scroll event calls its ScrollToFinger method, which is how dragging one
            // view moves the other.
            d.LeftView.onValueChanged.AddListener(_ => scroller.ScrollFingerLeft());
            d.RightView.onValueChanged.AddListener(_ => scroller.ScrollFingerRight());
        });
        return d;
    }

    [Fact]
    public void FindingADifferenceOnEitherSideMarksBothAndScoresWithTheMultiplier()
    {
        var d = Start();
        var logic = GameLogicDifference.Instance;
        // Both the counter text and the selected right elements start at the ten differences of
        // the first set.
        Assert.Equal("10 differences", d.CountText.GetComponent<Text>().text);
        Assert.Equal(10, logic.selectedElementsRight.Count);

        // One find on the left and one on the right: left 0 and right 1 both belong to the first
        // set.
        UnityHost.Click(d.LeftElements[0]);
        UnityHost.Click(d.RightElements[1]);
        // 3000 is 1000 for the first find plus 2000 for the second, with the multiplier label then
        // at x3.
        Assert.Equal(1000 + 2000, AppController.Instance.ScoreValue);
        Assert.Equal("x3", DifferenceTimer.Instance.multi.text);
        Assert.Equal("8 differences", logic.countDifferences.text);
        // A find on either side removes the matching element from both selected lists, and the
        // counter drops from 10 to 8.
        Assert.DoesNotContain(d.RightElements[0], logic.selectedElementsRight);
        Assert.DoesNotContain(d.LeftElements[1], logic.selectedElementsLeft);
        Assert.False(d.RightElements[0].GetComponent<Button>().interactable);
        // Two circles under the left background, one for each find, whichever side was tapped.
        Assert.Equal(2, d.Left.GetComponentsInChildren<Image>().Count(i => i.name == "Cycle(Clone)"));
        Assert.True(DifferenceTimer.Instance.startTimer);
        // Five seconds without a find lets the multiplier fall back to 1.
        UnityHost.RunSeconds(5f);
        Assert.Equal(1, AppController.Instance.ScoreMultiplierValue);
        TestGame.NoExceptions();
    }

    [Fact]
    public void FindingAllDifferencesEndsTheLevel()
    {
        var d = Start();
        // Clicking right elements 0 to 9 finds the whole default first set.
        for (int i = 0; i < 10; i++) UnityHost.Click(d.RightElements[i]);
        Assert.True(d.EndScreen.activeSelf);
        // Finishing advances the saved state from 0 to 1, so the next visit plays the second set.
        Assert.Equal(1, PlayerPrefs.GetInt("Hangar_diff"));
        Assert.Equal(AppController.Instance.ScoreValue, EndScreenController.Instance.score);
        Assert.Equal(3, AppController.GetStarsForLevel(19));
        Assert.Equal(10, AppController.GetPlayedItemsCountForLevel(19));
    }

    [Fact]
    public void TheSecondVisitTakesTheSecondSetAndAnEmptySetFallsBackToRandom()
    {
        var d = Start(state: 1);
        // With state 1 the selected elements are exactly the second set, elements 2 to 11.
        Assert.Equal(d.RightElements.Skip(2).Take(10), GameLogicDifference.Instance.selectedElementsRight);

        // With firstSet 0 both sets are empty, yet ten differences are still chosen.
        d = Start(firstSet: 0, state: 1);
        Assert.Equal(10, GameLogicDifference.Instance.selectedElementsRight.Count);
    }

    [Fact]
    public void MoreThanThreeWrongTapsInTwoSecondsCostPoints()
    {
        var d = Start();
        // The tap that finds a difference is no wrong tap: a miss, a find and three misses cost nothing.
        UnityHost.Click(new Vector2(500, 120));
        UnityHost.Click(d.RightElements[0]);
        for (int i = 0; i < 3; i++) UnityHost.Click(new Vector2(500, 121 + i));
        // Only the find scored: the four misses around it cost nothing.
        Assert.Equal(1000, AppController.Instance.ScoreValue);
        Assert.False(d.Black.activeSelf);
        // Three seconds clear the two-second window before the next burst.
        UnityHost.RunSeconds(3f);

        // Five misses in a row bring 3000 down to 1000 and black the screen, which clears again
        // within three seconds.
        AppController.Instance.ScoreValue = 3000;
        for (int i = 0; i < 5; i++) UnityHost.Click(new Vector2(500, 120 + i));
        Assert.Equal(1000, AppController.Instance.ScoreValue);
        Assert.True(d.Black.activeSelf);
        UnityHost.RunSeconds(3f);
        Assert.False(d.Black.activeSelf);

        // With the end screen showing, the same five misses leave the score alone.
        d.EndScreen.SetActive(true);
        for (int i = 0; i < 5; i++) UnityHost.Click(new Vector2(500, 120 + i));
        Assert.Equal(1000, AppController.Instance.ScoreValue);
    }

    [Fact]
    public void TheDifferenceHintCirclesBothSidesAndScrollsBothViewsToIt()
    {
        var d = Start();
        // The view scrolls to the hinted difference's anchors.
        foreach (var el in d.RightElements)
            el.GetComponent<RectTransform>().anchorMin = el.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.65f);
        // The Text passed to Hits is a fresh label under the end screen.
        GameButtonsPanel.Instance.Hits(TestGame.Label(d.EndScreen));
        Assert.Equal(1, d.Left.GetComponentsInChildren<Image>().Count(i => i.name == "Oval(Clone)"));
        Assert.Equal(1, d.Right.GetComponentsInChildren<Image>().Count(i => i.name == "Oval(Clone)"));
        // After 3.5 seconds both views sit at the anchors set above, and the ovals are gone.
        UnityHost.RunSeconds(3.5f);
        Assert.Equal(new Vector2(0.5f, 0.65f), d.LeftView.normalizedPosition);
        Assert.Equal(d.LeftView.normalizedPosition, d.RightView.normalizedPosition);
        Assert.Equal(0, d.Left.GetComponentsInChildren<Image>().Count(i => i.name == "Oval(Clone)"));
        Assert.Equal(1, GameButtonsPanel.Instance.countHint);
    }

    [Fact]
    public void TheTwoViewsScrollTogetherWhileEitherIsDragged()
    {
        var d = Start();
        var scroller = Object.FindObjectOfType<ScrollToFinger>();
        // Pointer pressed 200 below the right view's centre, then moved 60 to the right and
        // stepped, so a drag on the right view is under way.
        UnityHost.PointerDown(UnityHost.CenterOf(d.Right.transform.parent.gameObject) + new Vector2(0, -200));
        UnityHost.PointerMove(UnityHost.CenterOf(d.Right.transform.parent.gameObject) + new Vector2(60, -200));
        UnityHost.Step();
        // During the drag, the right view's position is copied to the left one.
        d.RightView.normalizedPosition = new Vector2(0.3f, 0.6f);
        scroller.ScrollFingerRight();
        scroller.ScrollFingerLeft();
        Assert.Equal(new Vector2(0.3f, 0.6f), d.LeftView.normalizedPosition);
        UnityHost.PointerUp();
        // Once the pointer is up, moving the right view leaves the left one where it was.
        d.RightView.normalizedPosition = new Vector2(0.9f, 0.9f);
        scroller.ScrollFingerRight();
        Assert.Equal(new Vector2(0.3f, 0.6f), d.LeftView.normalizedPosition);
    }
}
