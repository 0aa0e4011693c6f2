/*
 * Checks work done at start and on focus changes. The first fact writes a prefs file in the JSON
 * form PlayerPrefs uses here, each key mapped to a type tag and a string value, boots from it and
 * reads the file back after three seconds. The second fact sets the frame rate and fixed step,
 * then toggles focus.
 */
using System.IO;
using System.Text.Json.Nodes;
using lannebex.domain;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartingTheGameCountsTheSessionStoresTheIapsAndFadesTheMusicIn()
    {
        string prefs = TestGame.NewPrefsFile();
        // Starting from session 2, a rate count of 4 and music volume 0.8: the session becomes 3,
        // the rate count resets to 0 and the music fades toward 0.8.
        File.WriteAllText(prefs, "{\"SessionsCount\":[\"i\",\"2\"],\"PlayedLevelsRateCount\":[\"i\",\"4\"],\"MusicVolume\":[\"f\",\"0.8\"]}");
        TestGame.Boot(prefs);
        float early = AppController.Instance.AudioManager.BackgroundSource.volume;
        UnityHost.RunSeconds(3f);

        var stored = JsonNode.Parse(File.ReadAllText(prefs));
        Assert.Equal("3", (string)stored["SessionsCount"][1]);
        Assert.Equal(0, AppController.Instance.PlayedLevelsRateCount);
        // Each IAP is stored as a JSON string at index 1, and its title matches the catalogue's
        // product.
        foreach (var id in new[] { "IAP_GoldMaster", "IAP_FastHint", "IAP_Skip", "IAP_PreviewHintPack", "IAP_UnlockNoAds" })
        {
            var product = NortevikProduct.NortevikProductFromJSON((string)stored[id][1]);
            Assert.False(string.IsNullOrEmpty(product.Title));
            Assert.Equal(product.Title, AppController.Instance.nortevikPurchasing.productById(id).Title);
        }
        Assert.Equal("5", AppController.Instance.TAGsManager.getTAGsValue(TAGsManager.feature_ScenesBetweenRateDialog));
        Assert.Equal("en", LanguageController.Instance.GetLanguage());
        // Right after boot the volume is still partway up, then reaches 0.75 to 0.8 within three
        // seconds.
        Assert.InRange(early, 0.01f, 0.7f);
        Assert.InRange(AppController.Instance.AudioManager.BackgroundSource.volume, 0.75f, 0.8f);
        TestGame.NoExceptions();
    }

    [Fact]
    public void LosingFocusFreezesTimeAndRegainingItRestoresTheSavedValues()
    {
        TestGame.Boot();
        Application.targetFrameRate = 60;
        Time.fixedDeltaTime = 0.02f;

        // Losing focus sets time scale 0, frame rate 1 and fixed step 0.4. Regaining it restores
        // the 60 and 0.02 set before.
        UnityHost.Focus(false);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, Application.targetFrameRate);
        Assert.Equal(0.4f, Time.fixedDeltaTime, 4);

        UnityHost.Focus(true);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 4);
    }
}
