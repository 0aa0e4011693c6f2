/*
 * Covers what the game offers between and around levels: promo bonus dialogs, the rate dialog,
 * interstitial ads and cross-promotion panels. Start boots with the Amazon store on the chosen
 * runtime platform and wires the app's dialog prefabs. It then runs the optional setup and loads a
 * one-item find level into the named scene. The setup is where prefs such as
 * ScenesPlayedFromLastAD are seeded, so they are in place before the level is loaded. Facts call
 * AppController.MoveToLevel or dialog buttons and read the last opened link through LastUrl.
 * PromoPanel builds the cross-promotion panel that StoryTests also uses.
 */
using System.Linq;
using GoogleMobileAds.Api;
using lannebex.domain;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OffersTests
{
    static Level Start(string scene = "LevelRoom", System.Action before = null, RuntimePlatform platform = RuntimePlatform.WindowsEditor)
    {
        // The Amazon store is what makes the rate dialog open an amzn link.
        TestGame.Boot(platform: platform, store: AndroidSubPlatform.Amazon);
        Dialogs.WireAppPrefabs();
        before?.Invoke();
        UnityHost.SceneBuilders["LoadScreen"] = () => GameStart.BuildEventSystem();
        UnityHost.SceneBuilders["MainMenu"] = () => GameStart.BuildEventSystem();
        Level level = null;
        TestGame.Load(scene, () =>
        {
            level = Level.Build(typeof(GameLogicFind), ("book", "book"));
            level.WireFind("book");
        });
        return level;
    }

    /// <summary>
    /// Null when no link has been opened yet, because of LastOrDefault.
    /// </summary>
    static string LastUrl => Application.OpenedURLs.LastOrDefault();

    [Fact]
    public void LeavingSceneFourOffersThePromoBonusAndDownloadingGivesTheInstantHint()
    {
        Start("LevelRoom2");
        // GooglePlay selects the market link scheme for the download button.
        AppController.Instance.subPlatform = AndroidSubPlatform.GooglePlay;
        // Moving on from LevelRoom2 opens InstantHintBonusDialog instead of changing scene, and
        // click counting is stopped while the dialog is up.
        AppController.Instance.MoveToLevel(5, false);
        UnityHost.Step();
        var bonus = GameObject.Find("InstantHintBonusDialog");
        Assert.NotNull(bonus);
        Assert.Equal("LevelRoom2", SceneManager.GetActiveScene().name);
        TestGame.NoExceptions();
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);
        Assert.Equal("Just now! Download our new hit and get Instant Hint as a reward",
            bonus.GetComponent<HintBonusPanelManager>().description1Text.GetComponent<Text>().text);

        // Download opens the game's store page, turns on FeatureFastHint, stores the game's id in
        // DownloadedGamesID, removes the dialog and restores click counting.
        bonus.GetComponent<HintBonusPanelManager>().DownloadButton();
        UnityHost.Step();
        Assert.Equal("market://details?id=com.zenvozo.find.objects.photohunt", LastUrl);
        Assert.True(AppController.Instance.nortevikPlayer.FeatureFastHint);
        Assert.Equal("com.zenvozo.find.objects.photohunt", PlayerPrefs.GetString("DownloadedGamesID"));
        Assert.Null(GameObject.Find("InstantHintBonusDialog"));
        Assert.False(GameLogicFind.Instance.ignoreClickCounting);

        // The offer is made once per install.
        AppController.Instance.MoveToLevel(5, false);
        // The second move finds the offer already used and goes straight to the load screen.
        UnityHost.RunSeconds(0.5f);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ThePreviewHintBonusOffersTheNextGameAndNoMovesOn()
    {
        // One game id is already stored in DownloadedGamesID, so the preview offer at level 8
        // links a different game.
        Start("LevelLock", () => PlayerPrefs.SetString("DownloadedGamesID", "com.zenvozo.seekandfind.aliceinwonderland"));
        AppController.Instance.subPlatform = AndroidSubPlatform.SamsungGalaxyApps;
        AppController.Instance.MoveToLevel(8, false);
        UnityHost.Step();
        var bonus = GameObject.Find("PhotoHintBonusDialog").GetComponent<HintBonusPanelManager>();
        bonus.DownloadButton();
        Assert.Equal("samsungapps://ProductDetail/com.zenvozo.find.objects.photohunt", LastUrl);
        // The preview reward sets the preview hint count to 13.
        Assert.Equal(13, AppController.Instance.nortevikPlayer.FeaturePreviewHint);

        // A new bonus dialog from the prefab lets No be pressed; it continues the move to level 8
        // through LoadScreen.
        var again = (GameObject)Object.Instantiate(AppController.Instance.hintBonusPanelPrefab);
        again.GetComponent<HintBonusPanelManager>().NoButton();
        UnityHost.RunSeconds(0.5f);
        Assert.Equal(8, AppController.Instance.LevelToLoad);
        Assert.Equal("LoadScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheRateDialogOpensAtTheThresholdAndRateOpensTheStorePage()
    {
        Start(platform: RuntimePlatform.Android);
        // The threshold is 5, the feature_ScenesBetweenRateDialog value that StartTests reads. At
        // 4 nothing opens; at 5 the dialog opens and the count resets to 0.
        AppController.Instance.PlayedLevelsRateCount = 4;
        AppController.Instance.CheckRateDialog();
        Assert.Null(GameObject.Find("RateDialog"));

        AppController.Instance.PlayedLevelsRateCount = 5;
        AppController.Instance.CheckRateDialog();
        var rate = GameObject.Find("DialogCanvas/RateDialog");
        Assert.Equal("Do you enjoy the game? Please rate it!", rate.GetComponent<RatePanelManager>().TextRate.GetComponent<Text>().text);
        Assert.Equal(0, AppController.Instance.PlayedLevelsRateCount);
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);

        // Rate opens the store page for Application.identifier and sets PlayerRatedGame to 1. The
        // dialog is gone after 0.6 seconds and click counting returns.
        UnityHost.Click(rate.GetComponent<RatePanelManager>().ButtonRate);
        Assert.Equal("amzn://apps/android?p=" + Application.identifier, LastUrl);
        Assert.Equal(1, AppController.Instance.PlayerRatedGame);
        UnityHost.RunSeconds(0.6f);
        Assert.False(rate.activeSelf);
        Assert.False(GameLogicFind.Instance.ignoreClickCounting);

        // Once the game is rated, reaching the threshold again opens nothing.
        AppController.Instance.PlayedLevelsRateCount = 5;
        AppController.Instance.CheckRateDialog();
        Assert.False(rate.activeSelf);
    }

    [Fact]
    public void AnAdLoadedOnTheLevelIsShownAndTheLevelLoadsWhenItCloses()
    {
        // With two scenes already counted and ads allowed to load, this move shows an ad and
        // resets the counter to 0.
        Start(before: () => { PlayerPrefs.SetInt("ScenesPlayedFromLastAD", 2); InterstitialAd.AllowAdsToLoad(true); });
        var before = GameLogicFind.Instance;
        AppController.Instance.MoveToLevel(3, true);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal(0, AppController.Instance.ScenesPlayedFromLastAD);
        // Unity's bool conversion on the old logic component tells whether the level is still
        // there; it stays while the ad is open.
        Assert.True(before);
        // Tapping the ad leaves the game; the level loads once the ad is closed.
        InterstitialAd.LeaveShownAd();
        UnityHost.RunSeconds(0.5f);
        Assert.True(before);
        InterstitialAd.CloseShownAd();
        UnityHost.RunSeconds(0.5f);
        // Only closing the ad destroys the old logic and loads LevelRoom again. The new instance
        // is still alive half a second later.
        Assert.False(before);
        Assert.Equal("LevelRoom", SceneManager.GetActiveScene().name);
        var after = GameLogicFind.Instance;
        UnityHost.RunSeconds(0.5f);
        Assert.True(after);
    }

    [Fact]
    public void AFailedAdFallsBackToLowerTiersAndTheLevelLoadsAtOnce()
    {
        // On Android with no ad allowed to load, each request fails, so three requests are logged
        // in turn.
        Start(before: () => PlayerPrefs.SetInt("ScenesPlayedFromLastAD", 2), platform: RuntimePlatform.Android);
        var requests = Debug.Lines.Where(l => l.StartsWith("Answers.LogCustom Request Interstitial")).ToList();
        // Each failure asks for the next tier on the main thread, in the following frame.
        Assert.Equal(new[] { "Answers.LogCustom Request InterstitialHighestAd", "Answers.LogCustom Request InterstitialHighAd", "Answers.LogCustom Request InterstitialLowAd" }, requests);
        var before = GameLogicFind.Instance;
        AppController.Instance.MoveToLevel(3, true);
        UnityHost.RunSeconds(0.5f);
        // With no loaded ad, the level loads at once, and the counter goes from 2 to 3 instead of
        // resetting.
        Assert.False(before);
        Assert.Equal(3, AppController.Instance.ScenesPlayedFromLastAD);

        // No ad is asked for with UnlockNoAds, nor below feature_ScenesBetweenADs.
        Debug.Lines.Clear();
        AppController.Instance.nortevikPlayer.FeatureUnlockNoAds = true;
        AppController.Instance.MoveToLevel(3, true);
        UnityHost.RunSeconds(0.5f);
        Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Answers.LogCustom Request Interstitial"));
    }

    /// <summary>The promo panel as the first screen and the map hold it: its picture inside a frame.</summary>
    public static CrossPromoManager PromoPanel()
    {
        // The panel is stretched over a canvas of its own and fades through
        // PanelFadeAnimationScript.
        var panel = Level.Stretch(TestGame.UI("CrossPromo", TestGame.Canvas("PromoCanvas"), typeof(Image), typeof(CrossPromoManager), typeof(PanelFadeAnimationScript)));
        var frame = TestGame.UI("Frame", panel, typeof(Image));
        var promo = panel.GetComponent<CrossPromoManager>();
        promo.promoImage = TestGame.UI("PromoImage", frame, typeof(Image));
        // Five pictures, promo0 to promo4; the one shown is picked by the game being promoted.
        promo.promoGraphics = Enumerable.Range(0, 5).Select(i => TestGame.Sprite("promo" + i)).ToArray();
        // The frame starts hidden; a shown promo turns it on.
        frame.SetActive(false);
        return promo;
    }

    [Fact]
    public void CrossPromotionOnTheMapShowsAGameNotShownBeforeAndItsButtonOpensTheStore()
    {
        TestGame.Boot();
        // The stored ids are a list where each id ends in a comma; the game shown next is appended
        // the same way.
        PlayerPrefs.SetString("OpenedPromoIDs", "com.zenvozo.hiddenobjectgames.loveromance,");
        CrossPromoManager promo = null;
        TestGame.Load("MainMenu", () => promo = PromoPanel());
        // Two frames let the panel pick a game and show its frame.
        UnityHost.Step(2);
        Assert.True(promo.promoImage.transform.parent.gameObject.activeSelf);
        // The game not yet shown gets picture promo1 and is recorded after the stored id.
        Assert.Equal("promo1", promo.promoImage.GetComponent<Image>().sprite.name);
        Assert.Equal("com.zenvozo.hiddenobjectgames.loveromance,com.zenvozo.holmes,", PlayerPrefs.GetString("OpenedPromoIDs"));

        // AmazonUnderground uses the same amzn link form as Amazon. Pressing the button hides the
        // panel within 0.6 seconds.
        AppController.Instance.subPlatform = AndroidSubPlatform.AmazonUnderground;
        promo.PressPromoButton();
        Assert.Equal("amzn://apps/android?p=com.zenvozo.holmes", LastUrl);
        UnityHost.RunSeconds(0.6f);
        Assert.False(promo.gameObject.activeSelf);
    }

    [Fact]
    public void CrossPromotionOnTheFirstScreenWaitsForSessionsAndHours()
    {
        CrossPromoManager promo = null;
        // In the first session the first screen's camera carries PremenuManager, and the promo
        // stays hidden after four frames.
        TestGame.Boot(scene0: () => { new GameObject("Main Camera", typeof(Camera), typeof(PremenuManager)); promo = PromoPanel(); });
        UnityHost.Step(4);
        Assert.False(promo.gameObject.activeSelf);

        // From the second session on, a promo shows; then it waits two sessions within 12 hours.
        string prefs = PlayerPrefs.FilePath;
        PlayerPrefs.Save();
        for (int session = 2; session <= 5; session++)
        {
            TestGame.Boot(prefs, () => { new GameObject("Main Camera", typeof(Camera), typeof(PremenuManager)); promo = PromoPanel(); });
            UnityHost.Step(4);
            // The promo shows in session 2, is skipped in 3 and 4, and shows again in 5.
            Assert.Equal(session == 2 || session == 5, promo.gameObject.activeSelf);
            PlayerPrefs.Save();
        }
    }
}
