/*
 * Tests for the find-the-item level on the "LevelRoom" scene. Start builds the level from (item
 * name, picture name) pairs with GameLogicFind, wires the first set, and adds named items to the
 * second set. The tests cover several behaviours: which items the saved completion count and
 * played-picture history select, how the word panel is laid out, and scoring with the multiplier.
 * They also cover stars, the black screen after random taps, alpha-masked hit testing and the
 * stand shown before the end screen. PlayerPrefs state carries between Starts within one test
 * until Boot is called again.
 */
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FindLevelTests
{
    // LevelRoom is build index 3: ItemScore 1000, BaseScore 10000, 10 items to find.
    static Level Start(string[] first, string[] second = null, params (string, string)[] items)
    {
        Level level = null;
        TestGame.Load("LevelRoom", () =>
        {
            // Each pair is (item name, picture name); the same name may appear twice, and two
            // items may share a picture.
            level = Level.Build(typeof(GameLogicFind), items);
            var logic = level.WireFind(first);
            foreach (var n in second ?? new string[0]) logic.secondElements.Add(level.Item(n));
        });
        return level;
    }

    /// <summary>
    /// Six items but six pictures too: the two "cup" items use "cup" and "cup2".
    /// </summary>
    static readonly (string, string)[] Room = { ("cup", "cup"), ("cup", "cup2"), ("book", "book"), ("pen", "pen"), ("lamp", "lamp"), ("spades", "spades") };

    [Fact]
    public void TheItemSetFollowsTheCompletionCountAndOnlyListedItemsCanBeTapped()
    {
        TestGame.Boot();
        // The first set lists cup twice and book, giving two panel entries with "cup x 2"; pen,
        // outside the set, is not tappable.
        var level = Start(new[] { "cup", "cup", "book" }, new[] { "pen", "lamp" }, Room);
        Assert.Equal(new[] { "book", "cup" }, level.Panel.GetComponentsInChildren<TaskObjectScript>().Select(t => t.ItemName).OrderBy(n => n));
        Assert.Equal("cup x 2", level.Panel.GetElementWithName("cup", false).GetComponent<TaskObjectScript>().TextScript.text);
        Assert.True(level.Item("book").GetComponent<Button>().interactable);
        Assert.False(level.Item("pen").GetComponent<Button>().interactable);

        // A completion count of 1 switches the next load to the second set, pen and lamp.
        PlayerPrefs.SetInt("FindGame3", 1);
        level = Start(new[] { "cup", "cup", "book" }, new[] { "pen", "lamp" }, Room);
        Assert.Equal(new[] { "lamp", "pen" }, GameLogicFind.Instance.activeItems.Select(i => i.name).OrderBy(n => n));

        // After the third set, pictures not played before are picked first.
        PlayerPrefs.SetInt("FindGame3", 3);
        var many = Enumerable.Range(0, 12).Select(i => ("thing" + i, "thing" + i)).ToArray();
        // Pictures thing0 to thing9 are marked played, so the unplayed thing10 and thing11 must
        // both be picked.
        AppController.SetPlayedItemsForLevel(3, many.Take(10).Select(i => i.Item2).ToList());
        level = Start(new string[0], null, many);
        Assert.Contains(level.Item("thing10"), GameLogicFind.Instance.selectedItems.Concat(GameLogicFind.Instance.activeItems));
        Assert.Contains(level.Item("thing11"), GameLogicFind.Instance.selectedItems.Concat(GameLogicFind.Instance.activeItems));

        // A level with fewer pictures than it asks for plays them all.
        level = Start(new string[0], null, Room);
        // Room has six items, so all six are played when the level asks for more.
        Assert.Equal(6, GameLogicFind.Instance.selectedItems.Concat(GameLogicFind.Instance.activeItems).Distinct().Count());

        // Unplayed pictures are picked at random, not in the order the level lists them.
        var fresh = Enumerable.Range(0, 15).Select(i => ("new" + i, "new" + i)).ToArray();
        // Four seeds, four loads; at least two of the resulting sets must differ.
        var sets = Enumerable.Range(1, 4).Select(seed =>
        {
            UnityEngine.Random.InitState(seed);
            Start(new string[0], null, fresh);
            return string.Join(",", GameLogicFind.Instance.selectedItems.Concat(GameLogicFind.Instance.activeItems).Select(i => i.name).OrderBy(n => n));
        }).ToList();
        Assert.True(sets.Distinct().Count() > 1, sets[0]);

        // Two items with one picture are one played picture.
        TestGame.Boot();
        Start(new[] { "key", "key2" }, null, ("key", "key"), ("key2", "key"));
        GameLogicFind.Instance.SavePlayedItemsToPrefs();
        Assert.Equal(",key,", PlayerPrefs.GetString("PlayedItems_3"));
        Assert.Equal(1, AppController.GetPlayedItemsCountForLevel(3));
    }

    [Fact]
    public void AFullPanelKeepsTheRestWaitingInTwoRows()
    {
        TestGame.Boot();
        var items = Enumerable.Range(0, 30).Select(i => ("thing" + i, "thing" + i)).ToArray();
        // All thirty items in the first set: the panel shows between 3 and 29 entries on exactly
        // two rows, and activeItems matches the entries shown.
        var level = Start(items.Select(i => i.Item1).ToArray(), null, items);
        var words = level.Panel.GetComponentsInChildren<TaskObjectScript>();
        Assert.InRange(words.Length, 3, 29);
        Assert.Equal(2, words.Select(w => w.transform.localPosition.y).Distinct().Count());
        Assert.Equal(words.Length, GameLogicFind.Instance.activeItems.Count);

        // Down to one entry, the panel lays it out on one row.
        foreach (var w in words.Skip(1)) level.Panel.removeComponent(w.gameObject);
        level.Panel.ArrangeWords();
        TestGame.NoExceptions();
    }

    [Fact]
    public void PickingEveryItemScoresWithTheMultiplierAndOpensTheEndScreen()
    {
        TestGame.Boot();
        var level = Start(new[] { "book", "pen" }, null, Room);
        var book = level.Item("book");
        UnityHost.Click(book);
        // The first find scores 1000 at multiplier 1 and raises it to 2, with a "+1000" pop-up.
        Assert.Equal(1000, AppController.Instance.ScoreValue);
        Assert.Equal(2, AppController.Instance.ScoreMultiplierValue);
        Assert.Equal("+1000", GameObject.Find("PopUpScoreText").GetComponent<Text>().text);
        UnityHost.RunSeconds(1f);
        // The panel entry is still there after one second and gone after two.
        Assert.NotNull(level.Panel.GetElementWithName("book", false));
        UnityHost.RunSeconds(1f);
        Assert.Null(level.Panel.GetElementWithName("book", false));
        UnityHost.RunSeconds(3.5f);
        // The item object is destroyed, which Unity's object-to-bool check reports as false.
        Assert.False(book);
        Assert.Equal(1, AppController.Instance.ScoreMultiplierValue);

        // After the multiplier has fallen back to 1, pen adds another 1000, for 2000.
        UnityHost.Click(level.Item("pen"));
        UnityHost.RunSeconds(2f);
        Assert.Equal(2000, AppController.Instance.ScoreValue);
        Assert.Equal("Well done!", level.TextPanel.GetComponent<Text>().text);
        // "Well done!" shows first; the end screen only opens after a further 3.5 seconds.
        Assert.False(level.EndScreen.activeSelf);
        UnityHost.RunSeconds(3.5f);

        Assert.True(level.EndScreen.activeSelf);
        Assert.Equal(1, AppController.GetStarsForLevel(3));
        Assert.Equal(1, PlayerPrefs.GetInt("FindGame3"));
        // Finishing level index 3 makes 4 the highest played level.
        Assert.Equal(4, AppController.Instance.MaxPlayedLevel);
        Assert.Equal(",book,,pen,", PlayerPrefs.GetString("PlayedItems_3"));
        // Two of Room's six pictures were found, so 4 remain.
        Assert.Equal("You found 2 objects. 4 more are waiting for you in this location.", EndScreenController.Instance.scoreMessage.GetComponent<Text>().text);
        Assert.Equal(1, AppController.Instance.AchivLevelsWithoutHint);
        Assert.Equal(1, AppController.Instance.AchivLevelsWithoutBlackScreen);
        Assert.Equal(1, AppController.Instance.PlayedLevelsRateCount);
        TestGame.NoExceptions();
    }

    [Fact]
    public void StarsFollowTheScoreRuleAndAreOnlyEverRaised()
    {
        TestGame.Boot();
        var level = Start(new[] { "book" }, null, Room);
        level.EndScreen.SetActive(true);
        var end = EndScreenController.Instance;
        // At 14000 the level has 1 star, at 14001 2 and at 27501 3; a later 100 keeps the saved 3.
        end.ScoreAndStarsCalculation(14000);
        Assert.Equal(1, AppController.GetStarsForLevel(3));
        end.ScoreAndStarsCalculation(14001);
        Assert.Equal(2, AppController.GetStarsForLevel(3));
        end.ScoreAndStarsCalculation(27501);
        Assert.Equal(3, AppController.GetStarsForLevel(3));
        end.ScoreAndStarsCalculation(100);
        Assert.Equal(3, AppController.GetStarsForLevel(3));
        // The star image follows the last score given, one star for 100, even though the saved
        // count stays at 3.
        Assert.Same(end.oneStar, end.placeStar.GetComponent<Image>().sprite);
        Assert.Equal(1, AppController.Instance.AchivMaxStarsLevels);
    }

    [Fact]
    public void SixRandomTapsBlackTheScreenButDragsAndTheEndScreenDoNot()
    {
        TestGame.Boot();
        var level = Start(new[] { "book" }, null, Room);
        var empty = new Vector2(900, 600);
        // Each press is dragged 30 pixels, and none of them counts as a tap.
        for (int i = 0; i < 6; i++)
        {
            UnityHost.PointerDown(empty);
            UnityHost.PointerMove(empty + new Vector2(30, 0));
            UnityHost.PointerUp();
        }
        Assert.Equal(0, GameLogicFind.Instance.countPress);

        AppController.Instance.ScoreValue = 1500;
        // Six plain taps on empty space black the screen, and 1500 drops to 0.
        for (int i = 0; i < 6; i++) UnityHost.Click(empty);
        UnityHost.Step();
        Assert.True(level.Black.activeSelf);
        Assert.Equal(0, AppController.Instance.ScoreValue);
        Assert.Equal(1, GameLogicFind.Instance.countBlackScreen);
        UnityHost.RunSeconds(3.5f);
        Assert.False(level.Black.activeSelf);

        // While the end screen is up, the same taps neither black the screen nor add to
        // countBlackScreen.
        level.EndScreen.SetActive(true);
        for (int i = 0; i < 6; i++) UnityHost.Click(empty);
        UnityHost.Step();
        Assert.False(level.Black.activeSelf);
        Assert.Equal(1, GameLogicFind.Instance.countBlackScreen);
    }

    [Fact]
    public void ATapBesideAnItemClicksItOnlyWhereItsPictureIsOpaque()
    {
        TestGame.Boot();
        var level = Start(new[] { "book", "pen" }, null, Room);
        foreach (var n in new[] { "book", "pen" })
        {
            var item = level.Item(n);
            item.AddComponent<UnityEngine.UI.Extensions.RaycastMask>();
            var tex = item.GetComponent<Image>().sprite.texture;
            // Each 64×64 texture is filled with opaque white for book and transparent white for
            // pen.
            for (int x = 0; x < 64; x++) for (int y = 0; y < 64; y++) tex.SetPixel(x, y, new Color(1, 1, 1, n == "pen" ? 0 : 1));
        }
        UnityHost.Step();
        Vector2 Beside(string n) => UnityHost.CenterOf(level.Item(n)) + new Vector2(45, 0);

        // Both taps land 45 pixels right of the item's centre; only book, being opaque there, is
        // picked, so the score is 1000 and pen stays active.
        UnityHost.Click(Beside("pen"));
        UnityHost.Click(Beside("book"));
        Assert.Equal(1000, AppController.Instance.ScoreValue);
        UnityHost.RunSeconds(1f);
        Assert.DoesNotContain(level.Item("book"), GameLogicFind.Instance.activeItems);
        Assert.Contains(level.Item("pen"), GameLogicFind.Instance.activeItems);
    }

    [Fact]
    public void AFoundStandPieceShowsTheStandBeforeTheEndScreen()
    {
        TestGame.Boot();
        var level = Start(new[] { "spades" }, null, Room);
        // Finding spades shows the stand after 5.5 seconds, not the end screen.
        UnityHost.Click(level.Item("spades"));
        UnityHost.RunSeconds(5.5f);
        Assert.True(level.Stand.activeSelf);
        Assert.False(level.EndScreen.activeSelf);
        // A tap right away leaves the stand up; after two more seconds a tap closes it and opens
        // the end screen.
        UnityHost.Click(new Vector2(500, 400));
        Assert.True(level.Stand.activeSelf);
        UnityHost.RunSeconds(2f);
        UnityHost.Click(new Vector2(500, 400));
        Assert.False(level.Stand.activeSelf);
        Assert.True(level.EndScreen.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("spades_item"));
    }
}
