/*
 * Tests the key-and-place levels from start to end. Start boots the game and loads a scene whose
 * builder makes a Level with an inventory tray. It turns every tray item into a TransformKeys key
 * whose home is its own slot, and then runs a callback that adds the places. Drop drives one drag
 * from press to release and then lets time run so that glides can finish. The tests assert where
 * each key ends up, which fires or lights are showing, when the end screen appears and what score
 * it shows.
 */
using System.Collections.Generic;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shared by Start, Drop and the tests. xUnit makes a new instance for each test, so these fields
/// never carry over from one test to the next.
/// </summary>
public class KeysTests
{
    Level level;
    RepositoryCatcher repo;
    /// <summary>
    /// Filled in tray order, so keys[i] has repoID ids[i] and repoSlots[i] as its home. places are
    /// added in the order of their waitIDs.
    /// </summary>
    readonly List<GameObject> keys = new List<GameObject>(), places = new List<GameObject>();

    // A tray of keys (TransformKeys) whose home is their tray slot, and places that take them.
    void Start(string scene, System.Action<Level> more, params string[] ids)
    {
        TestGame.Boot();
        // Everything is built inside the scene builder, as Level.Build requires, so the tray and
        // places exist once Load returns.
        TestGame.Load(scene, () =>
        {
            // With a null logic type, Build adds only EndGame to the GameController.
            level = Level.Build(null);
            repo = level.Tray(ids.Length);
            for (int i = 0; i < ids.Length; i++)
            {
                var key = repo.repoItems[i];
                // Removes the TransNeedEl that Tray put on the slot item, so the key carries
                // TransformKeys instead. DestroyImmediate, unlike Destroy, removes it at once,
                // before the new components are added in this same callback.
                Object.DestroyImmediate(key.GetComponent<TransNeedEl>());
                key.AddComponent<CanvasGroup>();
                var tk = key.AddComponent<TransformKeys>();
                tk.repoID = ids[i];
                // The slot is the key's home; the tests check that a key which is let go elsewhere
                // is parented back to repoSlots[i].
                tk.ui = repo.repoSlots[i];
                keys.Add(key);
            }
            // Runs after the tray exists, so the callback can use repo and register places in
            // repo.slots.
            more(level);
        });
    }

    /// <summary>
    /// Presses the key, moves the pointer to the centre of the place and steps one frame. It then
    /// sends OnMouseEnter to the place, releases the key and runs wait seconds so the key's glide
    /// can finish.
    /// </summary>
    void Drop(GameObject key, GameObject place, float wait = 1.5f)
    {
        var tk = key.GetComponent<TransformKeys>();
        tk.OnMouseDown();
        UnityHost.PointerMove(UnityHost.CenterOf(place));
        UnityHost.Step();
        place.SendMessageStandIn("OnMouseEnter");
        tk.OnMouseUp();
        UnityHost.RunSeconds(wait);
    }

    /// <summary>
    /// Keys are in tray order b, a, c, and places wait for a, b, c at x 0, 150 and 300. The right
    /// pairs are therefore keys[1]→places[0], keys[0]→places[1] and keys[2]→places[2].
    /// </summary>
    void Airplane() => Start("Airplane", l =>
    {
        foreach (var id in new[] { "a", "b", "c" })
        {
            var place = TestGame.UI("place_" + id, l.Items, new Vector2(places.Count * 150, 150), new Vector2(80, 80), typeof(Image), typeof(PlaceKeysController));
            place.GetComponent<PlaceKeysController>().waitID = id;
            repo.slots.Add(place);
            places.Add(place);
        }
        foreach (var light in new[] { "orange_light", "pink_light", "green_light" })
            TestGame.UI(light, l.Items, typeof(Image)).GetComponent<Image>().color = new Color(1, 1, 1, 0);
    }, "b", "a", "c");

    [Fact]
    public void KeysGlideIntoPlacesAndTheRightThreeEndTheAirplaneLevel()
    {
        Airplane();
        // Let go over the place from the tray, the key glides in.
        var glider = keys[1].GetComponent<TransformKeys>();
        glider.OnMouseDown();
        places[0].SendMessageStandIn("OnMouseEnter");
        glider.OnMouseUp();
        // Only one frame passes, so keyAtThePlace is already set on release, before the glide has
        // time to finish.
        UnityHost.Step();
        Assert.Same(keys[1], places[0].GetComponent<PlaceKeysController>().keyAtThePlace);

        // A key dropped on the place while the last one still glides in sends that one home.
        Drop(keys[0], places[0], 3f);
        Assert.Same(keys[0], places[0].GetComponent<PlaceKeysController>().keyAtThePlace);
        // keys[0] carries repoID b while places[0] waits for a, yet it still becomes
        // keyAtThePlace, and the key it displaced is back in its slot.
        Assert.Same(repo.repoSlots[1].transform, keys[1].transform.parent);

        keys[1].GetComponent<TransformKeys>().OnMouseDown();
        // Released far from every place, so the key is expected to return to slot 1.
        UnityHost.PointerMove(new Vector2(500, 600));
        UnityHost.Step();
        keys[1].GetComponent<TransformKeys>().OnMouseUp();
        UnityHost.RunSeconds(1.5f);
        Assert.Same(repo.repoSlots[1].transform, keys[1].transform.parent);

        // keys[0] moves on from places[0] to its own place, which frees places[0] for keys[1].
        Drop(keys[0], places[1]);
        Drop(keys[1], places[0]);
        Assert.Same(places[0].transform, keys[1].transform.parent);
        // Two of the three places are right, so the level must not have ended yet.
        Assert.False(level.EndScreen.activeSelf);
        Drop(keys[2], places[2]);
        Assert.True(repo.endGame);
        Assert.Equal(1f, GameObject.Find("orange_light").GetComponent<Image>().color.a, 2);
        Assert.True(level.EndScreen.activeSelf);
        // The score is only checked to fall within 6 to 10.
        Assert.InRange(AppController.Instance.ScoreValue, 6, 10);
        Assert.Equal(2, AppController.GetStarsForLevel(20));
        TestGame.NoExceptions();
    }

