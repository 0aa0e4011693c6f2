/*
 * Tests for the item tray in find levels. StartFindLevel builds a level whose "book" is stored in
 * the tray under the id "key", a two-slot tray, and a "door" KeyElController that waits for "key";
 * level, repo and target are shared fields that each test sets up through it first.
 * PickKeyIntoTray finds the book and returns the tray item. Drag presses on the item, moves the
 * pointer and releases through the tray's mouse handlers. The tests check when an item may leave
 * the tray, where a drop sends it, and how the hall level ends once the key is slotted.
 */
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests
{
    Level level;
    RepositoryCatcher repo;
    GameObject target;

    // A find level whose "book" goes to the tray as "key", and a target that waits for the key.
    void StartFindLevel(string scene, params string[] items)
    {
        TestGame.Boot();
        TestGame.Load(scene, () =>
        {
            level = Level.Build(typeof(GameLogicFind), items.Select(i => (i, i)).ToArray());
            level.WireFind(items);
            // The tray entry for the found book carries the id "key" rather than the item's own
            // name.
            level.Item("book").GetComponent<PickItem>().repoID = "key";
            repo = level.Tray(2);
            target = TestGame.UI("door", level.Items, new Vector2(300, 150), new Vector2(80, 80), typeof(Image), typeof(KeyElController));
            target.GetComponent<KeyElController>().waitID = "key";
            // The door is registered as a slot target for the tray.
            repo.slots.Add(target);
            TestGame.UI("slotpass", level.Items, typeof(Image));
        });
    }

    GameObject PickKeyIntoTray()
    {
        UnityHost.Click(level.Item("book"));
        // Waits 2.5 seconds for the found item to reach the tray, then returns its first entry.
        UnityHost.RunSeconds(2.5f);
        return repo.repoItems[0];
    }

    void Drag(GameObject item, Vector2 to)
    {
        // The pointer must be over the item when the press starts, or the tray has nothing to pick
        // up.
        UnityHost.PointerMove(UnityHost.CenterOf(item));
        repo.OnMouseDown();
        UnityHost.PointerMove(to);
        UnityHost.Step();
        repo.OnMouseUp();
        // Two seconds let a rejected item return to its slot or an accepted one be taken.
        UnityHost.RunSeconds(2f);
    }

    // The item follows the pointer offset by half its size, so this puts its centre on the target.
    Vector2 OnTarget => UnityHost.CenterOf(target) + new Vector2(50, -50);

    [Fact]
    public void APickedItemLandsInTheTrayAndIsHandedOutOnlyOnceTheTaskIsDone()
    {
        StartFindLevel("LevelRoom", "book", "pen");
        var key = PickKeyIntoTray();
        Assert.Equal("key", key.GetComponent<TransNeedEl>().repoID);
        Assert.Equal("key", key.GetComponent<Image>().sprite.name);
        // The first tray slot is unlocked, and the score label shows a time of the form 00:0N.
        Assert.False(repo.locks[0].activeSelf);
        Assert.Matches(@"^00:0\d$", level.Score.text);

        // While pen is still unfound, pressing on the key does not move it.
        var home = key.transform.position;
        UnityHost.PointerMove(UnityHost.CenterOf(key) + new Vector2(10, 0));
        repo.OnMouseDown();
        Assert.Equal(home, key.transform.position);

        UnityHost.Click(level.Item("pen"));
        UnityHost.RunSeconds(2.5f);
        UnityHost.PointerMove(UnityHost.CenterOf(key) + new Vector2(10, 0));
        repo.OnMouseDown();
        UnityHost.PointerMove(new Vector2(600, 400));
        UnityHost.Step(2);
        // After pen is found, the key follows the pointer offset by half its size: (600, 400) puts
        // it at (550, 450).
        Assert.Equal(new Vector3(550, 450, 0), key.transform.position);
        TestGame.NoExceptions();
    }

    [Fact]
    public void AShortDropSendsTheItemBackAndADropOnTheTargetTakesIt()
    {
        StartFindLevel("LevelRoom", "book");
        var key = PickKeyIntoTray();
        // The same tray with its pivot at its centre.
        var tray = (RectTransform)repo.transform;
        // The tray's pivot moves to its centre and its position shifts by half its size, so the
        // tray stays where it was on screen.
        tray.pivot = new Vector2(0.5f, 0.5f);
        tray.anchoredPosition += new Vector2(tray.rect.width, tray.rect.height) / 2;

        // A drop beside the target, or on a target that waits for another item, goes back to the tray.
        foreach (var (to, waitID) in new[] { (OnTarget + new Vector2(200, 0), "key"), (OnTarget, "lamp") })
        {
            target.GetComponent<KeyElController>().waitID = waitID;
            Drag(key, to);
            Assert.Same(repo.repoSlots[0].transform, key.transform.parent);
            Assert.True(Vector3.Distance(repo.repoSlots[0].transform.position, key.transform.position) <= 1f);
        }

        target.GetComponent<KeyElController>().waitID = "key";
        // With the matching waitID and the drop on the target, the key is taken and destroyed.
        Drag(key, OnTarget);
        Assert.False(key);
    }

    [Fact]
    public void TheHallTakesTheKeyInItsSlotAndThenEnds()
    {
        StartFindLevel("LevelHall", "book");
        var key = PickKeyIntoTray();
        Assert.Equal("Look around the hall: something here opens the way on.", level.TextPanel.GetComponent<Text>().text);
        UnityHost.RunSeconds(4f);
        // Four seconds on, the hall has not ended, because the key is not yet slotted.
        Assert.False(level.EndScreen.activeSelf);

        Drag(key, OnTarget);
        // The key becomes a child of the door and EndGame records the slot; the end screen follows
        // after 3.5 seconds.
        Assert.Same(target.transform, key.transform.parent);
        Assert.True(level.Logic<EndGame>().sloted);
        UnityHost.RunSeconds(3.5f);
        Assert.True(level.EndScreen.activeSelf);
        Assert.Equal(2f, level.LevelCanvas.GetComponent<CanvasScaler>().scaleFactor, 1);
    }
}
