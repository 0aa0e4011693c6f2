// What a level's scene and its prefabs hold, built in code for the tests: the level canvas with the
// items under their touch catcher, the GUI panel with the task panel, the score holder, the black
// screen, the game buttons, the end screen and the stand, and the GameController.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the objects Build creates so that tests reach them without searching the scene. Tray,
/// WireFind and WirePair add to a Level that Build has already made.
/// </summary>
public class Level
{
    /// <summary>
    /// Buttons is the GUI panel object itself, so Tray can get the GUIPanelResizer from it.
    /// GameController carries EndGame and the optional logic component.
    /// </summary>
    public GameObject GameController, LevelCanvas, Items, GuiCanvas, TextPanel, Black, EndScreen, Stand, Buttons, HintButton;
    /// <summary>
    /// Score and Multi are labels under the score holder. Scope is the label inside the scope
    /// button, whose parent is that button.
    /// </summary>
    public Text Score, Multi, Scope;
    public readonly List<GameObject> ItemObjects = new List<GameObject>();

    public T Logic<T>() where T : Component => GameController.GetComponent<T>();
    /// <summary>
    /// Unity's bool conversion skips destroyed items. First throws InvalidOperationException when
    /// no item has that name.
    /// </summary>
    public GameObject Item(string name) => ItemObjects.First(i => i && i.name == name);
    public TextPanelWorker Panel => TextPanel.GetComponent<TextPanelWorker>();