    [Fact]
    public void TheInventoryHintCirclesTheFirstEmptyPlaceAndItsKey()
    {
        Airplane();
        // In Level.Build the hint button's click calls GameButtonsPanel.Hits with the timer label.
        level.HintButton.GetComponent<Button>().onClick.Invoke();
        // places[0] is the first place without a key, and keys[1] (repoID a) is its matching key;
        // both get a HintLasso child.
        Assert.NotNull(places[0].transform.Find("HintLasso"));
        Assert.NotNull(keys[1].transform.Find("HintLasso"));
        // After 2.5 seconds the lasso on the place is expected to be gone.
        UnityHost.RunSeconds(2.5f);
        Assert.Null(places[0].transform.Find("HintLasso"));
    }

    [Fact]
    public void EachIngredientLightsFiresAndTheLastOneEndsTheLevel()
    {
        // Captured by the builder lambda, which sets it during Load.
        PlaceIngridientsController pot = null;
        Start("Keys", l =>
        {
            var potObject = TestGame.UI("pot", l.Items, new Vector2(200, 150), new Vector2(150, 150), typeof(Image), typeof(AudioSource), typeof(PlaceIngridientsController));
            pot = potObject.GetComponent<PlaceIngridientsController>();
            // Matches the three ingredient keys below. Four small fires and one big fire are made,
            // and all of them start inactive.
            pot.itemsCount = 3;
            pot.textPanel = l.TextPanel; pot.time = TestGame.Label(potObject, "Clock"); pot.endScreen = l.EndScreen;
            for (int i = 0; i < 4; i++) pot.smallFire.Add(TestGame.UI("smallFire" + i, l.Items));
            pot.bigFire.Add(TestGame.UI("bigFire", l.Items));
            foreach (var f in pot.smallFire) f.SetActive(false);
            pot.bigFire[0].SetActive(false);
        }, "milk", "cocoa", "sugar");
        Assert.Equal("Put all the ingredients in their places.", level.TextPanel.GetComponent<Text>().text);

        Drop(keys[0], pot.gameObject);
        Assert.True(pot.smallFire[1].activeSelf);
        // Taken out and put back, an ingredient counts once: it lights the first fires again.
        keys[0].GetComponent<TransformKeys>().OnMouseDown();
        keys[0].GetComponent<TransformKeys>().OnMouseUp();
        UnityHost.RunSeconds(1.5f);
        Drop(keys[0], pot.gameObject);
        // The second drop of the same ingredient lights smallFire[1] again, as the first drop did,
        // rather than the next pair.
        Assert.True(pot.smallFire[1].activeSelf);
        // A second ingredient within two seconds lights its own fires; each pair goes out in turn.
        Drop(keys[1], pot.gameObject, 1f);
        // With wait 1f this drop falls within two seconds of the last, so the earlier fire is out
        // and smallFire[3] is lit.
        Assert.False(pot.smallFire[1].activeSelf);
        Assert.True(pot.smallFire[3].activeSelf);
        UnityHost.RunSeconds(1.5f);
        Assert.DoesNotContain(pot.smallFire, f => f.activeSelf);
        Assert.False(pot.bigFire[0].activeSelf);

        Drop(keys[2], pot.gameObject);
        Assert.True(pot.bigFire[0].activeSelf);
        Assert.Equal("Well done!", level.TextPanel.GetComponent<Text>().text);
        string elapsed = pot.time.text;
        UnityHost.RunSeconds(3f);
        Assert.True(level.EndScreen.activeSelf);
        // The clock text stays the same over three seconds after the last ingredient, so the clock
        // has stopped.
        Assert.Equal(elapsed, pot.time.text);
        // The end screen's score is parsed as an int and must be 7 or 8.
        Assert.InRange(int.Parse(EndScreenController.Instance.scores.text), 7, 8);

        // A key taken out of the pot and let go goes back to its tray slot.
        keys[2].GetComponent<TransformKeys>().OnMouseDown();
        keys[2].GetComponent<TransformKeys>().OnMouseUp();
        UnityHost.RunSeconds(1.5f);
        Assert.Same(repo.repoSlots[2].transform, keys[2].transform.parent);
        TestGame.NoExceptions();
    }
}

/// <summary>
/// Lets a test send a message by name to each MonoBehaviour on an object.
/// </summary>
static class StandInMessages
{
    /// <summary>What the scene's pointer-enter trigger does: calls the object's OnMouseEnter.</summary>
    public static void SendMessageStandIn(this GameObject g, string message)
    {
        // Type.GetMethod finds only a public method of that name; components without one are
        // skipped by the null-conditional. Invoke passes no arguments, so a method with parameters
        // throws, and GetMethod throws if the name is overloaded.
        foreach (var c in g.GetComponents<MonoBehaviour>())
            c.GetType().GetMethod(message)?.Invoke(c, null);
    }
}
