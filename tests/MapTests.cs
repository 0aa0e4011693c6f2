/*
 * Tests the map scene, where the level carousel, the level buttons, the title and the dialogs are
 * built in code. Start boots the game for a chosen platform and seeds the saved progress in
 * PlayerPrefs. It then loads MainMenu with a builder that makes five SelectLevel buttons inside a
 * CoverFlowScroll carousel, plus the shop and suggest dialogs. The tests check locks, stars and
 * the last-played mark, and how the carousel snaps. They also cover level loading, the menu
 * buttons and their store pages, the volume sliders across a restart, language choice and closing
 * dialogs with the back key.
 */
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Handles the tests need to the objects that Start's scene builder makes.
    /// </summary>
    class Map
    {
        public CoverFlowScroll Carousel;
        public GameObject[] Buttons;
        public Text Title;
        public ShopPanelManager Shop;
        public SuggestDialogManager Offer;
        public GameObject DialogCanvas;
    }

    // The map scene: the level carousel with its buttons, the title, the dialogs.
    static Map Start(int maxPlayed = 3, int lastPlayed = 3, RuntimePlatform platform = RuntimePlatform.WindowsEditor)
    {
        // The platform is chosen at boot; the menu test uses Android to get the store URLs it
        // asserts.
        TestGame.Boot(platform: platform);
        Dialogs.WireAppPrefabs();
        // These are set before MainMenu loads. With the defaults of 3, buttons 0 to 2 are
        // unlocked, and Stars_L2 shows on button 1, so button n stands for level n + 1.
        PlayerPrefs.SetInt("MaxPlayedLevel", maxPlayed);
        PlayerPrefs.SetInt("LastPlayedGameLevel", lastPlayed);
        PlayerPrefs.SetInt("Stars_L2", 2);
        // Gives the LoadScreen scene a builder, so opening a level can switch to it; the second
        // test asserts that it is the active scene.
        UnityHost.SceneBuilders["LoadScreen"] = () => GameStart.BuildEventSystem();
        var map = new Map();
        TestGame.Load("MainMenu", () =>
        {
            var canvas = TestGame.Canvas("MapCanvas");
            var view = TestGame.UI("SelectLevelScrollView", canvas, new Vector2(0, 0), new Vector2(1024, 400), typeof(Image), typeof(ScrollRect));
            var panel = TestGame.UI("Panel", view, Vector2.zero, new Vector2(200, 300));
            map.Carousel = view.AddComponent<CoverFlowScroll>();
            map.Carousel.scrollPanel = (RectTransform)panel.transform;
            map.Carousel.center = (RectTransform)TestGame.UI("Center", view).transform;
            map.Carousel.spacingBetweenButtons = 20;
            // One inactive indicator is shared by all five buttons.
            var indicator = TestGame.UI("activityIndicator", canvas);
            indicator.SetActive(false);
            map.Buttons = Enumerable.Range(0, 5).Select(n =>
            {
                // All five buttons start at the same spot with the same 200 × 300 size; the
                // carousel test checks where they end up.
                var b = TestGame.UI("Level" + n + "Button", panel, Vector2.zero, new Vector2(200, 300), typeof(Image), typeof(Button), typeof(AudioSource), typeof(SelectLevel));
                var s = b.GetComponent<SelectLevel>();
                s.lockImage = TestGame.UI("Lock", b, typeof(Image));
                s.whiteBackground = TestGame.UI("White", b, typeof(Image));
                s.starsImage = TestGame.UI("Stars", b, typeof(Image));
                s.starsImage.SetActive(false);
                s.activityIndicator = indicator;
                s.oneStar = TestGame.Sprite("one"); s.twoStar = TestGame.Sprite("two"); s.threeStar = TestGame.Sprite("three");
                b.GetComponent<Button>().onClick.AddListener(s.OpenSelectedLevel);
                return b;
            }).ToArray();
            map.Carousel.buttonsArray = map.Buttons;
            map.Title = TestGame.UI("Title", canvas, new Vector2(0, 300), new Vector2(600, 60), typeof(Text), typeof(NewCrossPromoTopTextChanger)).GetComponent<Text>();
            map.DialogCanvas = Dialogs.Canvas();
            map.Shop = Dialogs.Shop(map.DialogCanvas);
            map.Offer = Dialogs.Suggest(map.DialogCanvas);
        });
        return map;
    }

    static SelectLevel Button(Map map, int n) => map.Buttons[n].GetComponent<SelectLevel>();

    [Fact]
    public void LevelButtonsShowLocksStarsAndTheLastPlayedMark()
    {
        var map = Start();
        // With MaxPlayedLevel 3, only the fourth and fifth buttons show a lock.
        Assert.Equal(new[] { false, false, false, true, true }, map.Buttons.Select(b => b.GetComponent<SelectLevel>().lockImage.activeSelf));
        // LastPlayedGameLevel 3 marks button 2. That button has no saved stars, so its stars stay
        // hidden.
        Assert.True(Button(map, 2).whiteBackground.activeSelf);
        Assert.False(Button(map, 1).whiteBackground.activeSelf);
        Assert.Equal("two", Button(map, 1).starsImage.GetComponent<Image>().sprite.name);
        Assert.False(Button(map, 2).starsImage.activeSelf);

        AppController.Instance.OpenAllLevels = true;
        // One frame after OpenAllLevels is set, the last lock is hidden, so the lock state is
        // refreshed while the scene runs.
        UnityHost.Step();
        Assert.False(Button(map, 4).lockImage.activeSelf);
    }

    [Fact]
    public void ALockedLevelShowsTheDialogAndAnOpenOneIsLoaded()
    {
        // The side buttons are tilted: a tap takes the one drawn under it, here the locked fifth.
        var map = Start(4, 4);
        // Lets the carousel run its first frames before the tap.
        UnityHost.Step(3);
        UnityHost.Click(map.Buttons[4]);
        var d = map.DialogCanvas.GetComponentInChildren<DialogPanelManager>();
        Assert.Equal("Level locked", d.titleText.GetComponent<Text>().text);
        Assert.Equal("Finish the previous locations first to open this one.", d.infoText.GetComponent<Text>().text);
        Assert.Equal("OK", d.okButton.GetComponentInChildren<Text>().text);
        d.OkButton();
        UnityHost.RunSeconds(0.6f);
        // Unity's bool conversion of a destroyed component is false, so the dialog is gone after
        // 0.6 seconds.
        Assert.False(d);

        Button(map, 1).OpenSelectedLevel();
        UnityHost.RunSeconds(0.5f);
        // Button 1 loads level 2.
        Assert.Equal(2, AppController.Instance.LevelToLoad);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheCarouselCentresTheLastPlayedLevelAndTheTitleFollows()
    {
        // With lastPlayed 5, the test expects button index 3 to be centred at full scale while its
        // neighbour is scaled down.
        var map = Start(lastPlayed: 5);
        UnityHost.Step(3);
        Assert.Equal(3, map.Carousel.minDistanceButtonIndex);
        Assert.Equal(UnityHost.CenterOf(map.Carousel.center.gameObject).x, UnityHost.CenterOf(map.Buttons[3]).x, 1);
        Assert.Equal(1f, map.Buttons[3].transform.localScale.x, 2);
        Assert.True(map.Buttons[2].transform.localScale.x < 1f);
        Assert.Equal("nortevik_name_HZ", map.Title.text);

        map.Carousel.StartDrag();
        // Buttons 200 wide with 20 spacing sit 220 apart, so button 1 is centred at -220. The
        // released offset of -215 is nearest to that, and the panel is expected to settle at -220
        // after 60 frames.
        map.Carousel.scrollPanel.anchoredPosition = new Vector2(-215, 0);
        map.Carousel.EndDrug();
        UnityHost.Step(60);
        Assert.Equal(1, map.Carousel.minDistanceButtonIndex);
        Assert.Equal(-220f, map.Carousel.scrollPanel.anchoredPosition.x, 1);
        Assert.Equal("nortevik_name_HL", map.Title.text);
    }

    [Fact]
    public void MenuButtonsOpenTheShopPanelsAndStorePagesAndTheFifthOpenUnlocksAll()
    {
        // Android is the platform whose store URLs the asserts below expect.
        var map = Start(platform: RuntimePlatform.Android);
        var menu = new GameObject("Menu", typeof(AudioSource)).AddComponent<MenuButtons>();
        var options = map.Offer.gameObject;
        menu.ShopButton(map.Shop.gameObject);
        Assert.True(map.Shop.gameObject.activeSelf);
        // Three OpenPanel calls leave the levels locked; the fourth call sets OpenAllLevels.
        for (int i = 0; i < 3; i++) menu.OpenPanel(options);
        Assert.False(AppController.Instance.OpenAllLevels);
        menu.OpenPanel(options);
        Assert.True(AppController.Instance.OpenAllLevels);

        menu.BackButton(options);
        UnityHost.RunSeconds(0.6f);
        Assert.False(options.activeSelf);

        menu.LikeButton();
        // Application.OpenedURLs and Application.QuitCalled record what the calls did, so the test
        // can assert them.
        Assert.Equal("market://details?id=" + Application.identifier, Application.OpenedURLs.Last());
        Assert.Equal(1, AppController.Instance.PlayerRatedGame);
        menu.MoreGamesButton();
        Assert.StartsWith("https://play.google.com/store/apps/developer", Application.OpenedURLs.Last());
        menu.ExitButton();
        Assert.True(Application.QuitCalled);
    }

    [Fact]
    public void DraggingAVolumeSliderSetsStoresAndAppliesTheVolume()
    {
        Start();
        var canvas = TestGame.Canvas("OptionsCanvas");
        // Builds a track and a handle inside a UnityHost.Building scope. The start and finish
        // points sit 200 apart, at -100 and +100 on the track.
        GameObject Slider(string name, float y)
        {
            using (UnityHost.Building())
            {
                var track = TestGame.UI(name + "Track", canvas, new Vector2(0, y), new Vector2(200, 40));
                var handle = TestGame.UI(name, canvas, new Vector2(0, y), new Vector2(20, 40), typeof(Image));
                var v = handle.AddComponent<VolumController>();
                v.startPoint = TestGame.UI("Start", track, new Vector2(-100, 0), new Vector2(1, 1));
                v.finishPoint = TestGame.UI("Finish", track, new Vector2(100, 0), new Vector2(1, 1));
                return handle;
            }
        }
        var sound = Slider("SoundSlider", 0);
        var music = Slider("MusicSlider", -100);
        UnityHost.Step();
        // After one frame the sound handle is expected at x 612, where the test's pointer
        // positions are measured.
        Assert.Equal(612f, sound.transform.position.x, 1);

        sound.GetComponent<VolumController>().SoundEnter();
        // The pointer y of 384 here and 284 for music differs by the 100 between the two slider
        // rows.
        UnityHost.PointerDown(new Vector2(462, 384));
        UnityHost.PointerMove(new Vector2(512, 384));
        UnityHost.Step();
        UnityHost.PointerUp();
        // A drag that ends at x 512 gives a volume of 0.5. The value is stored in AppController
        // and PlayerPrefs and applied to the effects source.
        Assert.Equal(0.5f, AppController.Instance.SoundVolume, 2);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundVolume"), 2);
        Assert.Equal(0.5f, AppController.Instance.AudioManager.FoundSource.volume, 2);

        music.GetComponent<VolumController>().MusicEnter();
        UnityHost.PointerDown(new Vector2(425, 284));
        UnityHost.PointerUp();
        Assert.Equal(0f, AppController.Instance.MusicVolume);
        Assert.Equal(0f, AppController.Instance.AudioManager.MenuSource.volume);
        // Setting the music volume leaves the sound volume unchanged.
        Assert.Equal(0.5f, AppController.Instance.SoundVolume, 2);

        var off = TestGame.UI("Off", canvas);
        GameObject button;
        using (UnityHost.Building())
        {
            button = TestGame.UI("MusicButton", canvas);
            button.AddComponent<VolumeSetter>().OffGO = off;
        }
        // The Off marker shows while the music volume is 0.
        Assert.True(off.activeSelf);
        music.GetComponent<VolumController>().MusicEnter();
        UnityHost.PointerDown(new Vector2(610, 284));
        UnityHost.PointerUp();
        // Once the music is at 1, SetOffGO hides the marker.
        button.GetComponent<VolumeSetter>().SetOffGO();
        Assert.Equal(1f, AppController.Instance.MusicVolume);
        Assert.False(off.activeSelf);

        // The volumes stay set after quitting and starting again.
        UnityHost.Quit();
        // Quit, then boot again from the same prefs file, so the volumes must come back from
        // storage.
        TestGame.Boot(PlayerPrefs.FilePath);
        Assert.Equal(1f, AppController.Instance.MusicVolume);
        Assert.Equal(0.5f, AppController.Instance.SoundVolume, 2);
    }

    [Fact]
    public void TheLanguageFollowsTheSystemAndTextsAndImagesTakeIt()
    {
        // Russian maps to ru, and both Swedish and English map to en.
        foreach (var (system, code) in new[] { (SystemLanguage.Russian, "ru"), (SystemLanguage.Swedish, "en"), (SystemLanguage.English, "en") })
        {
            TestGame.Boot(scene0: () => UnityHost.SetSystemLanguage(system));
            Assert.Equal(code, LanguageController.Instance.GetLanguage());
        }
        Text label = null, missing = null;
        Image image = null;
        // This load follows the last boot, which used English, so the texts and images below take
        // the en versions.
        TestGame.Load("MainMenu", () =>
        {
            var canvas = TestGame.Canvas("MapCanvas");
            label = TestGame.UI("Label", canvas, typeof(Text), typeof(TextLocalizationController)).GetComponent<Text>();
            label.GetComponent<TextLocalizationController>().key = "alert_ok";
            missing = TestGame.UI("Missing", canvas, typeof(Text), typeof(TextLocalizationController)).GetComponent<Text>();
            missing.GetComponent<TextLocalizationController>().key = "no_such_key";
            image = TestGame.UI("Logo", canvas, typeof(Image), typeof(LocalizeImagesScript)).GetComponent<Image>();
            image.sprite = TestGame.Sprite("logo");
            image.GetComponent<LocalizeImagesScript>().translatedSprite_en = TestGame.Sprite("logo_en");
            image.GetComponent<LocalizeImagesScript>().translatedSprite_ru = TestGame.Sprite("logo_ru");
        });
        Assert.Equal("OK", label.text);
        // A key with no translation leaves the key itself as the text.
        Assert.Equal("no_such_key", missing.text);
        Assert.Equal("logo_en", image.sprite.name);
    }

    [Fact]
    public void TheBackKeyClosesTheOpenDialogs()
    {
        var map = Start();
        map.Shop.OpenShopDialog();
        map.Offer.OpenDialog(SuggestDialogManager.DialogType.Skip);
        AppController.Instance.PlayedLevelsRateCount = 5;
        // With the rate count at 5, CheckRateDialog puts a RateDialog under the dialog canvas.
        // Find would return null, and the assert would throw, if it were not there.
        AppController.Instance.CheckRateDialog();
        // One Escape press and one second of time are expected to close the shop, the offer and
        // the rate dialog together.
        UnityHost.PressKey(KeyCode.Escape);
        UnityHost.RunSeconds(1f);
        Assert.False(map.Shop.gameObject.activeSelf);
        Assert.False(map.Offer.gameObject.activeSelf);
        Assert.False(map.DialogCanvas.transform.Find("RateDialog").gameObject.activeSelf);
    }
}