    /// <summary>Builds the level's objects; call inside a scene builder. items: (name, sprite).</summary>
    public static Level Build(Type logic, params (string name, string sprite)[] items)
    {
        var l = new Level();
        new GameObject("Main Camera", typeof(Camera));

        // The nesting is LevelCanvas → LevelPanel → TouchCatcher → Items, each stretched to fill
        // its parent. LevelPanel is the canvas's first child, which GameButtonsScrollBar.rect1
        // picks up later through GetChild(0).
        l.LevelCanvas = TestGame.Canvas("LevelCanvas");
        l.LevelCanvas.AddComponent<ScrollRect>();
        var levelPanel = Stretch(TestGame.UI("LevelPanel", l.LevelCanvas, typeof(Image)));
        var catcher = Stretch(TestGame.UI("TouchCatcher", levelPanel, typeof(Image)));
        l.Items = Stretch(TestGame.UI("Items", catcher));
        // One PopUpScore prefab is shared by every item's PickItem.
        var popUp = UnityHost.Prefab("PopUpScore", typeof(RectTransform), typeof(Text), typeof(AddToScoreScript));
        for (int i = 0; i < items.Length; i++)
        {
            // Items are laid out six to a row, 120 apart. For example, i = 7 gives column 1 and
            // row 1, which is position (-180, 30).
            var item = TestGame.UI(items[i].name, l.Items, new Vector2(-300 + 120 * (i % 6), 150 - 120 * (i / 6)), new Vector2(80, 80),
                typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(Outline), typeof(PickItem));
            item.GetComponent<Image>().sprite = TestGame.Sprite(items[i].sprite);
            // Items start inert: a non-interactable Button does not raise onClick, and the
            // CanvasGroup lets raycasts pass through. The Pick listener only fires once
            // interactable is turned back on.
            item.GetComponent<Button>().interactable = false;
            item.GetComponent<CanvasGroup>().blocksRaycasts = false;
            var pick = item.GetComponent<PickItem>();
            pick.popUpScorePrefab = popUp;
            item.GetComponent<Button>().onClick.AddListener(pick.Pick);
            l.ItemObjects.Add(item);
        }

        l.GuiCanvas = TestGame.Canvas("GuiCanvas");
        // Sorting order 1 draws the GUI canvas in front of a canvas left at order 0.
        l.GuiCanvas.GetComponent<Canvas>().sortingOrder = 1;
        // The GUI panel along the bottom, laid out by GUIPanelResizer from its art (native size
        // 2048 x 286, half of it on a 1024 x 768 screen): the ends, the task area, the buttons.
        var guiPanel = TestGame.UI("GuiPanel", l.GuiCanvas, typeof(Image));
        var guiRect = (RectTransform)guiPanel.transform;
        // The panel is stretched across the full width and pinned to the bottom edge, with a
        // bottom-left pivot.
        guiRect.anchorMin = Vector2.zero; guiRect.anchorMax = new Vector2(1, 0); guiRect.pivot = Vector2.zero; guiRect.sizeDelta = new Vector2(0, 143);
        var resizer = guiPanel.AddComponent<GUIPanelResizer>();
        // The numbers are the parts' native art sizes, which Art gives to their sprites.
        resizer.LeftPart = Art(guiPanel, "LeftPart", 200, 286);
        resizer.CentralPart = Art(guiPanel, "CentralPart", 100, 286);
        resizer.RightPart = Art(guiPanel, "RightPart", 200, 286);
        var right = (RectTransform)resizer.RightPart.transform;
        // The right part is anchored and pivoted at bottom-right; Art leaves every other part at
        // bottom-left.
        right.anchorMin = right.anchorMax = right.pivot = new Vector2(1, 0);
        // The repository is shown in inventory levels only (Tray).
        resizer.RepositoryPanel = Art(guiPanel, "RepositoryPanel", 0, 200);
        ((RectTransform)resizer.RepositoryPanel.transform).sizeDelta = Vector2.zero;
        // Art is given a width of 0 here, so Math.Max makes its sprite 1 wide. The panel stays
        // hidden until Tray shows it.
        resizer.RepositoryPanel.SetActive(false);
        // Label adds the Text under a Scope art button, so l.Scope's parent is the button that
        // resizer.ScopeButton takes below.
        l.Scope = TestGame.Label(Art(guiPanel, "Scope", 120, 120, typeof(Button)));
        l.HintButton = Art(guiPanel, "Hint", 120, 120, typeof(Button));
        resizer.MenuButton = Art(guiPanel, "MenuButton", 120, 120, typeof(Button));
        // A label under the hint button; the hint click passes it to GameButtonsPanel.Hits.
        var timer = TestGame.Label(l.HintButton, "timer");
        l.TextPanel = TestGame.UI("TextPanel", guiPanel, typeof(Text), typeof(TextPanelWorker));
        ((RectTransform)l.TextPanel.transform).pivot = Vector2.zero;
        resizer.ScopeButton = l.Scope.transform.parent.gameObject;
        resizer.HintButton = l.HintButton;
        resizer.TextPanel = l.TextPanel;
        // These are positions and sizes in the art's native pixel space, alongside the native
        // sizes given to Art.
        resizer.NativeCoordsTaskPanel = new Vector2(420, 36);
        resizer.NativeSizeTaskPanel = new Vector2(1300, 200);
        resizer.NativeCoordsScope = new Vector2(1760, 80);
        resizer.NativeCoordsMenuButton = new Vector2(1900, 80);
        resizer.NativeCoordsHintButton = new Vector2(280, 80);
        l.Panel.TextPrefab = TaskEntryPrefab();

        var holder = TestGame.UI("holder", l.GuiCanvas, new Vector2(400, 330), new Vector2(200, 60));
        l.Score = TestGame.Label(holder, "Score");
        l.Multi = TestGame.Label(holder, "Multi");
        l.Black = Stretch(TestGame.UI("black", l.GuiCanvas, typeof(Image)));
        l.Black.SetActive(false);

        // GameButtonsPanel goes on the same object as GUIPanelResizer, so Buttons also serves
        // Tray's lookup.
        l.Buttons = guiPanel;
        var buttons = l.Buttons.AddComponent<GameButtonsPanel>();
        buttons.activityIndicator = TestGame.UI("activityIndicator", l.Buttons);
        buttons.activityIndicator.SetActive(false);
        buttons.photoHintBG = TestGame.UI("PhotoHintBG", l.GuiCanvas, typeof(Image));
        TestGame.UI("Close", buttons.photoHintBG, typeof(Image));
        TestGame.UI("Photo", buttons.photoHintBG, typeof(Image));
        buttons.photoHintBG.SetActive(false);
        buttons.hintImage = TestGame.UI("Icon", l.HintButton, typeof(Image));
        l.Scope.transform.parent.GetComponent<Button>().onClick.AddListener(buttons.OnButtonClickScope);
        // The suggest and shop dialogs share one dialog canvas.
        var dialogs = Dialogs.Canvas();
        buttons.DialogGO = Dialogs.Suggest(dialogs).gameObject;
        buttons.ShopGO = Dialogs.Shop(dialogs).gameObject;
        buttons.scrollMenu = TestGame.UI("ScrollMenu", l.GuiCanvas, new Vector2(0, -500), new Vector2(400, 200), typeof(Image), typeof(Animator), typeof(GameButtonsScrollBar));
        var bar = buttons.scrollMenu.GetComponent<GameButtonsScrollBar>();
        bar.DialogGO = buttons.DialogGO;
        // GetChild(0) is the LevelPanel, which was the first child created under LevelCanvas.
        bar.rect1 = (RectTransform)l.LevelCanvas.transform.GetChild(0);
        TestGame.Set(buttons, "_btnHint", l.HintButton);
        TestGame.Set(buttons, "prefabOval", UnityHost.Prefab("Oval", typeof(RectTransform), typeof(Image)));
        // KeysTests' hint test depends on this listener.
        l.HintButton.GetComponent<Button>().onClick.AddListener(() => buttons.Hits(timer));

        l.EndScreen = Stretch(TestGame.UI("EndScreen", l.GuiCanvas, typeof(Image)));
        var end = l.EndScreen.AddComponent<EndScreenController>();
        end.placeStar = TestGame.UI("Stars", l.EndScreen, typeof(Image));
        end.oneStar = TestGame.Sprite("star1"); end.twoStar = TestGame.Sprite("star2"); end.theerStar = TestGame.Sprite("star3");
        end.scores = TestGame.Label(l.EndScreen, "Scores");
        end.scoreMessage = TestGame.Label(l.EndScreen, "ScoreMessage").gameObject;
        end.endscreenImage = TestGame.UI("EndscreenImage", l.EndScreen, typeof(Image));
        l.EndScreen.AddComponent<EndScreenResiser>().ScoreMessage = end.scoreMessage;
        // The end screen starts hidden, and tests watch it become active.
        l.EndScreen.SetActive(false);
        l.Stand = Stretch(TestGame.UI("Stand", l.GuiCanvas, typeof(Image), typeof(PanelFadeAnimationScript)));
        TestGame.UI("StandImage", l.Stand, typeof(Image));
        l.Stand.SetActive(false);

        l.GameController = new GameObject("GameController");
        // Only a non-null logic type is added. EndGame is added in every case and is given the end
        // screen and the stand.
        if (logic != null) l.GameController.AddComponent(logic);
        var endGame = l.GameController.AddComponent<EndGame>();
        endGame.dialog = l.EndScreen;
        endGame.stand = l.Stand;
        return l;
    }

