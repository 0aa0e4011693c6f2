// The dialogs and their prefabs as the scenes hold them, built in code for the tests: the dialog
// canvas, the offer dialog, the shop with its items, and the prefabs AppController instantiates
// (message dialog, rate dialog, promo bonus dialog).
using System.Linq;
using lannebex.domain;
using UnityEngine;
using UnityEngine.UI;

public static class Dialogs
{
    public static GameObject Canvas()
    {
        var c = TestGame.Canvas("DialogCanvas");
        // Sorting order 5 draws the dialog canvas over canvases with a lower order, so dialogs
        // cover the level.
        c.GetComponent<Canvas>().sortingOrder = 5;
        return c;
    }

    /// <summary>A panel that fades: an Image with PanelFadeAnimationScript over an inner "Panel".</summary>
    static GameObject Panel(string name, GameObject parent, params System.Type[] components)
    {
        // With no parent the panel is made as a prefab, with RectTransform listed first; with a
        // parent it is a child stretched to fill that parent.
        var g = parent == null ? UnityHost.Prefab(name, new[] { typeof(RectTransform) }.Concat(components).ToArray())
                               : Level.Stretch(TestGame.UI(name, parent, components));
        // The requested components may already include an Image, and a GameObject holds only one
        // Graphic, so one is added only when missing.
        if (g.GetComponent<Image>() == null) g.AddComponent<Image>();
        // The inner Panel must stay the first child, because WireAppPrefabs reads it back with
        // GetChild(0).
        Level.Stretch(TestGame.UI("Panel", g, typeof(Image)));
        g.AddComponent<PanelFadeAnimationScript>();
        return g;
    }

    /// <summary>A button with a label; each button of a dialog gets its own place in a row.</summary>
    static GameObject Button(GameObject parent, string name)
    {
        // Buttons already under the parent count, inactive ones too, so places follow creation
        // order. Places 0, 1, 2, 3 sit at x = -300, -150, 0, 150, and the 120 width leaves 30
        // between neighbours.
        int place = parent.GetComponentsInChildren<Button>(true).Count(b => b.gameObject != parent);
        var b = TestGame.UI(name, parent, new Vector2(-300 + 150 * place, -300), new Vector2(120, 60), typeof(Image), typeof(Button));
        TestGame.Label(b);
        return b;
    }

    /// <summary>The AppController's prefabs: message dialog, rate dialog, promo bonus dialog.</summary>
    public static void WireAppPrefabs()
    {
        var app = AppController.Instance;
        var dialog = Panel("Dialog", null, typeof(DialogPanelManager));
        var d = dialog.GetComponent<DialogPanelManager>();
        d.titleText = TestGame.Label(dialog, "Title").gameObject;
        d.infoText = TestGame.Label(dialog, "Info").gameObject;
        d.okButton = Button(dialog, "OK");
        d.okButton.GetComponent<Button>().onClick.AddListener(d.OkButton);
        app.DialogPrefab = dialog;

        var rate = Panel("RateDialog", null, typeof(RatePanelManager));
        var r = rate.GetComponent<RatePanelManager>();
        r.Panel = rate.transform.GetChild(0).gameObject;
        r.TextRate = TestGame.Label(rate, "RateText").gameObject;
        r.ButtonRate = Button(rate, "Rate");
        r.ButtonRateLater = Button(rate, "Later");
        r.ButtonRate.GetComponent<Button>().onClick.AddListener(r.Rate);
        r.ButtonRateLater.GetComponent<Button>().onClick.AddListener(r.CloseDialog);
        app.RateDialogPrefab = rate;
        app.hintBonusPanelPrefab = HintBonus(false, false);
    }

