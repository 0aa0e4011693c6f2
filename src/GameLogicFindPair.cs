/*
 * Sets up and polices a find-the-pairs level apart from the matching itself. The first
 * InitGameLogicFind call merges allActiveItems and needItems and records their image names for
 * SavePlayedItemsToPrefs. It then fills the TextPanelWorker panel with each name's localized word
 * until the panel is full, and makes tappable only the items whose word is on the panel. Later
 * calls just rearrange the words. Update times out the score multiplier and punishes runs of stray
 * taps.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using lannebex.domain;

/// <summary>
/// Game logic of the find-the-pairs levels: the player taps two items with the same picture.
/// PickItem does the matching; this keeps the task panel, the score multiplier timer and the
/// random-tap penalty.
/// </summary>
public class GameLogicFindPair : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other code reaches whichever instance awoke most recently.
    /// </summary>
    public static GameLogicFindPair Instance;

    public List<GameObject> allActiveItems;
    public List<GameObject> activeItems;
    public List<GameObject> panelUIPoint;
    public List<GameObject> needItems;

    // The pending and the just-tapped item of a pair.
    public GameObject oldItem;
    public GameObject newItem;

    public GameObject TextPanel;
    public GameObject black;
    public Text score;
    public Text multi;
    public bool isNullItems;
    public bool isStartTimer = false;
    public bool ignoreClickCounting = false;
    public float countClick;
    public float scoreper;
    public float timeScore = 5f;
    public float timeClick = 0;
    public float countBlack;
    public int countBlackScreen;
    /// <summary>
    /// With the default values, a sixth counted tap within 15 seconds of the first shows the black
    /// screen. If 15 seconds pass with fewer than six taps, the count starts over.
    /// </summary>
    public float maxTimeClick = 15f;
    public float maxCountBlack = 3f;
    public int maxCountPress = 6;
    public int countPress = 0;

    private List<String> playedItemsNames = new List<String>();
    /// <summary>
    /// Reset in Awake, so each loaded instance fills the panel and activeItems only once.
    /// </summary>
    bool logicInitialized = false;

    private void Awake()
    {
        Instance = this;
        logicInitialized = false;
    }

    public void InitGameLogicFind()
    {
        NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFindPair : InitGameLogicFind()");

        countClick = 0.8f;

        TextPanelWorker textPanelWorker = TextPanel.GetComponent<TextPanelWorker>();
        if (logicInitialized)
        {
            textPanelWorker.ArrangeWords();
            return;
        }

        logicInitialized = true;

        List<GameObject> items = new List<GameObject>(allActiveItems);
        items.AddRange(needItems);
        ItemsHelper.AddUniqueObjectImageNamesToList(playedItemsNames, items);

        // Each name goes on the panel once, counted by how many items carry it (two per pair).
        foreach (GameObject item in items)
        {
            // Counts the items that share this name; for example, two items named cup give 2.
            int count = ItemsHelper.GetElementsWithName(items, item.name).Count;
            // Underscores are dropped to form the lookup key, and a null or empty answer falls
            // back to the raw item name.
            string word = LanguageController.Instance.GetString(item.name.Replace("_", string.Empty));
            if (textPanelWorker.TryAddWord(item.name, string.IsNullOrEmpty(word) ? item.name : word, count) == TextPanelWorker.AddWordResult.NoFreeSpace)
            {
                // Stops at the first word that finds no room, so later items get no word even if
                // they would fit.
                break;
            }
        }

        // Only items whose word is on the panel can be tapped.
        foreach (GameObject item in items)
        {
            if (textPanelWorker.GetElementWithName(item.name, false) != null)
            {
                item.GetComponent<Button>().interactable = true;
                item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                item.GetComponent<CanvasGroup>().ignoreParentGroups = false;
                activeItems.Add(item);
            }
        }

        textPanelWorker.ArrangeWords();
    }

    void Update()
    {
        if (isStartTimer)
        {
            timeScore -= Time.deltaTime;

            if (timeScore <= 0)
            {
                multi.text = string.Empty;
                countClick = 0.8f;
                isStartTimer = false;
                AppController.Instance.ScoreMultiplierValue = 1;
            }
        }

        // While the black screen shows, the return below means no taps are counted. After
        // maxCountBlack seconds the screen hides and the tap count and timer restart.
        if (black.activeSelf)
        {
            countBlack += Time.deltaTime;
            if (countBlack > maxCountBlack)
            {
                black.SetActive(false);
                countPress = 0;
                timeClick = 0;
            }
            return;
        }

        // A tap counts only on release, in the play area, not over an active item, and only while
        // ignoreClickCounting is off.
        if (Input.GetButtonUp("Fire1") && !ignoreClickCounting && GUIHelper.IsPlayArea(Input.mousePosition) && !GUIHelper.IsActiveItem(Input.mousePosition))
        {
            // With a mouse, the press-to-release distance is measured here; otherwise the value
            // AppController already holds is used.
            if (Input.mousePresent)
                AppController.Instance.summaryTouchMoving = Vector3.Distance(Input.mousePosition, AppController.Instance.mouseDownPosition);

            // A release more than 10 units from the press point is a drag and not counted.
            if (AppController.Instance.summaryTouchMoving <= 10)
            {
                countPress++;
            }
        }

        if (countPress > 0)
            timeClick += Time.deltaTime;

        if (timeClick > maxTimeClick && countPress < maxCountPress)
        {
            countPress = 0;
            timeClick = 0;
        }

        if (countPress >= maxCountPress)
        {
            // No penalty while the end score dialog is shown.
            EndScreenResiser endScreenResiser = FindObjectOfType<EndScreenResiser>();
            if (endScreenResiser != null && endScreenResiser.gameObject.activeSelf)
            {
                countPress = 0;
            }
            else
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFindPair : Update - PlayPenalty");
                black.SetActive(true);
                countBlack = 0;
                countBlackScreen += 1;
                AppController.Instance.AudioManager.PlayPenalty();
                // For example, a score of 5000 drops to 3000, and the multiplier falls back to 1.
                AppController.Instance.ScoreValue -= 2000;
                score.text = AppController.Instance.ScoreValue.ToString();
                countClick = 0.8f;
                multi.text = string.Empty;
                AppController.Instance.ScoreMultiplierValue = 1;
            }
        }
    }

    public void SavePlayedItemsToPrefs()
    {
        AppController.SetPlayedItemsForLevel(SceneManager.GetActiveScene().buildIndex, playedItemsNames);
    }
}
