/*
 * Runs one round of a Unity find-the-item scene: it chooses which scene items must be found, hands
 * their translated names to a text panel, makes the matching items clickable, and each frame
 * drives a score-multiplier timer and a penalty for bursts of taps on empty play area.
 * InitGameLogicFind picks selectedItems from a PlayerPrefs counter keyed by the scene build index,
 * appends needItems, shuffles, then calls AddSelectedItemsToTextPanel, which moves items into
 * activeItems while the panel has room. Update reads and writes shared state on
 * AppController.Instance (score, multiplier, touch movement). playedItemsNames collects picture
 * names for SavePlayedItemsToPrefs to store.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using lannebex.domain;

public class GameLogicFind : MonoBehaviour
{
    public bool initOnStart = false;
    public bool isFindImage = false;
    /// <summary>
    /// Set in Awake, so other scripts can only read it after this object has awoken; the last
    /// instance to awake wins.
    /// </summary>
    public static GameLogicFind Instance;

    public List<GameObject> nonselectedItems;
    /// <summary>
    /// Pool for the random pick, and the set that ActivateSelectedItems hides from; its count plus
    /// needItems.Count is stored as the level's maximum played-items count.
    /// </summary>
    public List<GameObject> allActiveItems;
    public List<GameObject> selectedItems;
    /// <summary>
    /// Items already made clickable and listed on the panel; GetSpriteFromSelectedItemsByItemName
    /// searches only this list.
    /// </summary>
    public List<GameObject> activeItems;
    /// <summary>
    /// Picture names used this round; in the random branch it is first replaced by the level's
    /// stored history.
    /// </summary>
    private List<String> playedItemsNames = new List<String>();

    public List<GameObject> needPosition;

    public List<GameObject> panelUIPoint;

    /// <summary>
    /// Always appended to selectedItems, whichever list was chosen, so these items are part of
    /// every round.
    /// </summary>
    public List<GameObject> needItems;
    /// <summary>
    /// Chosen when the scene's PlayerPrefs counter is missing; secondElements and thirdElements go
    /// with counter values 1 and 2. selectedItems then refers to the same list object, so the later
    /// AddRange and RemoveAt calls change that list too.
    /// </summary>
    [SerializeField]
    public List<GameObject> firstElements;

    [SerializeField]
    public List<GameObject> secondElements;

    [SerializeField]
    public List<GameObject> thirdElements;
    public Text score;
    public Text multi;
    public Image timerBar;
    public Text scope;
    public GameObject textPrefab;
    public GameObject TextPanel;
    public GameObject canvas;
    public GameObject black;
    public bool pauseScoreTimer;
    public bool isStartTimer = false;
    public bool isStartClick = false;
    public bool ignoreClickCounting = false;
    public bool isNullItems;
    public bool isEndGame;
    bool isCheckNull = false;
    bool isCheckKey = false;
    public float countClick;
    /// <summary>
    /// Divisor for the timer bar: fillAmount is timeScore / scoreper, so timeScore 2.5 with
    /// scoreper 5 draws a half-full bar.
    /// </summary>
    public float scoreper;
    public float timeScore = 5f;
    public int ItemsToFind;
    /// <summary>
    /// Position in selectedItems of the next item to offer the panel; it persists between calls so
    /// later calls resume where the panel last ran out of room.
    /// </summary>
    public int index;
    public int pointNum;
    public float timeClick = 0;
    public float countBlack;
    public int countBlackScreen;
    public int selectedItemsCount = 10;
    /// <summary>
    /// Together with maxCountPress: six counted taps inside this many seconds trigger the penalty;
    /// fewer, and both counters reset.
    /// </summary>
    public float maxTimeClick = 15f;
    public float maxCountBlack = 3f;
    public int maxCountPress = 6;
    public int countPress = 0;
    int k;
    int j;
    int count = 0;
    /// <summary>
    /// Cached FeaturePreviewHint; Update compares against it so the scope text is rebuilt only when
    /// the value changes.
    /// </summary>
    int keepPreviewHintCount = 0;
    string str;
    /// <summary>
    /// Guards InitGameLogicFind so a second call only rearranges the panel words instead of picking
    /// items again.
    /// </summary>
    bool logicInitialized = false;
    bool isPanorama = false;

    private void Awake()
    {
        Instance = this;
        logicInitialized = false;
    }

    void Start()
    {
        NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : Start()");
        // Checked before InitGameLogicFind runs, so the first timer frames already use the
        // panorama speed.
        if(PanoramaScrollingManager.Instance != null)
            isPanorama = true;

        if(initOnStart)
            InitGameLogicFind();
            
        initCatcher();
    }

    /// <summary>
    /// Uses the parent of the object named "Items" as a full-area tap target. The Button check
    /// stops repeat calls from stacking another Button, BackCatcher and listener; Transition.None
    /// keeps the tap target from tinting when pressed.
    /// </summary>
    private void initCatcher(){
        GameObject items = GameObject.Find("Items");
        if(items != null){
            GameObject TouchCatcher = items.transform.parent.gameObject;

            if(TouchCatcher != null){
                if(TouchCatcher.GetComponent<Button>() == null){
                    Button button = TouchCatcher.AddComponent<Button>();
                    BackCatcher catcher = TouchCatcher.AddComponent<BackCatcher>();
                    button.transition = Selectable.Transition.None;

                    button.onClick.AddListener(() => catcher.OnBackgroundTap());
                }
            }
        }
    }

    public void InitGameLogicFind()
    {
        NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : InitGameLogicFind()");

        // Resets the multiplier step on every call, including the early return for an already
        // initialized round.
        countClick = 0.8f;

        //// Check logic
        if (logicInitialized)
        {
            TextPanelWorker textPanelWorker = TextPanel.GetComponent<TextPanelWorker>();
            textPanelWorker.ArrangeWords();
            return;
        }

        logicInitialized = true;

        AppController.SetMaxPlayedItemsCountForLevel(SceneManager.GetActiveScene().buildIndex, allActiveItems.Count + needItems.Count);

        ItemsToFind = AppController.getLevelParameters(SceneManager.GetActiveScene().name).ItemsToFind;

        // Only UnityException is caught; any other exception leaves the method. After a catch,
        // selectedItems keeps whatever it held, and the empty-list fallback below still applies.
        try
        {
            scope.text = GUIHelper.GetScopeString();
            keepPreviewHintCount = AppController.Instance.nortevikPlayer.FeaturePreviewHint;

            // The counter picks the set: missing means first list, 1 second, 2 third, any other
            // value a random pick. Example: ItemsToFind 12 with 2 needItems asks the random pick
            // for 10 items.
            if (!PlayerPrefs.HasKey("FindGame" + SceneManager.GetActiveScene().buildIndex))
            {
                selectedItems = firstElements;
            }
            else
            {
                if (PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex) == 1)
                {
                    Debug.Log("Scene has been loaded " + PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex) + " times");
                    selectedItems = secondElements;
                }
                else
                {
                    if (PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex) == 2)
                    {
                        Debug.Log("Scene has been loaded " + PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex) + " times");
                        selectedItems = thirdElements;
                    }
                    else
                    {
                        Debug.Log("Add random items to active list");
                        Debug.Log("Scene has been loaded " + PlayerPrefs.GetInt("FindGame" + SceneManager.GetActiveScene().buildIndex) + " times");
                        AddRandomItemsToSelectedItems(ItemsToFind - needItems.Count);
                    }
                }
            }

            NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : selectedItems - " + selectedItems.Count + " elements");
        }
        catch (UnityException e)
        {
            NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : UnityException - " + e.Message);
        }

        // Falls back to a random pick when the chosen list is empty, so a round is not started
        // with only needItems.
        if (selectedItems.Count == 0)
            AddRandomItemsToSelectedItems(ItemsToFind - needItems.Count);

        selectedItems.AddRange(needItems);


        // Snapshot of the round size taken before ActivateSelectedItems starts removing entries;
        // Update treats 0 here as the end of the game.
        selectedItemsCount = selectedItems.Count;
        // Played picture names are added before shuffling, so they do not depend on the shuffled
        // order. A random pick's history stays in the list, and each picture is listed once.
        ItemsHelper.AddUniqueObjectImageNamesToList(playedItemsNames, selectedItems);
        ItemsHelper.RandomizeList(selectedItems);

        // Find corresponding words
        AddSelectedItemsToTextPanel();
    }

    /// <summary>
    /// Each word the panel accepts makes its items clickable by enabling the Button, letting the
    /// CanvasGroup block raycasts and stop ignoring parent groups. Example: with [A,B,B,C] and
    /// index 0, A is added and index becomes 1; both Bs are removed, leaving [A,C], so C is next at
    /// index 1.
    /// </summary>
    public void AddSelectedItemsToTextPanel()
    {
        NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : AddSelectedItemsToTextPanel");
        TextPanelWorker textPanelWorker = TextPanel.GetComponent<TextPanelWorker>();

        // index only moves past single items or words the panel ignored. For a repeated name,
        // ActivateSelectedItems takes every copy out of selectedItems, so the next entry slides
        // into the same index. The loop stops when the panel reports NoFreeSpace or the list runs
        // out.
        if (index < selectedItems.Count)
        {
            TextPanelWorker.AddWordResult addWordResult;
            do
            {
                string itemName = selectedItems[index].gameObject.name;
                string translatedItemName = TranslateWord(selectedItems[index].gameObject.name);
                // The count of same-named entries is passed to the panel so one word can stand for
                // several copies.
                int itemCount = GetSelectedItemCount(itemName);
                addWordResult = textPanelWorker.TryAddWord(itemName, translatedItemName, itemCount);
                
                if (addWordResult == TextPanelWorker.AddWordResult.WasAdded)
                {
                    // A single item stays in selectedItems and is stepped over; copies are removed
                    // instead, which is why index is not advanced there.
                    if(itemCount == 1) {
                        selectedItems[index].gameObject.GetComponent<Button>().interactable = true;
                        selectedItems[index].gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        selectedItems[index].gameObject.GetComponent<CanvasGroup>().ignoreParentGroups = false;
                        activeItems.Add(selectedItems[index].gameObject);
                        index++; // index in the selectedItems count
                    } else {
                        ActivateSelectedItems(itemName);
                    }
                }
                else if (addWordResult == TextPanelWorker.AddWordResult.Ignored)
                    index++; // index in the selectedItems count
            } while (addWordResult != TextPanelWorker.AddWordResult.NoFreeSpace && index < selectedItems.Count);
        }
        // Runs even when no word was added, so the layout is refreshed on every call.
        textPanelWorker.ArrangeWords();
    }

    /// <summary>
    /// Counts entries whose object name matches exactly, skipping null entries; 0 when none match.
    /// </summary>
    private int GetSelectedItemCount(string itemName) {
        int counter = 0;
        for (int i = 0; i < selectedItems.Count; i++) {
            GameObject obj = selectedItems[i];
            if(null != obj && itemName.Equals(obj.gameObject.name)) {
                counter++;
            }
        }

        return counter;
    }

    /// <summary>
    /// Before enabling the copies, hides every pool item that is neither still selected nor already
    /// active; this pass runs on each call.
    /// </summary>
    private void ActivateSelectedItems(string itemName) {
        //Hide all active but not selected elements.
        for (int j = 0; j < allActiveItems.Count; j++) {
            if(!selectedItems.Contains(allActiveItems[j]) && !activeItems.Contains(allActiveItems[j])) {
                allActiveItems[j].SetActive(false);
            }
        }

        NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : ActivateSelectedItems - " + itemName);
        // Walks backwards so RemoveAt does not shift an unvisited entry into the current slot.
        for (int i = selectedItems.Count - 1; i >= 0; i--) {
            GameObject obj = selectedItems[i];
            if(null != obj && itemName.Equals(obj.gameObject.name)) {
                selectedItems[i].gameObject.GetComponent<Button>().interactable = true;
                selectedItems[i].gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                selectedItems[i].gameObject.GetComponent<CanvasGroup>().ignoreParentGroups = false;
                activeItems.Add(selectedItems[i].gameObject);
                selectedItems.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Underscores are stripped only for the lookup key; on a null or empty result the raw name
    /// comes back. Example: "red_ball" is looked up as "redball" and, if missing, "red_ball" is
    /// returned.
    /// </summary>
    public String TranslateWord(string name) {
        str = LanguageController.Instance.GetString(name.Replace("_", string.Empty));
        if (str == null || str == string.Empty) {
            str = name;
        }
        return str;
    }

    void Update()
    {
        if(keepPreviewHintCount != AppController.Instance.nortevikPlayer.FeaturePreviewHint) {
            keepPreviewHintCount = AppController.Instance.nortevikPlayer.FeaturePreviewHint;
            scope.text = GUIHelper.GetScopeString();
        }

        if (selectedItemsCount == 0 && !isEndGame) {
            isEndGame = true;
        }


        // One-time pass: stops at the first null entry, so key items after it stay untouched;
        // isCheckNull keeps it from running again.
        if (isNullItems && !isCheckNull)
        {
            foreach (GameObject g in needItems)
            {
                if (g == null)
                {
                    break;
                }
                else
                {
                    if (g.tag == "key")
                    {
                        g.gameObject.GetComponent<TransNeedEl>().enabled = true;
                    }
                }
            }
            isCheckNull = true;
        }

        
        if (timerBar != null && !pauseScoreTimer && isStartTimer)
        {
            // In panorama scenes the timer drains at a third of real time, so a 5-second timeScore
            // lasts 15 seconds.
            timerBar.fillAmount = (timeScore / scoreper);
            if (isPanorama)
                timeScore -= Time.deltaTime / 3f;
            else
                timeScore -= Time.deltaTime;

            // On expiry the multiplier drops back to 1 and countClick returns to its 0.8 start
            // value.
            if (timeScore <= 0)
            {
                timerBar.fillAmount = 0;
                multi.text = string.Empty;
                countClick = 0.8f;
                isStartTimer = false;
                AppController.Instance.ScoreMultiplierValue = 1;
            }
        }


        // While the black penalty screen is shown, taps are not counted; after maxCountBlack
        // seconds it hides and both tap counters reset.
        if (black.activeSelf)
        {
            countBlack += Time.deltaTime;
            if (countBlack > maxCountBlack)
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : Update - black ends");
                black.SetActive(false);
                countPress = 0;
                timeClick = 0;
            }
        }
        else
        {
            // A tap counts only on button release, outside ignored periods, inside the play area
            // and not over an active item.
            if (Input.GetButtonUp("Fire1") && !ignoreClickCounting && GUIHelper.IsPlayArea(Input.mousePosition) && !GUIHelper.IsActiveItem(Input.mousePosition))
            { 
                // With a mouse the drag distance is measured here; without one, summaryTouchMoving
                // keeps the value set elsewhere. Movement over 10 pixels is treated as a drag and
                // not counted.
                if (Input.mousePresent)
                    AppController.Instance.summaryTouchMoving = Vector3.Distance(Input.mousePosition, AppController.Instance.mouseDownPosition);

                if(AppController.Instance.summaryTouchMoving > 10) {
                    NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : summaryTouchMoving = " + AppController.Instance.summaryTouchMoving);
                }
                else
                {
                    countPress++;
                    NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : Update - countPress = " + countPress);
                }
            }

            // The window starts with the first counted tap and keeps growing until a reset.
            if (countPress > 0)
                timeClick += Time.deltaTime;

            if (timeClick > maxTimeClick && countPress < maxCountPress)
            {
                NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : Update - timer ends && not enought clicks");
                countPress = 0;
                timeClick = 0;
            }

            // countPress is not cleared on the penalty path; the black-screen branch above blocks
            // counting until it ends and resets it. With the score dialog open the taps are
            // dropped without penalty.
            if (countPress >= maxCountPress)
            {
                EndScreenResiser endScreenResiser = FindObjectOfType<EndScreenResiser>();
                if (endScreenResiser != null && endScreenResiser.gameObject.activeSelf)
                {
                    NortevikUtils.NortevikDebugOut("Skip bonus - score dialog is opened");
                    countPress = 0;
                }
                else
                {
                    NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicFind : Update - PlayPenalty");
                    black.SetActive(true);
                    countBlack = 0;
                    countBlackScreen += 1;
                    AppController.Instance.AudioManager.PlayPenalty();
                    AppController.Instance.ScoreValue -= 2000;
                    score.text = AppController.Instance.ScoreValue.ToString();
                    if (timerBar != null)
                    {
                        countClick = 0.8f;
                        multi.text = string.Empty;
                        timerBar.fillAmount = 0;
                        AppController.Instance.ScoreMultiplierValue = 1;
                    }
                }
            }
        }
    }

    /// <summary>
	/// Присваивает полю selectedItems случайные элементы, объекты, картинки которых еще не были играны
	/// </summary>
	/// <param name="maxItems">Кол-во добавляемых элементов</param>
	private void AddRandomItemsToSelectedItems(int maxItems)
    {
        // Clears in place, so a list that selectedItems shares with another field is emptied too.
        selectedItems.Clear();

        playedItemsNames = AppController.GetPlayedItemsForLevel(SceneManager.GetActiveScene().buildIndex);

        //фильтруем элементы по сообтветствию имени картинок в our allActiveItems и playedItemsNames
        //Есть только одна одна картинка с таким именем - попизиции 0
        //Есть две и более одинаковых картинок с равным названием - позиция 1
        List<GameObject> onlyOneElements = new List<GameObject>();
        List<GameObject> manyElements = new List<GameObject>();

        // maxItems must not be negative, since GetRange throws for a negative count.
        ItemsHelper.SplitItemsObjsByImageNames(playedItemsNames, allActiveItems, onlyOneElements, manyElements);

        //если есть элементы в любом списке, то перемешать их
        ItemsHelper.RandomizeList(onlyOneElements);
        ItemsHelper.RandomizeList(manyElements);

        //Если элементов с неиспользованными картинками много
        //то добавляем сколько требуется, 
        //добавляем их испоьзованные картинки в список playedItemsNames
        if (manyElements.Count >= maxItems)
        {
            selectedItems.AddRange(manyElements.GetRange(0, maxItems));
            ItemsHelper.AddUniqueObjectImageNamesToList(playedItemsNames, selectedItems);
        }
        else
        {

            #region Process items that are not enought

            //Объединяем два списка, сначала manyElements потом onlyOneElements
            List<GameObject> mergedList = new List<GameObject>();
            mergedList.AddRange(manyElements);
            mergedList.AddRange(onlyOneElements);

            List<List<GameObject>> duplicateCountItems = new List<List<GameObject>>();
            List<GameObject> singleCountItems = new List<GameObject>();

            // Only the first maxItems of the merged list (or all of a shorter one) are examined,
            // with manyElements first and onlyOneElements after.
            List<GameObject> itemsToLookAtList = mergedList.GetRange(0, Mathf.Min(maxItems, mergedList.Count));

            //Process all other items
            while (itemsToLookAtList.Count > 0)
            {
                // Each pass removes the current item, either alone or with its same-name group,
                // which is what lets the loop end.
                GameObject currentItem = itemsToLookAtList[0];
                //Find all same name items in items list
                String currentItemName = currentItem.name;
                List<GameObject> sameNameItemList = ItemsHelper.GetElementsWithName(mergedList, currentItemName);

                if (sameNameItemList.Count == 1)
                {
                    //Only one item of that name
                    //Add to single
                    singleCountItems.Add(currentItem);
                    //Remove
                    itemsToLookAtList.Remove(currentItem);
                }
                else
                {
                    duplicateCountItems.Add(sameNameItemList);
                    ItemsHelper.RemoveListFromList(itemsToLookAtList, sameNameItemList);
                }


            }

            // Groups are added whole in discovery order until maxItems is reached, so the last
            // group may be cut. Example: maxItems 4, groups [B,B,B] and [D,D], single A: B,B,B,D
            // are taken and A is left out.
            if (duplicateCountItems.Count > 0)
            {
                for (int i = 0; i < duplicateCountItems.Count; ++i)
                    for (int j = 0; j < duplicateCountItems[i].Count; ++j)
                    {
                        if (selectedItems.Count < maxItems)
                            selectedItems.Add(duplicateCountItems[i][j]);
                    }
            }

            // Any shortfall is filled from single-name items in their shuffled order.
            int shortCount = maxItems - selectedItems.Count;
            if (shortCount > 0 && singleCountItems.Count > 0)
            {
                selectedItems.AddRange(singleCountItems.GetRange(0, Mathf.Min(shortCount, singleCountItems.Count)));
            }
            #endregion
            ItemsHelper.AddUniqueObjectImageNamesToList(playedItemsNames, selectedItems);
        }
    }

    /// <summary>
    /// Not called in this file; the caller decides when this round's names are written back.
    /// </summary>
    public void SavePlayedItemsToPrefs()
    {
        AppController.SetPlayedItemsForLevel(SceneManager.GetActiveScene().buildIndex, playedItemsNames);
    }

    /// <summary>
    /// Gets square sprite of item by its name.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="itemName">Item name.</param>
    public Sprite GetSpriteFromSelectedItemsByItemName(string itemName)
    {
        // Returns the first active item with that exact name, or null when the item has not been
        // placed on the panel yet.
        foreach (GameObject go in activeItems)
        {
            if (null != go && go.gameObject.name.Equals(itemName))
            {
                return go.GetComponent<Image>().sprite;
            }
        }

        return null;
    }
}
