/*
 * Handles taps on hidden-object items in two modes. When no GameLogicFindPair manager exists, one
 * tap finds the item. Otherwise the first tap stores the item in the pair manager's oldItem slot,
 * and a second tap compares sprite names. A successful pick lowers the matching task entry's Count
 * on the text panel and adds score with a growing multiplier. AnimItem then pulses the item toward
 * the screen centre and back, and VerificationItem flies it off with DOTween and destroys it.
 * DestroyWord runs 1.5 seconds later to drop the finished entry and, once the panel has no words,
 * flags the level as cleared. State is shared through the GameLogicFind, GameLogicFindPair and
 * AppController singletons.
 */
using System.Collections;
using System.Collections.Generic;
using lannebex.domain;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class PickItem: MonoBehaviour
{
    /// <summary>
    /// Distance per second passed to MoveTowards in AnimItem; scaled by Time.deltaTime, so a 60 fps
    /// frame moves the item about 1.67 units.
    /// </summary>
    private const float moveSpeed = 100f;

    public GameObject mess;
    /// <summary>
    /// Optional sprite placed on the Image once ItemBackToUI seats the item in its slot; when null
    /// the current sprite stays.
    /// </summary>
    public Sprite fusecabel;
    /// <summary>
    /// Object hidden on the first pick in either mode.
    /// </summary>
    public GameObject lassoGO;
    /// <summary>
    /// Text prefab that ChangeScore instantiates as the "+points" pop-up; when null, no pop-up is
    /// made but the score is still added.
    /// </summary>
    public GameObject popUpScorePrefab;
    /// <summary>
    /// Compared with string.Empty in VerificationItem; any other value is passed to the
    /// RepositoryPanel's RepositoryCatcher when the item leaves the screen.
    /// </summary>
    public string repoID;

    /// <summary>
    /// AnimItem sets both positions. It stores the position where the item started and the
    /// screen-centre target, and VerificationItem later reuses movetoPosition as the off-screen
    /// target.
    /// </summary>
    private Vector3 startPosition;
    private Vector3 movetoPosition;

    /// <summary>
    /// Countdown for each half of the AnimItem pulse: it is reset to 1.5 and runs while at least 1,
    /// so each half takes roughly half a second.
    /// </summary>
    private float dist = 1.5f;
    /// <summary>
    /// Current uniform scale during AnimItem; it is a field, so its value carries over between
    /// calls.
    /// </summary>
    private float size = 1f;

    /// <summary>
    /// Set after a successful pick so later taps on this item return early.
    /// </summary>
    private bool isPick = false;
    private bool isFindChild = false;

    private string strLocal;
    /// <summary>
    /// Task entry on the text panel whose name matches this object. Pick sets it, and DestroyWord
    /// and ItemBackToUI later read it.
    /// </summary>
    private GameObject textItem;
    private Outline highlightOutline;
    /// <summary>
    /// Handle to the running HighlightImpulse so that a new highlight stops the previous pulse
    /// instead of running two at once.
    /// </summary>
    private Coroutine highlightRoutine;

    private Transform objectsUp;
    private Transform objectsDown;

    private int pointNum = 0;
    /// <summary>
    /// Holds the points for one pick in ChangeScore, then the new running total.
    /// </summary>
    private int count = 0;

    private void Start()
    {
        // Outline used for highlighting outside LevelLock; ActivateItemHighlight reads it there,
        // so such items need this component.
        highlightOutline = gameObject.GetComponent<Outline>();
    }

    public void Pick()
    {
        // Runs before the isPick guard, so it happens on every tap, repeats included.
        GameButtonsPanel.Instance.DarkItem();
        if (isPick)
        {
            return;
        }

        if (null != lassoGO)
        {
            lassoGO.transform.gameObject.SetActive(false);
        }

        // Mode is picked by whether the pair manager exists. The single-find branch reads
        // GameLogicFind.Instance directly below, so that manager must exist whenever the pair one
        // does not.
        if (GameLogicFindPair.Instance == null)
        {
            // AnimItem first waits for the end of the frame, so the rest of this method finishes
            // before the item is removed from activeItems.
            StartCoroutine(AnimItem(true));

            if (AppController.Instance.AudioManager.FoundSource != null) 
            {
                AppController.Instance.AudioManager.PlayFound();
            }

            TextPanelWorker tpw = GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>();
            // The task entry is looked up by this GameObject's name, so the item and its entry
            // must share a name.
            textItem = tpw.GetElementWithName(gameObject.name, true);
            var taskObj = textItem.GetComponent<TaskObjectScript>();
            // Count is how many copies are still to find. With Count 3 it drops to 2 and only the
            // text updates. With Count 1 it becomes 0, the entry is marked picked, its animation
            // plays and DestroyWord is scheduled.
            if (taskObj.Count > 1)
            {
                taskObj.Count--;
                taskObj.UpdateText();
            }
            else
            {
                taskObj.Count = 0;
                textItem.GetComponent<TaskObjectScript>().IsPicked = true;
                // isFindImage chooses whether the text or the image child of the entry plays the
                // "Play" trigger; both paths then schedule the same removal.
                if (!GameLogicFind.Instance.isFindImage)
                {
                    Animator anim = taskObj.TextObject.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.SetTrigger("Play");
                    }

                    StartCoroutine(DestroyWord());
                }
                else
                {
                    Animator anim = taskObj.ImageObject.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.SetTrigger("Play");
                    }

                    StartCoroutine(DestroyWord());
                }
            }
            
            ChangeScore();
            // Records a collectible in PlayerPrefs when the name and scene match.
            CheckNameForStand();
            isPick = true;

            // Resets the tap counter of whichever find manager is present after a successful pick.
            if (GameLogicFind.Instance != null)
            {
                GameLogicFind.Instance.countPress = 0;
            }
            else if (DifferenceTimer.Instance != null)
            {
                DifferenceTimer.Instance.countPress = 0;
            }
        }
        else
        {
            // Tapping the item that is already selected does nothing.
            if (GameLogicFindPair.Instance.oldItem != gameObject)
            {
                GameLogicFindPair.Instance.newItem = gameObject;
                if (GameLogicFindPair.Instance.oldItem != null)
                {
                    // Two items match when GUIHelper reports the same sprite name for both.
                    if (GUIHelper.GetSpriteName(GameLogicFindPair.Instance.oldItem) == GUIHelper.GetSpriteName(GameLogicFindPair.Instance.newItem))
                    {
                        if (AppController.Instance.AudioManager.FoundSource != null) 
                        {
                            AppController.Instance.AudioManager.PlayFound();
                        }

                        // Lock scenes show a match differently: LevelLock reveals a fragment, and
                        // LockTemple lights the matching "_green" objects and hides both tapped
                        // images.
                        if (SceneManager.GetActiveScene().name == "LevelLock" ||
                            SceneManager.GetActiveScene().name == "LockTemple")
                        {
                            if (SceneManager.GetActiveScene().name == "LevelLock")
                            {
                                ActivateFragment();
                            }

                            if (SceneManager.GetActiveScene().name == "LockTemple")
                            {
                                // Objects named after each sprite plus "_green" are found by name
                                // and set to opaque white.
                                GameObject.Find(GameLogicFindPair.Instance.oldItem.GetComponent<Image>().sprite.name + "_green").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                                GameObject.Find(GameLogicFindPair.Instance.newItem.GetComponent<Image>().sprite.name + "_green").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                                GameLogicFindPair.Instance.oldItem.GetComponent<Image>().enabled = false;
                                GameLogicFindPair.Instance.newItem.GetComponent<Image>().enabled = false;
                            }

                            // In LevelLock, ActivateItemHighlight(true) hides this item's Image;
                            // in LockTemple it turns on the pulsing outline.
                            ActivateItemHighlight(true);
                            StartCoroutine(AnimItem(true));
                            // Both matched items animate, each in its own coroutine. Whichever
                            // AnimItem runs first after the frame ends removes both from
                            // activeItems and clears both slots; the other finds the slots null
                            // and skips that step.
                            GameLogicFindPair.Instance.oldItem.GetComponent<PickItem>().AnimateCoroutineStarter();
                        }
                        else
                        {
                            // Outside the lock scenes, the earlier item's highlight is switched
                            // off before both fly away.
                            GameLogicFindPair.Instance.oldItem.GetComponent<PickItem>().ActivateItemHighlight(false);
                            StartCoroutine(AnimItem(true));
                            GameLogicFindPair.Instance.oldItem.GetComponent<PickItem>().AnimateCoroutineStarter();
                        }
                        GameLogicFindPair.Instance.countPress = 0;

                        // oldItem and newItem are still set here, because AnimItem only clears
                        // them after the end of the frame.
                        TextPanelWorker tpw = GameLogicFindPair.Instance.TextPanel.GetComponent<TextPanelWorker>();
                        textItem = tpw.GetElementWithName(gameObject.name, true);
                        var taskObj = textItem.GetComponent<TaskObjectScript>();
                        // One pair uses up two copies. Count 4 becomes 2; a Count of 2 or less
                        // becomes 0, which finishes the entry.
                        if (taskObj.Count > 2)
                        {
                            taskObj.Count -= 2;
                            taskObj.UpdateText();
                        }
                        else
                        {
                            taskObj.Count = 0;
                            textItem.GetComponent<TaskObjectScript>().IsPicked = true;
                            Animator anim = taskObj.TextObject.GetComponent<Animator>();
                            if (anim != null)
                            {
                                anim.SetTrigger("Play");
                            }

                            StartCoroutine(DestroyWord());
                        }

                        isPick = true;
                        ChangeScore();

                        if (GameLogicFindPair.Instance != null)
                        {
                            GameLogicFindPair.Instance.countPress = 0;
                        }
                    }
                    else
                    {
                        // On a mismatch the click sound plays, and the selection moves from the
                        // old item to the one just tapped.
                        if (AppController.Instance.AudioManager.ClickSource != null) 
                        {
                            AppController.Instance.AudioManager.PlayClick();
                        }

                        GameLogicFindPair.Instance.oldItem.GetComponent<PickItem>().ActivateItemHighlight(false);
                        GameLogicFindPair.Instance.oldItem = GameLogicFindPair.Instance.newItem;
                        ActivateItemHighlight(true);
                    }
                }
                else
                {
                    // First tap of a pair: the item is stored as the selection and highlighted.
                    if (AppController.Instance.AudioManager.ClickSource != null) 
                    {
                        AppController.Instance.AudioManager.PlayClick();
                    }

                    GameLogicFindPair.Instance.oldItem = GameLogicFindPair.Instance.newItem;
                    ActivateItemHighlight(true);
                }
            }
        }
    }

    /// <summary>
    /// In LevelLock, highlighting is shown by hiding the item's Image, and removing it shows the
    /// Image again. In other scenes it toggles the Outline and starts or stops the alpha pulse. Any
    /// earlier pulse is stopped first, so only one runs.
    /// </summary>
    public void ActivateItemHighlight(bool isHighlight)
    {
        if (SceneManager.GetActiveScene().name == "LevelLock")
        {
            if (isHighlight)
            {
                gameObject.GetComponent<Image>().enabled = false;
            }
            else
            {
                gameObject.GetComponent<Image>().enabled = true;
            }
        }
        else
        {
            highlightOutline.enabled = isHighlight;
            if (isHighlight)
            {
                if (highlightRoutine != null)
                {
                    StopCoroutine(highlightRoutine);
                }
                highlightRoutine = StartCoroutine(HighlightImpulse());
            }
            else
            {
                // Stopping leaves effectColor at whatever alpha it reached; the Outline itself is
                // already disabled above.
                if (highlightRoutine != null)
                {
                    StopCoroutine(highlightRoutine);
                    highlightRoutine = null;
                }
            }
        }
    }

    /// <summary>
    /// Pulses the outline alpha forever at 2 per second, keeping the RGB captured at start. From
    /// 0.5 it fades to 0 in about 0.25 s, then rises to 1 in 0.5 s and falls back in 0.5 s. Alpha
    /// can pass 0 or 1 by one frame's step before each inner loop ends.
    /// </summary>
    private IEnumerator HighlightImpulse()
    {
        var alpha = 0.5f;
        float r = highlightOutline.effectColor.r;
        float g = highlightOutline.effectColor.g;
        float b = highlightOutline.effectColor.b;
        while(true)
        {
            while(alpha > 0f)
            {
                alpha -= Time.deltaTime * 2f;
                highlightOutline.effectColor = new Color(r, g, b, alpha);
                yield return null;
            }       
            while(alpha < 1f)
            {
                alpha += Time.deltaTime * 2f;
                highlightOutline.effectColor = new Color(r, g, b, alpha);
                yield return null;
            }    
        }  
    }

    /// <summary>
    /// Checks objects named "1" to "8" in order and makes only the first fully transparent one
    /// opaque. For example, if "1" and "2" are already visible, "3" is revealed.
    /// </summary>
    private void ActivateFragment()
    {
        for (int i = 1; i < 9; i++)
        {
            GameObject fragment = GameObject.Find(i.ToString());
            if (fragment.GetComponent<Image>().color.a == 0f)
            {
                fragment.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                break;
            }
        }
    }

    /// <summary>
    /// The 16 names form eight groups of two, and each group counts only in one build index.
    /// Indexes 0–1 need scene 2, 2–3 need 3, 4–5 need 5, 6–7 need 6, 8–9 need 8, 10–11 need 9,
    /// 12–13 need 10 and 14–15 need 14. For example, "knight" is index 5, so it is recorded only
    /// when picked in build index 5.
    /// </summary>
    private void CheckNameForStand()
    {
        List<string> itemList = new List<string>(new string[] { "one", "pawn", "spades", "round", "two", "knight", "clubs", "triangle", "three", "rook", "diamonds", "square", "four", "queen", "hearts", "star" });

        if (itemList.Contains(gameObject.name))
        {
            int index = itemList.IndexOf(gameObject.name);

            if (index >= 0 && index < 2)
            {
                if (SceneManager.GetActiveScene().buildIndex == 2)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 2 && index < 4)
            {
                if (SceneManager.GetActiveScene().buildIndex == 3)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 4 && index < 6)
            {
                if (SceneManager.GetActiveScene().buildIndex == 5)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 6 && index < 8)
            {
                if (SceneManager.GetActiveScene().buildIndex == 6)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 8 && index < 10)
            {
                if (SceneManager.GetActiveScene().buildIndex == 8)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 10 && index < 12)
            {
                if (SceneManager.GetActiveScene().buildIndex == 9)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 12 && index < 14)
            {
                if (SceneManager.GetActiveScene().buildIndex == 10)
                {
                    SetStandItem(gameObject.name);
                }
            }
            if (index >= 14)
            {
                if (SceneManager.GetActiveScene().buildIndex == 14)
                {
                    SetStandItem(gameObject.name);
                }
            }
        }
    }

    /// <summary>
    /// Writes item + "_item" = 1 to PlayerPrefs and raises AppController's FoundStandItem flag, but
    /// only the first time; once the key exists, later picks change nothing.
    /// </summary>
    private void SetStandItem(string item)
    {
        if (!PlayerPrefs.HasKey(item + "_item"))
        {
            PlayerPrefs.SetInt(item + "_item", 1);
            AppController.Instance.FoundStandItem = 1;
        }
    }

    /// <summary>
    /// Lets another PickItem start this item's AnimItem on this MonoBehaviour, so the coroutine
    /// belongs to this object.
    /// </summary>
    public void AnimateCoroutineStarter()
    {
        StartCoroutine(AnimItem(true));
    }

    /// <summary>
    /// Points equal the scene's ItemScore times the current multiplier, and the multiplier then
    /// rises by one. For example, ItemScore 10 with multiplier 2 gives 20 points and leaves the
    /// multiplier at 3; a previous ScoreValue of 100 becomes 120.
    /// </summary>
    public void ChangeScore()
    {
        count = AppController.getLevelParameters(SceneManager.GetActiveScene().name).ItemScore;

        count *= AppController.Instance.ScoreMultiplierValue;
        AppController.Instance.ScoreMultiplierValue++;

        if (popUpScorePrefab != null)
        {
            GameObject newGO = Instantiate(popUpScorePrefab);
            newGO.name = "PopUpScoreText";
            // The pop-up shares the item's parent, so their anchors and anchoredPosition use the
            // same space.
            newGO.transform.SetParent(gameObject.transform.parent);
            newGO.GetComponent<Text>().text = "+" + count;

            RectTransform RT = gameObject.GetComponent<RectTransform>();
            RectTransform tempRT = newGO.GetComponent<RectTransform>();
            if (RT.anchoredPosition != Vector2.zero)
            {
                tempRT.anchorMin = new Vector2(0f, 1f);
                tempRT.anchorMax = new Vector2(0f, 1f);
                tempRT.anchoredPosition = RT.anchoredPosition;
                tempRT.sizeDelta = new Vector2(Screen.width * 0.1f, Screen.height * 0.1f);
            }
            // Pop-up width as a fraction of the parent's anchor space; it is narrower when a
            // PanoramaScrollingManager exists. The height is always 0.08.
            float xWidth = 0.12f;
            if (PanoramaScrollingManager.Instance != null)
            {
                xWidth = 0.04f;
            }
            // Centre of the item's anchor box, which selects a quadrant so the pop-up sits on the
            // side toward the screen centre. For anchors (0.1,0.2)-(0.2,0.3) the centre is
            // (0.15,0.25), which is bottom-left, so the pop-up spans (0.2,0.3)-(0.32,0.38), just
            // above-right of the item.
            Vector2 enter = new Vector2((RT.anchorMax.x - RT.anchorMin.x) / 2 + RT.anchorMin.x, (RT.anchorMax.y - RT.anchorMin.y) / 2 + RT.anchorMin.y);
            if (enter.x < 0.5f && enter.y < 0.5f)
            {
                tempRT.anchorMin = RT.anchorMax;
                tempRT.anchorMax = new Vector2(tempRT.anchorMin.x + xWidth, tempRT.anchorMin.y + 0.08f);
            }
            else if (enter.x >= 0.5f && enter.y < 0.5f)
            {
                // Bottom-right: the pop-up sits left of the item, starting at its top edge.
                tempRT.anchorMin = new Vector2(RT.anchorMin.x - xWidth, RT.anchorMax.y);
                tempRT.anchorMax = new Vector2(tempRT.anchorMin.x + xWidth, tempRT.anchorMin.y + 0.08f);
            }
            else if (enter.x < 0.5f && enter.y >= 0.5f)
            {
                // Top-left: the pop-up sits right of the item, just below its bottom edge.
                tempRT.anchorMin = new Vector2(RT.anchorMax.x, RT.anchorMin.y - 0.08f);
                tempRT.anchorMax = new Vector2(tempRT.anchorMin.x + xWidth, tempRT.anchorMin.y + 0.08f);
            }
            else
            {
                // Top-right: the pop-up sits below-left, ending at the item's lower-left anchor.
                tempRT.anchorMax = RT.anchorMin;
                tempRT.anchorMin = new Vector2(tempRT.anchorMax.x - xWidth, tempRT.anchorMax.y - 0.08f);
            }

            // Zero offsets make the pop-up fill its anchor box exactly; copying the item's
            // anchoredPosition then shifts it by the item's own offset.
            tempRT.offsetMax = Vector2.zero;
            tempRT.offsetMin = Vector2.zero;
            tempRT.anchoredPosition = RT.anchoredPosition;
        }

        count += AppController.Instance.ScoreValue;
        AppController.Instance.ScoreValue = count;
        // The HUD of whichever manager exists is updated. countClick grows by 0.2 per pick and
        // timeScore = 5 / countClick, so a countClick going from 0.8 to 1.0 gives timeScore 5, and
        // a value of 2.0 would give 2.5.
        if (GameLogicFind.Instance != null)
        {
            if (!GameLogicFind.Instance.score.gameObject.transform.parent.gameObject.activeSelf)
            {
                GameLogicFind.Instance.score.gameObject.transform.parent.gameObject.SetActive(true);
            }
            GameLogicFind.Instance.score.text = count.ToString();
            GameLogicFind.Instance.multi.text = "x" + AppController.Instance.ScoreMultiplierValue;
            GameLogicFind.Instance.countClick += 0.2f;
            GameLogicFind.Instance.timeScore = 5f / GameLogicFind.Instance.countClick;
            GameLogicFind.Instance.isStartTimer = true;
            GameLogicFind.Instance.scoreper = GameLogicFind.Instance.timeScore;
        }
        else if (GameLogicFindPair.Instance != null)
        {
            if (!GameLogicFindPair.Instance.score.gameObject.transform.parent.gameObject.activeSelf)
            {
                GameLogicFindPair.Instance.score.gameObject.transform.parent.gameObject.SetActive(true);
            }
            GameLogicFindPair.Instance.score.text = count.ToString();
            GameLogicFindPair.Instance.multi.text = "x" + AppController.Instance.ScoreMultiplierValue;
            GameLogicFindPair.Instance.countClick += 0.2f;
            GameLogicFindPair.Instance.timeScore = 5f / GameLogicFindPair.Instance.countClick;
            GameLogicFindPair.Instance.isStartTimer = true;
            GameLogicFindPair.Instance.scoreper = GameLogicFindPair.Instance.timeScore;
        }
    }

        /// <summary>
        /// Waiting for the end of the frame lets Pick finish its bookkeeping first, and in pair
        /// mode lets both items' coroutines start before the slots are cleared.
        /// </summary>
        public IEnumerator AnimItem(bool playmoveto)
        {
            yield return new WaitForEndOfFrame();

            if (GameLogicFind.Instance != null)
            {
                GameLogicFind.Instance.activeItems.Remove(gameObject);
                GameLogicFind.Instance.selectedItemsCount--;
            }
            else if (GameLogicFindPair.Instance != null)
            {
                if (GameLogicFindPair.Instance.oldItem != null && GameLogicFindPair.Instance.newItem != null)
                {
                    GameLogicFindPair.Instance.activeItems.Remove(GameLogicFindPair.Instance.oldItem);
                    GameLogicFindPair.Instance.activeItems.Remove(GameLogicFindPair.Instance.newItem);
                    GameLogicFindPair.Instance.oldItem = null;
                    GameLogicFindPair.Instance.newItem = null;
                }
            }

            if (SceneManager.GetActiveScene().name == "LevelLock" || SceneManager.GetActiveScene().name == "LockTemple")
            {
                StopCoroutine("AnimItem");
            }

            // The item is drawn above its siblings. Its Button and raycasts are turned off so it
            // can't be tapped again while it animates.
            gameObject.transform.SetAsLastSibling();
            startPosition = gameObject.transform.position;
            movetoPosition = new Vector3(Screen.width / 2, Screen.height / 2, startPosition.z);
            gameObject.GetComponent<Button>().interactable = false;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

            // On the first pass countMove is 0, so playmoveto is cleared and the loop body runs
            // once: one half grows the item toward the screen centre, then one half shrinks it
            // back toward startPosition.
            int countMove = 0;
            bool moveright = false;
            bool moveleft = true;

            while (playmoveto)
            {
                dist = 1.5f;
                if (countMove == 0)
                {
                    playmoveto = false;
                }
                if (moveleft)
                {
                    while (dist >= 1f)
                    {
                        dist -= Time.deltaTime;
                        // Scale rises while it is at most 1.5, so it can end a frame's step above
                        // 1.5. Moving at moveSpeed for about half a second carries the item
                        // roughly 50 units toward the centre.
                        if (size <= 1.5f)
                        {
                            size += Time.deltaTime;
                        }
                        gameObject.transform.localScale = new Vector3(size, size, 1f);
                        gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, movetoPosition,
                            moveSpeed * Time.deltaTime);
                        yield return new WaitForSeconds(Time.deltaTime);
                    }
                    dist = 1.5f;
                    moveleft = false;
                    moveright = true;
                }
                if (moveright)
                {
                    while (dist >= 1f)
                    {
                        dist -= Time.deltaTime;
                        if (size >= 1f)
                        {
                            size -= Time.deltaTime;
                        }
                        gameObject.transform.localScale = new Vector3(size, size, 1f);
                        gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, startPosition,
                            moveSpeed * Time.deltaTime);
                        yield return new WaitForSeconds(Time.deltaTime);
                    }
                    dist = 1.5f;
                    moveleft = true;
                    moveright = false;
                }
                countMove++;
            }

            // The scale is forced back to exactly 1, since the shrink loop stops at whatever value
            // the last frame left.
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            VerificationItem();
        }

    /// <summary>
    /// Adds repoID to the repository if set. It then tweens the item over 2 seconds to a point left
    /// of and above the screen, destroying it when the move completes. Meanwhile an endless linear
    /// spin turns it 360 degrees every second.
    /// </summary>
    private void VerificationItem()
    {
        if (repoID != string.Empty)
        {
            GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>().AddItemToRepository(repoID);
        }

        movetoPosition = new Vector3(-50f, Screen.height + 150f);
        transform.DOMove(movetoPosition, 2f).OnComplete(DestroyItem);

        transform.DOLocalRotate(Vector3.forward * 360f, 1f, RotateMode.LocalAxisAdd)
            .SetLoops(-1)
            .SetEase(Ease.Linear);

        transform.DOPlay();
    }

    private void DestroyItem()
    {
        NortevikUtils.NortevikDebugOut("TIMETRAP PickItem : DestroyItem - " + gameObject.name);
        Destroy(gameObject);
    }

    /// <summary>
    /// Waits 1.5 seconds so the entry's "Play" animation can show. The entry is removed only if its
    /// Count is still 0, so an entry topped up in the meantime stays.
    /// </summary>
    private IEnumerator DestroyWord()
    {
        yield return new WaitForSeconds(1.5f);
        if (null != textItem)
        {
            var taskObj = textItem.GetComponent<TaskObjectScript>();
            if (null != taskObj)
            {
                if (taskObj.Count == 0)
                {
                    if (GameLogicFindPair.Instance == null)
                    {
                        GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>().removeComponent(textItem);
                    }
                    else
                    {
                        GameLogicFindPair.Instance.TextPanel.GetComponent<TextPanelWorker>().removeComponent(textItem);
                    }
                }
            }
        }
        else
        {
            NortevikUtils.NortevikDebugWarning("TIMETRAP PickItem : DestroyItem - textItem == null");
        }

        // In single-find mode AddSelectedItemsToTextPanel runs before the word count is read, so
        // the level-clear check sees the panel after that call.
        if (GameLogicFind.Instance != null)
        {
            GameLogicFind.Instance.AddSelectedItemsToTextPanel();
            if (GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>().WordsCount == 0)
            {
                // With no words left the level is marked cleared, and a scene-specific localized
                // hint is shown through the "TextPanel" object found by name.
                GameLogicFind.Instance.isNullItems = true;
                if (SceneManager.GetActiveScene().name == "LevelHall")
                {
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("hall_hint"));
                }
                else if (SceneManager.GetActiveScene().name == "Basement_light")
                {
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("Holmes2_basement"));
                    
                    // In Basement_light the first repository item's TransNeedEl also starts its
                    // end script.
                    GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>().repoItems[0].GetComponent<TransNeedEl>().StartBasementEndScript();
                }
                else if (SceneManager.GetActiveScene().name == "LevelGarden")
                {
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("garden_hint"));
                }
                else if (SceneManager.GetActiveScene().name == "LevelStation")
                {
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("station_hint"));
                }
                else if (SceneManager.GetActiveScene().name == "Well")
                {
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("well_hint"));
                }
                else if (SceneManager.GetActiveScene().name == "Bungalo")
                {
                    // In Bungalo "jewelry" is added to the repository before the hint is shown.
                    GameObject.Find("RepositoryPanel").GetComponent<RepositoryCatcher>().AddItemToRepository("jewelry");
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("bungalo_hint"));
                }
                else if (SceneManager.GetActiveScene().name == "LevelLibrary")
                {
                    // LevelLibrary shows no text. It arms the door's trigger, plays specific sound
                    // 0, waits half a second and then zooms the view to the door.
                    GameObject.Find("door").GetComponent<AnimatedItemController>().triggerActive = true;
                    AppController.Instance.AudioManager.PlaySpecificSound(0);
                    yield return new WaitForSeconds(0.5f);
                    StartCoroutine(ScaleTo(GameObject.Find("door")));
                }
                else
                {
                    // Other scenes show the localized string keyed "Well done!".
                    GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("Well done!"));
                }
            }
        }
        else if (GameLogicFindPair.Instance != null)
        {
            if (GameLogicFindPair.Instance.TextPanel.GetComponent<TextPanelWorker>().WordsCount == 0)
            {
                GameLogicFindPair.Instance.isNullItems = true;
                GameObject.Find("TextPanel").GetComponent<TextPanelWorker>().DisplayText(true,
                        LanguageController.Instance.GetString("Well done!"));
            }
        }
        yield return null;
    }

    /// <summary>
    /// Over 2 seconds, scrolls the level's ScrollRect toward the centre of obj's anchor box and
    /// raises CanvasScaler.scaleFactor to max(2, original + 0.5). For example, 1.2 goes to 2.0 and
    /// 1.8 to 2.3. Each step lerps from the current scroll position, so scrolling slows as it nears
    /// the target. The last fraction applied is just under 1.
    /// </summary>
    private IEnumerator ScaleTo(GameObject obj)
    {
        GameObject canvas = GameObject.Find("LevelCanvas");
        ScrollRect scroll = canvas.GetComponentInChildren<ScrollRect>();

        RectTransform RT = obj.GetComponent<RectTransform>();
        Vector2 newNormalizedPosition = (RT.anchorMin + RT.anchorMax) / 2;
        float originalScale = canvas.GetComponent<CanvasScaler>().scaleFactor;
        float targetScale = Mathf.Max(2.0f, originalScale + 0.5f);
        float elapsedTime = 0f;
        float time = 2.0f;
        while (elapsedTime < time)
        {
            Vector2 newPosition = Vector2.Lerp(scroll.normalizedPosition, newNormalizedPosition, (elapsedTime / time));
            canvas.GetComponent<CanvasScaler>().scaleFactor = Mathf.Lerp(originalScale, targetScale, elapsedTime / time);
            scroll.normalizedPosition = newPosition;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Moves the item into UI slot panelUIPoint[index]. It first reparents the item to the slot's
    /// parent with a top-left pivot and anchors and re-enables taps. It then steps 10 units per
    /// frame, not scaled by time, until the distance measured before a step is at most 1. Uses
    /// textItem from an earlier Pick.
    /// </summary>
    public IEnumerator ItemBackToUI(int index)
    {
        gameObject.transform.SetParent(GameLogicFind.Instance.panelUIPoint[index].transform.parent.transform);
        gameObject.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
        gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
        gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
        gameObject.GetComponent<Button>().interactable = true;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
        
        float dist = 10f;
        while (dist > 1f)
        {
            dist = Vector3.Distance(transform.position, GameLogicFind.Instance.panelUIPoint[index].transform.position);
            gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position,
                GameLogicFind.Instance.panelUIPoint[index].transform.position, 10f);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        // Once seated, the item stretches to fill the slot, and this PickItem is disabled while
        // TransNeedEl takes over.
        gameObject.transform.SetParent(GameLogicFind.Instance.panelUIPoint[index].transform);
        gameObject.transform.localScale = Vector3.one;
        gameObject.GetComponent<PickItem>().enabled = false;
        gameObject.GetComponent<TransNeedEl>().enabled = true;
        if (fusecabel != null)
        {
            gameObject.GetComponent<Image>().sprite = fusecabel;
        }
        gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);
        gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
        gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
        gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
        // The item's task entry is removed and the panel refreshed; if no words remain, the level
        // is flagged as cleared.
        GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>().removeComponent(textItem);
        GameLogicFind.Instance.AddSelectedItemsToTextPanel();
        if (GameLogicFind.Instance.TextPanel.GetComponent<TextPanelWorker>().WordsCount == 0)
        {
            GameLogicFind.Instance.isNullItems = true;
        }
        yield return new WaitForSeconds(Time.deltaTime);
    }
}