    /// <summary>The GUI panel's repository as the inventory tray: a slot, an item with TransNeedEl and a lock each.</summary>
    public RepositoryCatcher Tray(int count)
    {
        // Reuses the hidden RepositoryPanel from Build, shows it and sizes it at 120 per slot by
        // 100. For example, count 3 gives 360 × 100.
        var tray = Buttons.GetComponent<GUIPanelResizer>().RepositoryPanel;
        tray.SetActive(true);
        ((RectTransform)tray.transform).sizeDelta = new Vector2(120 * count, 100);
        var repo = tray.AddComponent<RepositoryCatcher>();
        for (int i = 0; i < count; i++)
        {
            // Slots are 120 apart and centred on the tray. For count 3, x = -120, 0, 120.
            var slot = TestGame.UI("slot" + i, tray, new Vector2(-60 * (count - 1) + 120 * i, 0), new Vector2(100, 100));
            var item = TestGame.UI("empty" + i, slot, typeof(Image), typeof(TransNeedEl));
            // The index ties each item to its slot's position; KeysTests swaps this component out.
            item.GetComponent<TransNeedEl>().index = i;
            repo.repoSlots.Add(slot);
            repo.repoItems.Add(item);
            repo.locks.Add(TestGame.UI("lock" + i, slot, typeof(Image)));
        }
        return repo;
    }

