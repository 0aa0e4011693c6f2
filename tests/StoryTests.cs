/*
 * Follows the story flow between scenes: the load screen, story text, location scripts, the first
 * Premenu screen and a level's intro. ScriptScreen builds a canvas whose Scene object carries
 * SetupLoadscreenSceneManager, with prefabs for image, text and image-with-text elements. It also
 * adds a LoadSceneAnimationController with a hidden activity indicator. Builders gives MainMenu
 * and three levels event-system-only builders and gives LoadScreen a script screen. StoryScreen
 * replaces that LoadScreen builder with a LoadScreenController and moves to a level. Facts advance
 * time and click to check the active scene, scripted text and stored progress.
 */
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    /// <summary>The scripted screen: a canvas whose scene object plays a script from Images/Map.</summary>
    static LoadSceneAnimationController ScriptScreen(string canvasName = "LoadscreenCanvas")
    {
        var canvas = TestGame.Canvas(canvasName);
        var scene = TestGame.UI("Scene", canvas, typeof(SetupLoadscreenSceneManager), typeof(LoadSceneAnimationController));
        var setup = scene.GetComponent<SetupLoadscreenSceneManager>();
        // Names and plain images share one prefab.
        setup.imagePrefab = UnityHost.Prefab("ImageObject", typeof(RectTransform), typeof(Image), typeof(LoadscreenImageAndTextManager));
        setup.nameImagePrefab = setup.imagePrefab;
        setup.textPrefab = UnityHost.Prefab("TextObject", typeof(RectTransform), typeof(Text), typeof(LoadscreenImageAndTextManager));
        setup.imageWithTextPrefab = UnityHost.Prefab("ImageWithText", typeof(RectTransform), typeof(Image), typeof(LoadscreenImageAndTextManager));
        // The image-with-text prefab carries a child Text that the manager writes into.
        setup.imageWithTextPrefab.GetComponent<LoadscreenImageAndTextManager>().textGO = TestGame.UI("Text", setup.imageWithTextPrefab, typeof(Text));
        var anim = scene.GetComponent<LoadSceneAnimationController>();
        anim.activityIndicator = TestGame.UI("activityIndicator", canvas);
        // The indicator starts hidden.
        anim.activityIndicator.SetActive(false);
        return anim;
    }

    static void Builders()
    {
        UnityHost.SceneBuilders["MainMenu"] = () => GameStart.BuildEventSystem();
        // Every move through LoadScreen gets a script screen.
        UnityHost.SceneBuilders["LoadScreen"] = () => { GameStart.BuildEventSystem(); ScriptScreen(); };
        foreach (var n in new[] { "LevelHall", "LevelRoom", "LevelStation" }) UnityHost.SceneBuilders[n] = () => GameStart.BuildEventSystem();
    }

    [Fact]
    public void MovingToALevelPicksItsMusicAndGoesThroughTheLoadScreen()
    {
        TestGame.Boot();
        Builders();
        // Level 13 selects the station track and counts one scene toward the ad.
        AppController.Instance.MoveToLevel(13, false);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("Sounds/station", PlayerPrefs.GetString("BackgroundSourceClip"));
        Assert.Equal("station", AppController.Instance.AudioManager.BackgroundSource.clip.name);
        Assert.Equal(1, AppController.Instance.ScenesPlayedFromLastAD);
        // LevelStation's location has no script, so the load screen opens it at once.
        Assert.Equal("LevelStation", SceneManager.GetActiveScene().name);
        Assert.Equal(13, AppController.Instance.LastPlayedLevel);

        AppController.Instance.ScoreValue = 500;
        // Loading build index 13 directly records it as the last and highest played level and
        // resets the score from 500 to 0.
        SceneManager.LoadScene(13);
        UnityHost.Step();
        Assert.Equal(13, AppController.Instance.LastPlayedGameLevel);
        Assert.Equal(13, AppController.Instance.MaxPlayedLevel);
        Assert.Equal(0, AppController.Instance.ScoreValue);

        // The last played level, and level 1, load directly.
        AppController.Instance.MoveToLevel(13, false);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LevelStation", SceneManager.GetActiveScene().name);
        // The track is already past half volume.
        Assert.True(AppController.Instance.AudioManager.BackgroundSource.volume > 0.5f);
    }

    [Fact]
    public void TheLastSceneAndTheMapHaveTheirOwnMovesAndSceneTwoMarksTheZoomHint()
    {
        TestGame.Boot(store: AndroidSubPlatform.Amazon);
        Builders();
        // Level 33 plays finalscript through LoadScreen, while 34 goes to MainMenu.
        AppController.Instance.MoveToLevel(33, false);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("finalscript", AppController.Instance.AudioManager.BackgroundSource.clip.name);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(33, AppController.Instance.LevelToLoad);

        AppController.Instance.MoveToLevel(34, false);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        Assert.False(PlayerPrefs.HasKey("ZoomInfoWasShown"));
        // Loading build index 2 sets ZoomInfoWasShown to 1.
        SceneManager.LoadScene(2);
        UnityHost.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("ZoomInfoWasShown"));
    }

    static LoadScreenController StoryScreen(int levelToLoad)
    {
        TestGame.Boot();
        Builders();
        LoadScreenController story = null;
        UnityHost.SceneBuilders["LoadScreen"] = () =>
        {
            GameStart.BuildEventSystem();
            var canvas = TestGame.Canvas("StoryCanvas");
            var g = TestGame.UI("Story", canvas, typeof(AudioSource));
            using (UnityHost.Building())
            {
                story = g.AddComponent<LoadScreenController>();
                story.image = TestGame.UI("Newspaper", canvas, typeof(Image), typeof(Animator));
                story.storyText = TestGame.Label(canvas, "StoryText").gameObject;
            }
        };
        // With level 1 as the last played level, the move to 3 or 33 goes through the story
        // screen.
        PlayerPrefs.SetInt("LastPlayedGameLevel", 1);
        AppController.Instance.MoveToLevel(levelToLoad, false);
        UnityHost.RunSeconds(0.2f);
        return story;
    }

    [Fact]
    public void TheStoryScreenShowsTheLevelsTextAndATapAfterTwoSecondsOpensIt()
    {
        var story = StoryScreen(3);
        // Level 3's story text.
        Assert.Equal("Chapter 2.", story.storyText.GetComponent<Text>().text);
        // A tap before two seconds leaves the load screen; one after them opens LevelRoom.
        UnityHost.Click(new Vector2(500, 400));
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
        UnityHost.RunSeconds(2f);
        UnityHost.Click(new Vector2(500, 400));
        Assert.Equal("LevelRoom", SceneManager.GetActiveScene().name);

        story = StoryScreen(3);
        // Untouched, the story holds until about 19.7 seconds and opens the level by 20.2.
        UnityHost.RunSeconds(19.5f);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LevelRoom", SceneManager.GetActiveScene().name);

        story = StoryScreen(33);
        // Level 33 shows the closing text.
        Assert.Equal("The story is over. Thank you for playing!", story.storyText.GetComponent<Text>().text);
    }

    [Fact]
    public void TheLoadScreenPlaysTheLocationScriptAndOpensTheLevelWhenItEnds()
    {
        TestGame.Boot();
        Builders();
        AppController.Instance.MoveToLevel(3, false);
        UnityHost.RunSeconds(1.5f);
        var anim = Object.FindObjectOfType<LoadSceneAnimationController>();
        // After 1.5 seconds the script has two active elements. The text is fully opaque and
        // anchored by 1024 by 768 reference units: 112/1024 is about 0.109 and 168/768 is 0.219.
        Assert.Equal(2, anim.activeElements.Count);
        var text = anim.activeElements.Single(e => e.GetComponent<Text>() != null);
        Assert.Equal("Chapter 2.", text.GetComponent<Text>().text);
        Assert.Equal(1f, text.GetComponent<Text>().color.a, 3);
        var rt = (RectTransform)text.transform;
        Assert.Equal(112f / 1024, rt.anchorMin.x, 3);
        Assert.Equal(168f / 768, rt.anchorMax.y, 3);

        // The first tap leaves the load screen; a second one second later opens LevelRoom within
        // half a second.
        UnityHost.Click(new Vector2(500, 400));
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
        UnityHost.RunSeconds(1f);
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LevelRoom", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheStartAndFinalScriptsLeadToTheLastLevelAndBackToTheMap()
    {
        // Scene 0 is the start script; a tap after its text opens LevelHall as level 2.
        TestGame.Boot(scene0: () => ScriptScreen(), store: AndroidSubPlatform.Amazon);
        Builders();
        UnityHost.RunSeconds(2.5f);
        var anim = Object.FindObjectOfType<LoadSceneAnimationController>();
        Assert.Equal("A letter arrives: the adventure begins.", anim.activeElements.Single(e => e.GetComponent<Text>() != null).GetComponent<Text>().text);
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LevelHall", SceneManager.GetActiveScene().name);
        Assert.Equal(2, AppController.Instance.LastPlayedLevel);

        // The final script for level 33 leads back to MainMenu on a tap.
        AppController.Instance.MoveToLevel(33, false);
        UnityHost.RunSeconds(2.5f);
        anim = Object.FindObjectOfType<LoadSceneAnimationController>();
        Assert.Equal("The story is over. Thank you for playing!", anim.activeElements.Single(e => e.GetComponent<Text>() != null).GetComponent<Text>().text);
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(1f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheFirstScreenMovesOnAfterThePromoATapOrTenSeconds()
    {
        PremenuManager premenu = null;
        void Premenu(bool promo)
        {
            // From the second session on, the first screen shows the promo.
            string prefs = TestGame.NewPrefsFile();
            // SessionsCount 1 in a new prefs file; Boot counts the session, making this the
            // second.
            System.IO.File.WriteAllText(prefs, "{\"SessionsCount\":[\"i\",\"1\"]}");
            TestGame.Boot(prefs, scene0: () =>
            {
                var cam = new GameObject("Main Camera", typeof(Camera));
                using (UnityHost.Building())
                {
                    premenu = cam.AddComponent<PremenuManager>();
                    premenu.activityIndicator = TestGame.UI("activityIndicator", TestGame.Canvas("PremenuCanvas"));
                    if (promo) premenu.crossPromoPanel = OffersTests.PromoPanel().gameObject;
                }
            });
            Builders();
        }

        Premenu(false);
        // A tap at once still leaves Premenu after 1.5 seconds.
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(1.5f);
        Assert.Equal("Premenu", SceneManager.GetActiveScene().name);
        UnityHost.RunSeconds(1f);
        // Three taps and the timer load the next scene once.
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(1.5f);
        Assert.Equal("LevelHall", SceneManager.GetActiveScene().name);
        Assert.Equal(2, AppController.Instance.LevelToLoad);
        Assert.Equal(1, AppController.Instance.ScenesPlayedFromLastAD);

        // From the first screen straight to the menu, its music already playing.
        Premenu(false);
        AppController.Instance.MoveToLevel(1, false);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        TestGame.NoExceptions();

        // Without a tap, Premenu holds through 10.5 seconds and opens LevelHall by 11.5.
        Premenu(false);
        UnityHost.RunSeconds(10.5f);
        Assert.Equal("Premenu", SceneManager.GetActiveScene().name);
        UnityHost.RunSeconds(1f);
        Assert.Equal("LevelHall", SceneManager.GetActiveScene().name);

        Premenu(true);
        UnityHost.RunSeconds(3f);
        // With the promo open, a tap does nothing; after the promo is closed, a tap moves on.
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(1.5f);
        Assert.Equal("Premenu", SceneManager.GetActiveScene().name);
        premenu.crossPromoPanel.GetComponent<CrossPromoManager>().PressCloseButton();
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(1.5f);
        Assert.Equal("LevelHall", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ALevelsIntroKeepsClicksOffThenOpensTheLevelAndTheZoomHint()
    {
        TestGame.Boot();
        // With a 1024 by 968 screen, each border is 100 units high: the 200 units beyond a 768
        // height, split between top and bottom.
        UnityHost.SetScreen(1024, 968, 96f);
        Level level = null;
        LoadSceneAnimationController intro = null;
        ZoomInfoManager zoom = null;
        // LevelRoom is built with the find level, an intro script canvas with top and bottom
        // borders, and a fading zoom info panel.
        UnityHost.SceneBuilders["LevelRoom"] = () =>
        {
            GameStart.BuildEventSystem();
            level = Level.Build(typeof(GameLogicFind), ("book", "book"));
            level.WireFind("book");
            intro = ScriptScreen("PresceneScriptCanvas");
            var borders = intro.gameObject.AddComponent<BorderResiser>();
            borders.borders = new[] { TestGame.UI("BorderTop", intro.transform.parent.gameObject), TestGame.UI("BorderBottom", intro.transform.parent.gameObject) };
            var panel = Level.Stretch(TestGame.UI("ZoomInfoPanel", level.GuiCanvas, typeof(Image)));
            var group = TestGame.UI("ZoomGroup", panel);
            zoom = panel.AddComponent<ZoomInfoManager>();
            panel.AddComponent<PanelFadeAnimationScript>();
            zoom.zoomImage = TestGame.UI("ZoomImage", group, typeof(Image));
            zoom.zoomText = TestGame.Label(group, "ZoomText").gameObject;
            zoom.scrollImage = TestGame.UI("ScrollImage", group, typeof(Image));
            zoom.nextButton = TestGame.UI("Next", group, typeof(Image), typeof(Button));
            zoom.closeButton = TestGame.UI("Close", group, typeof(Image), typeof(Button));
            zoom.wheelZoom = TestGame.Sprite("wheel");
            zoom.touchZoom = TestGame.Sprite("touch");
        };
        // Level 3 is the last played level, so the move loads LevelRoom directly and its intro
        // plays with clicks off.
        PlayerPrefs.SetInt("LastPlayedGameLevel", 3);
        AppController.Instance.MoveToLevel(3, false);
        UnityHost.RunSeconds(2.5f);
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);
        Assert.Equal(100f, ((RectTransform)intro.GetComponent<BorderResiser>().borders[0].transform).sizeDelta.y, 1);
        Assert.False(intro.isAnimationEnded);

        // A tap ends the intro and opens the zoom hint. The intro canvas is hidden 1.2 seconds
        // later, and the hint shows the wheel picture.
        UnityHost.Click(new Vector2(500, 400));
        UnityHost.RunSeconds(0.3f);
        Assert.True(intro.isAnimationEnded);
        Assert.True(zoom.gameObject.activeSelf);
        UnityHost.RunSeconds(1.2f);
        Assert.False(intro.transform.parent.gameObject.activeSelf);
        Assert.Equal("wheel", zoom.zoomImage.GetComponent<Image>().sprite.name);
        Assert.Equal("You can zoom in", zoom.zoomText.GetComponent<Text>().text);

        UnityHost.RunSeconds(1.5f);
        // A scroll-wheel move closes the zoom hint and gives clicks back to the level.
        UnityHost.SetAxis("Mouse ScrollWheel", 0.1f);
        UnityHost.RunSeconds(1.2f);
        Assert.False(zoom.gameObject.activeSelf);
        Assert.False(GameLogicFind.Instance.ignoreClickCounting);
    }
}