    public static GameObject HintBonus(bool instantHint, bool photoHint)
    {
        var bonus = Panel("HintBonus", null, typeof(HintBonusPanelManager));
        var h = bonus.GetComponent<HintBonusPanelManager>();
        h.titleText = TestGame.Label(bonus, "Title").gameObject;
        h.description1Text = TestGame.Label(bonus, "Description").gameObject;
        h.iconImage = TestGame.UI("Icon", bonus, typeof(Image));
        h.iconSprites = Enumerable.Range(0, 10).Select(i => TestGame.Sprite("promo" + i)).ToArray();
        h.showInstantHintBonusDialog = instantHint;
        h.showPhotoHintBonusDialog = photoHint;
        // Buttons take places 0, 1, 2 in this order: Download, No, Close.
        foreach (var (name, call) in new (string, UnityEngine.Events.UnityAction)[] { ("Download", h.DownloadButton), ("No", h.NoButton), ("Close", h.CloseButton) })
            Button(bonus, name).GetComponent<Button>().onClick.AddListener(call);
        return bonus;
    }

    /// <summary>The offer dialog (inactive until opened).</summary>
    public static SuggestDialogManager Suggest(GameObject canvas)
    {
        var g = Panel("Dialog", canvas, typeof(SuggestDialogManager));
        var s = g.GetComponent<SuggestDialogManager>();
        s.Text1 = TestGame.Label(g, "Text1").gameObject;
        s.Text2 = TestGame.Label(g, "Text2").gameObject;
        s.ButtonOk = Button(g, "OK");
        s.ButtonCancel = Button(g, "Cancel");
        s.ButtonOk.GetComponent<Button>().onClick.AddListener(s.ButtonOkPressed);
        s.ButtonCancel.GetComponent<Button>().onClick.AddListener(s.ButtonCancelPressed);
        // Two bonus prefabs, one flagged for the instant hint and one for the photo hint.
        s.instantHintBonusPanelPrefab = HintBonus(true, false);
        s.photoHintBonusPanelPrefab = HintBonus(false, true);
        g.SetActive(false);
        return s;
    }

    /// <summary>The shop (named "Shop", inactive until opened) with five item rows.</summary>
    public static ShopPanelManager Shop(GameObject canvas)
    {
        var g = Panel("Shop", canvas, typeof(ShopPanelManager));
        var s = g.GetComponent<ShopPanelManager>();
        // Close and Restore are made before the item rows. The rows carry Buttons too, so rows
        // made earlier would push these two along the row.
        s.ButtonClose = Button(g, "Close");
        s.ButtonClose.GetComponent<Button>().onClick.AddListener(s.CloseDialog);
        s.ButtonRestore = Button(g, "Restore");
        s.ActivityIndicator = TestGame.UI("ActivityIndicator", g);
        s.instantHintBonusPanelPrefab = HintBonus(true, false);
        s.photoHintBonusPanelPrefab = HintBonus(false, true);
        for (int i = 0; i < 5; i++)
        {
            // Rows sit at y = 200, 100, 0, -100, -200; each is 90 high, leaving 10 between rows.
            var item = TestGame.UI("ShopItem" + i, g, new Vector2(0, 200 - 100 * i), new Vector2(600, 90), typeof(Image), typeof(Button), typeof(ShopItemScript));
            var it = item.GetComponent<ShopItemScript>();
            it.Background = item;
            it.IconImage = TestGame.UI("Icon", item, new Vector2(-250, 0), new Vector2(80, 80), typeof(Image));
            it.Name = TestGame.Label(item, "Name").gameObject;
            it.Description = TestGame.Label(item, "Description").gameObject;
            it.Price = TestGame.Label(item, "Price").gameObject;
            it.PurchasedMark = TestGame.UI("PurchasedMark", item, typeof(Image));
            // Only the row's own Image catches taps, so a tap on its icon or labels still reaches
            // the row's Button.
            foreach (var t in item.GetComponentsInChildren<Graphic>().Where(t => t.gameObject != item)) t.raycastTarget = false;
            // Rows start hidden and enter shopItemsList in order, with ShopItem0 first.
            item.SetActive(false);
            s.shopItemsList.Add(item);
        }
        g.SetActive(false);
        return s;
    }
}
