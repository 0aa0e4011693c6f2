/*
 * Tests the rotating-piece puzzle levels. Start builds a GameLogicPuzzle level and runs the
 * optional callback, so extra objects such as an inventory tray exist before the pieces. It then
 * adds one piece per angle, named 1, 2, 3 and so on, 150 units apart. Each piece is a button whose
 * click calls PuzzlePush, and each is listed in allActiveItems. Tap clicks a piece's centre and
 * waits one second for the turn. The short overload always uses LockHidding.
 */
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PuzzleLevelTests
{
    // LockHidding (build index 5) is scored by time: BaseTime 100, no item score.
    static Level Start(params float[] angles) => Start("LockHidding", null, angles);

    static Level Start(string scene, System.Action<Level> more, params float[] angles)
    {
        TestGame.Boot();
        Level level = null;
        TestGame.Load(scene, () =>
        {
            level = Level.Build(typeof(GameLogicPuzzle));
            more?.Invoke(level);
            var logic = level.Logic<GameLogicPuzzle>();
            for (int i = 0; i < angles.Length; i++)
            {
                var piece = TestGame.UI((i + 1).ToString(), level.Items, new Vector2(-200 + 150 * i, 0), new Vector2(120, 120),
                    typeof(Image), typeof(Button), typeof(PuzzlePick));
                // A z angle of 0 counts as upright.
                piece.transform.eulerAngles = new Vector3(0, 0, angles[i]);
                piece.GetComponent<Button>().onClick.AddListener(piece.GetComponent<PuzzlePick>().PuzzlePush);
                logic.allActiveItems.Add(piece);
            }
        });
        return level;
    }

    static void Tap(Level level, string piece)
    {
        UnityHost.Click(UnityHost.CenterOf(level.Item(piece)));
        UnityHost.RunSeconds(1f);
    }

    [Fact]
    public void TurningEveryPieceUprightEndsTheLevelWithStarsByTime()
    {
        var level = Start(0f, 270f, 180f);
        level.ItemObjects.AddRange(GameLogicPuzzle.Instance.allActiveItems);
        // puzzlesRot flags each piece: 1 for the upright piece, 0 for the turned ones.
        Assert.Equal(new[] { 1, 0, 0 }, GameLogicPuzzle.Instance.puzzlesRot);
        // An empty entry in the list of pieces is passed over.
        GameLogicPuzzle.Instance.allActiveItems.Add(null);

        // Each tap adds 90 degrees: piece 2 goes from 270 to 0, and piece 3 goes from 180 to 270
        // and then to 0.
        Tap(level, "2");
        Assert.Equal(0f, level.Item("2").transform.eulerAngles.z);
        Tap(level, "3");
        Assert.Equal(270f, level.Item("3").transform.eulerAngles.z);
        Assert.False(GameLogicPuzzle.Instance.endGame);
        Tap(level, "3");

        Assert.True(GameLogicPuzzle.Instance.endGame);
        Assert.True(level.EndScreen.activeSelf);
        // Scored by time, the score lands between 2 and 4 here and still earns 3 stars for build
        // index 5.
        Assert.InRange(AppController.Instance.ScoreValue, 2, 4);
        Assert.Equal(3, AppController.GetStarsForLevel(5));
        TestGame.NoExceptions();
    }

    [Fact]
    public void ThePuzzleHintTurnsOneWrongPieceUpright()
    {
        var level = Start(0f, 90f, 0f);
        // Only the piece at 90 degrees is wrong, so the hint turns it upright, counts one hint and
        // completes the level.
        UnityHost.Click(level.HintButton);
        UnityHost.RunSeconds(2f);
        Assert.Equal(0f, GameLogicPuzzle.Instance.allActiveItems[1].transform.eulerAngles.z);
        Assert.Equal(1, GameButtonsPanel.Instance.countHint);
        Assert.True(level.EndScreen.activeSelf);
    }

    [Fact]
    public void APuzzleWithAnInventorySlotEndsOnlyWhenTheItemIsPlaced()
    {
        RepositoryCatcher repo = null;
        GameObject target = null;
        var level = Start("LockElephant", l =>
        {
            // The tray holds one item named and identified as key; the lock waits for that id and
            // is the tray's only slot.
            repo = l.Tray(1);
            repo.repoItems[0].name = "key";
            repo.repoItems[0].GetComponent<TransNeedEl>().repoID = "key";
            target = TestGame.UI("lock", l.Items, new Vector2(300, 200), new Vector2(80, 80), typeof(Image), typeof(KeyElController));
            target.GetComponent<KeyElController>().waitID = "key";
            repo.slots.Add(target);
        }, 0f, 270f);
        level.ItemObjects.AddRange(GameLogicPuzzle.Instance.allActiveItems);
        Tap(level, "2");
        // The pieces are done, but the end screen waits for the key to be placed.
        Assert.True(GameLogicPuzzle.Instance.endGame);
        Assert.False(level.EndScreen.activeSelf);

        var key = repo.repoItems[0];
        // Drag: the pointer goes to the key, presses, moves to 50 units right of and below the
        // lock's centre, and releases after one frame, which parents the key to the lock.
        UnityHost.PointerMove(UnityHost.CenterOf(key));
        repo.OnMouseDown();
        UnityHost.PointerMove(UnityHost.CenterOf(target) + new Vector2(50, -50));
        UnityHost.Step();
        repo.OnMouseUp();
        Assert.Same(target.transform, key.transform.parent);
        UnityHost.RunSeconds(2.5f);
        Assert.True(level.EndScreen.activeSelf);
        Assert.Equal(3, AppController.GetStarsForLevel(31));
    }
}
