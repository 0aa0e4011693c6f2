/*
 * Exercises the pair-matching level. Start loads LevelLock with four items for GameLogicFindPair:
 * the key picture on items 0 and 2, and lamp and lampcopy on items 1 and 3. It also adds eight
 * transparent images named 1 to 8, which are found by name when a pair is scored. Facts click
 * items or an empty point and advance time to check scoring, the selection kept in oldItem, the
 * black-screen penalty and the end screen.
 */
using lannebex.domain;
using UnityEngine;
using Xunit;

public class PairLevelTests
{
    static Level Start()
    {
        TestGame.Boot();
        Level level = null;
        TestGame.Load("LevelLock", () =>
        {
            level = Level.Build(typeof(GameLogicFindPair), ("key", "key"), ("lamp", "lamp"), ("key", "key"), ("lamp", "lampcopy"));
            level.WirePair();
            for (int i = 1; i <= 8; i++)
                TestGame.UI(i.ToString(), level.LevelCanvas, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
        });
        return level;
    }

    [Fact]
    public void TappingBothHalvesOfEachPairScoresAndEndsTheLevelWithStars()
    {
        var level = Start();
        var logic = GameLogicFindPair.Instance;
        Assert.Equal(4, logic.activeItems.Count);
        // The task entry counts pairs, so two key items read as one pair.
        Assert.Equal("1 pair of key", level.Panel.GetElementWithName("key", false).GetComponent<TaskObjectScript>().TextScript.text);

        UnityHost.Click(level.ItemObjects[0]);
        UnityHost.Click(level.ItemObjects[2]);
        UnityHost.RunSeconds(2f);
        // The first pair scores 1000 and turns image 1 opaque. The second pair adds 2000 for a
        // total of 3000.
        Assert.Equal(1000, AppController.Instance.ScoreValue);
        Assert.Null(level.Panel.GetElementWithName("key", false));
        Assert.Equal(1f, GameObject.Find("1").GetComponent<UnityEngine.UI.Image>().color.a);

        UnityHost.Click(level.ItemObjects[1]);
        UnityHost.Click(level.ItemObjects[3]);
        // countPress is back to 0 once the second half of a pair is tapped.
        Assert.Equal(0, logic.countPress);
        UnityHost.RunSeconds(2f);
        Assert.Equal(3000, AppController.Instance.ScoreValue);
        Assert.True(logic.isNullItems);
        // All items are gone, but the end screen waits a further 3.5 seconds.
        Assert.False(level.EndScreen.activeSelf);

        UnityHost.RunSeconds(3.5f);
        Assert.True(level.EndScreen.activeSelf);
        Assert.Equal("3000", EndScreenController.Instance.scores.text);
        // 3000 points earn one star for level 7.
        Assert.Equal(1, AppController.GetStarsForLevel(7));
        // A picture that several items carry is stored once.
        Assert.Equal(",key,,lamp,,lampcopy,", PlayerPrefs.GetString("PlayedItems_7"));
        // The count is of distinct pictures: key, lamp and lampcopy.
        Assert.Equal(3, PlayerPrefs.GetInt("PlayedItemsCount_7"));
        TestGame.NoExceptions();
    }

    [Fact]
    public void TwoDifferentPicturesOnlyMoveTheSelection()
    {
        var level = Start();
        var logic = GameLogicFindPair.Instance;
        UnityHost.Click(level.ItemObjects[0]);
        UnityHost.Click(level.ItemObjects[1]);
        UnityHost.RunSeconds(1f);
        // A mismatch scores nothing. The selection moves to the second item, whose image is
        // hidden, while the first item's image stays enabled.
        Assert.Same(level.ItemObjects[1], logic.oldItem);
        Assert.Equal(4, logic.activeItems.Count);
        Assert.Equal(0, AppController.Instance.ScoreValue);
        Assert.True(level.ItemObjects[0].GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.False(level.ItemObjects[1].GetComponent<UnityEngine.UI.Image>().enabled);
    }

    [Fact]
    public void SixRandomTapsBlackTheScreenAndCostPoints()
    {
        var level = Start();
        var logic = GameLogicFindPair.Instance;
        AppController.Instance.ScoreValue = 2500;
        // Six taps on empty space black the screen once and cost 2000 points, from 2500 to 500.
        // The black screen hides after 3.5 seconds.
        for (int i = 0; i < 6; i++) UnityHost.Click(new Vector2(900, 600));
        UnityHost.Step();
        Assert.True(level.Black.activeSelf);
        Assert.Equal(500, AppController.Instance.ScoreValue);
        Assert.Equal(1, logic.countBlackScreen);
        UnityHost.RunSeconds(3.5f);
        Assert.False(level.Black.activeSelf);
    }
}
