/*
 * Boots the game, opens a find level and presses the in-level menu, scroll bar and promo buttons,
 * then checks the results. Start boots the game and registers event-system-only builders for
 * LoadScreen and MainMenu. It then loads LevelRoom with a two-item find level and returns it. Each
 * fact calls GameButtonsPanel, GameButtonsScrollBar or NewCrossPromoManager and advances simulated
 * time with UnityHost.RunSeconds before checking the active scene, prefs, audio sources and
 * Animator triggers. Menu reads the trigger history from the scroll menu's Animator, so trigger
 * checks depend on the order of calls within one fact.
 */
using lannebex.domain;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static Level Start()
    {
        TestGame.Boot();
        // The builders are registered before any move, so that Replay, Next and MapInGame find a
        // builder for the scenes they switch to.
        UnityHost.SceneBuilders["LoadScreen"] = () => GameStart.BuildEventSystem();
        UnityHost.SceneBuilders["MainMenu"] = () => GameStart.BuildEventSystem();
        // level is assigned inside the callback passed to TestGame.Load and returned once Load has
        // run.
        Level level = null;
        TestGame.Load("LevelRoom", () =>
        {
            level = Level.Build(typeof(GameLogicFind), ("book", "book"), ("pen", "pen"));
            level.WireFind("book", "pen");
        });
        return level;
    }

    /// <summary>
    /// Read anew on each access, so it always reflects the scroll menu in the current scene.
    /// </summary>
    static Animator Menu => GameButtonsPanel.Instance.scrollMenu.GetComponent<Animator>();

    [Fact]
    public void TheMenuOpensAndClosesAndItsButtonsMoveBetweenLevels()
    {
        Start();
        GameButtonsPanel.Instance.Menu();
        // The 0.6 seconds let the opening run before the second Menu call closes the menu, so
        // Triggers holds menuOpen and then menuClose.
        UnityHost.RunSeconds(0.6f);
        GameButtonsPanel.Instance.Menu();
        Assert.Equal(new[] { "menuOpen", "menuClose" }, Menu.Triggers);

        GameButtonsPanel.Instance.Replay();
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LevelRoom", SceneManager.GetActiveScene().name);
        // Replay stores the level's clip path under BackgroundSourceClip and counts one scene
        // toward the ad counter.
        Assert.Equal("Sounds/england", PlayerPrefs.GetString("BackgroundSourceClip"));
        Assert.Equal(1, AppController.Instance.ScenesPlayedFromLastAD);

        GameButtonsPanel.Instance.Next();
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
        // Next from this level moves toward level 4 through LoadScreen, so LastPlayedLevel and
        // LevelToLoad are both 4 while the load screen is up.
        Assert.Equal(4, AppController.Instance.LastPlayedLevel);
        Assert.Equal(4, AppController.Instance.LevelToLoad);
    }

    [Fact]
    public void TheMenuButtonAfterTheLevelGoesToTheMapAndTheMenuTrack()
    {
        Start();
        GameButtonsPanel.Instance.Replay();
        UnityHost.RunSeconds(3f);
        Assert.Equal("england", AppController.Instance.AudioManager.BackgroundSource.clip.name);
        GameButtonsPanel.Instance.MenuButtonClickAfterLevelEnd();
        UnityHost.RunSeconds(2.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // After 2.5 seconds on the map, the level's background track has stopped and the menu
        // track is close to full volume.
        Assert.False(AppController.Instance.AudioManager.BackgroundSource.isPlaying);
        Assert.True(AppController.Instance.AudioManager.MenuSource.volume > 0.9f);
    }

    [Fact]
    public void TheBackKeyClosesTheOpenMenuAndTheWordHighlight()
    {
        var level = Start();
        GameButtonsPanel.Instance.Menu();
        UnityHost.RunSeconds(0.6f);
        // The menu's animation brings it up to its open place.
        GameButtonsPanel.Instance.scrollMenu.transform.position = new Vector3(
            GameButtonsPanel.Instance.scrollMenu.transform.position.x, AppController.Instance.GUIParams.MainPanelHeight / 2, 0);
        // The scope button highlights the words; Escape then closes the menu, which adds
        // menuClose, and turns the highlighted book entry's button back to non-interactable.
        GameButtonsPanel.Instance.OnButtonClickScope();
        UnityHost.PressKey(KeyCode.Escape);
        Assert.Equal(new[] { "menuOpen", "menuClose" }, Menu.Triggers);
        Assert.False(level.Panel.GetElementWithName("book", false).GetComponent<TaskObjectScript>().ButtonScript.interactable);
    }

    [Fact]
    public void TheMenuBarOpensTheShopGoesToTheMapAndJumpsTimeOnlyWithSkip()
    {
        Start();
        var bar = GameButtonsScrollBar.Instance;
        GameButtonsPanel.Instance.Menu();
        UnityHost.RunSeconds(0.6f);
        bar.ShopInGame();
        Assert.True(GameButtonsPanel.Instance.ShopGO.activeSelf);
        // Opening the shop from the bar also closes the menu, which becomes the second trigger.
        Assert.Equal("menuClose", Menu.Triggers[1]);

        bar.JumpTimeInGame();
        // Without the Skip feature, the jump only opens the offer dialog with this text.
        Assert.Equal("Time Machine is not armed", GameButtonsPanel.Instance.DialogGO.GetComponent<SuggestDialogManager>().Text1.GetComponent<Text>().text);

        // With Skip enabled, the jump keeps LevelRoom for the first 2 seconds and shows LoadScreen
        // for level 4 by 3.5 seconds.
        AppController.Instance.nortevikPlayer.EnableFeature("Skip:Ever");
        bar.JumpTimeInGame();
        UnityHost.RunSeconds(2f);
        Assert.Equal("LevelRoom", SceneManager.GetActiveScene().name);
        UnityHost.RunSeconds(1.5f);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(4, AppController.Instance.LevelToLoad);
        Assert.Equal(1, AppController.Instance.ScenesPlayedFromLastAD);

        // A fresh level with no items is loaded so that MapInGame runs from a new
        // GameButtonsScrollBar instance.
        TestGame.Load("LevelRoom", () => Level.Build(typeof(GameLogicFind)).WireFind());
        GameButtonsScrollBar.Instance.MapInGame();
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ThePromoPanelHidesTheGameAndClosingGivesClicksBackUnlessTheLevelEnded()
    {
        var level = Start();
        var promo = TestGame.UI("Promo", TestGame.Canvas("PromoCanvas"), typeof(Image), typeof(NewCrossPromoManager)).GetComponent<NewCrossPromoManager>();
        // The panel is built in code, so its own object and both canvases are assigned by hand.
        promo.thisPanel = promo.gameObject;
        promo.guiCanvas = level.GuiCanvas;
        promo.LevelCanvas = level.LevelCanvas;
        promo.PressOpenButton();
        Assert.False(level.GuiCanvas.activeSelf);
        Assert.False(level.LevelCanvas.activeSelf);
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);
        // Opening the promo hides both canvases, stops click counting and leaves the menu Animator
        // at idle.
        Assert.Equal("idle", Menu.Triggers[0]);

        promo.PressCloseButton();
        Assert.True(level.GuiCanvas.activeSelf);
        Assert.False(GameLogicFind.Instance.ignoreClickCounting);

        // Once the end screen is active, closing the promo leaves click counting off.
        level.EndScreen.SetActive(true);
        promo.PressOpenButton();
        promo.PressCloseButton();
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);

        // The sub-platform picks the store link scheme; the link checked is the last entry in
        // Application.OpenedURLs.
        AppController.Instance.subPlatform = AndroidSubPlatform.SamsungGalaxyApps;
        promo.PressPromoButton("com.example.other");
        Assert.Equal("samsungapps://ProductDetail/com.example.other", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
    }
}
