/*
 * Drives the in-game shop and offer dialogs on a two-item find level. Start loads the level and
 * then wires the app's dialog prefabs. Shop, Item and Message look up the shop panel, one entry by
 * its IAP id and the newest dialog under DialogCanvas each time they are read. A purchase ends in
 * an error dialog when there is no internet or no prior StandInStore.AllowNextPurchase call; after
 * that call, the bundle's features turn on. Dialogs close over time, so facts wait with RunSeconds
 * before checking what appears or disappears.
 */
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    static Level Start()
    {
        TestGame.Boot();
        Level level = null;
        TestGame.Load("LevelRoom", () =>
        {
            level = Level.Build(typeof(GameLogicFind), ("book", "book"), ("pen", "pen"));
            level.WireFind("book", "pen");
        });
        Dialogs.WireAppPrefabs();
        return level;
    }

    static ShopPanelManager Shop => GameButtonsPanel.Instance.ShopGO.GetComponent<ShopPanelManager>();
    /// <summary>
    /// First throws if no entry has the id. Message is null when no dialog is left, through
    /// LastOrDefault.
    /// </summary>
    static ShopItemScript Item(string id) => Shop.shopItemsList.Select(i => i.GetComponent<ShopItemScript>()).First(i => i.ItemID == id);
    static DialogPanelManager Message => GameObject.Find("DialogCanvas").GetComponentsInChildren<DialogPanelManager>().LastOrDefault();

    [Fact]
    public void TheShopListsTheIapsMarksOwnedOnesAndShowsTheBonusOnceAfterClosing()
    {
        Start();
        // Setting FeatureSkip before opening is what marks the Skip entry as purchased.
        AppController.Instance.nortevikPlayer.FeatureSkip = true;
        Shop.OpenShopDialog();
        // Five entries are shown, and the restore button stays hidden.
        Assert.Equal(5, Shop.shopItemsList.Count(i => i.activeSelf));
        var fastHint = Item(NortevikPurchasing.IapId_FastHint);
        Assert.Equal("Instant Hint", fastHint.Name.GetComponent<Text>().text);
        Assert.Equal("$0.99", fastHint.Price.GetComponent<Text>().text);
        Assert.Equal("FastHint", fastHint.IconImage.GetComponent<Image>().sprite.name);
        Assert.False(fastHint.IsPurchased);
        Assert.True(Item(NortevikPurchasing.IapId_Skip).IsPurchased);
        Assert.False(Shop.ButtonRestore.activeSelf);
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);

        // Close gives clicks back at once. After 1 second the panel is gone and the instant hint
        // bonus follows; closing a second time brings the photo hint bonus instead.
        UnityHost.Click(Shop.ButtonClose);
        Assert.False(GameLogicFind.Instance.ignoreClickCounting);
        UnityHost.RunSeconds(1f);
        Assert.False(Shop.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("InstantHintBonusDialog"));

        Shop.OpenShopDialog();
        Shop.CloseDialog();
        UnityHost.RunSeconds(1f);
        Assert.NotNull(GameObject.Find("PhotoHintBonusDialog"));
    }

    [Fact]
    public void APurchaseIsDeclinedUnlessTheStoreLetsItThrough()
    {
        Start();
        Shop.OpenShopDialog();
        // Offline, the click opens an error dialog, and OK removes it within 0.6 seconds.
        UnityHost.SetInternet(false);
        UnityHost.Click(Item(NortevikPurchasing.IapId_FastHint).gameObject);
        Assert.Equal("Error", Message.titleText.GetComponent<Text>().text);
        Assert.Equal("No internet connection!", Message.infoText.GetComponent<Text>().text);
        UnityHost.Click(Message.okButton);
        UnityHost.RunSeconds(0.6f);
        Assert.Null(Message);

        UnityHost.SetInternet(true);
        // Online but not let through, the purchase fails, grants nothing and hides the activity
        // indicator.
        UnityHost.Click(Item(NortevikPurchasing.IapId_FastHint).gameObject);
        Assert.Equal("Purchase Failed", Message.titleText.GetComponent<Text>().text);
        Assert.Equal("There was a problem with the payment.", Message.infoText.GetComponent<Text>().text);
        Assert.False(AppController.Instance.nortevikPlayer.FeatureFastHint);
        Assert.False(Shop.ActivityIndicator.activeSelf);
    }

    [Fact]
    public void APurchaseLetThroughTurnsOnTheBundlesFeatures()
    {
        var level = Start();
        // The hint starts its wait timer, which the FastHint purchase removes.
        UnityHost.Click(level.HintButton);
        Assert.True(GameObject.Find("Hint/timer").activeSelf);
        Shop.OpenShopDialog();

        StandInStore.AllowNextPurchase();
        UnityHost.Click(Item(NortevikPurchasing.IapId_FastHint).gameObject);
        Assert.True(AppController.Instance.nortevikPlayer.FeatureFastHint);
        Assert.True(Item(NortevikPurchasing.IapId_FastHint).IsPurchased);
        Assert.Null(GameObject.Find("Hint/timer"));

        StandInStore.AllowNextPurchase();
        Shop.ShopItemClick(NortevikPurchasing.IapId_UnlockNoAds);
        Assert.True(AppController.Instance.nortevikPlayer.FeatureUnlockNoAds);
        // UnlockNoAds also raises MaxPlayedLevel to 34.
        Assert.Equal(34, AppController.Instance.MaxPlayedLevel);

        StandInStore.AllowNextPurchase();
        Shop.ShopItemClick(NortevikPurchasing.IapId_PreviewHintPack);
        // The preview pack grants 13 hints and stays purchasable.
        Assert.Equal(13, AppController.Instance.nortevikPlayer.FeaturePreviewHint);
        Assert.False(Item(NortevikPurchasing.IapId_PreviewHintPack).IsPurchased);

        // Without AllowNextPurchase, the Skip purchase grants nothing.
        Shop.ShopItemClick(NortevikPurchasing.IapId_Skip);
        Assert.False(AppController.Instance.nortevikPlayer.FeatureSkip);
    }

    [Fact]
    public void TheOfferDialogOpensTheShopOrShowsTheBonusOnce()
    {
        Start();
        var offer = GameButtonsPanel.Instance.DialogGO.GetComponent<SuggestDialogManager>();
        // Ok on the preview hint offer opens the shop, and the offer is gone after 1 second.
        offer.OpenDialog(SuggestDialogManager.DialogType.PreviewHint);
        Assert.Equal("Would you like to refill now?", offer.Text2.GetComponent<Text>().text);
        Assert.Equal("Get it!", offer.ButtonOk.GetComponentInChildren<Text>().text);
        UnityHost.Click(offer.ButtonOk);
        Assert.True(Shop.gameObject.activeSelf);
        UnityHost.RunSeconds(1f);
        Assert.False(offer.gameObject.activeSelf);

        // Cancel on the instant hint offer shows its bonus only the first time.
        offer.OpenDialog(SuggestDialogManager.DialogType.FastHint);
        offer.ButtonCancelPressed();
        Assert.NotNull(GameObject.Find("InstantHintBonusDialog"));
        Object.Destroy(GameObject.Find("InstantHintBonusDialog"));
        UnityHost.RunSeconds(1f);
        offer.OpenDialog(SuggestDialogManager.DialogType.FastHint);
        offer.ButtonCancelPressed();
        Assert.Null(GameObject.Find("InstantHintBonusDialog"));

        // Opened again while it still fades out, it stays open and keeps the level's clicks off.
        UnityHost.RunSeconds(0.3f);
        // The reopen comes 0.3 seconds after the last cancel, during the fade.
        offer.OpenDialog(SuggestDialogManager.DialogType.Skip);
        UnityHost.RunSeconds(1f);
        Assert.True(offer.gameObject.activeSelf);
        Assert.True(GameLogicFind.Instance.ignoreClickCounting);
    }
}
