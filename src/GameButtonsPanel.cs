/*
 * Drives the in-level button panel: a slide-out menu, level navigation, timed hints and picture
 * previews. Start works out the level kind from which game-logic component sits on the
 * GameController object, and Hits branches on that kind to pick a target, circle it with a lasso
 * prefab and scroll the view toward it. Once useHints is set, the hint image is made transparent
 * and HintBlockTimer counts timeout down once a second, then calls StopsHintBlockTimer to unlock
 * the button. Pressing the hint button while it is locked opens the fast-hint offer instead. The
 * preview button toggles word highlighting in the text panel, and textItemClick then spends one
 * preview and shows the chosen item's sprite over photoHintBG.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameButtonsPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awoken panel is the one other code reaches through this
    /// field.
    /// </summary>
    public static GameButtonsPanel Instance;

    [SerializeField] private GameObject prefabOval;

    private GameObject hintObj;

    /// <summary>
    /// The single-object lasso from DoHintObj, kept so DeleteOval and HintAdjustment can reach it;
    /// two-object lassos are not stored here.
    /// </summary>
    private GameObject tmpOval;

    [SerializeField] public GameObject scrollMenu;

    [SerializeField] public GameObject photoHintBG;

    [SerializeField] private GameObject _btnHint;

    public GameObject DialogGO;
    public GameObject ShopGO;

    private Sprite _spriteEnableHint;

    public GameObject hintImage;

    public Sprite hintButtonEmptySprite;

    public Sprite hintButtonSprite;

    public GameObject activityIndicator;

    private Text lightText;

    private Vector3 startPos;

    private Vector3 needPos;

    public Sprite sprite;
    private Image img;

    private float startRotate;
    private int endRotate;
    /// <summary>
    /// Incremented once per hint that sets useHints; nothing in this class reads it back.
    /// </summary>
    public int countHint;
    /// <summary>
    /// Incremented each time a preview item is chosen in textItemClick.
    /// </summary>
    public int countScope;

    /// <summary>
    /// True while the slide-out menu is open, or is opening; MenuOpenOrClose flips it on each
    /// accepted tap.
    /// </summary>
    public bool pressMission;

    /// <summary>
    /// moveScrollBar blocks menu taps for the half second of MoveScrollBar; lightItem records
    /// whether the text panel words are highlighted.
    /// </summary>
    private bool moveScrollBar, lightItem;

    public enum HintsType
    {
        find,
        puzzle,
        difference,
        findpair,
        other
    };

    public HintsType hintsType;

    /// <summary>
    /// Hint lock: Hits gives a hint only while this is false, and StopsHintBlockTimer clears it
    /// when the countdown ends.
    /// </summary>
    private bool useHints;

    /// <summary>
    /// Seconds left on the hint lock; HintBlockTimer decrements it, so its value changes while the
    /// countdown runs.
    /// </summary>
    public int timeout;

    /// <summary>
    /// Set only for PickItem targets, so HintAdjustment knows which object to re-centre the lasso
    /// on.
    /// </summary>
    private GameObject hintedObject;
    
    /// <summary>
    /// Last screen size seen by Update; both start at 0, so the first Update always calls
    /// HintAdjustment.
    /// </summary>
    private float _ScreenWidth;
    private float _ScreenHeight;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (scrollMenu != null)
        {
            // startPos is read after the resizer runs, so any repositioning the resizer does is
            // included in the closed position.
            var popupMenuPanelResizer = scrollMenu.GetComponent<PopupMenuPanelResizer>();
            if (null != popupMenuPanelResizer)
            {
                popupMenuPanelResizer.InitPopupMenuPanelResizer();
            }

            startPos = scrollMenu.transform.position;

            // Open position keeps the menu's x and puts its y at half the main panel height.
            needPos = new Vector3
                (
                    scrollMenu.transform.position.x,
                    lannebex.domain.AppController.Instance.GUIParams.MainPanelHeight / 2,
                    0
                );

            _spriteEnableHint = _btnHint.GetComponent<Image>().sprite;
        }

        // Without a GameController object the level is treated as "other", which Hits handles as a
        // key-and-lock repository scene.
        var go = GameObject.Find("GameController");
        if (go == null)
        {
            hintsType = HintsType.other;
            return;
        }

        // Checked in this order, so a controller carrying more than one logic component is classed
        // by the first match, with find first.
        if (go.GetComponent<GameLogicFind>() != null)
            hintsType = HintsType.find;
        else if (go.GetComponent<GameLogicPuzzle>() != null)
            hintsType = HintsType.puzzle;
        else if (go.GetComponent<GameLogicFindPair>() != null)
            hintsType = HintsType.findpair;
        else if (go.GetComponent<GameLogicDifference>() != null)
            hintsType = HintsType.difference;
        else
            hintsType = HintsType.other;
    }

    void Update()
    {
        // Polled every frame because nothing here is notified of a resolution or orientation
        // change.
        if(_ScreenWidth != Screen.width || _ScreenHeight != Screen.height)
        {
            HintAdjustment();
        }
    }
    
    void HintAdjustment()
    {
        _ScreenWidth = Screen.width;
        _ScreenHeight = Screen.height;

        // Only PickItem lassos are siblings of their target, so only they need re-centring; other
        // lassos are children and move with it.
        if (hintedObject != null && tmpOval != null)
        {
            tmpOval.GetComponent<RectTransform>().position =
                new Vector3(hintedObject.GetComponent<RectTransform>().position.x,
                hintedObject.GetComponent<RectTransform>().position.y, 1);
        }
    }
    
    void OnApplicationQuit()
    {
        NortevikUtils.NortevikDebugOut("***** GameButtonPanel:OnApplicationQuit");
        // Stops the menu, hint-timer, scroll and puzzle-rotation coroutines started by this
        // component.
        StopAllCoroutines();
    }

#region MENU BUTTON EVENTS

    /// <summary>
    /// Replays the level.
    /// </summary>
    public void Replay()
    {
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();

        NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : Replay");
        // Reloads the scene at the current build index.
        lannebex.domain.AppController.Instance.MoveToLevel(SceneManager.GetActiveScene().buildIndex, true);
    }

    /// <summary>
    /// Moves to next level.
    /// </summary>
    public void Next()
    {
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();

        NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : Next");
        // Assumes the next level sits at the next build index; no bounds check is made here.
        lannebex.domain.AppController.Instance.MoveToLevel(SceneManager.GetActiveScene().buildIndex + 1, true);
    }

    public void MenuButtonClickAfterLevelEnd()
    {
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();

        NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : MenuButtonClickAfterLevelEnd");
        // Build index 1 is used as the menu scene.
        lannebex.domain.AppController.Instance.MoveToLevel(1, true);
    }

    /// <summary>
    /// Call Menu Panel.
    /// </summary>
    public void Menu()
    {
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();
        // Highlighting and the photo hint are dismissed before the menu is toggled.
        removeWordsHighlightingIfNeeded();
        MenuOpenOrClose();
    }

    private void MenuOpenOrClose()
    {
        // Открываем
        if (pressMission == false && moveScrollBar == false)
        {
            moveScrollBar = true;
            scrollMenu.GetComponent<Animator>().SetTrigger("menuOpen");
            StartCoroutine(MoveScrollBar(needPos));
            pressMission = true;
        }
        // Закрываем
        else if (pressMission == true && moveScrollBar == false)
        {
            moveScrollBar = true;
            scrollMenu.GetComponent<Animator>().SetTrigger("menuClose");
            StartCoroutine(MoveScrollBar(startPos));
            pressMission = false;
        }
    }

#endregion

    public void closeMenuIfNeeded()
    {
        // Compares exact positions, so this only closes the menu once it sits exactly at needPos
        // and is not moving. A scene without a slide-out menu has nothing to close.
        if(!moveScrollBar && scrollMenu != null && scrollMenu.transform.position == needPos)
        {
            MenuOpenOrClose();
        }
    }

    /// <summary>
    /// Called before hints, menu toggles and dialogs so the highlight and the preview picture don't
    /// stay over them.
    /// </summary>
    public void removeWordsHighlightingIfNeeded()
    {
        if (lightItem)
        {
            DarkItem();
        }
        if (null != photoHintBG && photoHintBG.activeSelf)
        {
            photoHintBG.SetActive(false);
        }
    }

#region ANDROID BACK BUTTON EVENT

    public void HandleAndroidBackButtonPress()
    {
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();
        closeMenuIfNeeded();
        removeWordsHighlightingIfNeeded();
    }

#endregion

    /// <summary>
    /// Entry for the hint button. With the lock clear, it picks a target by hintsType and, if
    /// useHints ends up true, starts the countdown shown in _timerText. With the lock set, it
    /// offers the fast-hint dialog.
    /// </summary>
    public void Hits(Text _timerText)
    {
        closeMenuIfNeeded();
        removeWordsHighlightingIfNeeded();
        // проверка таймаута
        if (useHints == false)
        {
            // The hint sound plays even when no target turns out to be found.
            lannebex.domain.AppController.Instance.AudioManager.PlayHint();

            hintObj = null;
            // Find levels: a random non-null active item, or, if none remain, the first repository
            // slot.
            if (hintsType == HintsType.find)
            {
                List<GameObject> temp = new List<GameObject>();
                for (var i = 0; i < GameLogicFind.Instance.activeItems.Count; i++)
                {
                    GameObject g = GameLogicFind.Instance.activeItems[i].gameObject;
                    if (g != null)
                        temp.Add(g);
                }

                int index = 0;
                if (temp.Count > 0)
                {
                    useHints = true;
                    // Random.Range with ints excludes the upper bound, so index runs from 0 to
                    // temp.Count - 1.
                    index = UnityEngine.Random.Range(0, temp.Count);
                    hintObj = temp[index].gameObject;
                }
                else
                {
                    var repositoryPanel = GameObject.Find("RepositoryPanel");
                    if (repositoryPanel != null && repositoryPanel.GetComponent<RepositoryCatcher>().slots.Count != 0)
                    {
                        useHints = true;
                        hintObj = repositoryPanel.GetComponent<RepositoryCatcher>().slots[0];
                    }
                }

                if (useHints && null != hintObj)
                {
                    DoHintObj(hintObj);
                }
            }
            else if (hintsType == HintsType.puzzle)
            {
                // Because the lock is set before any target is searched for, the countdown below
                // runs on puzzle levels whether or not a target is found.
                useHints = true;
                List<GameObject> temp = new List<GameObject>();
                for (var i = 0; i < GameLogicPuzzle.Instance.allActiveItems.Count; i++)
                {
                    GameObject g = GameLogicPuzzle.Instance.allActiveItems[i].gameObject;
                    if (g != null)
                    {
                        if (GameLogicPuzzle.Instance.allActiveItems[i].gameObject.transform.eulerAngles.z != 0)
                        {
                            temp.Add(g);
                        }
                    }
                }

                // With every piece upright, the fallback is the first repository slot, circled
                // like a find hint.
                if (temp.Count == 0)
                {
                    var repositoryPanel = GameObject.Find("RepositoryPanel");
                    if (repositoryPanel != null && repositoryPanel.GetComponent<RepositoryCatcher>().slots.Count != 0)
                    {
                        useHints = true;
                        hintObj = repositoryPanel.GetComponent<RepositoryCatcher>().slots[0];
                    }

                    if (useHints && null != hintObj)
                    {
                        DoHintObj(hintObj);
                    }
                }
                else
                {
                    int index = 0;
                    index = UnityEngine.Random.Range(0, temp.Count);
                    hintObj = temp[index].gameObject;
                    // A rotated piece is hinted by turning it upright instead of drawing a lasso.
                    StartCoroutine(PuzzleRotateHits());
                }
            }
            else if (hintsType == HintsType.difference)
            {
                // Difference levels delegate the hint to the game logic, and only while countDiff
                // is non-zero.
                if (GameLogicDifference.Instance.countDiff != 0)
                {
                    useHints = true;
                    GameLogicDifference.Instance.DifferenceHint();
                }
            }
            else if (hintsType == HintsType.findpair)
            {
                // Find-pair levels: with newItem set, the target is another active item whose
                // sprite name matches newItem's. The loop does not stop at a match, so the last
                // match in the list wins.
                if (GameLogicFindPair.Instance.newItem != null)
                {
                    for (var i = 0; i < GameLogicFindPair.Instance.activeItems.Count; i++)
                    {
                        GameObject g = GameLogicFindPair.Instance.activeItems[i].gameObject;
                        if (GUIHelper.GetSpriteName(g) == GUIHelper.GetSpriteName(GameLogicFindPair.Instance.newItem) &&
                            (g != GameLogicFindPair.Instance.newItem))
                        {
                            useHints = true;
                            hintObj = g;
                        }
                    }
                }
                else
                {
                    // Without newItem, the first non-null active item is taken; the !useHints
                    // condition ends the loop there.
                    for (var i = 0; i < GameLogicFindPair.Instance.activeItems.Count && !useHints; i++)
                    {
                        GameObject g = GameLogicFindPair.Instance.activeItems[i].gameObject;
                        if (g != null)
                        {
                            useHints = true;
                            hintObj = g;
                        }
                    }
                }

                if (useHints && null != hintObj)
                {
                    DoHintObj(hintObj);
                }
            }
            else
            {
                // Other scenes pair a repository slot (Repo) with a repository item (Lock) and
                // circle both.
                GameObject Repo = null;
                GameObject Lock = null;
                var repositoryPanel = GameObject.Find("RepositoryPanel");
                if (repositoryPanel != null && repositoryPanel.GetComponent<RepositoryCatcher>().slots.Count != 0)
                {
                    useHints = true;
                    foreach (var keyEl in repositoryPanel.GetComponent<RepositoryCatcher>().slots)
                    {
                        // A slot with a PlaceKeysController that is still empty ends the scan
                        // after its item search, so only the first empty place is hinted.
                        if (keyEl.GetComponent<PlaceKeysController>() != null)
                        {
                            if (keyEl.GetComponent<PlaceKeysController>().keyAtThePlace == null)
                            {
                                foreach (var keyRepoEl in repositoryPanel.GetComponent<RepositoryCatcher>().repoItems)
                                {
                                    // A TransNeedEl whose repoID equals the slot's waitID ends the
                                    // search at once. A TransformKeys match keeps searching, so a
                                    // later match replaces it.
                                    if (keyRepoEl.GetComponent<TransNeedEl>() != null &&
                                        keyRepoEl.GetComponent<TransNeedEl>().repoID ==
                                        keyEl.GetComponent<PlaceKeysController>().waitID)
                                    {
                                        Repo = keyEl;
                                        Lock = keyRepoEl;
                                        break;
                                    }
                                    else if (keyRepoEl.GetComponent<TransformKeys>() != null &&
                                             keyRepoEl.GetComponent<TransformKeys>().repoID ==
                                             keyEl.GetComponent<PlaceKeysController>().waitID)
                                    {
                                        Repo = keyEl;
                                        Lock = keyRepoEl;
                                    }
                                }

                                // Leaves the slot loop even if no item matched, which leaves Repo
                                // and Lock null and draws no lasso.
                                break;
                            }
                        }
                        else if (keyEl.GetComponent<KeyElController>() != null)
                        {
                            Repo = keyEl;
                            Lock = repositoryPanel.GetComponent<RepositoryCatcher>().repoItems[0];
                        }
                    }
                }

                if (useHints && null != Repo && null != Lock)
                {
                    DoHintTwoObj(Repo, Lock);
                }

                NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : Hint for Transiton scene");
            }

            if (useHints)
            {
                // Alpha 0 hides the hint button image for the lock; StopsHintBlockTimer restores
                // alpha 1.
                hintImage.GetComponent<Image>().color = new Color(1, 1, 1, 0);

                countHint++;

                // Priority: fast-hint feature gives 4, a debug build gives 5, otherwise the TAG
                // value. TryParse writes 0 on failure, which is then replaced by 30.
                timeout = 10;
                if (lannebex.domain.AppController.Instance.nortevikPlayer.FeatureFastHint)
                    timeout = 4;
                else if (lannebex.domain.AppController.isDebugBuild)
                    timeout = 5;
                else if (!Int32.TryParse(lannebex.domain.AppController.Instance.TAGsManager.getTAGsValue(
                    TAGsManager.feature_HintTimeout), out timeout))
                    timeout = 30;

                // While the hint tutorial tab is shown, the lock is cut to 3 seconds and the tab
                // is closed.
                if (GameObject.Find("HintInfoTab") != null)
                {
                    timeout = 3;
                    GameObject.Find("HintInfoPanel").GetComponent<HintInfoManager>().CloseTabHelper("Hint", 0.0f);
                    Fabric.Answers.Answers.LogCustom("Tutorial passed");
                }


                StartCoroutine(HintBlockTimer(_timerText));
            }


        }
        else
        {
            // While locked, players who already have the fast-hint feature get no dialog.
            if (!lannebex.domain.AppController.Instance.nortevikPlayer.FeatureFastHint && null != DialogGO)
            {
                closeMenuIfNeeded();
                removeWordsHighlightingIfNeeded();
                DialogGO.GetComponent<SuggestDialogManager>().OpenDialog(SuggestDialogManager.DialogType.FastHint);
                DialogGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
                DialogGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
            }
        }
    }

    /// <summary>
    /// Scrolls the level so hitObj comes into view. Panorama levels move the panel; other levels
    /// drive a ScrollRect. Puzzle levels are not scrolled.
    /// </summary>
    public void ScrollMoveToObj(GameObject hitObj)
    {
        var canvasGameScene = GameObject.Find("LevelCanvas");
        if (hintsType == HintsType.difference)
        {
            // Difference levels scroll the left canvas. moving is set here and cleared when
            // movePanel or moveScroll finishes.
            canvasGameScene = GameObject.Find("LevelCanvasLeft");
            if (canvasGameScene && GameLogicDifference.Instance)
                GameLogicDifference.Instance.moving = true;
        }

        if (canvasGameScene != null && GameLogicPuzzle.Instance == null)
        {
            var panoramaScroll = canvasGameScene.GetComponentInChildren<PanoramaScrollingManager>();

            if (panoramaScroll != null)
            {
                var scrollPanel = panoramaScroll.scrollPanel;
                var hitObjPosition = hitObj.GetComponent<RectTransform>().anchoredPosition;
                // x is centred on the object and y is clamped to the panorama offset. With offset
                // 200, y = 350 gives -200 and y = -120 gives 120.
                var endPos =
                    new Vector2(-hitObjPosition.x,
                        panoramaScroll.offset > Mathf.Abs(hitObjPosition.y)
                            ? -hitObjPosition.y
                            : -Mathf.Sign(hitObjPosition.y) * panoramaScroll.offset);
                StartCoroutine(movePanel(scrollPanel, scrollPanel.anchoredPosition, endPos, 0.5f));
            }
            else
            {
                NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : ScrollMoveToObj - Pick " + hitObj.name + "\nPosition: " + hitObj.transform.position.ToString() +
                                     "\nlocalPosition: " + hitObj.transform.localPosition.ToString() + "\n"
                );
                var scrollRect = canvasGameScene.GetComponentInChildren<ScrollRect>();
                var rect = hitObj.GetComponent<RectTransform>();
                // The midpoint of the object's anchors is used as the normalized scroll target.
                // Anchors (0.2,0.4) and (0.4,0.6) give (0.3,0.5).
                Vector2 pos = (rect.anchorMin + rect.anchorMax) / 2;
                StartCoroutine(moveScroll(scrollRect, scrollRect.normalizedPosition, pos, 1.0f));
            }
        }
        else
        {
            NortevikUtils.NortevikDebugWarning("TIMETRAP GameButtonsPanel : ScrollMoveToObj - LevelCanvas == null");
        }
    }

    /// <summary>
    /// Moves panel with pseudo-parallax
    /// </summary>
    /// <param name="scrollPanel">Parralaxing panel</param>
    /// <param name="startPosition">Position the parralax should start at</param>
    /// <param name="endPosition">Position the parralax should end at</param>
    /// <param name="time">Lenght of the parralax, in seconds</param>
    private IEnumerator movePanel(RectTransform scrollPanel, Vector2 startPosition, Vector2 endPosition, float time)
    {
        // Linear interpolation over time seconds, advanced by the frame delta after each step.
        float elapsedTime = 0;

        // The loop stops before t reaches 1, so the panel is set to endPosition after it.
        while (elapsedTime < time)
        {
            var newPosition = Vector2.Lerp(startPosition, endPosition, (elapsedTime / time));
            scrollPanel.anchoredPosition = newPosition;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        scrollPanel.anchoredPosition = endPosition;
        // The scroll view reports the last step later in this frame, while moving still holds.
        yield return null;

        // Clears the flag set in ScrollMoveToObj; it runs after every scroll, not only on
        // difference levels, but does nothing when no difference logic exists.
        if (GameLogicDifference.Instance)
            GameLogicDifference.Instance.moving = false;
    }

    /// <summary>
    /// Moves scroll view to the given normalized position
    /// </summary>
    /// <param name="scroll">Scrolled view</param>
    /// <param name="startPosition">Position the scroll should start at</param>
    /// <param name="endPosition">Position the scroll should end at</param>
    /// <param name="time">Lenght of the scroll, in seconds</param>
    private IEnumerator moveScroll(ScrollRect scroll, Vector2 startPosition, Vector2 endPosition, float time)
    {
        // Same timing as movePanel, but drives normalizedPosition, whose components run from 0 to
        // 1.
        float elapsedTime = 0;

        while (elapsedTime < time)
        {
            var newPosition = Vector2.Lerp(startPosition, endPosition, (elapsedTime / time));
            scroll.normalizedPosition = newPosition;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        scroll.normalizedPosition = endPosition;
        // The scroll view reports the last step later in this frame, while moving still holds.
        yield return null;

        if (GameLogicDifference.Instance)
            GameLogicDifference.Instance.moving = false;
    }

    /// <summary>
    /// Turns hintObj in steps of PuzzleRotationAngleSpeed until it is within one step of 0 degrees,
    /// then snaps it upright. With a step of 10 and z = 270, it passes 280 to 350 and stops because
    /// 350 is not below 350.
    /// </summary>
    private IEnumerator PuzzleRotateHits()
    {
        var angleStep = lannebex.domain.AppController.Instance.GUIParams.Timings.PuzzleRotationAngleSpeed;
        while (hintObj.transform.eulerAngles.z > angleStep && hintObj.transform.eulerAngles.z < 360 - angleStep)
        {
            hintObj.transform.eulerAngles = new Vector3(0, 0,
                hintObj.transform.eulerAngles.z +
                lannebex.domain.AppController.Instance.GUIParams.Timings.PuzzleRotationAngleSpeed);
            // Waits a fraction of the current frame time between steps, so in practice it advances
            // about one step per frame.
            yield return new WaitForSeconds(Time.deltaTime * 0.3f);
        }

        hintObj.transform.rotation = Quaternion.Euler(0, 0, 0);
        // Piece names are parsed as 1-based numbers, so a piece named "3" marks puzzlesRot[2]; a
        // non-numeric name throws here.
        GameLogicPuzzle.Instance.puzzlesRot[int.Parse(hintObj.name) - 1] = 1;
        GameLogicPuzzle.Instance.CheckPuzzleRotation();
    }

    private void DoHintObj(GameObject ObjToBeHinted)
    {
        // Scrolling starts before the lasso is created, so the lasso is placed at the object's
        // current transform.
        ScrollMoveToObj(ObjToBeHinted);

        /////////////// drawing lasso around object
        tmpOval = Instantiate(prefabOval);
        tmpOval.name = "HintLasso";
        if (null == ObjToBeHinted.GetComponent<PickItem>())
        {
            // Non-PickItem targets get the lasso as a centred child. z = 1 keeps it just behind on
            // the local depth axis.
            tmpOval.transform.SetParent(ObjToBeHinted.transform);
            tmpOval.GetComponent<RectTransform>().localScale = Vector3.one;
            tmpOval.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 1);
            if (GameLogicPuzzle.Instance != null)
            {
                // On puzzle levels the lasso is moved to the piece's parent. SetParent keeps world
                // position, so it stays centred but no longer follows the piece's rotation.
                tmpOval.transform.SetParent(ObjToBeHinted.transform.parent);
            }
        }
        else
        {
            // PickItem targets get a sibling lasso at their world x and y. It is recorded on both
            // sides so HintAdjustment and DeleteOval can find it.
            hintedObject = ObjToBeHinted;
            ObjToBeHinted.GetComponent<PickItem>().lassoGO = tmpOval;
            tmpOval.transform.SetParent(ObjToBeHinted.transform.parent);
            tmpOval.GetComponent<RectTransform>().localScale = Vector3.one;
            tmpOval.GetComponent<RectTransform>().position =
                new Vector3(ObjToBeHinted.GetComponent<RectTransform>().position.x,
                    ObjToBeHinted.GetComponent<RectTransform>().position.y, 1);
        }

        // Removes the lasso after 3 seconds through DeleteOval.
        Invoke("DeleteOval", 3.0f);
    }

    /// <summary>
    /// Circles two objects at once for key-and-lock scenes. Both lassos are children of their
    /// targets and are destroyed together after 2 seconds.
    /// </summary>
    private void DoHintTwoObj(GameObject ObjToBeHinted1, GameObject ObjToBeHinted2)
    {
        GameObject Lasso1 = Instantiate(prefabOval);
        GameObject Lasso2 = Instantiate(prefabOval);
        Lasso1.name = "HintLasso";
        Lasso2.name = "HintLasso";
        Lasso1.transform.SetParent(ObjToBeHinted1.transform);
        Lasso1.GetComponent<RectTransform>().localScale = Vector3.one;
        Lasso1.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 1);
        Lasso2.transform.SetParent(ObjToBeHinted2.transform);
        Lasso2.GetComponent<RectTransform>().localScale = Vector3.one;
        Lasso2.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 1);
        // Anchors from -0.2 to 1.2 with zero offsets make the second lasso span 140% of its parent
        // in each axis, a 20% margin on every side.
        Lasso2.GetComponent<RectTransform>().anchorMax = new Vector2(1.2f, 1.2f);
        Lasso2.GetComponent<RectTransform>().anchorMin = new Vector2(-0.2f, -0.2f);
        Lasso2.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        Lasso2.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        StartCoroutine(DeleteTwoOvals(Lasso1, Lasso2));
    }

    private IEnumerator DeleteTwoOvals(GameObject oval1, GameObject oval2)
    {
        yield return new WaitForSeconds(2f);
        Destroy(oval1);
        Destroy(oval2);
    }

    /// <summary>
    /// Clears the PickItem back-reference before destroying the lasso. The tmpOval check makes a
    /// late or repeated call do nothing.
    /// </summary>
    private void DeleteOval()
    {
        if (tmpOval)
        {
            if (hintedObject)
            {
                hintedObject.GetComponent<PickItem>().lassoGO = null;
                hintedObject = null;
            }

            Destroy(tmpOval);
            tmpOval = null;
        }
    }

    public void OnButtonClickScope()
    {
        closeMenuIfNeeded();
        lannebex.domain.AppController.Instance.AudioManager.PlayMenuButton();
        // Number of preview hints the player owns; the PhotoHintInfoTab tutorial allows the action
        // even at 0.
        int suggestHintCons = lannebex.domain.AppController.Instance.nortevikPlayer.FeaturePreviewHint;
        var previewInfo = GameObject.Find("PhotoHintInfoTab");

        if (suggestHintCons > 0 || previewInfo != null)
        {
            // Only find levels react; other level kinds neither toggle highlighting nor show the
            // dialog.
            if (hintsType == HintsType.find)
            {
                // A second press while words are lit turns highlighting off instead.
                if (!lightItem)
                {
                    LightItem();
                    lightText = transform.GetChild(0).GetComponent<Text>();

                    if (previewInfo != null)
                    {
                        previewInfo.GetComponentInChildren<Text>().text =
                            LanguageController.Instance.GetString("Select an object to hint");
                        previewInfo.GetComponentInChildren<Text>().gameObject.transform.rotation =
                            Quaternion.Euler(0, 180, 0);
                        // Both the tab and its text are given a world rotation of 180 degrees
                        // about Y, so the text ends up with no rotation relative to the tab.
                        previewInfo.transform.rotation = Quaternion.Euler(0, 180, 0);
                        GameObject.Find("HintInfoPanel").GetComponent<HintInfoManager>().BlockToRemove.SetActive(false);
                        GameObject.Find("HintInfoPanel").GetComponent<HintInfoManager>().BlockToActivate.SetActive(true);
                    }
                }
                else
                {
                    DarkItem();
                }
            }
        }
        else
        {
            NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : FeaturePreviewHint == 0");

            if (null != DialogGO)
            {
                closeMenuIfNeeded();
                removeWordsHighlightingIfNeeded();
                DialogGO.GetComponent<SuggestDialogManager>().OpenDialog(SuggestDialogManager.DialogType.PreviewHint);
                DialogGO.GetComponent<PanelFadeAnimationScript>().resetPanel = true;
                DialogGO.GetComponent<PanelFadeAnimationScript>().openPanel = true;
            }
            else
            {
                NortevikUtils.NortevikDebugOut("TIMETRAP GameButtonsPanel : ERROR - DialogGO == null");
            }

        }
    }

    void LightItem()
    {
        lightItem = true;
        // The text panel comes from the find-pair logic when that logic exists, otherwise from the
        // find logic.
        if (GameLogicFindPair.Instance == null)
        {
            GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>().HighlighteWords(lightItem);
        }
        else
        {
            GameLogicFindPair.Instance.TextPanel.GetComponent<TextPanelWorker>().HighlighteWords(lightItem);
        }
    }

    /// <summary>
    /// Public so other code can drop the highlight; removeWordsHighlightingIfNeeded calls it only
    /// while lightItem is set.
    /// </summary>
    public void DarkItem()
    {
        lightItem = false;
        if (GameLogicFindPair.Instance == null)
        {
            GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>().HighlighteWords(lightItem);
        }
        else
        {
            GameLogicFindPair.Instance.TextPanel.GetComponent<TextPanelWorker>().HighlighteWords(lightItem);
        }
    }

    /// <summary>
    /// Called with the name of the item picked from the highlighted words. It spends one preview,
    /// except in the tutorial, and shows that item's sprite enlarged on photoHintBG.
    /// </summary>
    public void textItemClick(string itemName)
    {
        countScope++;
        
        DarkItem();

        photoHintBG.SetActive(true);

        if (GameObject.Find("PhotoHintInfoTab") != null)
        {
            GameObject.Find("HintInfoPanel").GetComponent<HintInfoManager>().CloseTabHelper("PhotoHint", 0.0f);
        }
        else
        {
            int suggestHintCons = lannebex.domain.AppController.Instance.nortevikPlayer.FeaturePreviewHint;
            // The label is built from the count before TakePreviewHint runs, minus 1, so it
            // already shows the value after the spend.
            GameLogicFind.Instance.scope.text = GUIHelper.GetScopeString(suggestHintCons - 1);
            lannebex.domain.AppController.Instance.nortevikPlayer.TakePreviewHint(1);
        }

        // Child index 1 of photoHintBG holds the preview image.
        var go = photoHintBG.transform.GetChild(1).gameObject;
        Image img = go.GetComponent<Image>();
        img.sprite = GameLogicFind.Instance.GetSpriteFromSelectedItemsByItemName(itemName);
        go.GetComponent<Image>().SetNativeSize();
        var rect = go.GetComponent<RectTransform>();
        // Either side under 60 doubles both sides, so 50x120 becomes 100x240. Otherwise either
        // side under 100 scales by 1.5, so 80x200 becomes 120x300. 100x100 and larger stay native.
        if (rect.sizeDelta.x < 60 || rect.sizeDelta.y < 60)//Для маленьких объектов увиличиваем размер изображения
        {
            rect.sizeDelta *= 2f;
        }
        else if (rect.sizeDelta.x < 100 || rect.sizeDelta.y < 100)//Для средних объектов размер немного увиличивается
        {
            rect.sizeDelta *= 1.5f;
        }
    }

    /// <summary>
    /// Only times the menu lock. toPosition is not applied, and the menu motion comes from the
    /// Animator triggers.
    /// </summary>
    IEnumerator MoveScrollBar(Vector3 toPosition)
    {
        yield return new WaitForSeconds(0.5f);
        moveScrollBar = false;
        yield return new WaitForSeconds(Time.deltaTime);
    }

    /// <summary>
    /// Hides the preview picture. On puzzle levels it also clears lightItem without calling
    /// DarkItem, so the text panel is not told to un-highlight.
    /// </summary>
    public void CloseLight()
    {
        if (hintsType == HintsType.find)
        {
            photoHintBG.SetActive(false);
        }
        else if (hintsType == HintsType.puzzle)
        {
            photoHintBG.SetActive(false);
            lightItem = false;
        }
    }

    /// <summary>
    /// Shows the countdown as "00:ss", so 10 shows "00:10". The loop runs while timeout is at least
    /// 0, so a timeout of 10 ticks 11 times, about 11 seconds.
    /// </summary>
    private IEnumerator HintBlockTimer(Text timer)
    {
        timer.gameObject.SetActive(true);
        while (timeout >= 0)
        {
            timer.text = timeout.ToString("00:00");
            timeout -= 1;
            yield return new WaitForSeconds(1);
        }

        timer.gameObject.SetActive(false);
        StopsHintBlockTimer();
    }

    /// <summary>
    /// Ends the hint lock early or on timeout by restoring the button image and clearing useHints.
    /// A running HintBlockTimer is not stopped and will call this again at its end.
    /// </summary>
    public void StopsHintBlockTimer()
    {
        hintImage.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        useHints = false;
    }
}
