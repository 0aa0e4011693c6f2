/*
 * Tests for the hint features of the find level: the lasso hint with its recharge timer, the
 * preview hint that shows an item's picture, the scope label's text and the two-bubble hint
 * tutorial. Start boots, loads "LevelRoom" with book and pen both in the first set, and runs an
 * optional callback that can add scene objects such as the tutorial panel before the level starts.
 * The tests read the countdown from the hint button's "timer" child and count hints through
 * GameButtonsPanel.
 */
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HintTests
{
    static readonly (string, string)[] Room = { ("book", "book"), ("pen", "pen") };

    static Level Start(System.Action<Level> more = null)
    {
        TestGame.Boot();
        Level level = null;
        TestGame.Load("LevelRoom", () =>
        {
            level = Level.Build(typeof(GameLogicFind), Room);
            level.WireFind("book", "pen");
            // Runs inside the load callback so that extra objects exist when the level starts.
            more?.Invoke(level);
        });
        return level;
    }

    /// <summary>
    /// The countdown label is the hint button's child named "timer".
    /// </summary>
    static Text Timer(Level level) => level.HintButton.transform.Find("timer").GetComponent<Text>();

    [Fact]
    public void TheHintCirclesAnUnfoundItemAndLocksTheButtonForTheTimeout()
    {
        var level = Start();
        UnityHost.Click(level.HintButton);
        // The lasso must sit within one unit of an item that is still active.
        var lasso = GameObject.Find("HintLasso");
        Assert.NotNull(lasso);
        Assert.Contains(GameLogicFind.Instance.activeItems, i => Vector2.Distance(UnityHost.CenterOf(i), lasso.transform.position) < 1f);
        Assert.Equal("00:30", Timer(level).text);
        Assert.Equal(1, GameButtonsPanel.Instance.countHint);
        UnityHost.RunSeconds(1.2f);
        // After 1.2 seconds the level view has scrolled to near its centre, within 0.05, and the
        // timer reads 00:29.
        Assert.True(Vector2.Distance(new Vector2(0.5f, 0.5f), level.LevelCanvas.GetComponent<ScrollRect>().normalizedPosition) < 0.05f);
        Assert.Equal("00:29", Timer(level).text);

        UnityHost.RunSeconds(2f);
        Assert.Null(GameObject.Find("HintLasso"));
        // Tapping while recharging opens the offer dialog instead, and the hint count stays at 1.
        UnityHost.Click(level.HintButton);
        var offer = GameButtonsPanel.Instance.DialogGO;
        Assert.True(offer.activeSelf);
        Assert.Equal("The Hint is recharging; it takes some time", offer.GetComponent<SuggestDialogManager>().Text1.GetComponent<Text>().text);
        Assert.Equal(1, GameButtonsPanel.Instance.countHint);

        // Thirty seconds end the lock and hide the timer, so the next hint makes the count 2.
        UnityHost.RunSeconds(30f);
        Assert.False(Timer(level).gameObject.activeSelf);
        GameButtonsPanel.Instance.Hits(Timer(level));
        Assert.Equal(2, GameButtonsPanel.Instance.countHint);
    }

    [Fact]
    public void TheLockIsShorterWithInstantHintAndInTheTutorial()
    {
        var level = Start();
        // With the fast-hint feature the lock reads 00:04.
        AppController.Instance.nortevikPlayer.FeatureFastHint = true;
        UnityHost.Click(level.HintButton);
        Assert.Equal("00:04", Timer(level).text);

        level = Start(l =>
        {
            // With the tutorial's HintInfoPanel in the scene, the lock reads 00:03.
            var panel = TestGame.UI("HintInfoPanel", l.GuiCanvas, typeof(HintInfoManager));
            var tab = TestGame.UI("HintInfoTab", panel, typeof(Image), typeof(PanelFadeAnimationScript));
            TestGame.UI("Bubble", tab, typeof(Image));
            panel.GetComponent<HintInfoManager>().HintInfo = tab;
        });
        UnityHost.Click(level.HintButton);
        Assert.Equal("00:03", Timer(level).text);
    }

    [Fact]
    public void APreviewHintShowsTheItemsPictureAndUsesOneUp()
    {
        var level = Start();
        // The scope label starts at 3 preview hints; tapping its parent turns panel entries into
        // buttons.
        Assert.Equal("3", level.Scope.text);
        UnityHost.Click(level.Scope.transform.parent.gameObject);
        var entry = level.Panel.GetElementWithName("pen", false).GetComponent<TaskObjectScript>();
        Assert.True(entry.ButtonScript.interactable);
        UnityHost.Click(entry.ButtonObject);

        // The picture is child 1 of the photo background, showing pen's sprite at 96×96.
        var photo = GameButtonsPanel.Instance.photoHintBG.transform.GetChild(1);
        Assert.True(GameButtonsPanel.Instance.photoHintBG.activeSelf);
        Assert.Equal("pen", photo.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector2(96, 96), ((RectTransform)photo).sizeDelta);
        // One preview hint is used, dropping from 3 to 2, and the used entry is no longer
        // tappable.
        Assert.Equal(2, AppController.Instance.nortevikPlayer.FeaturePreviewHint);
        Assert.Equal("2", level.Scope.text);
        Assert.False(entry.ButtonScript.interactable);

        // Without a slide-out menu in the scene the scope button still answers.
        GameButtonsPanel.Instance.scrollMenu = null;
        AppController.Instance.nortevikPlayer.FeaturePreviewHint = 0;
        GameButtonsPanel.Instance.OnButtonClickScope();
        Assert.Equal("Preview hints are used up", GameButtonsPanel.Instance.DialogGO.GetComponent<SuggestDialogManager>().Text1.GetComponent<Text>().text);

        // A panel with no hint button still lists the level's items.
        level = Start(l => l.Buttons.GetComponent<GUIPanelResizer>().HintButton = null);
        Assert.NotNull(level.Panel.GetElementWithName("book", false));
    }

    [Fact]
    public void TheScopeLabelShowsTheCountWithinTwoCharacters()
    {
        // Zero or less shows "-", up to 99 shows the number, and 100 or more shows "+", so the
        // label never passes two characters.
        Assert.Equal("-", GUIHelper.GetScopeString(0));
        Assert.Equal("-", GUIHelper.GetScopeString(-2));
        Assert.Equal("99", GUIHelper.GetScopeString(99));
        Assert.Equal("+", GUIHelper.GetScopeString(100));
    }

    [Fact]
    public void TheHintTutorialShowsBothBubblesOnceAndBlocksClicksMeanwhile()
    {
        GameObject photoTab = null, hintTab = null;
        HintInfoManager manager = null;
        var level = Start(l =>
        {
            var panel = TestGame.UI("HintInfoPanel", l.GuiCanvas, typeof(HintInfoManager));
            manager = panel.GetComponent<HintInfoManager>();
            photoTab = TestGame.UI("PhotoHintInfoTab", panel, typeof(Image), typeof(PanelFadeAnimationScript));
            hintTab = TestGame.UI("HintInfoTab", panel, typeof(Image), typeof(PanelFadeAnimationScript));
            // Both bubbles start hidden; the tutorial must show them itself.
            foreach (var tab in new[] { photoTab, hintTab }) { TestGame.UI("Bubble", tab, typeof(Text)); tab.SetActive(false); }
            manager.PhotoHintInfo = photoTab;
            manager.HintInfo = hintTab;
            manager.BlockToRemove = TestGame.UI("BlockToRemove", panel);
            manager.BlockToActivate = TestGame.UI("BlockToActivate", panel);
        });
        UnityHost.RunSeconds(2.5f);
        // After 2.5 seconds the photo bubble is up, clicks are not counted, and the tutorial is
        // marked shown.
        Assert.True(photoTab.activeSelf);
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);
        Assert.Equal(1, PlayerPrefs.GetInt("HintInfoPanelShown"));
        // A skip one second in leaves the bubble up; a skip 2.5 seconds in hides it within 1.2
        // seconds.
        manager.SkipPhotoHintButton();
        UnityHost.RunSeconds(1f);
        Assert.True(photoTab.activeSelf);
        UnityHost.RunSeconds(1.5f);
        manager.SkipPhotoHintButton();
        UnityHost.RunSeconds(1.2f);
        Assert.False(photoTab.activeSelf);
        UnityHost.RunSeconds(5.5f);
        // The hint bubble follows about 5.5 seconds later; skipping it ends the tutorial and turns
        // click counting back on.
        Assert.True(hintTab.activeSelf);
        UnityHost.RunSeconds(2.5f);
        manager.SkipHintButton();
        UnityHost.RunSeconds(1.2f);
        Assert.False(hintTab.activeSelf);
        Assert.False(GameLogicFind.Instance.ignoreClickCounting);
    }
}