    /// <summary>The find level's logic wired to this level's objects.</summary>
    public GameLogicFind WireFind(params string[] firstElements)
    {
        // Build must have been given typeof(GameLogicFind); otherwise GetComponent yields null and
        // the assignments that follow throw.
        var g = Logic<GameLogicFind>();
        g.TextPanel = TextPanel; g.black = Black; g.score = Score; g.multi = Multi; g.scope = Scope;
        // The timer bar sits under the score holder, next to the Score label.
        g.timerBar = TestGame.UI("TimerBar", Score.transform.parent.gameObject, typeof(Image)).GetComponent<Image>();
        g.allActiveItems.AddRange(ItemObjects);
        // Item throws if any of the names is not one of the built items.
        foreach (var n in firstElements) g.firstElements.Add(Item(n));
        return g;
    }

    public GameLogicFindPair WirePair()
    {
        // Needs Build called with typeof(GameLogicFindPair), as WireFind needs its own type.
        var g = Logic<GameLogicFindPair>();
        g.TextPanel = TextPanel; g.black = Black; g.score = Score; g.multi = Multi;
        g.allActiveItems.AddRange(ItemObjects);
        return g;
    }

    /// <summary>
    /// Builds the prefab that TextPanelWorker instantiates for each task entry. Every child fills
    /// the prefab, and the button calls TaskTextPressed.
    /// </summary>
    static GameObject TaskEntryPrefab()
    {
        var p = UnityHost.Prefab("TaskEntry", typeof(RectTransform), typeof(TaskObjectScript));
        var t = p.GetComponent<TaskObjectScript>();
        t.TextObject = Stretch(TestGame.UI("Text", p, typeof(Text), typeof(Animator)));
        t.HighlightObject.Add(Stretch(TestGame.UI("Highlight", p, typeof(Image))));
        t.ImageObject = Stretch(TestGame.UI("Image", p, typeof(Image)));
        t.SmallImageObject = Stretch(TestGame.UI("SmallImage", p, typeof(Image)));
        t.ButtonObject = Stretch(TestGame.UI("Button", p, typeof(Image), typeof(Button)));
        t.ButtonObject.GetComponent<Button>().onClick.AddListener(t.TaskTextPressed);
        return p;
    }

    /// <summary>A part of the GUI panel's art: an image whose sprite has the part's native size.</summary>
    static GameObject Art(GameObject panel, string name, int width, int height, params Type[] more)
    {
        // The Image always comes first, followed by any extra component types. Anchors and pivot
        // are bottom-left, so GUIPanelResizer's native coordinates are measured from that corner.
        var g = TestGame.UI(name, panel, new[] { typeof(Image) }.Concat(more).ToArray());
        var rt = (RectTransform)g.transform;
        rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.zero;
        g.GetComponent<Image>().sprite = TestGame.Sprite(name, Math.Max(width, 1), height);
        return g;
    }

    /// <summary>
    /// Makes the object fill its parent exactly: anchors at the corners, zero size delta and zero
    /// offset.
    /// </summary>
    public static GameObject Stretch(GameObject g)
    {
        var rt = (RectTransform)g.transform;
        rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero; rt.anchoredPosition = Vector2.zero;
        return g;
    }
}
